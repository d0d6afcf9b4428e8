/*
 * Runs one lobby session. Join stores the join arguments and opens an XRPCConnector; OnConnected
 * sends the join or restore call, and OnJoinAnswer records the user, name, session id and restore
 * tickets before reporting through the joined callback. After that, Req_ methods send calls whose
 * answers become EVT_LOBBY_ events, while RegisterRPC hooks the pushes that keep the realtime
 * lists current. Room requests go through PreRoom: it opens a temporary Room, guards it with a
 * request timeout and, on a successful join, moves it into myRoomList_. The released_ and joined_
 * flags are checked in the callbacks, so most answers after Release are dropped.
 */
using System;
using System.Collections.Generic;
using DRADAVIO.Client._XRPCArgs;

namespace DRADAVIO.Client
{
	/// <summary>
	/// One lobby: a connection to the lobby server through XRPCConnector, the calls made to it over
	/// XRPC, and the functions the server pushes to. Results reach the game only as EVT_LOBBY_ events
	/// queued on the event handler; the lobby manager learns of joins, leaves, kicks and drops
	/// through the callbacks set on it.
	/// </summary>
	internal sealed class Lobby : ILobby
	{
		/// <summary>
		/// Handed back through OnLobbyJoined. Within this class only TICKET and RESTORE are set,
		/// and RESTORE selects the XL_RestoreLobbyTicket call.
		/// </summary>
		public enum JOINTYPE
		{
			ANONYMOUS,
			TICKET,
			RESTORE,
		}

		/// <summary>
		/// Each delegate gets back the context object given to its setter. Setting a callback again
		/// replaces the previous callback and its context.
		/// </summary>
		public delegate void OnLobbyJoined(Lobby lobby, JOINTYPE joinType, int errorCode, object context);
		public delegate void OnLobbyEvent(Lobby lobby, object context);

		private Common.SingletonManager singletonInstance_;
		private EventHandler eventHandler_;
		private bool secure_;
		/// <summary>
		/// Null until Join runs. Call and Release both check for null before using it.
		/// </summary>
		private XRPCConnector connector_;
		private ILobbyCallback callback_;

		private OnLobbyJoined onJoined_;
		private object onJoinedContext_;
		private OnLobbyEvent onLeaved_;
		private object onLeavedContext_;
		private OnLobbyEvent onKicked_;
		private object onKickedContext_;
		private OnLobbyEvent onDisconnected_;
		private object onDisconnectedContext_;

		private JOINTYPE joinType_;
		private uint lobbyId_;
		private string lobbyName_ = "";
		private LobbyUser myLobbyUser_;
		private LobbySessionId lobbySessionId_;
		/// <summary>
		/// Kept from Join until OnConnected, because the join call can only be sent once the
		/// connection is made.
		/// </summary>
		private ReqArg_XL_JoinLobbyTicket_1 joinArg_;
		/// <summary>
		/// Starts empty, so GetInContentDataSize returns 0 before a successful join.
		/// </summary>
		private byte[] inContentData_ = new byte[0];
		private RestoreRoomTicketList restoreRoomTicketList_;
		private RoomList myRoomList_ = new RoomList();
		/// <summary>
		/// myRoomList_ holds rooms that have been joined. preRoomList_ holds rooms whose create,
		/// join or restore call is still pending, until the answer or the timeout takes them out.
		/// </summary>
		private RoomList preRoomList_ = new RoomList();
		/// <summary>
		/// Keyed by the list id, which is the viewId the server uses. An entry is created by a
		/// successful realtime answer, changed by pushes and removed by the Req_Release calls.
		/// </summary>
		private Dictionary<uint, RoomInfoList> realtimeRoomInfoLists_ = new Dictionary<uint, RoomInfoList>();
		private Dictionary<uint, LobbyUserList> realtimeLobbyUserLists_ = new Dictionary<uint, LobbyUserList>();
		/// <summary>
		/// Milliseconds, because SendKeepAlive compares it with TotalMilliseconds.
		/// </summary>
		private int aliveInterval_ = ObvoLin.KEEP_ALIVE_INTERVAL;
		private DateTime lastAlive_ = DateTime.Now;
		/// <summary>
		/// joined_ is true from a successful join answer until a disconnect, kick, successful leave
		/// or Release. released_ only ever goes from false to true.
		/// </summary>
		private bool joined_;
		private bool released_;
		private int releaseReason_;

		public Lobby(Common.SingletonManager singletonInstance, EventHandler eventHandler, bool secure)
		{
			singletonInstance_ = singletonInstance;
			eventHandler_ = eventHandler;
			secure_ = secure;
		}

		public void SetOnJoined(OnLobbyJoined onJoined, object context) { onJoined_ = onJoined; onJoinedContext_ = context; }
		public void SetOnLeaved(OnLobbyEvent onLeaved, object context) { onLeaved_ = onLeaved; onLeavedContext_ = context; }
		public void SetOnKicked(OnLobbyEvent onKicked, object context) { onKicked_ = onKicked; onKickedContext_ = context; }
		public void SetOnDisconnected(OnLobbyEvent onDisconnected, object context) { onDisconnected_ = onDisconnected; onDisconnectedContext_ = context; }

		public int JoinLobbyTicket(string ip, uint port, uint lobbyId, ulong usn, byte[] ticket, int ticketSize, byte[] payload, int payloadSize)
		{
			return Join(JOINTYPE.TICKET, ip, port, lobbyId, usn, ticket, ticketSize, payload, payloadSize);
		}

		public int RestoreLobbyTicket(string ip, uint port, uint lobbyId, ulong usn, byte[] ticket, int ticketSize, byte[] payload, int payloadSize)
		{
			return Join(JOINTYPE.RESTORE, ip, port, lobbyId, usn, ticket, ticketSize, payload, payloadSize);
		}

