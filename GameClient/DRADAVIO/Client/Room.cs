/*
 * Keeps this client's membership in one room on a room server. Connect opens an XRPCConnector and,
 * once the connection is up, OnConnected makes the single saved call and hands its answer to the
 * caller's OnAnswered. After the caller passes that answer to Joined, the room's fields are filled
 * and each server push registered in RegisterRPC, registered together with Live, updates the user
 * list, title or network status and queues an EVT_ROOM_ event. Outgoing requests go through Call,
 * which refuses once released_ is set; Release, Leave, the disconnect path and the kick push all
 * end in that one-way flag.
 */
using System;
using System.Collections.Generic;
using DRADAVIO.Client._XRPCArgs;

namespace DRADAVIO.Client
{
	/// <summary>
	/// One room: a connection to the room server named by its ticket, through XRPCConnector. It
	/// keeps the room's users, reaches each of them through their XPN id, and queues EVT_ROOM_
	/// events on the event handler. A room outlives its lobby's connection; the lobby manager keeps
	/// it as an orphan room then.
	/// </summary>
	internal sealed class Room : IRoom
	{
		/// <summary>
		/// On a connection failure errorCode is DRADAVIO_CE_ROOM_CONNECT_FAIL and the message is
		/// result_ as it was passed in, not filled.
		/// </summary>
		public delegate void OnAnswered(int errorCode, XRPC.IMessage result);

		private Common.SingletonManager singletonInstance_;
		private EventHandler eventHandler_;
		private bool secure_;
		private Lobby lobby_;
		private LobbySessionId lobbySessionId_;
		/// <summary>
		/// This client's own user number, sent as the sender in Req_SendUser.
		/// </summary>
		private ulong myUsn_;
		/// <summary>
		/// Null until Connect runs; Call checks for that.
		/// </summary>
		private XRPCConnector connector_;
		private IRoomCallback callback_;
		private string xpnAddr_;
		/// <summary>
		/// The call's name, argument, result and OnAnswered are saved by Connect so OnConnected can
		/// make the call once connected.
		/// </summary>
		private string funcName_;
		private XRPC.IMessage arg_;
		private XRPC.IMessage result_;
		private OnAnswered answered_;

		private uint roomId_;
		private uint roomNo_;
		private string title_ = "";
		private uint maxUsers_;
		private GAMESTATE gameState_;
		private RoomUserList roomUserList_;
		/// <summary>
		/// Status per user number, replaced whole by each XR_OnNotifyNetworkStatus push and handed
		/// out only as copies.
		/// </summary>
		private Dictionary<ulong, int> networkStatus_ = new Dictionary<ulong, int>();
		/// <summary>
		/// Keep-alive interval in milliseconds, compared against the time since lastAlive_.
		/// </summary>
		private int aliveInterval_ = ObvoLin.KEEP_ALIVE_INTERVAL;
		private DateTime lastAlive_ = DateTime.Now;
		/// <summary>
		/// True from Joined until Release; Live returns it, and SendKeepAlive, OnDisconnected and
		/// Req_SendUser check it.
		/// </summary>
		private bool joined_;
		/// <summary>
		/// One-way once set; releaseReason_ keeps the reason so a connection that completes after
		/// Release can be closed with it.
		/// </summary>
		private bool released_;
		private int releaseReason_;

		public Room(Common.SingletonManager singletonInstance, EventHandler eventHandler, bool secure, Lobby lobby)
		{
			singletonInstance_ = singletonInstance;
			eventHandler_ = eventHandler;
			secure_ = secure;
			lobby_ = lobby;
			// Session id and own user number are copied here, so SetLobby changing lobby_ later
			// does not change them.
			lobbySessionId_ = lobby.GetLobbySessionId();
			myUsn_ = lobby.GetMyLobbyUser().GetUserNo();
		}

		/// <summary>
		/// Connects to the room server and makes one call there once connected: a create, a join
		/// or a restore. answered gets the call's error, or the connection's.
		/// </summary>
		public int Connect(string xpnAddr, string funcName, XRPC.IMessage arg, XRPC.IMessage result, OnAnswered answered)
		{
			xpnAddr_ = xpnAddr;
			funcName_ = funcName;
			arg_ = arg;
			result_ = result;
			answered_ = answered;
			// A new connector per Connect call; its three callbacks are set before ConnectXPNAddr
			// starts connecting.
			connector_ = new XRPCConnector(singletonInstance_, secure_);
			connector_.SetOnConnect(OnConnected);
			connector_.SetOnDisconnect(OnDisconnected);
			connector_.SetRegisterRPC(RegisterRPC);
			// Only a nonzero return from ConnectXPNAddr is reported here; OnConnected handles a
			// nonzero errorCode separately.
			if (connector_.ConnectXPNAddr(xpnAddr, null) != 0) {
				return ErrorCode.DRADAVIO_CE_ROOM_CONNECT_FAIL;
			}
			return ErrorCode.DRADAVIO_SUCCESS;
		}

