using System;
using DRADAVIO.Client;

namespace Example
{
	/// <summary>
	/// Prints every callback that arrives, prefixed with the client's name.
	/// </summary>
	class Printer : ILobbyManagerCallback
	{
		readonly string name_;
		public bool answered;
		public ILobby lobby;

		public Printer(string name)
		{
			name_ = name;
		}

		void Print(string text)
		{
			Console.WriteLine(name_ + ": " + text);
		}

		static string Code(int errorCode)
		{
			return errorCode == 0 ? "ok" : "error " + errorCode + " (0x" + errorCode.ToString("X") + ")";
		}

		public void Ans_GetLobbyInfoList(ILobbyManager lobbyManager, int errorCode, ILobbyInfoList lobbyInfoList, object context)
		{
			answered = true;
			Print("Ans_GetLobbyInfoList " + Code(errorCode));
			for (int i = 0; lobbyInfoList != null && i < lobbyInfoList.GetCount(); ++i) {
				ILobbyInfo info = lobbyInfoList.At(i);
				Print("  lobby " + info.GetLobbyID() + " \"" + info.GetLobbyName() + "\" channel group " + info.GetChannelGroupId()
					+ " \"" + info.GetChannelGroupName() + "\" users " + info.GetCurUserCount() + "/" + info.GetMaxUserCount());
			}
		}

		public void Ans_JoinLobbyAnonymous(ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context)
		{
			answered = true;
			Print("Ans_JoinLobbyAnonymous " + Code(errorCode));
		}

		public void Ans_JoinLobby(ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context)
		{
			answered = true;
			this.lobby = lobby;
			Print("Ans_JoinLobby " + Code(errorCode));
		}

		public void Ans_RestoreLobby(ILobbyManager lobbyManager, int errorCode, ILobby lobby, IRestoreRoomTicketList restoreRoomTicketList, byte[] payload, int payloadSize, object context)
		{
			answered = true;
			this.lobby = lobby;
			Print("Ans_RestoreLobby " + Code(errorCode));
		}
	}
}