		/// <summary>
		/// Starts the connection; the join call goes out once it is made, and its answer ends in
		/// the joined callback.
		/// </summary>
		private int Join(JOINTYPE joinType, string ip, uint port, uint lobbyId, ulong usn, byte[] ticket, int ticketSize, byte[] payload, int payloadSize)
		{
			joinType_ = joinType;
			lobbyId_ = lobbyId;
			joinArg_ = new ReqArg_XL_JoinLobbyTicket_1();
			joinArg_.lobbyId = lobbyId;
			joinArg_.usn = usn;
			DRADAVIOUtils.ArrayToList(ticket, ticketSize, joinArg_.ticket);
			DRADAVIOUtils.ArrayToList(payload, payloadSize, joinArg_.contentData);

			// A new connector is made for each join. Its callbacks are set before Connect, so they
			// are in place when it reports.
			connector_ = new XRPCConnector(singletonInstance_, secure_);
			connector_.SetOnConnect(OnConnected);
			connector_.SetOnDisconnect(OnDisconnected);
			connector_.SetRegisterRPC(RegisterRPC);
			// Any nonzero result from Connect becomes DRADAVIO_CE_LOBBY_CONNECT_FAIL. Success only
			// means the attempt has started; the outcome arrives in OnConnected.
			if (connector_.Connect(ip, port, null) != 0) {
				return ErrorCode.DRADAVIO_CE_LOBBY_CONNECT_FAIL;
			}
			return ErrorCode.DRADAVIO_SUCCESS;
		}

		/// <summary>
		/// Releases the connection; calls still waiting for an answer get reason as their error.
		/// </summary>
		public void Release(int reason)
		{
			// A second Release does nothing, so the first reason is the one passed on.
			if (released_) {
				return;
			}
			released_ = true;
			releaseReason_ = reason;
			// Cleared before Disconnect, and OnDisconnected also returns once released_ is set, so
			// a release never queues EVT_LOBBY_ON_DISCONNECTED.
			joined_ = false;
			if (connector_ != null) {
				connector_.Disconnect(reason);
			}
		}

		public byte[] GetInContentData() { return inContentData_; }
		public int GetInContentDataSize() { return inContentData_.Length; }
		public RestoreRoomTicketList GetRestoreRoomTicketList() { return restoreRoomTicketList_; }
		public LobbySessionId GetLobbySessionId() { return lobbySessionId_; }
		public ILobbyCallback GetCallback() { return callback_; }

		/// <summary>
		/// Takes back the rooms kept from this session's disconnected lobby.
		/// </summary>
		public void RestoreMyRoomList(RoomList roomList)
		{
			// Each room is pointed back at this lobby before it is inserted, so its later calls go
			// through this lobby.
			for (int i = 0; i < roomList.GetCount(); ++i) {
				roomList.GetRoom(i).SetLobby(this);
				myRoomList_.InsertRoom(roomList.GetRoom(i));
			}
		}

		public void SendKeepAlive(DateTime now)
		{
			// Sends only while joined and once per interval. With aliveInterval_ at 3000 and
			// lastAlive_ at t, a call at t+2999 ms returns here, and a call at t+3000 sends and
			// moves lastAlive_ to that time.
			if (!joined_ || (now - lastAlive_).TotalMilliseconds < aliveInterval_) {
				return;
			}
			// Moved before sending, so a failed keep-alive is not retried until the next interval.
			lastAlive_ = now;
			Call("XL_Alive", new ReqArg_XL_Alive_1(), new AnsArg_XL_Alive_1(), (remote, result, errorCode, context) => {
				// Failures are only logged. No event is queued and the lobby stays joined.
				if (errorCode != 0 || ((AnsArg_XL_Alive_1)result).errCode != 0) {
					singletonInstance_.log_.DebugLog("[Lobby.SendKeepAlive] error " + errorCode + "/" + ((AnsArg_XL_Alive_1)result).errCode);
				}
			});
		}

		public void PollRoomKeepAlive()
		{
			DateTime now = DateTime.Now;
			// The list is kept from changing size during the loop, so the indices 0 to count-1
			// stay valid while each room sends.
			myRoomList_.PreventFromChangingSize();
			for (int i = 0; i < myRoomList_.GetCount(); ++i) {
				myRoomList_.GetRoom(i).SendKeepAlive(now);
			}
			myRoomList_.AllowToChangeSize();
		}

		/// <summary>
		/// Reached when a create, join or restore times out: the pre-room is dropped and released.
		/// </summary>
		public void OnRoomJoinedTimeout(Room room)
		{
			// Null when the timed-out request had no pre-room to clean up.
			if (room == null) {
				return;
			}
			// Taken off the pending list before release, so no later pass finds a released room
			// there.
			preRoomList_.RemoveRoom(room);
			room.Release(ErrorCode.DRADAVIO_CE_REQUEST_TIMEOUT);
		}

		// connection

		private void OnConnected(int errorCode, object connectContext)
		{
			if (released_) {
				// A lobby released while connecting leaves the session it has just joined.
				if (errorCode == 0) {
					connector_.Disconnect(releaseReason_);
				}
				return;
			}
			// A failed connect reports through the joined callback only. No event is queued from
			// here.
			if (errorCode != 0) {
				Joined(ErrorCode.DRADAVIO_CE_LOBBY_CONNECT_FAIL);
				return;
			}
			// Join and restore send the same argument and answer types and share OnJoinAnswer;
			// joinType_ only chooses the function name.
			int error = Call(joinType_ == JOINTYPE.RESTORE ? "XL_RestoreLobbyTicket" : "XL_JoinLobbyTicket", joinArg_, new AnsArg_XL_JoinLobbyTicket_1(), OnJoinAnswer);
			// An error from Call, such as the connector refusing the call, is reported as a failed
			// join.
			if (error != 0) {
				Joined(error);
			}
		}

		private void OnJoinAnswer(XRPC.IRemote remote, XRPC.IMessage result, int errorCode, object context)
		{
			// An answer that arrives after Release is dropped, and the joined callback never fires
			// for it.
			if (released_) {
				return;
			}
			AnsArg_XL_JoinLobbyTicket_1 ans = (AnsArg_XL_JoinLobbyTicket_1)result;
			// A transport error takes precedence over the server's errCode, so error is 0 only
			// when both are 0.
			int error = errorCode != 0 ? errorCode : ans.errCode;
			if (error == 0) {
				myLobbyUser_ = new LobbyUser(ans.usn, ans.userId, ans.nick, ans.age, ans.gender, ans.avatarId);
				lobbyName_ = ans.lobbyName;
				lobbySessionId_ = new LobbySessionId(ans.usn, lobbyId_);
				inContentData_ = ans.contentData.ToArray();
				restoreRoomTicketList_ = new RestoreRoomTicketList(lobbyId_, ans.roomIdList, ans.xpnAddrList, ans.sessionTypeList);
				joined_ = true;
				// Reset so the first keep-alive goes out one interval after the join, not at once.
				lastAlive_ = DateTime.Now;
			}
			// Called on success and failure alike; errorCode tells the callback which one it is.
			Joined(error);
		}

