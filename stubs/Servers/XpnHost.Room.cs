// The room server part of the XPN host stand-in: the rooms of each lobby, in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DRADAVIO.Client;
using DRADAVIO.Client._XRPCArgs;

namespace Servers
{
	public sealed partial class XpnHost
	{
		sealed class RoomMember
		{
			public UserRow user;
			public Conn conn;
			public int alives;
		}

		sealed class RoomRow
		{
			public uint roomId;
			public uint roomNo;
			public uint lobbyId;
			public string title = "";
			public string password = "";
			public uint maxUsers;
			public ROOMSTATE roomState;
			public GAMESTATE gameState;
			public int creationTime;
			public List<RoomMember> members = new List<RoomMember>();

			public uint Count(byte gender) { return (uint)members.Count(m => m.user.gender == gender); }

			public string Snapshot()
			{
				return string.Join("|", title, password, maxUsers, roomState, gameState, members.Count, Count(0), Count(2));
			}
		}

		readonly List<RoomRow> rooms_ = new List<RoomRow>();
		/// <summary>
		/// Tickets handed out by the lobby part: to create a room (roomId 0) or to join one.
		/// </summary>
		readonly Dictionary<string, Tuple<ulong, uint, uint>> tickets_ = new Dictionary<string, Tuple<ulong, uint, uint>>();
		uint rooms_made_;
		readonly DateTime start_ = DateTime.Now;

		/// <summary>
		/// Sends a notice to the members of the lobby's room with that number.
		/// </summary>
		public void RoomNotice(uint lobbyId, uint roomNo, string noticeMsg)
		{
			lock (lock_) {
				foreach (RoomRow room in rooms_.Where(r => r.lobbyId == lobbyId && r.roomNo == roomNo)) {
					foreach (RoomMember member in room.members.Where(m => m.conn != null)) {
						Push(member.conn, "XR_OnNotice", new ReqArg_XL_OnNotice_1 { noticeMsg = noticeMsg });
					}
				}
			}
		}

		/// <summary>
		/// Puts the room's game in a state, tells its members and the lobby's room lists.
		/// </summary>
		public void SetGameState(uint lobbyId, uint roomNo, GAMESTATE gameState)
		{
			lock (lock_) {
				foreach (RoomRow room in rooms_.Where(r => r.lobbyId == lobbyId && r.roomNo == roomNo)) {
					room.gameState = gameState;
					foreach (RoomMember member in room.members.Where(m => m.conn != null)) {
						Push(member.conn, "XR_OnUpdateRoomProperty", new ReqArg_XR_OnUpdateRoomProperty_1 {
							title = room.title, maxUsers = room.maxUsers, roomState = (uint)room.roomState, gameState = (uint)room.gameState });
					}
					RefreshViews(lobbyId);
				}
			}
		}

		/// <summary>
		/// Kicks a user out of the lobby's room with that number.
		/// </summary>
		public void KickFromRoom(uint lobbyId, uint roomNo, ulong usn)
		{
			lock (lock_) {
				foreach (RoomRow room in rooms_.Where(r => r.lobbyId == lobbyId && r.roomNo == roomNo).ToList()) {
					foreach (RoomMember member in room.members.Where(m => m.user.usn == usn).ToList()) {
						if (member.conn != null) {
							Push(member.conn, "XR_OnKicked", new AnsArg_XL_LeaveLobby_1 { errCode = ErrorCode.DRADAVIO_RE_NO_AUTHORIZATION });
							member.conn.room = null;
						}
						RemoveMember(room, member);
					}
				}
			}
		}

		/// <summary>
		/// Closes the user's room connections, as a dropped line would; the user stays a member.
		/// </summary>
		public void DropFromRooms(ulong usn)
		{
			lock (lock_) {
				foreach (RoomMember member in rooms_.SelectMany(r => r.members).Where(m => m.user.usn == usn && m.conn != null)) {
					member.conn.client.Client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
				}
			}
		}

		/// <summary>
		/// Keep-alives received from the user's room connections.
		/// </summary>
		public int RoomAlives(ulong usn)
		{
			lock (lock_) {
				return rooms_.SelectMany(r => r.members).Where(m => m.user.usn == usn).Sum(m => m.alives);
			}
		}

