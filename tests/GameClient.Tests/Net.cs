/*
 * Supplies the polling loop and the recorders through which the lobby and room tests observe the
 * servers. Net.Pump drains client event queues on the calling thread until a condition holds, and
 * each dispatched event reaches whichever recorder is set as callback on the lobby manager, a
 * lobby or a room. The recorders turn every callback into one text line and keep the last list,
 * lobby, room or ticket object an answer carried, so a test asserts on lines and then reads those
 * fields. Recorders do not check error codes, so a failed answer overwrites a stored object with
 * whatever it carried, such as null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DRADAVIO.Client;
using Xunit;

namespace GameClient.Tests
{
	/// <summary>
	/// Pumps clients the way a game does: poll, dispatch what comes out, on the test's thread.
	/// </summary>
	static class Net
	{
		/// <summary>
		/// Loops until done returns true, checking it before each round, so an already satisfied
		/// condition returns without polling. Each round polls every client once and dispatches at
		/// most one event from each. After 10 seconds of waiting, the assertion fails the test
		/// instead of letting it hang.
		/// </summary>
		public static void Pump(Func<bool> done, params IObvoLin[] clients)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!done()) {
				Assert.True(DateTime.Now < end, "timed out waiting for the client");
				bool any = false;
				foreach (IObvoLin client in clients) {
					EventMsg ev = client.PollEventMsg();
					if (ev != null) {
						client.DispatchMsg(ev);
						any = true;
					}
				}
				// Sleeping 5 ms only after a round in which no client had an event keeps busy
				// queues draining without delay.
				if (!any) {
					Thread.Sleep(5);
				}
			}
		}
	}

	/// <summary>
	/// Records every lobby manager answer as a line, with the thread it ran on.
	/// </summary>
	public class LobbyManagerRecorder : ILobbyManagerCallback
	{
		/// <summary>
		/// answers and threads grow in step, one entry each per callback, so the same index in both
		/// refers to the same answer.
		/// </summary>
		public readonly List<string> answers = new List<string>();
		public readonly List<int> threads = new List<int>();
		/// <summary>
		/// These fields hold the object from the most recent answer of each kind; each answer
		/// replaces the value rather than adding to it.
		/// </summary>
		public ILobbyInfoList lobbyInfoList;
		public ILobby lobby;
		public IRestoreRoomTicketList restoreRoomTicketList;

		void Add(string answer)
		{
			answers.Add(answer);
			threads.Add(Thread.CurrentThread.ManagedThreadId);
		}

		public void Ans_GetLobbyInfoList(ILobbyManager lobbyManager, int errorCode, ILobbyInfoList lobbyInfoList, object context)
		{
			this.lobbyInfoList = lobbyInfoList;
			Add("GetLobbyInfoList " + errorCode + " " + context);
		}

		/// <summary>
		/// An anonymous join records only its line; the lobby it carries is not kept.
		/// </summary>
		public void Ans_JoinLobbyAnonymous(ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context)
		{
			Add("JoinLobbyAnonymous " + errorCode + " " + context);
		}

		/// <summary>
		/// lobby is set from every join answer, including a failed one, which is how a refused join
		/// shows up as null.
		/// </summary>
		public void Ans_JoinLobby(ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context)
		{
			this.lobby = lobby;
			Add("JoinLobby " + errorCode + " " + context);
		}

		/// <summary>
		/// A restore answer replaces both the lobby and the room ticket list; the tests see the
		/// list empty when no room had been joined and holding one ticket when one had.
		/// </summary>
		public void Ans_RestoreLobby(ILobbyManager lobbyManager, int errorCode, ILobby lobby, IRestoreRoomTicketList restoreRoomTicketList, byte[] payload, int payloadSize, object context)
		{
			this.lobby = lobby;
			this.restoreRoomTicketList = restoreRoomTicketList;
			Add("RestoreLobby " + errorCode + " " + context);
		}
	}
}

namespace GameClient.Tests
{
	/// <summary>
	/// Records every lobby callback as a line.
	/// </summary>
	public class LobbyRecorder : ILobbyCallback
	{
		/// <summary>
		/// The lobby this recorder was created for, so a test reaches the lobby and its events
		/// through one object.
		/// </summary>
		public readonly ILobby lobby;
		public readonly List<string> events = new List<string>();

		public LobbyRecorder(ILobby lobby)
		{
			this.lobby = lobby;
		}

		/// <summary>
		/// A null payload becomes an empty string, otherwise the first payloadSize bytes are read
		/// as UTF-8; this is why an answer without payload ends in a trailing space, such as
		/// TicketToJoinRoom, an error code and a space.
		/// </summary>
		static string Text(byte[] payload, int payloadSize) { return payload == null ? "" : System.Text.Encoding.UTF8.GetString(payload, 0, payloadSize); }

		public void OnReceiveFromLobby(ILobby lobby, byte[] payload, int payloadSize) { events.Add("FromLobby " + Text(payload, payloadSize)); }
		public void OnReceiveFromUser(ILobby lobby, ILobbyUser sender, byte[] payload, int payloadSize) { events.Add("FromUser " + sender.GetUserNo() + " " + Text(payload, payloadSize)); }
		/// <summary>
		/// Lines are the event name followed by its fields, each after a single space; an empty
		/// room password leaves two spaces in a row.
		/// </summary>
		public void OnInvite(ILobby lobby, ILobbyUser invitor, IRoomInfo roomInfo, string roomPassword, byte[] payload, int payloadSize) { events.Add("Invite " + invitor.GetUserNo() + " " + roomInfo.GetRoomNo() + " " + roomPassword + " " + Text(payload, payloadSize)); }
		/// <summary>
		/// Only inviter, lobby id, room number and payload are recorded; lobby type, game and
		/// channel ids and the password are left out.
		/// </summary>
		public void OnInviteFromOtherLobby(ILobby lobby, ILobbyUser invitor, uint lobbyId, uint lobbyType, long gameNo, long channelGroupId, IRoomInfo roomInfo, string roomPassword, byte[] payload, int payloadSize) { events.Add("InviteFromOtherLobby " + invitor.GetUserNo() + " " + lobbyId + " " + roomInfo.GetRoomNo() + " " + Text(payload, payloadSize)); }
		public void Ans_LeaveLobby(ILobby lobby, int errorCode, byte[] payload, int payloadSize, object context) { events.Add("LeaveLobby " + errorCode + " " + Text(payload, payloadSize)); }
		public void Ans_GetTotalRoomInfoCount(ILobby lobby, int errorCode, int roomCount, object context) { events.Add("TotalRoomInfoCount"); }
		/// <summary>
		/// roomInfoList and the later fields hold what the latest answer of that kind carried,
		/// overwritten even when the answer failed.
		/// </summary>
		public IRoomInfoList roomInfoList;
		public void Ans_RealtimeRoomInfoList(ILobby lobby, int errorCode, IRoomInfoList roomInfoList, byte[] payload, int payloadSize, object context) { this.roomInfoList = roomInfoList; events.Add("RealtimeRoomInfoList " + errorCode + " " + context); }
		public void Ans_GetRoomInfoList(ILobby lobby, int errorCode, IRoomInfoList roomInfoList, byte[] payload, int payloadSize, object context) { this.roomInfoList = roomInfoList; events.Add("GetRoomInfoList " + errorCode + " " + context); }
		public void Ans_GetTotalLobbyUserCount(ILobby lobby, int errorCode, uint userCount, byte[] payload, int payloadSize, object context) { events.Add("TotalLobbyUserCount"); }
		public ILobbyUserList lobbyUserList;
		public void Ans_GetLobbyUserList(ILobby lobby, int errorCode, ILobbyUserList lobbyUserList, byte[] payload, int payloadSize, object context) { this.lobbyUserList = lobbyUserList; events.Add("GetLobbyUserList " + errorCode + " " + context); }
		public void Ans_GetRealtimeLobbyUserList(ILobby lobby, int errorCode, ILobbyUserList lobbyUserList, byte[] payload, int payloadSize, object context) { this.lobbyUserList = lobbyUserList; events.Add("RealtimeLobbyUserList " + errorCode + " " + context); }
		public ICreateRoomTicket createRoomTicket;
		public IJoinRoomTicket joinRoomTicket;
		/// <summary>
		/// Ticket answers record the payload text instead of the context, so a payload the host
		/// echoes back can be checked.
		/// </summary>
		public void Ans_GetTicketToCreateRoom(ILobby lobby, int errorCode, ICreateRoomTicket createRoomTicket, byte[] payload, int payloadSize, object context) { this.createRoomTicket = createRoomTicket; events.Add("TicketToCreateRoom " + errorCode + " " + Text(payload, payloadSize)); }
		public void Ans_GetTicketToJoinRoom(ILobby lobby, int errorCode, IJoinRoomTicket joinRoomTicket, byte[] payload, int payloadSize, object context) { this.joinRoomTicket = joinRoomTicket; events.Add("TicketToJoinRoom " + errorCode + " " + Text(payload, payloadSize)); }
		/// <summary>
		/// The auto-join answer records the matchMaking flag as True or False instead of payload or
		/// context.
		/// </summary>
		public void Ans_GetTicketToJoinRoomAuto(ILobby lobby, int errorCode, IJoinRoomTicket joinRoomTicket, bool matchMaking, byte[] payload, int payloadSize, object context) { this.joinRoomTicket = joinRoomTicket; events.Add("TicketToJoinRoomAuto " + errorCode + " " + matchMaking); }
		/// <summary>
		/// A create answer stores the join ticket it carried, which the room tests then use to join
		/// the new room.
		/// </summary>
		public void Ans_CreateRoom(ILobby lobby, int errorCode, IJoinRoomTicket joinRoomTicket, byte[] payload, int payloadSize, object context) { this.joinRoomTicket = joinRoomTicket; events.Add("CreateRoom " + errorCode + " " + context); }
		public IRoom room;
		public IRoomUserList userlist;
		/// <summary>
		/// Join and restore answers both fill room and userlist, so a later answer of either kind
		/// replaces the earlier room.
		/// </summary>
		public void Ans_JoinRoom(ILobby lobby, int errorCode, IRoom room, IRoomUserList userlist, byte[] payload, int payloadSize, object context) { this.room = room; this.userlist = userlist; events.Add("JoinRoom " + errorCode + " " + context); }
		public void Ans_RestoreRoom(ILobby lobby, int errorCode, IRoom room, IRoomUserList userlist, byte[] payload, int payloadSize, object context) { this.room = room; this.userlist = userlist; events.Add("RestoreRoom " + errorCode + " " + context); }
		public void OnDisconnected(ILobby lobby) { events.Add("Disconnected"); }
		public void OnKicked(ILobby lobby, int reason, byte[] payload, int payloadSize) { events.Add("Kicked " + reason); }
		public void OnNotice(ILobby lobby, string noticeMsg) { events.Add("Notice " + noticeMsg); }
		/// <summary>
		/// Realtime list events record list id, position and room number, or list id and room
		/// number for removals, in the form the room list test builds its expected lines.
		/// </summary>
		public void OnAddRoomInfo(ILobby lobby, int errorCode, uint listId, uint position, IRoomInfo roomInfo, byte[] payload, int payloadSize) { events.Add("AddRoomInfo " + listId + " " + position + " " + roomInfo.GetRoomNo()); }
		public void OnUpdateRoomInfo(ILobby lobby, int errorCode, uint listId, uint position, IRoomInfo roomInfo, byte[] payload, int payloadSize) { events.Add("UpdateRoomInfo " + listId + " " + position + " " + roomInfo.GetRoomNo()); }
		public void OnRemoveRoomInfo(ILobby lobby, int errorCode, uint listId, IRoomInfo roomInfo, byte[] payload, int payloadSize) { events.Add("RemoveRoomInfo " + listId + " " + roomInfo.GetRoomNo()); }
		public void OnAddLobbyUser(ILobby lobby, int errorCode, uint listId, uint position, ILobbyUser lobbyUser, byte[] payload, int payloadSize) { events.Add("AddLobbyUser " + listId + " " + position + " " + lobbyUser.GetUserNo()); }
		public void OnUpdateLobbyUser(ILobby lobby, int errorCode, uint listId, uint position, ILobbyUser lobbyUser, byte[] payload, int payloadSize) { events.Add("UpdateLobbyUser " + listId + " " + position + " " + lobbyUser.GetUserNo()); }
		public void OnRemoveLobbyUser(ILobby lobby, int errorCode, uint listId, ILobbyUser lobbyUser, byte[] payload, int payloadSize) { events.Add("RemoveLobbyUser " + listId + " " + lobbyUser.GetUserNo()); }
	}
}

namespace GameClient.Tests
{
	/// <summary>
	/// Records every room callback as a line.
	/// </summary>
	public class RoomRecorder : IRoomCallback
	{
		public readonly IRoom room;
		public readonly List<string> events = new List<string>();
		/// <summary>
		/// Kept from the latest disconnect so a test can restore that room with it.
		/// </summary>
		public IRestoreRoomTicket restoreRoomTicket;
		/// <summary>
		/// Replaced as a whole by each network status notification, not merged.
		/// </summary>
		public Dictionary<ulong, int> networkStatus;

		public RoomRecorder(IRoom room)
		{
			this.room = room;
		}

		/// <summary>
		/// Same decoding as LobbyRecorder's Text: null gives an empty string.
		/// </summary>
		static string Text(byte[] payload, int payloadSize) { return payload == null ? "" : System.Text.Encoding.UTF8.GetString(payload, 0, payloadSize); }

		public void OnReceiveFromRoom(IRoom room, byte[] payload, int payloadSize) { events.Add("FromRoom " + Text(payload, payloadSize)); }
		public void OnReceiveFromUser(IRoom room, IRoomUser sender, byte[] payload, int payloadSize) { events.Add("FromUser " + sender.GetUserNo() + " " + Text(payload, payloadSize)); }
		public void Ans_LeaveRoom(IRoom room, int errorCode, byte[] payload, int payloadSize, object context) { events.Add("LeaveRoom " + errorCode + " " + Text(payload, payloadSize)); }
		public void Ans_GetRoomUserList(IRoom room, int errorCode, IRoomUserList roomUserList, byte[] payload, int payloadSize, object context) { events.Add("GetRoomUserList"); }
		public void Ans_SetRoomProperty(IRoom room, int errorCode, byte[] payload, int payloadSize, object context) { events.Add("SetRoomProperty"); }
		public void Ans_SetRoomPassword(IRoom room, int errorCode, byte[] payload, int payloadSize, object context) { events.Add("SetRoomPassword"); }
		public void OnDisconnected(IRoom room, IRestoreRoomTicket restoreRoomTicket) { this.restoreRoomTicket = restoreRoomTicket; events.Add("Disconnected"); }
		public void OnKicked(IRoom room, int reason, byte[] payload, int payloadSize) { events.Add("Kicked " + reason); }
		public void OnJoinRoomUser(IRoom room, IRoomUser roomUser, byte[] payload, int payloadSize) { events.Add("JoinRoomUser " + roomUser.GetUserNo()); }
		public void OnLeaveRoomUser(IRoom room, IRoomUser roomUser, byte[] payload, int payloadSize) { events.Add("LeaveRoomUser " + roomUser.GetUserNo()); }
		/// <summary>
		/// The line carries the game state read from the room when the event is handled, for
		/// example UpdateRoomProperty GS_RUNNING.
		/// </summary>
		public void OnUpdateRoomProperty(IRoom room) { events.Add("UpdateRoomProperty " + room.GetGameState()); }
		public void OnNotice(IRoom room, string noticeMsg) { events.Add("Notice " + noticeMsg); }
		/// <summary>
		/// Records no line; tests wait on the map itself instead.
		/// </summary>
		public void OnNofifyNetworkStatus(IRoom room, Dictionary<ulong, int> networkStatusList) { networkStatus = networkStatusList; }
	}
}