		private void Joined(int errorCode)
		{
			if (onJoined_ != null) {
				onJoined_(this, joinType_, errorCode, onJoinedContext_);
			}
		}

		private void OnDisconnected(int errorCode)
		{
			// A drop after Release, or before the join answer has set joined_, queues nothing
			// here.
			if (released_ || !joined_) {
				return;
			}
			// Cleared first, so a second disconnect report for the same session returns above.
			joined_ = false;
			EVT_LOBBY_ON_DISCONNECTED ev = new EVT_LOBBY_ON_DISCONNECTED();
			ev.lobby = this;
			ev.errorCode = errorCode;
			eventHandler_.QueueEvent(ev);
			if (onDisconnected_ != null) {
				onDisconnected_(this, onDisconnectedContext_);
			}
		}

		/// <summary>
		/// Passed to every Register call in RegisterRPC as its gate; it reports false once Release
		/// has run.
		/// </summary>
		private bool Live() { return !released_; }

		/// <summary>
		/// Sends one call to the lobby server; with a result, answer runs when it comes back or
		/// when the connection fails the call.
		/// </summary>
		private int Call(string funcName, XRPC.IMessage args, XRPC.IMessage result, XRPC.IRemote.AsyncRPCResultCallback answer)
		{
			if (connector_ == null || released_) {
				return ErrorCode.DRADAVIO_CE_LOBBY_NOT_CONNECTED;
			}
			// Every call goes through the connector made in Join, with the function name and the
			// answer object the caller supplied.
			return connector_.Call(secure_ ? 4u : 0u, funcName, args, result, answer, ErrorCode.DRADAVIO_CE_LOBBY_NOT_CONNECTED);
		}

		private void Queue(EVT_LOBBY ev)
		{
			// Stamps the lobby on each event so that the lobby dispatcher can tell which lobby
			// raised it.
			ev.lobby = this;
			eventHandler_.QueueEvent(ev);
		}

		// functions the server pushes to

		private void RegisterRPC(XPN.IPeer peer)
		{
			// Runs through SetRegisterRPC each time the connector needs its functions, registering
			// one handler per push name.
			connector_.Register<ReqArg_XL_SendToLobby_1>("XL_OnReceiveFromLobby", Live, arg => {
				EVT_LOBBY_ON_RECEIVED_FROMLOBBY ev = new EVT_LOBBY_ON_RECEIVED_FROMLOBBY();
				ev.payload = arg.contentData.ToArray();
				ev.payloadSize = arg.contentData.Count;
				Queue(ev);
			});
			connector_.Register<ReqArg_XL_OnLobbyUser_1>("XL_OnReceiveFromUser", Live, arg => {
				EVT_LOBBY_ON_RECEIVED_FROMUSER ev = new EVT_LOBBY_ON_RECEIVED_FROMUSER();
				ev.sender = new LobbyUser(arg.usn, arg.userId, arg.nick, arg.age, arg.gender, arg.avatarId);
				ev.payload = arg.contentData.ToArray();
				ev.payloadSize = arg.contentData.Count;
				Queue(ev);
			});
			connector_.Register<ReqArg_XL_OnInvite_1>("XL_OnInvite", Live, OnInvite);
			connector_.Register<ReqArg_XL_OnNotice_1>("XL_OnNotice", Live, arg => {
				EVT_LOBBY_ON_NOTICE ev = new EVT_LOBBY_ON_NOTICE();
				ev.noticeMsg = arg.noticeMsg;
				Queue(ev);
			});
			// The kick push arrives with the same argument type as the leave answer.
			connector_.Register<AnsArg_XL_LeaveLobby_1>("XL_OnKicked", Live, OnKicked);
			connector_.Register<ReqArg_XL_OnRoomInfo_1>("XL_OnAddRoomInfo", Live, arg => OnRoomInfo(arg, new EVT_LOBBY_ON_ADD_ROOMINFO()));
			connector_.Register<ReqArg_XL_OnRoomInfo_1>("XL_OnUpdateRoomInfo", Live, arg => OnRoomInfo(arg, new EVT_LOBBY_ON_UPDATE_ROOMINFO()));
			connector_.Register<ReqArg_XL_OnRoomInfo_1>("XL_OnRemoveRoomInfo", Live, arg => OnRoomInfo(arg, new EVT_LOBBY_ON_REMOVE_ROOMINFO()));
			connector_.Register<ReqArg_XL_OnLobbyUser_1>("XL_OnAddLobbyUser", Live, arg => OnLobbyUser(arg, new EVT_LOBBY_ON_ADD_LOBBYUSER()));
			connector_.Register<ReqArg_XL_OnLobbyUser_1>("XL_OnUpdateLobbyUser", Live, arg => OnLobbyUser(arg, new EVT_LOBBY_ON_UPDATE_LOBBYUSER()));
			connector_.Register<ReqArg_XL_OnLobbyUser_1>("XL_OnRemoveLobbyUser", Live, arg => OnLobbyUser(arg, new EVT_LOBBY_ON_REMOVE_LOBBYUSER()));
		}

