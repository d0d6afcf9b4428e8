// The lobby server part of the XPN host stand-in: lobbies and users from its settings, and the
// sessions of the users who joined, all in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DRADAVIO.Client;
using DRADAVIO.Client._XRPCArgs;

namespace Servers
{
	public sealed partial class XpnHost
	{
		sealed class LobbyRow
		{
			public uint lobbyId;
			public string name;
			public uint lobbyType;
			public long gameNo;
			public long channelGroupId;
		}

		sealed class UserRow
		{
			public ulong usn;
			public string ticket;
			public string id;
			public string nick;
			public byte age;
			public byte gender;
			public string avatarId;
		}

		/// <summary>
		/// A user in a lobby. firstJoin orders the lobby's users and is kept when the same user
		/// joins the same lobby again.
		/// </summary>
		sealed class LobbySession
		{
			public Conn conn;
			public UserRow user;
			public uint lobbyId;
			public long join;
			public long firstJoin;
			public int alives;
			public Dictionary<uint, View> roomViews = new Dictionary<uint, View>();
			public Dictionary<uint, View> userViews = new Dictionary<uint, View>();
		}

		readonly Dictionary<uint, LobbyRow> lobbies_ = new Dictionary<uint, LobbyRow>();
		readonly Dictionary<ulong, UserRow> users_ = new Dictionary<ulong, UserRow>();
		readonly List<LobbySession> sessions_ = new List<LobbySession>();
		long joins_;

		public void AddLobby(uint lobbyId, string name, uint lobbyType, long gameNo, long channelGroupId)
		{
			lock (lock_) {
				lobbies_[lobbyId] = new LobbyRow { lobbyId = lobbyId, name = name, lobbyType = lobbyType, gameNo = gameNo, channelGroupId = channelGroupId };
			}
		}

		/// <summary>
		/// A user who may join with the ticket given (its UTF-8 bytes).
		/// </summary>
		public void AddUser(ulong usn, string ticket, string id, string nick, byte age, byte gender, string avatarId)
		{
			lock (lock_) {
				users_[usn] = new UserRow { usn = usn, ticket = ticket, id = id, nick = nick, age = age, gender = gender, avatarId = avatarId };
			}
		}

		public void Notice(uint lobbyId, string noticeMsg)
		{
			lock (lock_) {
				foreach (LobbySession session in sessions_.Where(s => s.lobbyId == lobbyId)) {
					Push(session.conn, "XL_OnNotice", new ReqArg_XL_OnNotice_1 { noticeMsg = noticeMsg });
				}
			}
		}

		/// <summary>
		/// Keep-alives received from the user's lobby session, or -1 with no session.
		/// </summary>
		public int Alives(ulong usn)
		{
			lock (lock_) {
				LobbySession session = sessions_.FirstOrDefault(s => s.user.usn == usn);
				return session == null ? -1 : session.alives;
			}
		}