		void RegisterRoom()
		{
			On<ReqArg_XL_SendToLobby_1>("XL_GetTicketToCreateRoom", (conn, arg) => {
				AnsArg_XL_GetTicketToJoinRoom_1 ans = new AnsArg_XL_GetTicketToJoinRoom_1();
				if (conn.session == null) {
					ans.errCode = ErrorCode.DRADAVIO_LE_CANNOT_FIND_USER;
					return ans;
				}
				Ticket(ans, conn.session.user.usn, conn.session.lobbyId, null);
				ans.contentData.AddRange(arg.contentData);
				return ans;
			});
			On<ReqArg_XL_GetTicketToJoinRoom_1>("XL_GetTicketToJoinRoom", (conn, arg) => {
				AnsArg_XL_GetTicketToJoinRoom_1 ans = new AnsArg_XL_GetTicketToJoinRoom_1();
				RoomRow room = conn.session == null ? null : rooms_.FirstOrDefault(r => r.lobbyId == conn.session.lobbyId && r.roomNo == arg.roomNo);
				if (room == null) {
					ans.errCode = ErrorCode.DRADAVIO_LE_CANNOT_FIND_ROOM;
					return ans;
				}
				Ticket(ans, conn.session.user.usn, room.lobbyId, room);
				ans.contentData.AddRange(arg.contentData);
				return ans;
			});
			On<ReqArg_XL_GetTicketToJoinRoomAuto_1>("XL_GetTicketToJoinRoomAuto", (conn, arg) => {
				AnsArg_XL_GetTicketToJoinRoom_1 ans = new AnsArg_XL_GetTicketToJoinRoom_1();
				ReqArg_XL_RealtimeRoomInfoList_1 filters = new ReqArg_XL_RealtimeRoomInfoList_1 { count = uint.MaxValue >> 1 };
				filters.filterList.AddRange(arg.filterList);
				filters.compareModeList.AddRange(arg.compareModeList);
				filters.compareValueList.AddRange(arg.compareValueList);
				RoomRow room = conn.session == null ? null : Rooms(conn.session.lobbyId, filters).Select(e => (RoomRow)e.Item3)
					.FirstOrDefault(r => r.roomState == ROOMSTATE.RS_OPEN && r.members.Count < r.maxUsers);
				if (room == null) {
					ans.errCode = ErrorCode.DRADAVIO_LE_JOINROOMAUTO_FAILED;
					return ans;
				}
				Ticket(ans, conn.session.user.usn, room.lobbyId, room);
				ans.contentData.AddRange(arg.contentData);
				return ans;
			});
			On<ReqArg_XR_CreateRoom_1>("XR_CreateRoom", (conn, arg) => {
				AnsArg_XL_GetTicketToJoinRoom_1 ans = new AnsArg_XL_GetTicketToJoinRoom_1();
				Tuple<ulong, uint, uint> ticket;
				if (!tickets_.TryGetValue(arg.ticket, out ticket) || ticket.Item1 != arg.usn || ticket.Item3 != 0) {
					ans.errCode = ErrorCode.DRADAVIO_LE_INVALID_TICKET;
					return ans;
				}
				tickets_.Remove(arg.ticket);
				RoomRow room = new RoomRow {
					roomId = ++rooms_made_, lobbyId = ticket.Item2, title = arg.title, password = arg.password, maxUsers = arg.maxUsers,
					roomState = ROOMSTATE.RS_OPEN, gameState = GAMESTATE.GS_STANDBY, creationTime = (int)(DateTime.Now - start_).TotalSeconds };
				room.roomNo = 1 + rooms_.Where(r => r.lobbyId == room.lobbyId).Select(r => r.roomNo).DefaultIfEmpty(0u).Max();
				rooms_.Add(room);
				Ticket(ans, arg.usn, room.lobbyId, room);
				ans.contentData.AddRange(arg.contentData);
				RefreshViews(room.lobbyId);
				return ans;
			});
			On<ReqArg_XR_JoinRoom_1>("XR_JoinRoom", (conn, arg) => JoinRoom(conn, arg, false));
			On<ReqArg_XR_JoinRoom_1>("XR_RestoreRoom", (conn, arg) => JoinRoom(conn, arg, true));
			On<ReqArg_XL_Alive_1>("XR_Alive", (conn, arg) => {
				if (conn.room == null) {
					return new AnsArg_XL_Alive_1 { errCode = ErrorCode.DRADAVIO_RE_CANNOT_FIND_USER };
				}
				conn.room.members.First(m => m.conn == conn).alives++;
				return new AnsArg_XL_Alive_1();
			});
			On<ReqArg_XL_SendToLobby_1>("XR_SendRoom", (conn, arg) => {
				if (conn.room != null) {
					RoomMember sender = conn.room.members.First(m => m.conn == conn);
					foreach (RoomMember member in conn.room.members.Where(m => m.conn != null && m != sender)) {
						ReqArg_XL_SendToLobbyUser_1 push = new ReqArg_XL_SendToLobbyUser_1 { usn = sender.user.usn };
						push.contentData.AddRange(arg.contentData);
						Push(member.conn, "XR_OnReceiveFromRoom", push);
					}
				}
				return null;
			});
			On<ReqArg_XL_SendToLobby_1>("XR_LeaveRoom", (conn, arg) => {
				AnsArg_XL_LeaveLobby_1 ans = new AnsArg_XL_LeaveLobby_1();
				if (conn.room == null) {
					ans.errCode = ErrorCode.DRADAVIO_RE_CANNOT_FIND_USER;
					return ans;
				}
				RoomRow room = conn.room;
				conn.room = null;
				RemoveMember(room, room.members.First(m => m.conn == conn));
				ans.contentData.AddRange(arg.contentData);
				return ans;
			});
		}