		public void Release(int reason)
		{
			// A second Release keeps the first reason and does not disconnect again.
			if (released_) {
				return;
			}
			released_ = true;
			releaseReason_ = reason;
			// Clearing joined_ makes Live false, so pushes and keep-alives stop.
			joined_ = false;
			if (connector_ != null) {
				connector_.Disconnect(reason);
			}
		}

		public LobbySessionId GetLobbySessionId() { return lobbySessionId_; }
		public IRoomCallback GetCallback() { return callback_; }
		public IRoomUserList GetRoomUserList() { return roomUserList_; }
		public void SetLobby(Lobby lobby) { lobby_ = lobby; }

		/// <summary>
		/// Takes the room's state from the answer to a join or restore.
		/// </summary>
		public void Joined(AnsArg_XR_JoinRoom_1 ans)
		{
			roomId_ = ans.roomId;
			roomNo_ = ans.roomNo;
			title_ = ans.title;
			maxUsers_ = ans.maxUsers;
			gameState_ = (GAMESTATE)ans.gameState;
			// The user list is rebuilt from the answer, replacing any earlier one.
			roomUserList_ = new RoomUserList(ans.usnList, ans.userIdList, ans.nickList, ans.ageList, ans.genderList, ans.xpnIdList, ans.p2pXpnIdList, ans.avatarIdList);
			joined_ = true;
			// Restarting the clock makes the first XR_Alive go out one full interval after
			// joining.
			lastAlive_ = DateTime.Now;
		}

		public void SendKeepAlive(DateTime now)
		{
			// For example, with an interval of 5000 ms a tick 4999 ms after lastAlive_ returns
			// here, and one at 5000 ms sends.
			if (!joined_ || (now - lastAlive_).TotalMilliseconds < aliveInterval_) {
				return;
			}
			// lastAlive_ moves before any answer, so a slow or failed answer does not cause a
			// resend on the next tick; failures are only logged.
			lastAlive_ = now;
			Call("XR_Alive", new ReqArg_XL_Alive_1(), new AnsArg_XL_Alive_1(), (remote, result, errorCode, context) => {
				if (errorCode != 0 || ((AnsArg_XL_Alive_1)result).errCode != 0) {
					singletonInstance_.log_.DebugLog("[Room.SendKeepAlive] error " + errorCode + "/" + ((AnsArg_XL_Alive_1)result).errCode);
				}
			});
		}

		// connection

		private void OnConnected(int errorCode, object connectContext)
		{
			// A connection that completes after Release is closed at once with the stored reason,
			// and answered_ is not called.
			if (released_) {
				if (errorCode == 0) {
					connector_.Disconnect(releaseReason_);
				}
				return;
			}
			// On success the saved create, join or restore call is made and error is Call's return
			// value; an answer arriving after Release is dropped.
			int error = errorCode != 0 ? ErrorCode.DRADAVIO_CE_ROOM_CONNECT_FAIL : Call(funcName_, arg_, result_, (remote, result, code, context) => {
				if (!released_) {
					answered_(code, result);
				}
			});
			// A failed connection, or a nonzero return from Call, is reported through answered_
			// right away with result_ as it stands.
			if (error != 0) {
				answered_(error, result_);
			}
		}

		private void OnDisconnected(int errorCode)
		{
			// Only a joined, unreleased room reports the loss, so a disconnect before Joined
			// produces no event.
			if (released_ || !joined_) {
				return;
			}
			EVT_ROOM_ON_DISCONNECTED ev = new EVT_ROOM_ON_DISCONNECTED();
			// The ticket names this lobby, room id and address so the room can be restored later.
			ev.restoreRoomTicket = new RestoreRoomTicket(lobbySessionId_.lobbyId_, roomId_, xpnAddr_, 0);
			Queue(ev);
			// Leave ends in Release, so any later disconnect report returns early.
			Leave(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_DISCONNECTED);
		}

		/// <summary>
		/// Drops the room from its lobby, or from the lobby manager's orphan rooms, and releases it.
		/// </summary>
		private void Leave(int reason)
		{
			((RoomList)lobby_.GetMyRoomList()).RemoveRoom(this);
			// Removal is tried in both orphan collections whether or not either one holds the
			// room.
			LobbyManager lobbyManager = singletonInstance_.obvoLin_.GetLobbyManager() as LobbyManager;
			if (lobbyManager != null) {
				lobbyManager.RemoveOrphanRoom(this);
				lobbyManager.RemoveTempOrphanRoom(this);
			}
			Release(reason);
		}