		private void OnInvite(ReqArg_XL_OnInvite_1 arg)
		{
			LobbyUser invitor = new LobbyUser(arg.usn, arg.userId, arg.nick, arg.age, arg.gender, arg.avatarId);
			RoomInfo roomInfo = new RoomInfo(arg.roomId, arg.roomNo, arg.title, arg.hasPassword, arg.curUsers, arg.curMales, arg.curFemales,
				arg.maxUsers, (ROOMSTATE)arg.roomState, (GAMESTATE)arg.gameState, arg.creationTime);
			// An invite naming this lobby's id becomes EVT_LOBBY_ON_INVITE. Any other id becomes
			// EVT_LOBBY_ON_INVITE_FROMOTHERLOBBY, which also carries that lobby's id, type, game
			// number and channel group.
			if (arg.lobbyId == lobbyId_) {
				EVT_LOBBY_ON_INVITE ev = new EVT_LOBBY_ON_INVITE();
				ev.invitor = invitor;
				ev.roomInfo = roomInfo;
				ev.roomPassword = arg.roomPassword;
				ev.payload = arg.contentData.ToArray();
				ev.payloadSize = arg.contentData.Count;
				Queue(ev);
			} else {
				EVT_LOBBY_ON_INVITE_FROMOTHERLOBBY ev = new EVT_LOBBY_ON_INVITE_FROMOTHERLOBBY();
				ev.invitor = invitor;
				ev.lobbyId = arg.lobbyId;
				ev.lobbyType = arg.lobbyType;
				ev.gameNo = arg.gameNo;
				ev.channelGroupId = arg.channelGroupId;
				ev.roomInfo = roomInfo;
				ev.roomPassword = arg.roomPassword;
				ev.payload = arg.contentData.ToArray();
				ev.payloadSize = arg.contentData.Count;
				Queue(ev);
			}
		}

		private void OnKicked(AnsArg_XL_LeaveLobby_1 arg)
		{
			// Cleared so that keep-alives stop and a later drop of the connection queues no
			// disconnect event.
			joined_ = false;
			EVT_LOBBY_ON_KICKED ev = new EVT_LOBBY_ON_KICKED();
			ev.errorCode = arg.errCode;
			ev.payload = arg.contentData.ToArray();
			ev.payloadSize = arg.contentData.Count;
			Queue(ev);
			if (onKicked_ != null) {
				onKicked_(this, onKickedContext_);
			}
		}

		/// <summary>
		/// Keeps the realtime list named by the push in step, then queues the event with the entry.
		/// </summary>
		private void OnRoomInfo(ReqArg_XL_OnRoomInfo_1 arg, EVT_LOBBY ev)
		{
			RoomInfoList list;
			// A push for a list id that no realtime answer created, or that has already been
			// released, is dropped without an event.
			if (!realtimeRoomInfoLists_.TryGetValue(arg.viewId, out list)) {
				return;
			}
			// An add looks nothing up. A remove takes the entry out of the list by room number,
			// and an update finds it by room number.
			RoomInfo roomInfo = ev is EVT_LOBBY_ON_ADD_ROOMINFO ? null : (ev is EVT_LOBBY_ON_REMOVE_ROOMINFO ? list.Remove(arg.roomNo) : list.Find(arg.roomNo));
			// When no entry was found, a new RoomInfo is built from the push. An add, or an update
			// for room 7 that is not in the list with position 3, inserts it at index 3. A remove
			// for an unknown room still queues its event, with an entry that is not inserted.
			if (roomInfo == null) {
				roomInfo = new RoomInfo(arg.roomId, arg.roomNo, arg.title, arg.hasPassword, arg.curUsers, arg.curMales, arg.curFemales,
					arg.maxUsers, (ROOMSTATE)arg.roomState, (GAMESTATE)arg.gameState, arg.creationTime);
				if (!(ev is EVT_LOBBY_ON_REMOVE_ROOMINFO)) {
					list.Insert((int)arg.position, roomInfo);
				}
			} else if (ev is EVT_LOBBY_ON_UPDATE_ROOMINFO) {
				// An existing entry is updated in place, so references the game already holds see
				// the new values.
				roomInfo.Update(arg.roomId, arg.roomNo, arg.title, arg.hasPassword, arg.curUsers, arg.curMales, arg.curFemales,
					arg.maxUsers, (ROOMSTATE)arg.roomState, (GAMESTATE)arg.gameState, arg.creationTime);
			}
			byte[] payload = arg.contentData.ToArray();
			if (ev is EVT_LOBBY_ON_ADD_ROOMINFO) {
				EVT_LOBBY_ON_ADD_ROOMINFO add = (EVT_LOBBY_ON_ADD_ROOMINFO)ev;
				add.listId = arg.viewId; add.position = arg.position; add.roomInfo = roomInfo; add.payload = payload; add.payloadSize = payload.Length;
			} else if (ev is EVT_LOBBY_ON_UPDATE_ROOMINFO) {
				EVT_LOBBY_ON_UPDATE_ROOMINFO update = (EVT_LOBBY_ON_UPDATE_ROOMINFO)ev;
				update.listId = arg.viewId; update.position = arg.position; update.roomInfo = roomInfo; update.payload = payload; update.payloadSize = payload.Length;
			} else {
				EVT_LOBBY_ON_REMOVE_ROOMINFO remove = (EVT_LOBBY_ON_REMOVE_ROOMINFO)ev;
				remove.listId = arg.viewId; remove.roomInfo = roomInfo; remove.payload = payload; remove.payloadSize = payload.Length;
			}
			Queue(ev);
		}

		/// <summary>
		/// Follows the same steps as OnRoomInfo, for lobby user lists keyed by user number.
		/// </summary>
		private void OnLobbyUser(ReqArg_XL_OnLobbyUser_1 arg, EVT_LOBBY ev)
		{
			LobbyUserList list;
			if (!realtimeLobbyUserLists_.TryGetValue(arg.viewId, out list)) {
				return;
			}
			LobbyUser lobbyUser = ev is EVT_LOBBY_ON_ADD_LOBBYUSER ? null : (ev is EVT_LOBBY_ON_REMOVE_LOBBYUSER ? list.Remove(arg.usn) : list.Find(arg.usn));
			if (lobbyUser == null) {
				lobbyUser = new LobbyUser(arg.usn, arg.userId, arg.nick, arg.age, arg.gender, arg.avatarId);
				if (!(ev is EVT_LOBBY_ON_REMOVE_LOBBYUSER)) {
					list.Insert((int)arg.position, lobbyUser);
				}
			} else if (ev is EVT_LOBBY_ON_UPDATE_LOBBYUSER) {
				lobbyUser.Update(arg.usn, arg.userId, arg.nick, arg.age, arg.gender, arg.avatarId);
			}
			byte[] payload = arg.contentData.ToArray();
			if (ev is EVT_LOBBY_ON_ADD_LOBBYUSER) {
				EVT_LOBBY_ON_ADD_LOBBYUSER add = (EVT_LOBBY_ON_ADD_LOBBYUSER)ev;
				add.listId = arg.viewId; add.position = arg.position; add.lobbyUser = lobbyUser; add.payload = payload; add.payloadSize = payload.Length;
			} else if (ev is EVT_LOBBY_ON_UPDATE_LOBBYUSER) {
				EVT_LOBBY_ON_UPDATE_LOBBYUSER update = (EVT_LOBBY_ON_UPDATE_LOBBYUSER)ev;
				update.listId = arg.viewId; update.position = arg.position; update.lobbyUser = lobbyUser; update.payload = payload; update.payloadSize = payload.Length;
			} else {
				EVT_LOBBY_ON_REMOVE_LOBBYUSER remove = (EVT_LOBBY_ON_REMOVE_LOBBYUSER)ev;
				remove.listId = arg.viewId; remove.lobbyUser = lobbyUser; remove.payload = payload; remove.payloadSize = payload.Length;
			}
			Queue(ev);
		}

