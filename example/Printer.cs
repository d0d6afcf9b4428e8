/*
 * Implements the lobby manager, lobby and room callbacks for one named client. Each callback
 * prints one line tagged with that name and, through Print, raises answers, which LobbyRun and
 * Program watch to tell that something arrived. Join and room answers store the lobby, room, user
 * list and tickets, and register this same object as the lobby's or room's callback, so later
 * events of that lobby or room also land here. LobbyRun reads these public fields between steps
 * and clears some of them before waiting on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DRADAVIO.Client;

namespace Example
{
	/// <summary>
	/// Prints every callback that arrives, prefixed with the client's name, and keeps what later
	/// requests need: the lobby, tickets and the room.
	/// </summary>
	class Printer : ILobbyManagerCallback, ILobbyCallback, IRoomCallback
	{
		readonly string name_;
		/// <summary>
		/// Counts every Print call; the detail lines for lobbies, users and rooms go straight to
		/// the console and do not count.
		/// </summary>
		public int answers;
		public ILobby lobby;
		/// <summary>
		/// createRoomTicket, joinRoomTicket and restoreRoomTicket are overwritten by their answers
		/// whatever the error code, so they may be null after a failed request.
		/// </summary>
		public ICreateRoomTicket createRoomTicket;
		public IJoinRoomTicket joinRoomTicket;
		public IRoom room;
		public IRoomUserList roomUsers;
		public IRestoreRoomTicket restoreRoomTicket;

		public Printer(string name)
		{
			name_ = name;
		}

		void Print(string text)
		{
			answers++;
			Console.WriteLine(name_ + ": " + text);
		}

		static string Code(int errorCode)
		{
			// Zero prints "ok"; other codes print in decimal and hex, the same format as
			// LobbyRun.Check.
			return errorCode == 0 ? "ok" : "error " + errorCode + " (0x" + errorCode.ToString("X") + ")";
		}

		static string Text(byte[] payload, int payloadSize)
		{
			// Decodes only the first payloadSize bytes as UTF-8 and returns them quoted after a
			// leading space; a null payload or zero size gives "", so callers can append the
			// result unconditionally.
			return payload == null || payloadSize == 0 ? "" : " \"" + Encoding.UTF8.GetString(payload, 0, payloadSize) + "\"";
		}

		static string User(ILobbyUser user) { return user.GetUserNo() + " " + user.GetId() + " (" + user.GetNick() + ", " + user.GetAge() + ", " + user.GetGender() + ")"; }
		/// <summary>
		/// Unlike the lobby user overload, a null room user prints "?".
		/// </summary>
		static string User(IRoomUser user) { return user == null ? "?" : user.GetUserNo() + " " + user.GetId() + " (" + user.GetNick() + ")"; }
		static string Room(IRoomInfo room) { return "room " + room.GetRoomNo() + " \"" + room.GetRoomTitle() + "\" " + room.GetGameState(); }

		void Users(ILobbyUserList list)
		{
			for (int i = 0; list != null && i < list.GetCount(); ++i) {
				Console.WriteLine(name_ + ":   user " + User(list.At(i)));
			}
		}

		void Rooms(IRoomInfoList list)
		{
			// Walks the list until At returns null rather than up to a count, unlike Users.
			for (int i = 0; list != null && list.At(i) != null; ++i) {
				Console.WriteLine(name_ + ":   " + Room(list.At(i)));
			}
		}

		// ILobbyManagerCallback

		public void Ans_GetLobbyInfoList(ILobbyManager lobbyManager, int errorCode, ILobbyInfoList lobbyInfoList, object context)
		{
			// Only this header line counts as an answer; each lobby adds an uncounted detail line.
			Print("Ans_GetLobbyInfoList " + Code(errorCode));
			for (int i = 0; lobbyInfoList != null && i < lobbyInfoList.GetCount(); ++i) {
				ILobbyInfo info = lobbyInfoList.At(i);
				Console.WriteLine(name_ + ":   lobby " + info.GetLobbyID() + " \"" + info.GetLobbyName() + "\" channel group " + info.GetChannelGroupId()
					+ " \"" + info.GetChannelGroupName() + "\" users " + info.GetCurUserCount() + "/" + info.GetMaxUserCount());
			}
		}

		public void Ans_JoinLobbyAnonymous(ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context)
		{
			Print("Ans_JoinLobbyAnonymous " + Code(errorCode));
		}

		public void Ans_JoinLobby(ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context)
		{
			Joined("Ans_JoinLobby", errorCode, lobby, payload, payloadSize);
		}

		public void Ans_RestoreLobby(ILobbyManager lobbyManager, int errorCode, ILobby lobby, IRestoreRoomTicketList restoreRoomTicketList, byte[] payload, int payloadSize, object context)
		{
			Joined("Ans_RestoreLobby", errorCode, lobby, payload, payloadSize);
			// Counts the restore tickets given and the rooms the restored lobby still holds;
			// GetMyRoomList is called only when a lobby came back.
			Console.WriteLine(name_ + ":   rooms to restore " + (restoreRoomTicketList == null ? 0 : restoreRoomTicketList.GetCount())
				+ ", rooms kept " + (lobby == null ? 0 : lobby.GetMyRoomList().GetCount()));
		}

		/// <summary>
		/// When a lobby comes back it is stored and this object becomes its callback, so lobby
		/// messages, invites and list events reach this Printer; a null lobby leaves the earlier
		/// value in place.
		/// </summary>
		void Joined(string answer, int errorCode, ILobby lobby, byte[] payload, int payloadSize)
		{
			Print(answer + " " + Code(errorCode) + (lobby == null ? "" : " lobby " + lobby.GetLobbyId() + " \"" + lobby.GetLobbyName() + "\" as " + User(lobby.GetMyLobbyUser())) + Text(payload, payloadSize));
			if (lobby != null) {
				this.lobby = lobby;
				lobby.SetCallback(this);
			}
		}

		// ILobbyCallback

		public void OnReceiveFromLobby(ILobby lobby, byte[] payload, int payloadSize) { Print("OnReceiveFromLobby" + Text(payload, payloadSize)); }
		/// <summary>
		/// The lobby user overload of User is used, which reads the sender without a null check.
		/// </summary>
		public void OnReceiveFromUser(ILobby lobby, ILobbyUser sender, byte[] payload, int payloadSize) { Print("OnReceiveFromUser from " + User(sender) + Text(payload, payloadSize)); }
		public void OnInvite(ILobby lobby, ILobbyUser invitor, IRoomInfo roomInfo, string roomPassword, byte[] payload, int payloadSize) { Print("OnInvite by " + User(invitor) + " to " + Room(roomInfo) + " password \"" + roomPassword + "\"" + Text(payload, payloadSize)); }
		public void OnInviteFromOtherLobby(ILobby lobby, ILobbyUser invitor, uint lobbyId, uint lobbyType, long gameNo, long channelGroupId, IRoomInfo roomInfo, string roomPassword, byte[] payload, int payloadSize) { Print("OnInviteFromOtherLobby by " + User(invitor) + " of lobby " + lobbyId + " to " + Room(roomInfo) + Text(payload, payloadSize)); }
		public void Ans_LeaveLobby(ILobby lobby, int errorCode, byte[] payload, int payloadSize, object context) { Print("Ans_LeaveLobby " + Code(errorCode) + Text(payload, payloadSize)); }
		public void Ans_GetTotalRoomInfoCount(ILobby lobby, int errorCode, int roomCount, object context) { Print("Ans_GetTotalRoomInfoCount " + Code(errorCode)); }
		public void Ans_RealtimeRoomInfoList(ILobby lobby, int errorCode, IRoomInfoList roomInfoList, byte[] payload, int payloadSize, object context) { Print("Ans_RealtimeRoomInfoList " + Code(errorCode)); Rooms(roomInfoList); }
		public void Ans_GetRoomInfoList(ILobby lobby, int errorCode, IRoomInfoList roomInfoList, byte[] payload, int payloadSize, object context) { Print("Ans_GetRoomInfoList " + Code(errorCode)); Rooms(roomInfoList); }
		public void Ans_GetTotalLobbyUserCount(ILobby lobby, int errorCode, uint userCount, byte[] payload, int payloadSize, object context) { Print("Ans_GetTotalLobbyUserCount " + Code(errorCode)); }
		public void Ans_GetLobbyUserList(ILobby lobby, int errorCode, ILobbyUserList lobbyUserList, byte[] payload, int payloadSize, object context) { Print("Ans_GetLobbyUserList " + Code(errorCode)); Users(lobbyUserList); }
		public void Ans_GetRealtimeLobbyUserList(ILobby lobby, int errorCode, ILobbyUserList lobbyUserList, byte[] payload, int payloadSize, object context) { Print("Ans_GetRealtimeLobbyUserList " + Code(errorCode)); Users(lobbyUserList); }
		/// <summary>
		/// The ticket is stored before printing, so by the time answers rises the field LobbyRun
		/// waits on is already set.
		/// </summary>
		public void Ans_GetTicketToCreateRoom(ILobby lobby, int errorCode, ICreateRoomTicket createRoomTicket, byte[] payload, int payloadSize, object context) { this.createRoomTicket = createRoomTicket; Print("Ans_GetTicketToCreateRoom " + Code(errorCode)); }
		public void Ans_GetTicketToJoinRoom(ILobby lobby, int errorCode, IJoinRoomTicket joinRoomTicket, byte[] payload, int payloadSize, object context) { this.joinRoomTicket = joinRoomTicket; Print("Ans_GetTicketToJoinRoom " + Code(errorCode)); }
		public void Ans_GetTicketToJoinRoomAuto(ILobby lobby, int errorCode, IJoinRoomTicket joinRoomTicket, bool matchMaking, byte[] payload, int payloadSize, object context) { this.joinRoomTicket = joinRoomTicket; Print("Ans_GetTicketToJoinRoomAuto " + Code(errorCode) + " matchMaking " + matchMaking); }
		/// <summary>
		/// The create answer carries a join ticket, which LobbyRun's JoinRoom then uses to enter
		/// the new room.
		/// </summary>
		public void Ans_CreateRoom(ILobby lobby, int errorCode, IJoinRoomTicket joinRoomTicket, byte[] payload, int payloadSize, object context) { this.joinRoomTicket = joinRoomTicket; Print("Ans_CreateRoom " + Code(errorCode)); }
		public void Ans_JoinRoom(ILobby lobby, int errorCode, IRoom room, IRoomUserList userlist, byte[] payload, int payloadSize, object context) { RoomJoined("Ans_JoinRoom", errorCode, room, userlist); }
		public void Ans_RestoreRoom(ILobby lobby, int errorCode, IRoom room, IRoomUserList userlist, byte[] payload, int payloadSize, object context) { RoomJoined("Ans_RestoreRoom", errorCode, room, userlist); }
		public void OnDisconnected(ILobby lobby) { Print("OnDisconnected (lobby)"); }
		/// <summary>
		/// The reason goes through Code, so 0 prints "ok".
		/// </summary>
		public void OnKicked(ILobby lobby, int reason, byte[] payload, int payloadSize) { Print("OnKicked (lobby) " + Code(reason)); }
		public void OnNotice(ILobby lobby, string noticeMsg) { Print("OnNotice (lobby) \"" + noticeMsg + "\""); }
		public void OnAddRoomInfo(ILobby lobby, int errorCode, uint listId, uint position, IRoomInfo roomInfo, byte[] payload, int payloadSize) { Print("OnAddRoomInfo list " + listId + " at " + position + " " + Room(roomInfo)); }
		public void OnUpdateRoomInfo(ILobby lobby, int errorCode, uint listId, uint position, IRoomInfo roomInfo, byte[] payload, int payloadSize) { Print("OnUpdateRoomInfo list " + listId + " at " + position + " " + Room(roomInfo)); }
		public void OnRemoveRoomInfo(ILobby lobby, int errorCode, uint listId, IRoomInfo roomInfo, byte[] payload, int payloadSize) { Print("OnRemoveRoomInfo list " + listId + " " + Room(roomInfo)); }
		public void OnAddLobbyUser(ILobby lobby, int errorCode, uint listId, uint position, ILobbyUser lobbyUser, byte[] payload, int payloadSize) { Print("OnAddLobbyUser list " + listId + " at " + position + " " + User(lobbyUser)); }
		public void OnUpdateLobbyUser(ILobby lobby, int errorCode, uint listId, uint position, ILobbyUser lobbyUser, byte[] payload, int payloadSize) { Print("OnUpdateLobbyUser list " + listId + " at " + position + " " + User(lobbyUser)); }
		public void OnRemoveLobbyUser(ILobby lobby, int errorCode, uint listId, ILobbyUser lobbyUser, byte[] payload, int payloadSize) { Print("OnRemoveLobbyUser list " + listId + " " + User(lobbyUser)); }

		/// <summary>
		/// When a room comes back, it and its user list are stored, this object becomes the room's
		/// callback, and every user is listed; the user list is read without a null check in that
		/// case.
		/// </summary>
		void RoomJoined(string answer, int errorCode, IRoom room, IRoomUserList userlist)
		{
			Print(answer + " " + Code(errorCode) + (room == null ? "" : " room " + room.GetRoomNo() + " \"" + room.GetRoomTitle() + "\" max " + room.GetMaxUsers()));
			if (room != null) {
				this.room = room;
				roomUsers = userlist;
				room.SetCallback(this);
				for (int i = 0; i < userlist.GetCount(); ++i) {
					Console.WriteLine(name_ + ":   room user " + User(userlist.At(i)));
				}
			}
		}

		// IRoomCallback

		public void OnReceiveFromRoom(IRoom room, byte[] payload, int payloadSize) { Print("OnReceiveFromRoom" + Text(payload, payloadSize)); }
		public void OnReceiveFromUser(IRoom room, IRoomUser sender, byte[] payload, int payloadSize) { Print("OnReceiveFromUser (room) from " + User(sender) + Text(payload, payloadSize)); }
		public void Ans_LeaveRoom(IRoom room, int errorCode, byte[] payload, int payloadSize, object context) { Print("Ans_LeaveRoom " + Code(errorCode)); }
		public void Ans_GetRoomUserList(IRoom room, int errorCode, IRoomUserList roomUserList, byte[] payload, int payloadSize, object context) { Print("Ans_GetRoomUserList " + Code(errorCode)); }
		public void Ans_SetRoomProperty(IRoom room, int errorCode, byte[] payload, int payloadSize, object context) { Print("Ans_SetRoomProperty " + Code(errorCode)); }
		public void Ans_SetRoomPassword(IRoom room, int errorCode, byte[] payload, int payloadSize, object context) { Print("Ans_SetRoomPassword " + Code(errorCode)); }
		/// <summary>
		/// Only the restore ticket is kept, for the "restoreroom" step; room and roomUsers keep
		/// their old values.
		/// </summary>
		public void OnDisconnected(IRoom room, IRestoreRoomTicket restoreRoomTicket) { this.restoreRoomTicket = restoreRoomTicket; Print("OnDisconnected (room " + room.GetRoomNo() + "), restore ticket kept"); }
		public void OnKicked(IRoom room, int reason, byte[] payload, int payloadSize) { Print("OnKicked (room " + room.GetRoomNo() + ") " + Code(reason)); }
		public void OnJoinRoomUser(IRoom room, IRoomUser roomUser, byte[] payload, int payloadSize) { Print("OnJoinRoomUser " + User(roomUser)); }
		public void OnLeaveRoomUser(IRoom room, IRoomUser roomUser, byte[] payload, int payloadSize) { Print("OnLeaveRoomUser " + User(roomUser)); }
		public void OnUpdateRoomProperty(IRoom room) { Print("OnUpdateRoomProperty \"" + room.GetRoomTitle() + "\" " + room.GetGameState()); }
		public void OnNotice(IRoom room, string noticeMsg) { Print("OnNotice (room) \"" + noticeMsg + "\""); }
		/// <summary>
		/// Prints each pair as key:value separated by commas, e.g. entries 5→0 and 9→2 give "5:0,
		/// 9:2".
		/// </summary>
		public void OnNofifyNetworkStatus(IRoom room, Dictionary<ulong, int> networkStatusList) { Print("OnNofifyNetworkStatus " + string.Join(", ", networkStatusList.Select(p => p.Key + ":" + p.Value))); }
	}
}