		private bool Live() { return joined_; }

		private int Call(string funcName, XRPC.IMessage args, XRPC.IMessage result, XRPC.IRemote.AsyncRPCResultCallback answer)
		{
			// After Release every request fails here with DRADAVIO_CE_ROOM_NOT_CONNECTED without
			// reaching the connector.
			if (connector_ == null || released_) {
				return ErrorCode.DRADAVIO_CE_ROOM_NOT_CONNECTED;
			}
			// The first argument depends on secure_, using the same values as the direct call in
			// Req_SendUser.
			return connector_.Call(secure_ ? 4u : 0u, funcName, args, result, answer, ErrorCode.DRADAVIO_CE_ROOM_NOT_CONNECTED);
		}

		private void Queue(EVT_ROOM ev)
		{
			// Each event is stamped with this room before it is queued.
			ev.room = this;
			eventHandler_.QueueEvent(ev);
		}

		// functions the server and the other users push to

		private void RegisterRPC(XPN.IPeer peer)
		{
			connector_.Register<ReqArg_XL_SendToLobbyUser_1>("XR_OnReceiveFromRoom", Live, arg => {
				EVT_ROOM_ON_RECEIVED_FROMROOM ev = new EVT_ROOM_ON_RECEIVED_FROMROOM();
				// Size is taken from the same list, so it matches the copied array.
				ev.payload = arg.contentData.ToArray();
				ev.payloadSize = arg.contentData.Count;
				Queue(ev);
			});
			connector_.Register<ReqArg_XL_SendToLobbyUser_1>("XR_OnReceiveFromUser", Live, arg => {
				EVT_ROOM_ON_RECEIVED_FROMUSER ev = new EVT_ROOM_ON_RECEIVED_FROMUSER();
				ev.roomUser = roomUserList_.Find(arg.usn);
				ev.payload = arg.contentData.ToArray();
				ev.payloadSize = arg.contentData.Count;
				Queue(ev);
			});
			connector_.Register<ReqArg_XR_OnRoomUser_1>("XR_OnJoinRoomUser", Live, arg => {
				RoomUser roomUser = new RoomUser(arg.usn, arg.userId, arg.nick, arg.age, arg.gender, arg.xpnId, arg.p2pXpnId, arg.avatarId);
				// Removing first means a user who joins again is replaced rather than listed
				// twice, and goes to the end.
				roomUserList_.Remove(arg.usn);
				roomUserList_.Insert(roomUserList_.GetCount(), roomUser);
				EVT_ROOM_ON_JOINROOMUSER ev = new EVT_ROOM_ON_JOINROOMUSER();
				ev.roomUser = roomUser;
				ev.payload = arg.contentData.ToArray();
				ev.payloadSize = arg.contentData.Count;
				Queue(ev);
			});
			connector_.Register<ReqArg_XR_OnRoomUser_1>("XR_OnLeaveRoomUser", Live, arg => {
				EVT_ROOM_ON_LEAVEROOMUSER ev = new EVT_ROOM_ON_LEAVEROOMUSER();
				// If the user was not in the list, one is built from the push so the event still
				// has a user.
				ev.roomUser = roomUserList_.Remove(arg.usn) ?? new RoomUser(arg.usn, arg.userId, arg.nick, arg.age, arg.gender, arg.xpnId, arg.p2pXpnId, arg.avatarId);
				ev.payload = arg.contentData.ToArray();
				ev.payloadSize = arg.contentData.Count;
				Queue(ev);
			});
			connector_.Register<ReqArg_XR_OnUpdateRoomProperty_1>("XR_OnUpdateRoomProperty", Live, arg => {
				// Fields change before the event is queued; the event carries no values, so
				// handlers read them through the getters.
				title_ = arg.title;
				maxUsers_ = arg.maxUsers;
				gameState_ = (GAMESTATE)arg.gameState;
				Queue(new EVT_ROOM_ON_UPDATE_ROOMPROPERTY());
			});
			connector_.Register<ReqArg_XL_OnNotice_1>("XR_OnNotice", Live, arg => {
				EVT_ROOM_ON_NOTICE ev = new EVT_ROOM_ON_NOTICE();
				ev.noticeMsg = arg.noticeMsg;
				Queue(ev);
			});
			connector_.Register<AnsArg_XL_LeaveLobby_1>("XR_OnKicked", Live, arg => {
				EVT_ROOM_ON_KICKED ev = new EVT_ROOM_ON_KICKED();
				ev.errorCode = arg.errCode;
				ev.payload = arg.contentData.ToArray();
				ev.payloadSize = arg.contentData.Count;
				Queue(ev);
				// The kick event is queued before Leave releases the room.
				Leave(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_KICKED);
			});
			connector_.Register<ReqArg_XR_OnNotifyNetworkStatus_1>("XR_OnNotifyNetworkStatus", Live, arg => {
				// A fresh map each push, so users left out of it drop out; with lists of unequal
				// length extra entries are ignored, e.g. 3 user numbers and 2 statuses give 2
				// entries.
				networkStatus_ = new Dictionary<ulong, int>();
				for (int i = 0; i < arg.usnList.Count && i < arg.statusList.Count; ++i) {
					networkStatus_[arg.usnList[i]] = arg.statusList[i];
				}
				EVT_ROOM_ON_NOTIFY_NETWORKSTATUS ev = new EVT_ROOM_ON_NOTIFY_NETWORKSTATUS();
				ev.networkStatusList = new Dictionary<ulong, int>(networkStatus_);
				Queue(ev);
			});
		}