		void RegisterLobby()
		{
			On<ReqArg_XL_JoinLobbyTicket_1>("XL_JoinLobbyTicket", (conn, arg) => Join(conn, arg, false));
			On<ReqArg_XL_JoinLobbyTicket_1>("XL_RestoreLobbyTicket", (conn, arg) => Join(conn, arg, true));
			On<ReqArg_XL_Alive_1>("XL_Alive", (conn, arg) => {
				AnsArg_XL_Alive_1 ans = new AnsArg_XL_Alive_1();
				if (conn.session == null) {
					ans.errCode = ErrorCode.DRADAVIO_LE_CANNOT_FIND_USER;
				} else {
					conn.session.alives++;
				}
				return ans;
			});
			On<ReqArg_XL_SendToLobby_1>("XL_SendToLobby", (conn, arg) => {
				foreach (LobbySession other in Members(conn).Where(s => s != conn.session)) {
					Push(other.conn, "XL_OnReceiveFromLobby", arg);
				}
				return null;
			});
			On<ReqArg_XL_SendToLobbyUser_1>("XL_SendToLobbyUser", (conn, arg) => {
				foreach (LobbySession other in Members(conn).Where(s => s.user.usn == arg.usn)) {
					ReqArg_XL_OnLobbyUser_1 push = UserArg(0, 0, conn.session.user);
					push.contentData.AddRange(arg.contentData);
					Push(other.conn, "XL_OnReceiveFromUser", push);
				}
				return null;
			});
			On<ReqArg_XL_InviteToOtherLobbyUser_1>("XL_InviteToOtherLobbyUser", Invite);
			On<ReqArg_XL_SendToLobby_1>("XL_LeaveLobby", (conn, arg) => {
				AnsArg_XL_LeaveLobby_1 ans = new AnsArg_XL_LeaveLobby_1();
				if (conn.session == null) {
					ans.errCode = ErrorCode.DRADAVIO_LE_CANNOT_FIND_USER;
				} else {
					ans.contentData.AddRange(arg.contentData);
					RemoveSession(conn.session);
				}
				return ans;
			});
			On<ReqArg_XL_RealtimeRoomInfoList_1>("XL_GetRoomInfoList", (conn, arg) => RoomInfoList(conn, arg, false));
			On<ReqArg_XL_RealtimeRoomInfoList_1>("XL_RealtimeRoomInfoList", (conn, arg) => RoomInfoList(conn, arg, true));
			On<ReqArg_XL_RealtimeRoomInfoList_1>("XL_GetLobbyUserList", (conn, arg) => LobbyUserList(conn, arg, false));
			On<ReqArg_XL_RealtimeRoomInfoList_1>("XL_RealtimeLobbyUserList", (conn, arg) => LobbyUserList(conn, arg, true));
			On<ReqArg_XL_ReleaseRoomInfoList_1>("XL_ReleaseRoomInfoList", (conn, arg) => {
				if (conn.session != null) {
					conn.session.roomViews.Remove(arg.viewId);
				}
				return null;
			});
			On<ReqArg_XL_ReleaseRoomInfoList_1>("XL_ReleaseLobbyUserList", (conn, arg) => {
				if (conn.session != null) {
					conn.session.userViews.Remove(arg.viewId);
				}
				return null;
			});
		}

		IEnumerable<LobbySession> Members(Conn conn)
		{
			return conn.session == null ? Enumerable.Empty<LobbySession>() : sessions_.Where(s => s.lobbyId == conn.session.lobbyId).ToList();
		}

		/// <summary>
		/// A join or restore by ticket. The same user in a session elsewhere is kicked from it.
		/// </summary>
		XRPC.IMessage Join(Conn conn, ReqArg_XL_JoinLobbyTicket_1 arg, bool restore)
		{
			AnsArg_XL_JoinLobbyTicket_1 ans = new AnsArg_XL_JoinLobbyTicket_1();
			UserRow user;
			LobbyRow lobby;
			if (!users_.TryGetValue(arg.usn, out user) || Encoding.UTF8.GetString(arg.ticket.ToArray()) != user.ticket) {
				ans.errCode = ErrorCode.DRADAVIO_LE_INVALID_TICKET;
				return ans;
			}
			if (!lobbies_.TryGetValue(arg.lobbyId, out lobby)) {
				ans.errCode = ErrorCode.DRADAVIO_LE_LOBBYID_MISMATCH;
				return ans;
			}
			LobbySession session = new LobbySession { conn = conn, user = user, lobbyId = arg.lobbyId, join = ++joins_ };
			session.firstJoin = session.join;
			foreach (LobbySession old in sessions_.Where(s => s.user.usn == arg.usn).ToList()) {
				if (old.lobbyId == arg.lobbyId) {
					session.firstJoin = old.firstJoin;
				}
				old.conn.session = null;
				sessions_.Remove(old);
				AnsArg_XL_LeaveLobby_1 kicked = new AnsArg_XL_LeaveLobby_1();
				kicked.errCode = restore ? ErrorCode.DRADAVIO_LE_RESTORED_BY_OTHERUSER : ErrorCode.DRADAVIO_LE_JOINED_BY_OTHERUSER;
				Push(old.conn, "XL_OnKicked", kicked);
				if (old.lobbyId != arg.lobbyId) {
					RefreshViews(old.lobbyId);
				}
			}
			if (conn.session != null) {
				RemoveSession(conn.session);
			}
			conn.session = session;
			sessions_.Add(session);

			ans.usn = user.usn;
			ans.userId = user.id;
			ans.nick = user.nick;
			ans.age = user.age;
			ans.gender = user.gender;
			ans.avatarId = user.avatarId;
			ans.lobbyName = lobby.name;
			ans.contentData.AddRange(arg.contentData);
			if (restore) {
				RestoreRooms(user.usn, ans);
			}
			RefreshViews(arg.lobbyId);
			return ans;
		}