		// ILobby

		public uint GetLobbyId() { return lobbyId_; }
		public string GetLobbyName() { return lobbyName_; }
		public IRoomList GetMyRoomList() { return myRoomList_; }
		public ILobbyUser GetMyLobbyUser() { return myLobbyUser_; }
		public IRoomInfoFilterList CreateIRoomInfoFilterList() { return new RoomInfoFilterList(); }
		public ILobbyUserFilterList CreateILobbyUserFilterList() { return new LobbyUserFilterList(); }
		public void SetCallback(ILobbyCallback callback) { callback_ = callback; }
		public void SetAliveInterval(int msec) { aliveInterval_ = msec; }

		public IRoomInfoList GetRealtimeRoomInfoList(uint listId)
		{
			RoomInfoList list;
			// Null for an id that has no realtime list.
			return realtimeRoomInfoLists_.TryGetValue(listId, out list) ? list : null;
		}

		public int Req_SendToLobby(byte[] payload, int payloadSize)
		{
			ReqArg_XL_SendToLobby_1 arg = new ReqArg_XL_SendToLobby_1();
			DRADAVIOUtils.ArrayToList(payload, payloadSize, arg.contentData);
			// Sent without an answer object or callback. The return value only says whether the
			// call went out, and no event follows.
			return Call("XL_SendToLobby", arg, null, null);
		}

		public int Req_SendToLobbyUser(ulong userNo, byte[] payload, int payloadSize)
		{
			ReqArg_XL_SendToLobbyUser_1 arg = new ReqArg_XL_SendToLobbyUser_1();
			arg.usn = userNo;
			DRADAVIOUtils.ArrayToList(payload, payloadSize, arg.contentData);
			return Call("XL_SendToLobbyUser", arg, null, null);
		}

		public int Req_InviteToOtherLobbyUser(uint roomNo, ulong userNo, uint lobbyId, byte[] payload, int payloadSize)
		{
			ReqArg_XL_InviteToOtherLobbyUser_1 arg = new ReqArg_XL_InviteToOtherLobbyUser_1();
			arg.roomNo = roomNo;
			arg.usn = userNo;
			arg.lobbyId = lobbyId;
			DRADAVIOUtils.ArrayToList(payload, payloadSize, arg.contentData);
			return Call("XL_InviteToOtherLobbyUser", arg, null, null);
		}

		public int Req_LeaveLobby(byte[] payload, int payloadSize, object context)
		{
			ReqArg_XL_SendToLobby_1 arg = new ReqArg_XL_SendToLobby_1();
			DRADAVIOUtils.ArrayToList(payload, payloadSize, arg.contentData);
			return Call("XL_LeaveLobby", arg, new AnsArg_XL_LeaveLobby_1(), (remote, result, errorCode, ctx) => {
				AnsArg_XL_LeaveLobby_1 ans = (AnsArg_XL_LeaveLobby_1)result;
				EVT_LOBBY_ANS_LEAVE_LOBBY ev = new EVT_LOBBY_ANS_LEAVE_LOBBY();
				// The event is queued whether or not the leave succeeded.
				ev.errorCode = errorCode != 0 ? errorCode : ans.errCode;
				ev.payload = ans.contentData.ToArray();
				ev.payloadSize = ans.contentData.Count;
				ev.context = context;
				Queue(ev);
				// Only a successful leave on a lobby that has not been released clears joined_ and
				// calls onLeaved_, and the event is queued before the callback runs.
				if (ev.errorCode == 0 && !released_) {
					joined_ = false;
					if (onLeaved_ != null) {
						onLeaved_(this, onLeavedContext_);
					}
				}
			});
		}

		/// <summary>
		/// The room-list argument type is also used for lobby user list requests.
		/// </summary>
		private static ReqArg_XL_RealtimeRoomInfoList_1 ListArg(uint listId, uint fromIndex, uint count, uint sortFlag, List<uint> filters, List<byte> modes, List<long> values)
		{
			ReqArg_XL_RealtimeRoomInfoList_1 arg = new ReqArg_XL_RealtimeRoomInfoList_1();
			arg.viewId = listId;
			arg.fromIndex = fromIndex;
			arg.count = count;
			arg.sortFlag = sortFlag;
			arg.filterList.AddRange(filters);
			arg.compareModeList.AddRange(modes);
			arg.compareValueList.AddRange(values);
			return arg;
		}

