/*
 * Tracks the client's joined lobbies and the rooms left behind when a lobby goes away, and runs a
 * single TCP query that fetches the lobby list. A list request starts an asynchronous connect;
 * CdsOnConnected sends a length-prefixed CDS_ReqChannelList, Tick then polls the socket on each
 * engine tick, and CdsOnRecved buffers bytes until a whole length-prefixed reply is present. Join
 * and restore create a Lobby that waits in preLobbyList_ until its joined callback moves it into
 * lobbyList_ or releases it. Leave and kick copy the lobby's rooms into myOrphanRooms_, while
 * disconnect parks them in myTempOrphanRooms_ so a later restore with the same session id can hand
 * them back. Answers reach the caller by taking the pending item out of eventHandler_ by request
 * id and queueing it.
 */
using System;
using sys = System;
using stat = System.Threading;
using col = System.Collections.Generic;
using XPN;
using Common;
using sock = System.Net.Sockets;
using sockIF = XPN.TCPSocket;
using sysSock = System.Net.Sockets;
using sysIO = System.IO;
using sysNet = System.Net;

namespace DRADAVIO.Client
{
	sealed class LobbyManager
		: ILobbyManager
	{
		/// <summary>
		/// Carries the pending lobby-list request from the call that builds it to CdsOnConnected,
		/// which serializes and sends it. reqId is the key of the waiting answer event in
		/// eventHandler_.
		/// </summary>
		internal class Req_GetLobbyInfoListContext
		{
			public uint reqId;
			public CDS_ReqChannelList req;
		} // End of class Req_GetLobbyInfoListContext

		private SingletonManager		singletonInstance_;
		/// <summary>
		/// Socket for the one lobby-list query; null when no query is open, and replaced by each
		/// new request.
		/// </summary>
		private sock.Socket				cdsClientSocket_;
		/// <summary>
		/// Collects received bytes across Tick calls until a full length-prefixed reply is present;
		/// ResetCdsData truncates it to zero.
		/// </summary>
		private sys.IO.MemoryStream		cdsBuffer_;
		/// <summary>
		/// Reads from cdsBuffer_ and shares its position, which is why CdsOnRecved sets
		/// cdsBuffer_.Position before reading and restores it afterwards.
		/// </summary>
		private sys.IO.BinaryReader		cdsStreamReader_;
		private Req_GetLobbyInfoListContext	reqContext_;
		private EventHandler			eventHandler_;

		/// <summary>
		/// Lobbies whose join or restore succeeded; preLobbyList_ holds lobbies that are still
		/// waiting for the server's reply.
		/// </summary>
		private LobbyList lobbyList_ = new LobbyList();			
		private LobbyList preLobbyList_ = new LobbyList();

		private ILobbyManagerCallback	callback_;
		private sys.Object				date_;
		/// <summary>
		/// Blocks a second list query. It is set only when a request is fully started and cleared
		/// by ResetCdsData.
		/// </summary>
		private bool					isCdsReqInProgress_;
		private int						timeOut_;
		
		/// <summary>
		/// Rooms of lobbies that were left or kicked, grouped by the lobby's session id. They are
		/// removed through RemoveOrphanRoom or released in Release.
		/// </summary>
		private col::Dictionary<LobbySessionId, RoomList> myOrphanRooms_
			= new col::Dictionary<LobbySessionId, RoomList>(new LobbySessionIdEqualityComparer());

		/// <summary>
		/// Room lists of lobbies that disconnected, keyed by session id; OnLobbyRestored moves a
		/// matching entry back into the restored lobby.
		/// </summary>
		private col::Dictionary<LobbySessionId, RoomList> myTempOrphanRooms_
			= new col::Dictionary<LobbySessionId, RoomList>(new LobbySessionIdEqualityComparer());

		private bool					secure_;

		/// <summary>
		/// Creates the receive buffer and its reader once for the manager's lifetime, whereas the
		/// socket is created for each request.
		/// </summary>
		public LobbyManager(SingletonManager singletonInstance, EventHandler eventHandler, 
		                    Boolean secure)
		{
			singletonInstance_ = singletonInstance;

			cdsBuffer_ = new sys.IO.MemoryStream();

			cdsStreamReader_ = new sys.IO.BinaryReader(cdsBuffer_);

			eventHandler_ = eventHandler;

			secure_ = secure;
		}

		/// <summary>
		/// Releases every orphan room, every temp orphan room, and each live lobby's rooms before
		/// the lobby itself, all with the shutdown code. It then drops the callback and handler and
		/// closes the buffer and the socket. Lobbies still in preLobbyList_ are not released here.
		/// No other method should be called afterwards, because eventHandler_ and cdsBuffer_ are
		/// null.
		/// </summary>
		public void Release()
		{
			foreach(col::KeyValuePair<LobbySessionId, RoomList> pairs in myOrphanRooms_)
			{
				int numberOfOrphanRooms = pairs.Value.GetCount();
				for(int orphanRoomsCounter = 0; orphanRoomsCounter < numberOfOrphanRooms; ++orphanRoomsCounter)
				{
					Room orphanRoom = (Room)pairs.Value.At(orphanRoomsCounter);
					orphanRoom.Release(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_SHUTDOWN);
				}
			}
			myOrphanRooms_.Clear();
			
			foreach(col::KeyValuePair<LobbySessionId, RoomList> pairs in myTempOrphanRooms_)
			{
				int numberOfOrphanRooms = pairs.Value.GetCount();
				for(int orphanRoomsCounter = 0; orphanRoomsCounter < numberOfOrphanRooms; ++orphanRoomsCounter)
				{
					Room orphanRoom = (Room)pairs.Value.At(orphanRoomsCounter);
					orphanRoom.Release(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_SHUTDOWN);
				}
			}
			myTempOrphanRooms_.Clear();
			
			int numberOfLobbies = lobbyList_.GetCount();
			for(int lobbiesCounter = 0; lobbiesCounter < numberOfLobbies; ++lobbiesCounter)
			{
				Lobby lobby = (Lobby)lobbyList_.At(lobbiesCounter);
				IRoomList roomList = lobby.GetMyRoomList();
				int numberOfRooms = roomList.GetCount();
				for(int roomCounter = 0; roomCounter < numberOfRooms; ++roomCounter)
				{
					Room room = (Room)roomList.At(roomCounter);
					room.Release(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_SHUTDOWN);
				}
				
				lobby.Release(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_SHUTDOWN);
			}
			
			callback_ = null;
			eventHandler_ = null;
			
			// cleanup cds data
			cdsStreamReader_.Close();
			cdsStreamReader_ = null;
			
			cdsBuffer_.Close();
			cdsBuffer_ = null;
			
			if (cdsClientSocket_ != null) {
				cdsClientSocket_.Close();
				cdsClientSocket_ = null;
			}
			
			isCdsReqInProgress_ = false;
		}

		/// <summary>
		/// Returns the live list itself rather than a copy.
		/// </summary>
		public ILobbyList GetMyLobbyList()
		{
			return lobbyList_;
		}

		//! local function for Req_GetLobbyInfoListSomeway
		// useChannelGroupId: 指定しない場合、lobbyType + gameNumber で検索
		//                    指定する場合、lobbyType + gameNumber + channelGroupId で検索 
		internal int __Req_GetLobbyInfoList(
			string ip, ///< [in] 
			uint port, ///< [in] 
			uint lobbyType, ///< [in] 
			long gameNo, ///< [in] 
			long channelGroupId, ///< [in] 
			int cdsConnectTimeout,///< [in] 
			object context, ///< [in] 
			bool useChannelGroupId
			)
		{
			singletonInstance_.log_.DebugLog("LobbyManager.Req_GetLobbyInfoList");

			// Only one list query may run at a time; a second call returns the overlapped-request
			// code and leaves the running query alone.
			if(isCdsReqInProgress_)
			{		
				singletonInstance_.log_.DebugLog("[LobbyManager.Req_LobbyInfoList] overlapped request is ignored.");
				return ErrorCode.DRADAVIO_CE_LLS_OVERLAPPED_REQUEST;
			}

			if (ip == null) {
				singletonInstance_.log_.DebugLog("[LobbyManager.Req_LobbyInfoList] invalid param");
				return ErrorCode.DRADAVIO_CE_INVALID_PARAM;
			}		

			// IPAddress.Parse throws on text that is not an address, which lands in the last
			// catch. IPEndPoint throws ArgumentOutOfRangeException for a port outside 0..65535
			// (for example 70000). That catch must stay before ArgumentException because it
			// derives from it.
			try {
				cdsClientSocket_ = new sock.Socket(sock.AddressFamily.InterNetwork, sock.SocketType.Stream, sock.ProtocolType.Tcp);

				var asyncContext = new sockIF.AsyncConnectContext();
				asyncContext.s_ = cdsClientSocket_;
				// The connect outcome is routed to CdsOnConnected through the queue obtained from
				// obvoLin_; it is not returned from this call.
				asyncContext.resultCallback = this.CdsOnConnected;
				asyncContext.connectResultQueue_ = singletonInstance_.obvoLin_.GetConnectResultQueue();
				sysNet.IPAddress ipAdr = sysNet.IPAddress.Parse (ip);  // IPAddressオブジェクトに変換
				sysNet.IPEndPoint ipEp = new sysNet.IPEndPoint (ipAdr, (int)port );
				cdsClientSocket_.BeginConnect (ipEp, sockIF.OnAsyncConnected, asyncContext);
			}
			catch(ArgumentOutOfRangeException) {
				singletonInstance_.log_.DebugLog("[Req_LobbyInfoList LobbyManager()] cdsClientSocket_.Connect(" + ip + ", " + port + ") failed. port number is not valid.");
				ResetCdsData();
				return ErrorCode.DRADAVIO_CE_LLS_CONNECT_FAIL;
			}
			catch (ArgumentException) {
				singletonInstance_.log_.DebugLog("[Req_LobbyInfoList LobbyManager()] invalid param : ip length is zero.");
				ResetCdsData();
				return ErrorCode.DRADAVIO_CE_INVALID_PARAM;
			}
			catch {
				singletonInstance_.log_.DebugLog("[Req_LobbyInfoList LobbyManager()] cdsClientSocket_.Connect(" + ip + ", " + port + ") failed.");
				ResetCdsData();
				return ErrorCode.DRADAVIO_CE_LLS_CONNECT_FAIL;
			}
		
			EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST res = new EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST();
			res.lobbyManager = this;
			res.context = context;
			
			// A non-positive timeout falls back to timeOut_; for example, cdsConnectTimeout 0 uses
			// timeOut_ and 5000 uses 5000.
			int timeout = (cdsConnectTimeout > 0)?cdsConnectTimeout:timeOut_;
			// The returned reqId is stored in reqContext_ so CdsOnConnected and CdsOnRecved can
			// take this answer event back out with DeleteRequestItem.
			uint reqId = eventHandler_.InsertRequestItem(res, timeout);

			CDS_ReqChannelList req = new CDS_ReqChannelList();
			req.table = "LobbyServer";
			req.keyType = "DRADAVIO";

			// Keys are added in order lobbyType, gameNo and then, optionally, channelGroupId;
			// lobbyType 2 with gameNo 100 gives the keyData "2", "100".
			req.keyData.Add(lobbyType.ToString());
			req.keyData.Add(gameNo.ToString());
			if(useChannelGroupId)
			{
				req.keyData.Add(channelGroupId.ToString());
			}
			req.order = "LobbyID";

			reqContext_ = new Req_GetLobbyInfoListContext();
			reqContext_.reqId = reqId;
			reqContext_.req = req;

			// Set only after every step has succeeded, so the early returns leave no query marked
			// as running.
			isCdsReqInProgress_ = true;

			// 0 only means the query has started; the result arrives later as an answer event.
			return 0;
		}

		//! local function for Req_JoinLobbyTicketSomeway
		internal int __Req_JoinLobbyTicket(
			UInt64 usn, ///< [in] 
			byte[] ticket, ///< [in] 
			int ticketSize, ///< [in] 
			ILobbyInfo iLobbyInfo, ///< [in] 
			int joinLobbyTimeout, ///< [in] 
			byte[] payload, ///< [in] 
			int payloadSize, ///< [in] 
			object context ///< [in] 
			)
		{
			singletonInstance_.log_.DebugLog("Req_JoinLobbyTicket - usn");

			// ticketSize and payload are not checked here and go to Lobby.JoinLobbyTicket
			// unchanged.
			if(iLobbyInfo == null || ticket == null)
			{
				singletonInstance_.log_.DebugLog("[Req_JoinLobbyTicket LobbyManager()] invalid param");
				return ErrorCode.DRADAVIO_CE_INVALID_PARAM;
			}

			EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY	res = new EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY();
			res.lobbyManager = this;
			res.context = context;
			
			int timeout = (joinLobbyTimeout > 0)?joinLobbyTimeout:timeOut_;
			// This reqId becomes the context argument of OnLobbyJoined, which uses it to find the
			// answer event.
			uint reqId = eventHandler_.InsertRequestItem(res, timeout);

			Lobby lobby = new Lobby(singletonInstance_, eventHandler_, secure_);

			// The lobby must be in preLobbyList_ before the join starts so OnLobbyJoined or
			// OnLobbyJoinedTimeout can find it and remove it.
			preLobbyList_.InsertLobby(lobby);

			lobby.SetOnJoined(new Lobby.OnLobbyJoined(this.OnLobbyJoined), reqId);
			lobby.SetOnLeaved(this.OnLobbyLeaved, null);
			lobby.SetOnKicked(this.OnLobbyKicked, null);
			lobby.SetOnDisconnected(this.OnLobbyDisconnected, null);
			
			res.prelobby_ = lobby;
			
			// Only the LobbyInfo implementation is accepted; any other ILobbyInfo throws
			// InvalidCastException here.
			LobbyInfo info = (LobbyInfo)iLobbyInfo;
			int errorCode = lobby.JoinLobbyTicket(info.GetIp(), info.GetPort(), info.GetLobbyID(),
				usn, ticket, ticketSize, payload, payloadSize);

			// On a synchronous failure, the steps are undone in reverse: the pending item, then
			// the pre-list entry, then the lobby. No answer event is queued, so the caller sees
			// only this return code.
			if(errorCode != 0)
			{
				eventHandler_.DeleteRequestItem(reqId);
				preLobbyList_.RemoveLobby(lobby);
				lobby.Release(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_INVALID);
			}

			return errorCode;
		}

		//! local function for Req_RestoreLobbyTicketSomeway
		internal int __Req_RestoreLobbyTicket(
			UInt64 usn, ///< [in] 
			byte[] ticket, ///< [in] 
			int ticketSize, ///< [in] 
			ILobbyInfo lobbyInfo, ///< [in] 
			int joinLobbyTimeout, ///< [in] 
			byte[] payload, ///< [in] 
			int payloadSize, ///< [in] 
			object context ///< [in] 
			)
		{
			singletonInstance_.log_.DebugLog("Req_RestoreLobbyTicket");

			// Only lobbyInfo is checked; a null ticket goes on to RestoreLobbyTicket as it is.
			if(lobbyInfo == null)
			{
				singletonInstance_.log_.DebugLog("[LobbyManager.Req_RestoreLobbyTicket()] invalid param");
				return ErrorCode.DRADAVIO_CE_INVALID_PARAM;
			}	
						
			LobbyInfo info = (LobbyInfo)lobbyInfo;

			EVTIMPL_LOBBYMANAGER_ANS_RESTORE_LOBBY res = new EVTIMPL_LOBBYMANAGER_ANS_RESTORE_LOBBY();

			res.lobbyManager = this;
			res.context = context;
			
			int timeout = (joinLobbyTimeout > 0)?joinLobbyTimeout:timeOut_;
			uint reqId = eventHandler_.InsertRequestItem(res, timeout);

			Lobby lobby = new Lobby(singletonInstance_, eventHandler_, secure_);

			preLobbyList_.InsertLobby(lobby);

			// OnLobbyRestored is used instead of OnLobbyJoined so the reply also takes back the
			// rooms kept in myTempOrphanRooms_.
			lobby.SetOnJoined(OnLobbyRestored, reqId);
			lobby.SetOnLeaved(OnLobbyLeaved, null);
			lobby.SetOnKicked(OnLobbyKicked, null);
			lobby.SetOnDisconnected(OnLobbyDisconnected, null);

			res.prelobby_ = lobby;

			int errorCode = lobby.RestoreLobbyTicket(info.GetIp(), info.GetPort(), info.GetLobbyID(),
				usn, ticket, ticketSize, payload, payloadSize);

			if(errorCode != 0)
			{
				eventHandler_.DeleteRequestItem(reqId);
				preLobbyList_.RemoveLobby(lobby);
				lobby.Release(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_INVALID);
			}

			return errorCode;
		}

		public void SetCallback(ILobbyManagerCallback callback) { callback_ = callback; }

		public ILobbyManagerCallback GetCallback() { return callback_; }

		/// <summary>
		/// All lobbies get the same timestamp. The count is read once and indexed, so the list size
		/// is frozen around the loop while SendKeepAlive runs.
		/// </summary>
		public void PollLobbyKeepAlive()
		{
			sys.DateTime currentDateTime = sys.DateTime.Now;
			lobbyList_.PreventFromChangingSize();
			int numberOfLobbies = lobbyList_.GetCount();
			for(int lobbiesCounter = 0; lobbiesCounter < numberOfLobbies; ++lobbiesCounter)
			{
				Lobby lobby = lobbyList_.GetLobby(lobbiesCounter);
				lobby.SendKeepAlive(currentDateTime);
			}
			lobbyList_.AllowToChangeSize();
		}
		public void PollOrphanRoomKeepAlive()
		{
			sys.DateTime currentDateTime = sys.DateTime.Now;
			// Enumerating a Dictionary throws InvalidOperationException if entries are added or
			// removed during the loop, so SendKeepAlive must not change myOrphanRooms_.
			foreach(col::KeyValuePair<LobbySessionId, RoomList> pairs in myOrphanRooms_)
			{
				pairs.Value.PreventFromChangingSize();
				int numberOfOrphanRooms = pairs.Value.GetCount();
				for(int orphanRoomsCounter = 0; orphanRoomsCounter < numberOfOrphanRooms; ++orphanRoomsCounter)
				{
					Room orphanRoom = pairs.Value.GetRoom(orphanRoomsCounter);
					orphanRoom.SendKeepAlive(currentDateTime);
				}
				pairs.Value.AllowToChangeSize();
			}
		}
		/// <summary>
		/// Same as PollOrphanRoomKeepAlive but for rooms of disconnected lobbies.
		/// </summary>
		public void PollTempOrphanRoomKeepAlive()
		{
			sys.DateTime currentDateTime = sys.DateTime.Now;
			foreach(col::KeyValuePair<LobbySessionId, RoomList> pairs in myTempOrphanRooms_)
			{
				pairs.Value.PreventFromChangingSize();
				int numberOfOrphanRooms = pairs.Value.GetCount();
				for(int orphanRoomsCounter = 0; orphanRoomsCounter < numberOfOrphanRooms; ++orphanRoomsCounter)
				{
					Room orphanRoom = pairs.Value.GetRoom(orphanRoomsCounter);
					orphanRoom.SendKeepAlive(currentDateTime);
				}
				pairs.Value.AllowToChangeSize();
			}
		}

		/// <summary>
		/// Drops a lobby whose join reply never came. It removes the lobby from preLobbyList_ if
		/// present and releases it with the timeout code either way. No answer event is queued
		/// here.
		/// </summary>
		internal void OnLobbyJoinedTimeout(Lobby lobby)
		{
			if (lobby == null) 
			{
				singletonInstance_.log_.DebugLog("[Lobby OnLobbyJoinedTimeout] lobby is null");
				return;
			}
			
			singletonInstance_.log_.DebugLog(String.Format("[Lobby OnLobbyJoinedTimeout] Usn:?, LobbyId:0x{0:X}", lobby.GetLobbyId()));
			
			if (!preLobbyList_.RemoveLobby(lobby))
			{
				singletonInstance_.log_.DebugLog("[Lobby OnLobbyJoinedTimeout] cannot find the lobby in prelobbylist");
			}
			lobby.Release(ErrorCode.DRADAVIO_CE_REQUEST_TIMEOUT);
		}

		private void OnLobbyJoined(Lobby lobby, Lobby.JOINTYPE joinType, int errorCode, object context)
		{
			if(errorCode == 0)
			{
				singletonInstance_.log_.DebugLog(String.Format("[Lobby Joined(0x{0:X})] Usn:0x{1:X}, LobbyId:0x{2:X}", errorCode, lobby.GetMyLobbyUser().GetUserNo(), lobby.GetLobbyId()));
			} else {
				singletonInstance_.log_.DebugLog(String.Format("[Lobby Joined(0x{0:X})] Usn:?, LobbyId:0x{1:X}", errorCode, lobby.GetLobbyId()));
			}

			// context is the reqId set in __Req_JoinLobbyTicket. If that item is already gone, the
			// reply is ignored and the lobby is left in preLobbyList_ untouched.
			uint reqId = (uint)context;
			EVT_LOBBYMANAGER res = (EVT_LOBBYMANAGER)(eventHandler_.DeleteRequestItem(reqId));
			if(res == null)
			{
				singletonInstance_.log_.DebugLog(String.Format("[Lobby Joined(0x{0:X})] Ignore event.(cannot find request)", errorCode, lobby.GetLobbyId()));
				return;
			}

			Lobby newLobby = lobby;
			// The content is read before a possible Release, so a failed join still carries the
			// server's payload.
			byte[] content = lobby.GetInContentData();
			int contentSize = lobby.GetInContentDataSize();
			
			// A lobby missing from preLobbyList_ turns success into LOBBY_ASSERT, so a lobby that
			// was not pending is never handed out.
			if(!preLobbyList_.RemoveLobby(lobby))
			{
				errorCode = ErrorCode.DRADAVIO_CE_LOBBY_ASSERT;
			}
			
			// On failure the event carries a null lobby; on success the lobby moves from
			// preLobbyList_ to lobbyList_.
			if(errorCode != 0)
			{
				lobby.Release(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_INVALID);
				newLobby = null;
			}else{
				lobbyList_.InsertLobby(lobby);
			}

			// The cast depends on the pending item having been created as the matching event class
			// for this join type.
			if(joinType == Lobby.JOINTYPE.ANONYMOUS)
			{
				EVT_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS ev = (EVT_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS)res;
				
				ev.lobby = newLobby;
				ev.errorCode = errorCode;
				ev.payload = content;
				ev.payloadSize = contentSize;
				eventHandler_.QueueEvent(ev);
			
			}else{
				EVT_LOBBYMANAGER_ANS_JOIN_LOBBY ev = (EVT_LOBBYMANAGER_ANS_JOIN_LOBBY)res;
				ev.lobby = newLobby;
				ev.errorCode = errorCode;
				ev.payload = content;
				ev.payloadSize = contentSize;
				eventHandler_.QueueEvent(ev);
			}
		}

		private void OnLobbyRestored(Lobby lobby, Lobby.JOINTYPE joinType, int errorCode, object context)
		{
			if(errorCode == 0)
			{
				singletonInstance_.log_.DebugLog(String.Format("[Lobby Restored(0x{0:X})] Usn:0x{1:X}, LobbyId:0x{2:X}", errorCode, lobby.GetMyLobbyUser().GetUserNo(), lobby.GetLobbyId()));
			} else {
				singletonInstance_.log_.DebugLog(String.Format("[Lobby Restored(0x{0:X})] Usn:?, LobbyId:0x{1:X}", errorCode, lobby.GetLobbyId()));			
			}

			// Follows the same request lookup and pre-list move as OnLobbyJoined, and also carries
			// the restore room ticket list.
			uint reqId = (uint)context;
			EVT_LOBBYMANAGER res = (EVT_LOBBYMANAGER)(eventHandler_.DeleteRequestItem(reqId));
			if(res == null)
			{
				singletonInstance_.log_.DebugLog(String.Format("[Lobby Restored(0x{0:X})] Ignore event.(cannot find request)", errorCode, lobby.GetLobbyId()));
				return;
			}

			Lobby newLobby = lobby;
			byte[] content = lobby.GetInContentData();
			int contentSize = lobby.GetInContentDataSize();
			
			// Taken before a possible Release so the event carries it even on failure.
			RestoreRoomTicketList restoreRoomTicketList = lobby.GetRestoreRoomTicketList();
			
			if(!preLobbyList_.RemoveLobby(lobby))
			{
				errorCode = ErrorCode.DRADAVIO_CE_LOBBY_ASSERT;
			}
			
			if(errorCode != 0)
			{
				lobby.Release(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_INVALID);
				newLobby = null;
			}
			else
			{
				lobbyList_.InsertLobby(lobby);
				
				// The key is the session id under which OnLobbyDisconnected parked the old lobby's
				// rooms. The entry is removed after the hand-back so Release cannot release those
				// rooms both here and through the lobby.
				if(myTempOrphanRooms_.ContainsKey(lobby.GetLobbySessionId()))
				{
					lobby.RestoreMyRoomList(myTempOrphanRooms_[lobby.GetLobbySessionId()]);
					myTempOrphanRooms_.Remove(lobby.GetLobbySessionId());
				}
			}

			{
				EVT_LOBBYMANAGER_ANS_RESTORE_LOBBY ev = (EVT_LOBBYMANAGER_ANS_RESTORE_LOBBY)res;
				ev.lobby = newLobby;
				ev.errorCode = errorCode;
				ev.payload = content;
				ev.payloadSize = contentSize;
				ev.restoreRoomTicketList = restoreRoomTicketList;
				eventHandler_.QueueEvent(ev);
			}
		}
		
		/// <summary>
		/// Copies a lobby's rooms into myOrphanRooms_ under its session id and creates the list on
		/// first use. Rooms are appended, so repeated leaves under one session id collect in one
		/// list. A lobby with no rooms adds no entry.
		/// </summary>
		private void AddOrphanRooms(Lobby lobby)
		{
			RoomList rooms = (RoomList)lobby.GetMyRoomList();
			if(rooms.GetCount() > 0)
			{
				if(!myOrphanRooms_.ContainsKey(lobby.GetLobbySessionId()))
				{
					myOrphanRooms_[lobby.GetLobbySessionId()] = new RoomList();
				}
				
				int numberOfRooms = rooms.GetCount();
				for(int roomCounter = 0; roomCounter < numberOfRooms; ++roomCounter)
				{
					myOrphanRooms_[lobby.GetLobbySessionId()].InsertRoom((Room)rooms.At(roomCounter));
				}
			}
		}

		private void OnLobbyLeaved(Lobby lobby, object context)
		{
			singletonInstance_.log_.DebugLog(String.Format("[Lobby Leaved] Usn:0x{0:X}, LobbyId:0x{1:X}", lobby.GetMyLobbyUser().GetUserNo(), lobby.GetLobbyId()));
			
			// Rooms are copied out before the lobby is released so they stay reachable for
			// keep-alive polling and for Release.
			AddOrphanRooms(lobby);
			
			lobbyList_.RemoveLobby(lobby);
			lobby.Release(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_LEAVE);
		}
		
		private void OnLobbyKicked(Lobby lobby, object context)
		{
			singletonInstance_.log_.DebugLog(String.Format("[Lobby Kicked] Usn:0x{0:X}, LobbyId:0x{1:X}", 
				lobby.GetMyLobbyUser().GetUserNo(), 
				lobby.GetLobbyId()));
			
			AddOrphanRooms(lobby);
			
			lobbyList_.RemoveLobby(lobby);
			lobby.Release(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_KICKED);
		}
		
		private void OnLobbyDisconnected(Lobby lobby, object context)
		{
			// Logs "?" when the lobby has no user object, since this path can run without one.
			string usn = lobby.GetMyLobbyUser() != null ? lobby.GetMyLobbyUser().GetUserNo().ToString("X") : "?";
			singletonInstance_.log_.DebugLog(String.Format("[Lobby Disconnected] Usn:0x{0}, LobbyId:0x{1:X}", usn, lobby.GetLobbyId()));
		
			LobbySessionId lobbySession = lobby.GetLobbySessionId();
			if(lobbySession != null)
			{
				RoomList rooms = (RoomList)lobby.GetMyRoomList();
				if(rooms.GetCount() > 0)
				{
					// Unlike leave and kick, the lobby's own RoomList object is kept rather than a
					// copy, and it replaces any earlier entry for the same session id.
					myTempOrphanRooms_[lobbySession] = rooms;
				}
			}
			
			lobbyList_.RemoveLobby(lobby);
			lobby.Release(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_DISCONNECTED);
		}

		/// <summary>
		/// Tears down a running list query. ResetCdsData does not remove the pending answer item
		/// from eventHandler_, and no answer event is queued.
		/// </summary>
		internal void CancelRequestToCds()
		{
			singletonInstance_.log_.DebugLog("[LobbyManager.CancelRequestToCds]");
			if(isCdsReqInProgress_)
			{		
				ResetCdsData();
			}else{
				singletonInstance_.log_.DebugLog("[LobbyManager.CancelRequestToCds] no request to cds is in progresss.");
			}
		}

	/// <summary>
	/// Shared cleanup for every way a list query ends: it clears the flag, empties the buffer,
	/// stops Tick and closes the socket. UnregisterTick also runs when Tick was never registered,
	/// as after a failed connect.
	/// </summary>
	private void ResetCdsData()
	{
		singletonInstance_.log_.DebugLog("[LobbyManager Cds Data Reset]");
		isCdsReqInProgress_ = false;

		// cleanup cds data
		cdsBuffer_.SetLength(0);

		singletonInstance_.engine_.UnregisterTick(Tick);

		if(cdsClientSocket_ != null)
		{
			// Shutdown runs only on a connected socket, and its errors are logged and dropped so
			// that Close always runs.
			if(cdsClientSocket_.Connected == true)
			{
				try{
					cdsClientSocket_.Shutdown(sock.SocketShutdown.Both);
				}
				catch (Exception e) {
					singletonInstance_.log_.DebugLog("[LobbyManager.ResetCdsData.Shutdown] failed : " + e.Message);
				}
			}
			cdsClientSocket_.Close();
			cdsClientSocket_ = null;
		}
	}

		private void CdsOnConnected(sock.Socket s, int errorCode, int socketErrorCode, string errorMsg, string stackTrace)
		{
			// A result for any socket other than the current one, such as one from a cancelled
			// query, is dropped. The null check after it catches a null s arriving with no socket
			// open.
			if (s != cdsClientSocket_) {
				singletonInstance_.log_.DebugLog_XpnTcp("[LobbyManager.CdsOnConnected] An OnConnected event arrived, but socket does not match. The event is ignored.");
				return;
			}
			if (cdsClientSocket_ == null) {
				singletonInstance_.log_.DebugLog_XpnTcp("[LobbyManager.CdsOnConnected] An OnConnected event arrived, but socket is null. The event is ignored.");
				return;
			}
			if (errorCode != 0)
			{
				singletonInstance_.log_.DebugLog("[LobbyManager.CdsOnConnected] errorCode(" + errorCode + "), socketError(" + socketErrorCode + "), errorMsg(" + errorMsg + ")");
				singletonInstance_.log_.DebugLog("[LobbyManager.CdsOnConnected] stack : " + stackTrace);

				// The reset runs first, then the answer event is taken out and queued with
				// LLS_CONNECT_FAIL.
				ResetCdsData();
			
				EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST tmp;
				tmp = (EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST)(eventHandler_.DeleteRequestItem(reqContext_.reqId));
				if (tmp == null)
				{
					singletonInstance_.log_.DebugLog(String.Format("[CdsOnConnected LobbyManager()] Cannot find connect request."));
					return;
				}

				tmp.errorCode = ErrorCode.DRADAVIO_CE_LLS_CONNECT_FAIL;
				eventHandler_.QueueEvent(tmp);

			} else {

				sys.IO.MemoryStream writeStream = new sys.IO.MemoryStream();
				sysIO.BinaryWriter streamWriter = new sys.IO.BinaryWriter(writeStream);

				Req_GetLobbyInfoListContext context = reqContext_;
				CDS_ReqChannelList req = context.req;


				// The frame is a length prefix in network byte order followed by the body written
				// by req.Save. If GetLength returns an int, a length of 300 is sent as bytes 00 00
				// 01 2C.
				streamWriter.Write(sysNet.IPAddress.HostToNetworkOrder(req.GetLength()));
				req.Save(streamWriter);
				streamWriter.Flush();

				//サーバーへデータを送信する
				bool success = false;
				int sendedSize = 0;
				try {
					sock.SocketError errorCodeOut;
					// GetBuffer returns the backing array, which can be longer than the data, so
					// writeStream.Length is what sets the byte count.
					sendedSize += cdsClientSocket_.Send(writeStream.GetBuffer(), sendedSize, ((int)writeStream.Length) - sendedSize, sock.SocketFlags.None, out errorCodeOut);

					if(errorCodeOut == sock.SocketError.Success) {
						success = true;
					}else{
						singletonInstance_.log_.DebugLog("[CdsOnConnected LobbyManager()] cdsClientSocket_.Send() failed : " + errorCodeOut.ToString());
					}
				}catch(System.ArgumentNullException){
					singletonInstance_.log_.DebugLog("[CdsOnConnected LobbyManager()] cdsClientSocket_.Send() failed : ArgumentNullException");
				}catch(System.ArgumentOutOfRangeException){
					singletonInstance_.log_.DebugLog("[CdsOnConnected LobbyManager()] cdsClientSocket_.Send() failed : ArgumentOutOfRangeException");
				}catch(System.ObjectDisposedException){
					singletonInstance_.log_.DebugLog("[CdsOnConnected LobbyManager()] cdsClientSocket_.Send() failed : ObjectDisposedException");
				}catch(System.Net.Sockets.SocketException e){
					singletonInstance_.log_.DebugLog("[CdsOnConnected LobbyManager()] cdsClientSocket_.Send() failed : SocketException(" + e.ErrorCode + ")");
				}

				// cleanup
				streamWriter.Close();

			// 送信に成功したか
			if(success) {
				// After a successful send, Tick polls the socket on each engine tick until the
				// reply is complete or the socket closes.
				singletonInstance_.engine_.RegisterTick(Tick);

			}else{		// 送信に失敗した

				// On a failed send, the query is torn down and answered with LLS_SEND_FAIL.
				ResetCdsData();

				EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST tmp;
				tmp = (EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST)(eventHandler_.DeleteRequestItem(reqContext_.reqId));
				if (tmp == null)
				{
					singletonInstance_.log_.DebugLog(String.Format("[CdsOnConnected LobbyManager()] Cannot find connect request."));
					return;
				}

				tmp.errorCode = ErrorCode.DRADAVIO_CE_LLS_SEND_FAIL;
				eventHandler_.QueueEvent(tmp);
			}
			}
		}

		/// <summary>
		/// A socket that reports it is no longer connected ends the query. Any exception from
		/// Available or from CdsOnRecved does the same through CdsOnClosed, and no answer event is
		/// queued in either case.
		/// </summary>
		private void Tick()
		{
			if (cdsClientSocket_ == null) {
				singletonInstance_.log_.DebugLog("[LobbyManager.Tick] ERROR : socket is null");
				return;
			}
			if(!cdsClientSocket_.Connected)
			{
				CdsOnClosed();
			}
			else			// コネクト中
			{
				try {
					if(cdsClientSocket_.Available > 0) {
						CdsOnRecved(cdsClientSocket_.Available, reqContext_.reqId);
					}
				}catch(System.Net.Sockets.SocketException e){
					singletonInstance_.log_.DebugLog("[LobbyManager.Tick] SocketException (" + e.ErrorCode + ")");
					CdsOnClosed();
				}catch(System.Exception e){
					singletonInstance_.log_.DebugLog("[LobbyManager.Tick] Exception (" + e.ToString() + ")");
					CdsOnClosed();
				}
			}
		}

		private void CdsOnClosed()
		{
			// Ends the query without queueing an answer; the pending item stays in eventHandler_.
			singletonInstance_.log_.DebugLog("[LobbyManager.CdsOnClosed]");

			ResetCdsData();
		}
		
		/// <summary>
		/// Appends the bytes now available to cdsBuffer_, then checks whether a whole frame is
		/// present, keeping partial data for the next Tick.
		/// </summary>
		private void CdsOnRecved(int available, uint reqId)
		{
			if(cdsClientSocket_ == null) {
				singletonInstance_.log_.DebugLog_XpnTcp("[LobbyManager.CdsOnRecved] ERROR : socket cannnot be null. The packet is ignored.");
				return ;
			}

			//　データを受け取る
			int receivedSize = 0;
			// Reads in chunks of up to 256 bytes until at least available bytes have arrived; with
			// available 600 and full reads, that is 256, 256 and then 88.
			byte[] receivedData = new byte[256];  // 256 is arbitrary
			do {
				int size = cdsClientSocket_.Receive (receivedData);
				cdsBuffer_.Write (receivedData, 0, size);
				receivedSize += size;
			}while(receivedSize < available);

			// pos is the end of the data written so far. It is restored on each early return so
			// the next Write appends instead of overwriting.
			long pos = cdsBuffer_.Position;
			cdsBuffer_.Position = 0;

			// データ量が足りるか
			if(cdsBuffer_.Length < 4) {
				singletonInstance_.log_.DebugLog("[cdsOnRecved LobbyManager()] readStream.GetAvailableBytes() < 4 - no error");
				cdsBuffer_.Position = pos;
				return ;
			}

			// The prefix is big-endian: bytes 00 00 01 2C give 300, and the frame is complete once
			// Length is at least 304.
			uint len = (uint)sysNet.IPAddress.NetworkToHostOrder((int)(cdsStreamReader_.ReadUInt32()));

			// データ量が足りるか
			if(cdsBuffer_.Length < len + 4) {
				singletonInstance_.log_.DebugLog("[cdsOnRecved LobbyManager()] readStream.GetAvailableBytes() < len - no error");
				cdsBuffer_.Position = pos;
				return ;
			}

			// CDSクライアント　終了
			singletonInstance_.engine_.UnregisterTick(Tick);

			// The body starts right after the 4-byte prefix.
			cdsBuffer_.Position = 4;

			CDS_ResChannelList res = new CDS_ResChannelList();
			res.Load(cdsStreamReader_);

			EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST context =
				(EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST)(eventHandler_.DeleteRequestItem(reqId));
			if(context == null)
			{
				singletonInstance_.log_.DebugLog("[cdsOnRecved LobbyManager()] Ignore event.(cannot find request)");
			} else {
				LobbyInfoList lobbyInfos = new LobbyInfoList(res.chnDataList);

				context.lobbyInfoList = lobbyInfos;
				context.errorCode = 0;
				eventHandler_.QueueEvent(context);
			}

			// Runs whether or not the answer event was found, and it discards any bytes past the
			// frame.
			ResetCdsData();
		}

		/// <summary>
		/// Returns true only when the room was in the list stored under its own session id. An
		/// emptied list stays in the dictionary.
		/// </summary>
		internal bool RemoveOrphanRoom(Room room)
		{
			if(myOrphanRooms_.ContainsKey(room.GetLobbySessionId()))
			{
				if(myOrphanRooms_[room.GetLobbySessionId()].RemoveRoom(room))
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Same as RemoveOrphanRoom but for rooms of disconnected lobbies.
		/// </summary>
		internal bool RemoveTempOrphanRoom(Room room)
		{
			if(myTempOrphanRooms_.ContainsKey(room.GetLobbySessionId()))
			{
				if(myTempOrphanRooms_[room.GetLobbySessionId()].RemoveRoom(room))
				{
					return true;
				}
			}		
			
			return false;
		}

		public int Req_GetLobbyInfoList_Timeout(
			string ip, ///< [in] 
			uint port, ///< [in] 
			uint lobbyType, ///< [in] 
			long gameNo, ///< [in] 
			int cdsConnectTimeout,///< [in] 
			object context ///< [in] 
			)
		{
			// Passes channelGroupId 0 with useChannelGroupId false, so only lobbyType and gameNo
			// key the query.
			return __Req_GetLobbyInfoList(ip, port, lobbyType, gameNo, 0, cdsConnectTimeout, context, false);	
		}

		public int Req_JoinLobbyTicket_Timeout(
			UInt64 usn, ///< [in] 
			byte[] ticket, ///< [in] 
			int ticketSize, ///< [in] 
			ILobbyInfo lobbyInfo, ///< [in] 
			int joinLobbyTimeout, ///< [in] 
			byte[] payload, ///< [in] 
			int payloadSize, ///< [in] 
			object context ///< [in] 
			)
		{
			return __Req_JoinLobbyTicket(usn, ticket, ticketSize, lobbyInfo, joinLobbyTimeout, payload, payloadSize, context);
		}

		public int Req_RestoreLobbyTicket_Timeout(
			UInt64 usn, ///< [in] 
			byte[] ticket, ///< [in] 
			int ticketSize, ///< [in] 
			ILobbyInfo lobbyInfo, ///< [in] 
			int joinLobbyTimeout, ///< [in] 
			byte[] payload, ///< [in] 
			int payloadSize, ///< [in] 
			object context ///< [in] 
			)
		{
			return __Req_RestoreLobbyTicket(usn, ticket, ticketSize, lobbyInfo, joinLobbyTimeout, payload, payloadSize, context);
		}
		
	}
}