		void RemoveSession(LobbySession session)
		{
			session.conn.session = null;
			sessions_.Remove(session);
			RefreshViews(session.lobbyId);
		}

		XRPC.IMessage Invite(Conn conn, ReqArg_XL_InviteToOtherLobbyUser_1 arg)
		{
			if (conn.session == null) {
				return null;
			}
			LobbyRow lobby = lobbies_[conn.session.lobbyId];
			UserRow user = conn.session.user;
			RoomRow room = rooms_.FirstOrDefault(r => r.lobbyId == lobby.lobbyId && r.roomNo == arg.roomNo) ?? new RoomRow { roomNo = arg.roomNo };
			ReqArg_XL_OnInvite_1 push = new ReqArg_XL_OnInvite_1 {
				usn = user.usn, userId = user.id, nick = user.nick, age = user.age, gender = user.gender, avatarId = user.avatarId,
				lobbyId = lobby.lobbyId, lobbyType = lobby.lobbyType, gameNo = lobby.gameNo, channelGroupId = lobby.channelGroupId,
				roomId = room.roomId, roomNo = room.roomNo, title = room.title, hasPassword = room.password != "", curUsers = (uint)room.members.Count,
				curMales = room.Count(0), curFemales = room.Count(2), maxUsers = room.maxUsers, roomState = (uint)room.roomState,
				gameState = (uint)room.gameState, creationTime = room.creationTime, roomPassword = room.password };
			push.contentData.AddRange(arg.contentData);
			foreach (LobbySession other in sessions_.Where(s => s.lobbyId == arg.lobbyId && s.user.usn == arg.usn)) {
				Push(other.conn, "XL_OnInvite", push);
			}
			return null;
		}

		static ReqArg_XL_OnLobbyUser_1 UserArg(uint viewId, uint position, UserRow user)
		{
			return new ReqArg_XL_OnLobbyUser_1 { viewId = viewId, position = position, usn = user.usn, userId = user.id, nick = user.nick, age = user.age, gender = user.gender, avatarId = user.avatarId };
		}