		private int RequestRoomInfoList(string funcName, uint listId, uint fromIndex, uint count, RoomInfoSort sortFlag, IRoomInfoFilterList roomInfoFilterList, EVT_LOBBY ev)
		{
			// A null filter list, or one of another type, is sent as an empty filter.
			RoomInfoFilterList filters = (roomInfoFilterList as RoomInfoFilterList) ?? new RoomInfoFilterList();
			ReqArg_XL_RealtimeRoomInfoList_1 arg = ListArg(listId, fromIndex, count, (uint)sortFlag, filters.GetFilterList(), filters.GetCompareModeList(), filters.GetCompareValueList());
			return Call(funcName, arg, new AnsArg_XL_GetRoomInfoList_1(), (remote, result, errorCode, ctx) => {
				AnsArg_XL_GetRoomInfoList_1 ans = (AnsArg_XL_GetRoomInfoList_1)result;
				// ev is captured by the closure, so each request produces exactly one event.
				ev.errorCode = errorCode != 0 ? errorCode : ans.errCode;
				RoomInfoList list = null;
				if (ev.errorCode == 0) {
					list = new RoomInfoList(listId, ans.fromIndex, ans.roomIdList, ans.roomNoList, ans.titleList, ans.hasPasswordList, ans.curUsersList,
						ans.curMalesList, ans.curFemalesList, ans.maxUsersList, ans.roomStateList, ans.gameStateList, ans.creationTimeList);
					// Only realtime answers are kept, and one replaces any earlier list with the
					// same id. Plain get requests use list id 0 and are never stored, so pushes
					// never touch them.
					if (ev is EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST) {
						realtimeRoomInfoLists_[listId] = list;
					}
				}
				// On error, the list in the event is null.
				if (ev is EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST) {
					EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST realtime = (EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST)ev;
					realtime.roomInfoList = list; realtime.payload = ans.contentData.ToArray(); realtime.payloadSize = ans.contentData.Count;
				} else {
					EVT_LOBBY_ANS_GET_ROOMINFOLIST get = (EVT_LOBBY_ANS_GET_ROOMINFOLIST)ev;
					get.roomInfoList = list; get.payload = ans.contentData.ToArray(); get.payloadSize = ans.contentData.Count;
				}
				Queue(ev);
			});
		}

		public int Req_RealtimeRoomInfoList(uint listId, uint fromIndex, uint count, RoomInfoSort sortFlag, IRoomInfoFilterList roomInfoFilterList, object context)
		{
			EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST ev = new EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST();
			ev.context = context;
			return RequestRoomInfoList("XL_RealtimeRoomInfoList", listId, fromIndex, count, sortFlag, roomInfoFilterList, ev);
		}

		public int Req_GetRoomInfoList(uint fromIndex, uint count, RoomInfoSort sortFlag, IRoomInfoFilterList roomInfoFilterList, object context)
		{
			EVT_LOBBY_ANS_GET_ROOMINFOLIST ev = new EVT_LOBBY_ANS_GET_ROOMINFOLIST();
			ev.context = context;
			return RequestRoomInfoList("XL_GetRoomInfoList", 0, fromIndex, count, sortFlag, roomInfoFilterList, ev);
		}

		private int RequestLobbyUserList(string funcName, uint listId, uint fromIndex, uint count, LobbyUserSort sortFlag, ILobbyUserFilterList lobbyUserFilterList, EVT_LOBBY ev)
		{
			LobbyUserFilterList filters = (lobbyUserFilterList as LobbyUserFilterList) ?? new LobbyUserFilterList();
			ReqArg_XL_RealtimeRoomInfoList_1 arg = ListArg(listId, fromIndex, count, (uint)sortFlag, filters.GetFilterList(), filters.GetCompareModeList(), filters.GetCompareValueList());
			return Call(funcName, arg, new AnsArg_XL_GetLobbyUserList_1(), (remote, result, errorCode, ctx) => {
				AnsArg_XL_GetLobbyUserList_1 ans = (AnsArg_XL_GetLobbyUserList_1)result;
				ev.errorCode = errorCode != 0 ? errorCode : ans.errCode;
				LobbyUserList list = null;
				if (ev.errorCode == 0) {
					list = new LobbyUserList(listId, ans.fromIndex, ans.usnList, ans.userIdList, ans.nickList, ans.ageList, ans.genderList, ans.avatarIdList);
					if (ev is EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST) {
						realtimeLobbyUserLists_[listId] = list;
					}
				}
				if (ev is EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST) {
					EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST realtime = (EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST)ev;
					realtime.lobbyUserList = list; realtime.payload = ans.contentData.ToArray(); realtime.payloadSize = ans.contentData.Count;
				} else {
					EVT_LOBBY_ANS_GET_LOBBYUSERLIST get = (EVT_LOBBY_ANS_GET_LOBBYUSERLIST)ev;
					get.lobbyUserList = list; get.payload = ans.contentData.ToArray(); get.payloadSize = ans.contentData.Count;
				}
				Queue(ev);
			});
		}

		public int Req_RealtimeLobbyUserList(uint listId, uint fromIndex, uint count, LobbyUserSort sortFlag, ILobbyUserFilterList lobbyUserFilterList, object context)
		{
			EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST ev = new EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST();
			ev.context = context;
			return RequestLobbyUserList("XL_RealtimeLobbyUserList", listId, fromIndex, count, sortFlag, lobbyUserFilterList, ev);
		}

		public int Req_GetLobbyUserList(uint fromIndex, uint count, LobbyUserSort sortFlag, ILobbyUserFilterList lobbyUserFilterList, object context)
		{
			EVT_LOBBY_ANS_GET_LOBBYUSERLIST ev = new EVT_LOBBY_ANS_GET_LOBBYUSERLIST();
			ev.context = context;
			return RequestLobbyUserList("XL_GetLobbyUserList", 0, fromIndex, count, sortFlag, lobbyUserFilterList, ev);
		}

		public int Req_ReleaseRoomInfoList(uint listId)
		{
			// Removed locally first. An unknown id returns NOT_FOUND without calling the server,
			// and pushes for a removed id are dropped from then on.
			if (!realtimeRoomInfoLists_.Remove(listId)) {
				return ErrorCode.DRADAVIO_CE_LOBBY_ROOMINFOLIST_NOT_FOUND;
			}
			ReqArg_XL_ReleaseRoomInfoList_1 arg = new ReqArg_XL_ReleaseRoomInfoList_1();
			arg.viewId = listId;
			return Call("XL_ReleaseRoomInfoList", arg, null, null);
		}

		public int Req_ReleaseLobbyUserList(uint listId)
		{
			if (!realtimeLobbyUserLists_.Remove(listId)) {
				return ErrorCode.DRADAVIO_CE_LOBBY_LOBBYUSERLIST_NOT_FOUND;
			}
			// The user list release reuses the room-list release argument type.
			ReqArg_XL_ReleaseRoomInfoList_1 arg = new ReqArg_XL_ReleaseRoomInfoList_1();
			arg.viewId = listId;
			return Call("XL_ReleaseLobbyUserList", arg, null, null);
		}

		// rooms