		void Ticket(AnsArg_XL_GetTicketToJoinRoom_1 ans, ulong usn, uint lobbyId, RoomRow room)
		{
			ans.ticket = Guid.NewGuid().ToString("N");
			ans.xpnAddr = XpnAddress();
			if (room != null) {
				ans.roomId = room.roomId;
				ans.roomNo = room.roomNo;
			}
			tickets_[ans.ticket] = Tuple.Create(usn, lobbyId, ans.roomId);
		}

		ReqArg_XR_OnRoomUser_1 RoomUserArg(RoomMember member)
		{
			UserRow user = member.user;
			return new ReqArg_XR_OnRoomUser_1 { usn = user.usn, userId = user.id, nick = user.nick, age = user.age, gender = user.gender,
				xpnId = member.conn == null ? 0 : member.conn.xpnId, avatarId = user.avatarId };
		}

		/// <summary>
		/// A join with a ticket and the password, or a restore by a user who is still a member.
		/// </summary>
		XRPC.IMessage JoinRoom(Conn conn, ReqArg_XR_JoinRoom_1 arg, bool restore)
		{
			AnsArg_XR_JoinRoom_1 ans = new AnsArg_XR_JoinRoom_1();
			RoomRow room = rooms_.FirstOrDefault(r => r.roomId == arg.roomId);
			Tuple<ulong, uint, uint> ticket;
			RoomMember member = room == null ? null : room.members.FirstOrDefault(m => m.user.usn == arg.usn);
			if (room == null) {
				ans.errCode = ErrorCode.DRADAVIO_RE_CANNOT_FIND_ROOM;
			} else if (restore ? member == null : !tickets_.TryGetValue(arg.ticket, out ticket) || ticket.Item1 != arg.usn || ticket.Item3 != arg.roomId) {
				ans.errCode = restore ? ErrorCode.DRADAVIO_RE_CANNOT_FIND_USER : ErrorCode.DRADAVIO_RE_INVALID_USERTOKEN;
			} else if (!restore && room.password != arg.password) {
				ans.errCode = ErrorCode.DRADAVIO_RE_INVALID_ROOMPASSWORD;
			} else if (!restore && member == null && room.members.Count >= room.maxUsers) {
				ans.errCode = ErrorCode.DRADAVIO_RE_NO_AVAILABLE_USERSLOT;
			}
			if (ans.errCode != 0) {
				return ans;
			}
			if (!restore) {
				tickets_.Remove(arg.ticket);
			}
			if (member == null) {
				member = new RoomMember { user = users_[arg.usn] };
				room.members.Add(member);
			} else if (member.conn != null) {
				member.conn.room = null;
			}
			member.conn = conn;
			conn.room = room;

			ans.roomId = room.roomId;
			ans.roomNo = room.roomNo;
			ans.title = room.title;
			ans.maxUsers = room.maxUsers;
			ans.roomState = (uint)room.roomState;
			ans.gameState = (uint)room.gameState;
			foreach (RoomMember m in room.members) {
				ReqArg_XR_OnRoomUser_1 user = RoomUserArg(m);
				ans.usnList.Add(user.usn);
				ans.userIdList.Add(user.userId);
				ans.nickList.Add(user.nick);
				ans.ageList.Add(user.age);
				ans.genderList.Add(user.gender);
				ans.xpnIdList.Add(user.xpnId);
				ans.p2pXpnIdList.Add(user.p2pXpnId);
				ans.avatarIdList.Add(user.avatarId);
			}
			ans.contentData.AddRange(arg.contentData);
			// The answer goes out when this returns; what the others see follows it.
			ThreadPool.QueueUserWorkItem(state => {
				lock (lock_) {
					foreach (RoomMember other in room.members.Where(m => m.conn != null && m != member && !restore)) {
						ReqArg_XR_OnRoomUser_1 push = RoomUserArg(member);
						push.contentData.AddRange(arg.contentData);
						Push(other.conn, "XR_OnJoinRoomUser", push);
					}
					NetworkStatus(room);
					RefreshViews(room.lobbyId);
				}
			});
			return ans;
		}