		// IRoom

		public uint GetRoomNo() { return roomNo_; }
		public string GetRoomTitle() { return title_; }
		public uint GetMaxUsers() { return maxUsers_; }
		public GAMESTATE GetGameState() { return gameState_; }
		public void SetCallback(IRoomCallback callback) { callback_ = callback; }
		public void SetAliveInterval(int msec) { aliveInterval_ = msec; }
		/// <summary>
		/// A copy, so callers cannot change the room's map.
		/// </summary>
		public Dictionary<ulong, int> GetNetworkStatus() { return new Dictionary<ulong, int>(networkStatus_); }

		public int Req_SendRoom(byte[] payload, int payloadSize)
		{
			ReqArg_XL_SendToLobby_1 arg = new ReqArg_XL_SendToLobby_1();
			DRADAVIOUtils.ArrayToList(payload, payloadSize, arg.contentData);
			// No result message and no callback: the return value only says whether the request
			// went out.
			return Call("XR_SendRoom", arg, null, null);
		}

		/// <summary>
		/// Calls the user directly through their XPN id; the room server routes the call.
		/// </summary>
		public int Req_SendUser(IRoomUser roomUser, byte[] payload, int payloadSize)
		{
			RoomUser user = roomUser as RoomUser;
			if (user == null || !joined_) {
				return ErrorCode.DRADAVIO_CE_INVALID_PARAM;
			}
			// The remote is looked up once per user and then kept on the RoomUser.
			if (user.GetRemote() == null) {
				user.SetRemote(connector_.GetRemotePlayer(user.GetRoomXpnId()));
			}
			ReqArg_XL_SendToLobbyUser_1 arg = new ReqArg_XL_SendToLobbyUser_1();
			arg.usn = myUsn_;
			DRADAVIOUtils.ArrayToList(payload, payloadSize, arg.contentData);
			// This bypasses Call and its released_ check; Release clears joined_, so the check
			// above still turns away a released room.
			if (!user.GetRemote().AsyncCall(secure_ ? 4u : 0u, null, null, null, "XR_OnReceiveFromUser", arg)) {
				return ErrorCode.DRADAVIO_CE_RPC_CALL_FAIL;
			}
			return ErrorCode.DRADAVIO_SUCCESS;
		}

		public int Req_LeaveRoom(byte[] payload, int payloadSize, object context)
		{
			ReqArg_XL_SendToLobby_1 arg = new ReqArg_XL_SendToLobby_1();
			DRADAVIOUtils.ArrayToList(payload, payloadSize, arg.contentData);
			return Call("XR_LeaveRoom", arg, new AnsArg_XL_LeaveLobby_1(), (remote, result, errorCode, ctx) => {
				AnsArg_XL_LeaveLobby_1 ans = (AnsArg_XL_LeaveLobby_1)result;
				EVT_ROOM_ANS_LEAVE_ROOM ev = new EVT_ROOM_ANS_LEAVE_ROOM();
				// A transport error takes precedence over the server's errCode.
				ev.errorCode = errorCode != 0 ? errorCode : ans.errCode;
				ev.payload = ans.contentData.ToArray();
				ev.payloadSize = ans.contentData.Count;
				ev.context = context;
				Queue(ev);
				// Only a successful leave releases the room; if a disconnect or kick already
				// released it, Leave is not run again.
				if (ev.errorCode == 0 && !released_) {
					Leave(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_LEAVE);
				}
			});
		}
	}
}
