using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{
	/// <summary>
	/// One joined room. Its jobs come with the room issue; until then every member says so.
	/// </summary>
	internal sealed class Room : IRoom
	{
		public void Release(int reason) { throw new NotImplementedException(); }
		public void SendKeepAlive(DateTime now) { throw new NotImplementedException(); }
		public LobbySessionId GetLobbySessionId() { throw new NotImplementedException(); }
		public IRoomCallback GetCallback() { throw new NotImplementedException(); }

		// IRoom
		public uint GetRoomNo() { throw new NotImplementedException(); }
		public string GetRoomTitle() { throw new NotImplementedException(); }
		public uint GetMaxUsers() { throw new NotImplementedException(); }
		public GAMESTATE GetGameState() { throw new NotImplementedException(); }
		public int Req_SendRoom(byte[] payload, int payloadSize) { throw new NotImplementedException(); }
		public int Req_SendUser(IRoomUser roomUser, byte[] payload, int payloadSize) { throw new NotImplementedException(); }
		public int Req_LeaveRoom(byte[] payload, int payloadSize, object context) { throw new NotImplementedException(); }
		public void SetCallback(IRoomCallback callback) { throw new NotImplementedException(); }
		public void SetAliveInterval(int msec) { throw new NotImplementedException(); }
		public Dictionary<ulong, int> GetNetworkStatus() { throw new NotImplementedException(); }
	}
}
