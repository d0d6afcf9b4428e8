/*
 * Holds one lobby user's profile for the ILobbyUser interface. The profile is set at construction
 * or later through Update, and read through getters.
 */
namespace DRADAVIO.Client
{
	internal sealed class LobbyUser : ILobbyUser {
		private ulong userNo_;
		/// <summary>
		/// A user made with the parameterless constructor keeps "anonymous" as both id and nick
		/// until Update runs.
		/// </summary>
		private string id_ = "anonymous";
		private string nick_ = "anonymous";
		private uint age_;
		private uint gender_;
		private string avatarId_ = "";
		private object data_;

		public LobbyUser()
		{
		}
		public LobbyUser(ulong userNo, string id, string nick, uint age, uint gender, string avatarId)
		{
			userNo_ = userNo;
			id_ = id;
			nick_ = nick;
			age_ = age;
			gender_ = gender;
			avatarId_ = avatarId;
		}
		public ulong GetUserNo() { return userNo_; }
		public string GetId() { return id_; }
		public string GetNick() { return nick_; }
		public uint GetAge() { return age_; }
		public uint GetGender() { return gender_; }
		public void  Update(ulong userNo, string id, string nick, uint age, uint gender, string avatarId)
		{
			userNo_ = userNo;
			id_ = id;
			nick_ = nick;
			age_ = age;
			gender_ = gender;
			avatarId_ = avatarId;
		}
	}
}