		void RemoveMember(RoomRow room, RoomMember member)
		{
			room.members.Remove(member);
			foreach (RoomMember other in room.members.Where(m => m.conn != null)) {
				Push(other.conn, "XR_OnLeaveRoomUser", RoomUserArg(member));
			}
			if (room.members.Count == 0) {
				rooms_.Remove(room);
			}
			NetworkStatus(room);
			RefreshViews(room.lobbyId);
		}

		/// <summary>
		/// Tells the room's connected members who is connected (0) and who has dropped (1).
		/// </summary>
		void NetworkStatus(RoomRow room)
		{
			ReqArg_XR_OnNotifyNetworkStatus_1 push = new ReqArg_XR_OnNotifyNetworkStatus_1();
			foreach (RoomMember member in room.members) {
				push.usnList.Add(member.user.usn);
				push.statusList.Add(member.conn == null ? 1 : 0);
			}
			foreach (RoomMember member in room.members.Where(m => m.conn != null)) {
				Push(member.conn, "XR_OnNotifyNetworkStatus", push);
			}
		}

		static ReqArg_XL_OnRoomInfo_1 RoomArg(uint viewId, uint position, RoomRow room)
		{
			return new ReqArg_XL_OnRoomInfo_1 {
				viewId = viewId, position = position, roomId = room.roomId, roomNo = room.roomNo, title = room.title,
				hasPassword = room.password != "", curUsers = (uint)room.members.Count, curMales = room.Count(0), curFemales = room.Count(2),
				maxUsers = room.maxUsers, roomState = (uint)room.roomState, gameState = (uint)room.gameState, creationTime = room.creationTime };
		}

		/// <summary>
		/// The lobby's rooms as a list shows them: filtered by their state, password and free
		/// places, ordered by number or creation time.
		/// </summary>
		List<Tuple<ulong, string, object>> Rooms(uint lobbyId, ReqArg_XL_RealtimeRoomInfoList_1 arg)
		{
			IEnumerable<RoomRow> rooms = rooms_.Where(r => r.lobbyId == lobbyId && Match(arg, flag => {
				switch ((RoomInfoFilter)flag) {
					case RoomInfoFilter.RIF_OPEN: return r.roomState == ROOMSTATE.RS_OPEN;
					case RoomInfoFilter.RIF_CLOSE: return r.roomState == ROOMSTATE.RS_CLOSE;
					case RoomInfoFilter.RIF_STANDBY: return r.gameState == GAMESTATE.GS_STANDBY;
					case RoomInfoFilter.RIF_RUNNING: return r.gameState == GAMESTATE.GS_RUNNING;
					case RoomInfoFilter.RIF_HASPASSWORD: return r.password != "";
					case RoomInfoFilter.RIF_NON_HASPASSWORD: return r.password == "";
					case RoomInfoFilter.RIF_AVAILABLETOJOIN: return r.roomState == ROOMSTATE.RS_OPEN && r.members.Count < r.maxUsers;
					default: return true;
				}
			}, flag => 0));
			switch ((RoomInfoSort)arg.sortFlag) {
				case RoomInfoSort.RIS_ROOMNO_DESCEND: rooms = rooms.OrderByDescending(r => r.roomNo); break;
				case RoomInfoSort.RIS_CREATETIME_ASCEND: rooms = rooms.OrderBy(r => r.creationTime).ThenBy(r => r.roomId); break;
				case RoomInfoSort.RIS_CREATETIME_DESCEND: rooms = rooms.OrderByDescending(r => r.creationTime).ThenByDescending(r => r.roomId); break;
				default: rooms = rooms.OrderBy(r => r.roomNo); break;
			}
			return Window(rooms, arg).Select(r => Tuple.Create((ulong)r.roomId, r.Snapshot(), (object)r)).ToList();
		}

		/// <summary>
		/// The rooms the user is still a member of, for the answer to a lobby restore.
		/// </summary>
		void RestoreRooms(ulong usn, AnsArg_XL_JoinLobbyTicket_1 ans)
		{
			foreach (RoomRow room in rooms_.Where(r => r.members.Any(m => m.user.usn == usn))) {
				ans.roomIdList.Add(room.roomId);
				ans.xpnAddrList.Add(XpnAddress());
				ans.sessionTypeList.Add(0);
			}
		}

		string XpnAddress()
		{
			return "XPN:/p=XTCP;ip=" + Address + ";port=" + Port;
		}
	}
}