		private AnsArg_XL_GetTicketToJoinRoom_1 TicketAnswer(int errorCode, XRPC.IMessage result, EVT_LOBBY ev)
		{
			// Shared by the ticket answers and by the create-room answer. It writes the error code
			// into the event and returns the typed answer for the caller to read.
			AnsArg_XL_GetTicketToJoinRoom_1 ans = (AnsArg_XL_GetTicketToJoinRoom_1)result;
			ev.errorCode = errorCode != 0 ? errorCode : ans.errCode;
			return ans;
		}

		public int Req_GetTicketToCreateRoom(byte[] payload, int payloadSize, object context)
		{
			ReqArg_XL_SendToLobby_1 arg = new ReqArg_XL_SendToLobby_1();
			DRADAVIOUtils.ArrayToList(payload, payloadSize, arg.contentData);
			return Call("XL_GetTicketToCreateRoom", arg, new AnsArg_XL_GetTicketToJoinRoom_1(), (remote, result, errorCode, ctx) => {
				EVT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM ev = new EVT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM();
				AnsArg_XL_GetTicketToJoinRoom_1 ans = TicketAnswer(errorCode, result, ev);
				// A ticket is built only on success; on error the field stays null.
				ev.createRoomTicket = ev.errorCode == 0 ? new CreateRoomTicket(ans.xpnAddr, ans.ticket) : null;
				ev.payload = ans.contentData.ToArray();
				ev.payloadSize = ans.contentData.Count;
				ev.context = context;
				Queue(ev);
			});
		}

		public int Req_GetTicketToJoinRoom(uint roomNo, byte[] payload, int payloadSize, object context)
		{
			ReqArg_XL_GetTicketToJoinRoom_1 arg = new ReqArg_XL_GetTicketToJoinRoom_1();
			arg.roomNo = roomNo;
			DRADAVIOUtils.ArrayToList(payload, payloadSize, arg.contentData);
			return Call("XL_GetTicketToJoinRoom", arg, new AnsArg_XL_GetTicketToJoinRoom_1(), (remote, result, errorCode, ctx) => {
				EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOM ev = new EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOM();
				AnsArg_XL_GetTicketToJoinRoom_1 ans = TicketAnswer(errorCode, result, ev);
				ev.joinRoomTicket = ev.errorCode == 0 ? new JoinRoomTicket(ans.xpnAddr, ans.roomId, ans.roomNo, ans.ticket) : null;
				ev.payload = ans.contentData.ToArray();
				ev.payloadSize = ans.contentData.Count;
				ev.context = context;
				Queue(ev);
			});
		}

		public int Req_GetTicketToJoinRoomAuto(IRoomInfoFilterList roomInfoFilterList, bool matchMaking, byte[] payload, int payloadSize, object context)
		{
			RoomInfoFilterList filters = (roomInfoFilterList as RoomInfoFilterList) ?? new RoomInfoFilterList();
			ReqArg_XL_GetTicketToJoinRoomAuto_1 arg = new ReqArg_XL_GetTicketToJoinRoomAuto_1();
			arg.filterList.AddRange(filters.GetFilterList());
			arg.compareModeList.AddRange(filters.GetCompareModeList());
			arg.compareValueList.AddRange(filters.GetCompareValueList());
			arg.matchMaking = matchMaking;
			DRADAVIOUtils.ArrayToList(payload, payloadSize, arg.contentData);
			return Call("XL_GetTicketToJoinRoomAuto", arg, new AnsArg_XL_GetTicketToJoinRoom_1(), (remote, result, errorCode, ctx) => {
				EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO ev = new EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO();
				AnsArg_XL_GetTicketToJoinRoom_1 ans = TicketAnswer(errorCode, result, ev);
				ev.joinRoomTicket = ev.errorCode == 0 ? new JoinRoomTicket(ans.xpnAddr, ans.roomId, ans.roomNo, ans.ticket) : null;
				ev.matchMaking = matchMaking;
				ev.payload = ans.contentData.ToArray();
				ev.payloadSize = ans.contentData.Count;
				ev.context = context;
				Queue(ev);
			});
		}

		/// <summary>
		/// Starts a pre-room on the room server the ticket names and makes one call there. The
		/// request times out through ObvoLin, which then releases the pre-room; an answer ends it
		/// in done, unless the request has already timed out.
		/// </summary>
		private int PreRoom(string xpnAddr, string funcName, XRPC.IMessage arg, XRPC.IMessage result, EVT_LOBBY res, int timeout, Action<Room, int, XRPC.IMessage> done, out Room room)
		{
			// room is null on any early return, so the caller's preroom_ stays null.
			room = null;
			// Room requests need a joined lobby.
			if (!joined_) {
				return ErrorCode.DRADAVIO_CE_LOBBY_NOT_CONNECTED;
			}
			// The lobby is set here because this event is queued with QueueEvent directly, not
			// through Queue.
			res.lobby = this;
			// The event is registered before connecting, so the timeout also covers a connect that
			// never completes.
			uint reqId = eventHandler_.InsertRequestItem(res, timeout);
			// Assigned to the out parameter at once, so the caller's preroom_ holds the room while
			// the call runs.
			Room preroom = room = new Room(singletonInstance_, eventHandler_, secure_, this);
			preRoomList_.InsertRoom(preroom);
			int error = preroom.Connect(xpnAddr, funcName, arg, result, (errorCode, answer) => {
				// A null result means the request item is gone because the timeout path took it.
				// The late answer is ignored, and the timeout path handles the pre-room.
				if (eventHandler_.DeleteRequestItem(reqId) == null) {
					return;
				}
				preRoomList_.RemoveRoom(preroom);
				// done fills in the event before it is queued.
				done(preroom, errorCode, answer);
				eventHandler_.QueueEvent(res);
			});
			// On a failure reported at once, the request item is removed so no timeout fires, the
			// pre-room is dropped and released, and no event is queued; the caller gets only the
			// error.
			if (error != 0) {
				eventHandler_.DeleteRequestItem(reqId);
				preRoomList_.RemoveRoom(preroom);
				preroom.Release(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_INVALID);
			}
			return error;
		}