		static bool Match(ReqArg_XL_RealtimeRoomInfoList_1 arg, Func<uint, bool?> condition, Func<uint, long> value)
		{
			for (int i = 0; i < arg.filterList.Count; ++i) {
				byte mode = i < arg.compareModeList.Count ? arg.compareModeList[i] : (byte)0;
				long expected = i < arg.compareValueList.Count ? arg.compareValueList[i] : 0;
				bool? holds = condition(arg.filterList[i]);
				if (holds == null) {
					if (!Compare(value(arg.filterList[i]), mode, expected)) {
						return false;
					}
				} else if (mode == 0 ? !holds.Value : !Compare(holds.Value ? 1 : 0, mode, expected)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The lobby's users as a list shows them: filtered (age compared with the value; male,
		/// female and session kinds as conditions), ordered by join time.
		/// </summary>
		List<Tuple<ulong, string, object>> Users(uint lobbyId, ReqArg_XL_RealtimeRoomInfoList_1 arg)
		{
			IEnumerable<LobbySession> users = sessions_.Where(s => s.lobbyId == lobbyId && Match(arg,
				flag => flag == (uint)LobbyUserFilter.LUF_AGE ? (bool?)null : flag == (uint)LobbyUserFilter.LUF_MALE ? s.user.gender == 0
					: flag == (uint)LobbyUserFilter.LUF_FEMALE ? s.user.gender == 2 : flag != (uint)LobbyUserFilter.LUF_VIRTUALSESSION,
				flag => s.user.age));
			users = arg.sortFlag == (uint)LobbyUserSort.LUS_JOINTIME_DESCEND ? users.OrderByDescending(s => s.firstJoin) : users.OrderBy(s => s.firstJoin);
			return Window(users, arg).Select(s => Tuple.Create(s.user.usn, s.join.ToString(), (object)s.user)).ToList();
		}

		XRPC.IMessage LobbyUserList(Conn conn, ReqArg_XL_RealtimeRoomInfoList_1 arg, bool realtime)
		{
			AnsArg_XL_GetLobbyUserList_1 ans = new AnsArg_XL_GetLobbyUserList_1();
			if (conn.session == null) {
				ans.errCode = ErrorCode.DRADAVIO_LE_CANNOT_FIND_USER;
				return ans;
			}
			ans.userViewId = arg.viewId;
			ans.fromIndex = arg.fromIndex;
			List<Tuple<ulong, string, object>> users = Users(conn.session.lobbyId, arg);
			foreach (UserRow user in users.Select(e => (UserRow)e.Item3)) {
				ans.usnList.Add(user.usn);
				ans.userIdList.Add(user.id);
				ans.nickList.Add(user.nick);
				ans.ageList.Add(user.age);
				ans.genderList.Add(user.gender);
				ans.avatarIdList.Add(user.avatarId);
			}
			if (realtime) {
				View view = new View { arg = arg };
				Diff(view, users, (kind, position, entity) => { });
				conn.session.userViews[arg.viewId] = view;
			}
			return ans;
		}

		XRPC.IMessage RoomInfoList(Conn conn, ReqArg_XL_RealtimeRoomInfoList_1 arg, bool realtime)
		{
			AnsArg_XL_GetRoomInfoList_1 ans = new AnsArg_XL_GetRoomInfoList_1();
			if (conn.session == null) {
				ans.errCode = ErrorCode.DRADAVIO_LE_CANNOT_FIND_USER;
				return ans;
			}
			ans.roomViewId = arg.viewId;
			ans.fromIndex = arg.fromIndex;
			List<Tuple<ulong, string, object>> rooms = Rooms(conn.session.lobbyId, arg);
			foreach (RoomRow room in rooms.Select(e => (RoomRow)e.Item3)) {
				ans.roomIdList.Add(room.roomId);
				ans.roomNoList.Add(room.roomNo);
				ans.titleList.Add(room.title);
				ans.hasPasswordList.Add(room.password != "");
				ans.curUsersList.Add((uint)room.members.Count);
				ans.curMalesList.Add(room.Count(0));
				ans.curFemalesList.Add(room.Count(2));
				ans.maxUsersList.Add(room.maxUsers);
				ans.roomStateList.Add((uint)room.roomState);
				ans.gameStateList.Add((uint)room.gameState);
				ans.creationTimeList.Add(room.creationTime);
			}
			if (realtime) {
				View view = new View { arg = arg };
				Diff(view, rooms, (kind, position, entity) => { });
				conn.session.roomViews[arg.viewId] = view;
			}
			return ans;
		}

		/// <summary>
		/// Pushes the changes of every realtime list in the lobby.
		/// </summary>
		void RefreshViews(uint lobbyId)
		{
			foreach (LobbySession session in sessions_.Where(s => s.lobbyId == lobbyId).ToList()) {
				foreach (KeyValuePair<uint, View> view in session.userViews) {
					Diff(view.Value, Users(lobbyId, view.Value.arg), (kind, position, entity) =>
						Push(session.conn, "XL_On" + kind + "LobbyUser", UserArg(view.Key, position, (UserRow)entity)));
				}
				foreach (KeyValuePair<uint, View> view in session.roomViews) {
					Diff(view.Value, Rooms(lobbyId, view.Value.arg), (kind, position, entity) =>
						Push(session.conn, "XL_On" + kind + "RoomInfo", RoomArg(view.Key, position, (RoomRow)entity)));
				}
			}
		}
	}
}
