using System;

namespace DRADAVIO.Client
{
	/// <summary>
	/// One joined lobby. Its jobs come with the lobby issue; until then every member says so.
	/// </summary>
	internal sealed class Lobby : ILobby
	{
		public enum JOINTYPE
		{
			ANONYMOUS,
			TICKET,
			RESTORE,
		}

		public delegate void OnLobbyJoined(Lobby lobby, JOINTYPE joinType, int errorCode, object context);
		public delegate void OnLobbyEvent(Lobby lobby, object context);

		public Lobby(Common.SingletonManager singletonInstance, EventHandler eventHandler, bool secure)
		{
			throw new NotImplementedException();
		}

		public void SetOnJoined(OnLobbyJoined onJoined, object context) { throw new NotImplementedException(); }
		public void SetOnLeaved(OnLobbyEvent onLeaved, object context) { throw new NotImplementedException(); }
		public void SetOnKicked(OnLobbyEvent onKicked, object context) { throw new NotImplementedException(); }
		public void SetOnDisconnected(OnLobbyEvent onDisconnected, object context) { throw new NotImplementedException(); }
		public int JoinLobbyTicket(string ip, uint port, uint lobbyId, ulong usn, byte[] ticket, int ticketSize, byte[] payload, int payloadSize) { throw new NotImplementedException(); }
		public int RestoreLobbyTicket(string ip, uint port, uint lobbyId, ulong usn, byte[] ticket, int ticketSize, byte[] payload, int payloadSize) { throw new NotImplementedException(); }
		public void Release(int reason) { throw new NotImplementedException(); }
		public byte[] GetInContentData() { throw new NotImplementedException(); }
		public int GetInContentDataSize() { throw new NotImplementedException(); }
		public RestoreRoomTicketList GetRestoreRoomTicketList() { throw new NotImplementedException(); }
		public LobbySessionId GetLobbySessionId() { throw new NotImplementedException(); }
		public void RestoreMyRoomList(RoomList roomList) { throw new NotImplementedException(); }
		public void SendKeepAlive(DateTime now) { throw new NotImplementedException(); }
		public void PollRoomKeepAlive() { throw new NotImplementedException(); }
		public void OnRoomJoinedTimeout(Room room) { throw new NotImplementedException(); }
		public ILobbyCallback GetCallback() { throw new NotImplementedException(); }

		// ILobby
		public uint GetLobbyId() { throw new NotImplementedException(); }
		public string GetLobbyName() { throw new NotImplementedException(); }
		public IRoomInfoList GetRealtimeRoomInfoList(uint listId) { throw new NotImplementedException(); }
		public IRoomList GetMyRoomList() { throw new NotImplementedException(); }
		public ILobbyUser GetMyLobbyUser() { throw new NotImplementedException(); }
		public IRoomInfoFilterList CreateIRoomInfoFilterList() { throw new NotImplementedException(); }
		public ILobbyUserFilterList CreateILobbyUserFilterList() { throw new NotImplementedException(); }
		public int Req_SendToLobby(byte[] payload, int payloadSize) { throw new NotImplementedException(); }
		public int Req_SendToLobbyUser(ulong userNo, byte[] payload, int payloadSize) { throw new NotImplementedException(); }
		public int Req_ReleaseRoomInfoList(uint listId) { throw new NotImplementedException(); }
		public int Req_ReleaseLobbyUserList(uint listId) { throw new NotImplementedException(); }
		public int Req_InviteToOtherLobbyUser(uint roomNo, ulong userNo, uint lobbyId, byte[] payload, int payloadSize) { throw new NotImplementedException(); }
		public int Req_LeaveLobby(byte[] payload, int payloadSize, object context) { throw new NotImplementedException(); }
		public int Req_RealtimeRoomInfoList(uint listId, uint fromIndex, uint count, RoomInfoSort sortFlag, IRoomInfoFilterList roomInfoFilterList, object context) { throw new NotImplementedException(); }
		public int Req_GetRoomInfoList(uint fromIndex, uint count, RoomInfoSort sortFlag, IRoomInfoFilterList roomInfoFilterList, object context) { throw new NotImplementedException(); }
		public int Req_RealtimeLobbyUserList(uint listId, uint fromIndex, uint count, LobbyUserSort sortFlag, ILobbyUserFilterList lobbyUserFilterList, object context) { throw new NotImplementedException(); }
		public int Req_GetLobbyUserList(uint fromIndex, uint count, LobbyUserSort sortFlag, ILobbyUserFilterList lobbyUserFilterList, object context) { throw new NotImplementedException(); }
		public int Req_GetTicketToCreateRoom(byte[] payload, int payloadSize, object context) { throw new NotImplementedException(); }
		public int Req_GetTicketToJoinRoom(uint roomNo, byte[] payload, int payloadSize, object context) { throw new NotImplementedException(); }
		public int Req_GetTicketToJoinRoomAuto(IRoomInfoFilterList roomInfoFilterList, bool matchMaking, byte[] payload, int payloadSize, object context) { throw new NotImplementedException(); }
		public int Req_CreateRoom_Timeout(ICreateRoomTicket createRoomTicket, string roomTitle, uint maxUsers, string roomPassword, int createRoomTimeout, byte[] payload, int payloadSize, object context) { throw new NotImplementedException(); }
		public int Req_JoinRoom_Timeout(IJoinRoomTicket joinRoomTicket, string roomPassword, int joinRoomTimeout, byte[] payload, int payloadSize, object context) { throw new NotImplementedException(); }
		public int Req_RestoreRoom_Timeout(IRestoreRoomTicket restoreRoomTicket, int joinRoomTimeout, byte[] payload, int payloadSize, object context) { throw new NotImplementedException(); }
		public void SetCallback(ILobbyCallback callback) { throw new NotImplementedException(); }
		public void SetAliveInterval(int msec) { throw new NotImplementedException(); }
	}
}