		public int Req_CreateRoom_Timeout(ICreateRoomTicket createRoomTicket, string roomTitle, uint maxUsers, string roomPassword, int createRoomTimeout, byte[] payload, int payloadSize, object context)
		{
			CreateRoomTicket ticket = createRoomTicket as CreateRoomTicket;
			if (ticket == null) {
				return ErrorCode.DRADAVIO_CE_INVALID_PARAM;
			}
			ReqArg_XR_CreateRoom_1 arg = new ReqArg_XR_CreateRoom_1();
			// User number 0 is sent when no join answer has set myLobbyUser_.
			arg.usn = myLobbyUser_ == null ? 0 : myLobbyUser_.GetUserNo();
			arg.ticket = ticket.ticket_;
			arg.title = roomTitle;
			arg.maxUsers = maxUsers;
			arg.password = roomPassword;
			DRADAVIOUtils.ArrayToList(payload, payloadSize, arg.contentData);
			EVTIMPL_LOBBY_ANS_CREATE_ROOM res = new EVTIMPL_LOBBY_ANS_CREATE_ROOM();
			res.context = context;
			// XR_CreateRoom answers with the ticket-answer type, because its result is a join
			// ticket.
			int error = PreRoom(ticket.xpnAddr_, "XR_CreateRoom", arg, new AnsArg_XL_GetTicketToJoinRoom_1(), res, createRoomTimeout, (room, errorCode, result) => {
				// The room is made; the pre-room only carried the call, and the creator joins with
				// the ticket in the answer.
				room.Release(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_LEAVE);
				AnsArg_XL_GetTicketToJoinRoom_1 ans = TicketAnswer(errorCode, result, res);
				res.joinRoomTicket = res.errorCode == 0 ? new JoinRoomTicket(ans.xpnAddr, ans.roomId, ans.roomNo, ans.ticket) : null;
				res.payload = ans.contentData.ToArray();
				res.payloadSize = ans.contentData.Count;
				res.preroom_ = null;
			}, out res.preroom_);
			return error;
		}

		/// <summary>
		/// The end of a join or a restore: the room joins this lobby's rooms, or is released.
		/// </summary>
		private void RoomJoined(Room room, int errorCode, XRPC.IMessage result, EVT_LOBBY res)
		{
			AnsArg_XR_JoinRoom_1 ans = (AnsArg_XR_JoinRoom_1)result;
			int error = errorCode != 0 ? errorCode : ans.errCode;
			IRoom joined = null;
			IRoomUserList userlist = null;
			if (error == 0) {
				// The room takes its joined state from the answer before it is added to this
				// lobby's rooms.
				room.Joined(ans);
				myRoomList_.InsertRoom(room);
				joined = room;
				userlist = room.GetRoomUserList();
			} else {
				// A failed join releases the pre-room. The event then carries null for the room
				// and the user list.
				room.Release(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_INVALID);
			}
			res.errorCode = error;
			// The event's type chooses between the join and the restore fields; both are EVTIMPL_
			// types made by the requests here.
			if (res is EVT_LOBBY_ANS_JOIN_ROOM) {
				EVTIMPL_LOBBY_ANS_JOIN_ROOM join = (EVTIMPL_LOBBY_ANS_JOIN_ROOM)res;
				join.room = joined; join.userlist = userlist; join.payload = ans.contentData.ToArray(); join.payloadSize = ans.contentData.Count; join.preroom_ = null;
			} else {
				EVTIMPL_LOBBY_ANS_RESTORE_ROOM restore = (EVTIMPL_LOBBY_ANS_RESTORE_ROOM)res;
				restore.room = joined; restore.userlist = userlist; restore.payload = ans.contentData.ToArray(); restore.payloadSize = ans.contentData.Count; restore.preroom_ = null;
			}
		}

		public int Req_JoinRoom_Timeout(IJoinRoomTicket joinRoomTicket, string roomPassword, int joinRoomTimeout, byte[] payload, int payloadSize, object context)
		{
			JoinRoomTicket ticket = joinRoomTicket as JoinRoomTicket;
			if (ticket == null) {
				return ErrorCode.DRADAVIO_CE_INVALID_PARAM;
			}
			ReqArg_XR_JoinRoom_1 arg = new ReqArg_XR_JoinRoom_1();
			arg.roomId = ticket.roomId_;
			arg.usn = myLobbyUser_ == null ? 0 : myLobbyUser_.GetUserNo();
			arg.ticket = ticket.ticket_;
			arg.password = roomPassword;
			DRADAVIOUtils.ArrayToList(payload, payloadSize, arg.contentData);
			EVTIMPL_LOBBY_ANS_JOIN_ROOM res = new EVTIMPL_LOBBY_ANS_JOIN_ROOM();
			res.context = context;
			return PreRoom(ticket.xpnAddr_, "XR_JoinRoom", arg, new AnsArg_XR_JoinRoom_1(), res, joinRoomTimeout, (room, errorCode, result) => RoomJoined(room, errorCode, result, res), out res.preroom_);
		}

		public int Req_RestoreRoom_Timeout(IRestoreRoomTicket restoreRoomTicket, int joinRoomTimeout, byte[] payload, int payloadSize, object context)
		{
			RestoreRoomTicket ticket = restoreRoomTicket as RestoreRoomTicket;
			// A null ticket, a ticket of another type, or one already used for a successful
			// restore is rejected.
			if (ticket == null || !ticket.IsValid()) {
				return ErrorCode.DRADAVIO_CE_INVALID_PARAM;
			}
			ReqArg_XR_JoinRoom_1 arg = new ReqArg_XR_JoinRoom_1();
			arg.roomId = ticket.GetRoomId();
			arg.usn = myLobbyUser_ == null ? 0 : myLobbyUser_.GetUserNo();
			// A restore sends no ticket bytes, only the room id and the user number.
			DRADAVIOUtils.ArrayToList(payload, payloadSize, arg.contentData);
			EVTIMPL_LOBBY_ANS_RESTORE_ROOM res = new EVTIMPL_LOBBY_ANS_RESTORE_ROOM();
			res.context = context;
			int error = PreRoom(ticket.GetXPNAddr(), "XR_RestoreRoom", arg, new AnsArg_XR_JoinRoom_1(), res, joinRoomTimeout, (room, errorCode, result) => {
				RoomJoined(room, errorCode, result, res);
				if (res.errorCode == 0) {
					// Marked invalid only on success, so a failed restore can be tried again with
					// the same ticket.
					ticket.SetInvalid();
				}
			}, out res.preroom_);
			return error;
		}
	}
}
