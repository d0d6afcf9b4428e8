/*
 * Routes lobby events to the callback registered on the lobby each event belongs to. Dispatch
 * reads the lobby from the common EVT_LOBBY base and asks it for its ILobbyCallback. It then
 * switches on the numeric event id, casts the message to the matching event class and passes that
 * class's fields to one callback method. Nothing is queued or stored here, so the callback runs
 * synchronously on whatever thread calls Dispatch. The id of each message must agree with its
 * runtime type.
 */
namespace DRADAVIO.Client
{
	/// <summary>
	/// Holds no fields, so a single instance can dispatch events for any number of lobbies.
	/// </summary>
	internal sealed class LobbyDispatcher
	{
		public LobbyDispatcher()
		{
		}

		/// <summary>
		/// Every message handed in must be an EVT_LOBBY subclass whose lobby field holds a Lobby.
		/// Otherwise the casts on the callback lookup throw InvalidCastException before the id is
		/// examined, even for ids this switch does not handle.
		/// </summary>
		public void Dispatch(EventMsg eventMsg)
		{
			// 
			// コールバックを呼ぶ
			// 
			ILobbyCallback callback = ((Lobby)((EVT_LOBBY)eventMsg).lobby).GetCallback();
			// A dropped event is not kept anywhere, so registering a callback later does not
			// deliver it.
			if (callback == null) {
				// 登録されたコールバックがないので終了
				return;
			}

			// Ids without a case fall through the switch and are ignored without any error. Within
			// each case the message is cast to the class named for its id, so a message whose id
			// and class disagree makes the cast throw.
			switch (eventMsg.id) {
				// Each case copies the event's fields, in order, into the callback method's
				// arguments. A new event type needs an id, an event class and a case here, all
				// matching.
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ON_RECEIVED_FROMLOBBY: {
						EVT_LOBBY_ON_RECEIVED_FROMLOBBY cast = (EVT_LOBBY_ON_RECEIVED_FROMLOBBY)eventMsg;
						callback.OnReceiveFromLobby(cast.lobby, cast.payload, cast.payloadSize);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ON_RECEIVED_FROMUSER: {
						EVT_LOBBY_ON_RECEIVED_FROMUSER cast = (EVT_LOBBY_ON_RECEIVED_FROMUSER)eventMsg;
						callback.OnReceiveFromUser(cast.lobby, cast.sender, cast.payload, cast.payloadSize);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ON_INVITE: {
						EVT_LOBBY_ON_INVITE cast = (EVT_LOBBY_ON_INVITE)eventMsg;
						callback.OnInvite(cast.lobby, cast.invitor, cast.roomInfo, cast.roomPassword, cast.payload, cast.payloadSize);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ON_INVITE_FROMOTHERLOBBY: {
						EVT_LOBBY_ON_INVITE_FROMOTHERLOBBY cast = (EVT_LOBBY_ON_INVITE_FROMOTHERLOBBY)eventMsg;
						callback.OnInviteFromOtherLobby(cast.lobby, cast.invitor, cast.lobbyId, cast.lobbyType, cast.gameNo, cast.channelGroupId, cast.roomInfo, cast.roomPassword, cast.payload, cast.payloadSize);
						break;
					}
				// The Ans_ cases deliver answers and carry an errorCode and a context value
				// alongside the result. The On cases are notifications and pass no context.
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ANS_LEAVE_LOBBY: {
						EVT_LOBBY_ANS_LEAVE_LOBBY cast = (EVT_LOBBY_ANS_LEAVE_LOBBY)eventMsg;
						callback.Ans_LeaveLobby(cast.lobby, cast.errorCode, cast.payload, cast.payloadSize, cast.context);
						break;
					}
				// Unlike the other answers, the total room count answer carries no payload or
				// payloadSize.
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ANS_GET_TOTALROOMINFOCOUNT: {
						EVT_LOBBY_ANS_GET_TOTALROOMINFOCOUNT cast = (EVT_LOBBY_ANS_GET_TOTALROOMINFOCOUNT)eventMsg;
						callback.Ans_GetTotalRoomInfoCount(cast.lobby, cast.errorCode, cast.roomCount, cast.context);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ANS_REALTIME_ROOMINFOLIST: {
						EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST cast = (EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST)eventMsg;
						callback.Ans_RealtimeRoomInfoList(cast.lobby, cast.errorCode, cast.roomInfoList, cast.payload, cast.payloadSize, cast.context);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ANS_GET_ROOMINFOLIST: {
						EVT_LOBBY_ANS_GET_ROOMINFOLIST cast = (EVT_LOBBY_ANS_GET_ROOMINFOLIST)eventMsg;
						callback.Ans_GetRoomInfoList(cast.lobby, cast.errorCode, cast.roomInfoList, cast.payload, cast.payloadSize, cast.context);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT: {
						EVT_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT cast = (EVT_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT)eventMsg;
						callback.Ans_GetTotalLobbyUserCount(cast.lobby, cast.errorCode, cast.userCount, cast.payload, cast.payloadSize, cast.context);
						break;
					}
				// This realtime user list id is routed to Ans_GetRealtimeLobbyUserList, whose name
				// includes a Get that the event id lacks.
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ANS_REALTIME_LOBBYUSERLIST: {
						EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST cast = (EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST)eventMsg;
						callback.Ans_GetRealtimeLobbyUserList(cast.lobby, cast.errorCode, cast.lobbyUserList, cast.payload, cast.payloadSize, cast.context);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ANS_GET_LOBBYUSERLIST: {
						EVT_LOBBY_ANS_GET_LOBBYUSERLIST cast = (EVT_LOBBY_ANS_GET_LOBBYUSERLIST)eventMsg;
						callback.Ans_GetLobbyUserList(cast.lobby, cast.errorCode, cast.lobbyUserList, cast.payload, cast.payloadSize, cast.context);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM: {
						EVT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM cast = (EVT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM)eventMsg;
						callback.Ans_GetTicketToCreateRoom(cast.lobby, cast.errorCode, cast.createRoomTicket, cast.payload, cast.payloadSize, cast.context);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ANS_GET_TICKET_TO_JOINROOM: {
						EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOM cast = (EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOM)eventMsg;
						callback.Ans_GetTicketToJoinRoom(cast.lobby, cast.errorCode, cast.joinRoomTicket, cast.payload, cast.payloadSize, cast.context);
						break;
					}
				// The automatic join answer carries a matchMaking value in addition to the join
				// ticket, which the plain join ticket answer does not.
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO: {
						EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO cast = (EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO)eventMsg;
						callback.Ans_GetTicketToJoinRoomAuto(cast.lobby, cast.errorCode, cast.joinRoomTicket, cast.matchMaking, cast.payload, cast.payloadSize, cast.context);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ANS_CREATE_ROOM: {
						EVT_LOBBY_ANS_CREATE_ROOM cast = (EVT_LOBBY_ANS_CREATE_ROOM)eventMsg;
						callback.Ans_CreateRoom(cast.lobby, cast.errorCode, cast.joinRoomTicket, cast.payload, cast.payloadSize, cast.context);
						break;
					}
				// Joining and restoring a room both deliver the room and its user list in the same
				// argument order, each to its own callback method.
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ANS_JOIN_ROOM: {
						EVT_LOBBY_ANS_JOIN_ROOM cast = (EVT_LOBBY_ANS_JOIN_ROOM)eventMsg;
						callback.Ans_JoinRoom(cast.lobby, cast.errorCode, cast.room, cast.userlist, cast.payload, cast.payloadSize, cast.context);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ANS_RESTORE_ROOM: {
						EVT_LOBBY_ANS_RESTORE_ROOM cast = (EVT_LOBBY_ANS_RESTORE_ROOM)eventMsg;
						callback.Ans_RestoreRoom(cast.lobby, cast.errorCode, cast.room, cast.userlist, cast.payload, cast.payloadSize, cast.context);
						break;
					}
				// Disconnection passes only the lobby, with no error code or payload.
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ON_DISCONNECTED: {
						EVT_LOBBY_ON_DISCONNECTED cast = (EVT_LOBBY_ON_DISCONNECTED)eventMsg;
						callback.OnDisconnected(cast.lobby);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ON_KICKED: {
						EVT_LOBBY_ON_KICKED cast = (EVT_LOBBY_ON_KICKED)eventMsg;
						callback.OnKicked(cast.lobby, cast.errorCode, cast.payload, cast.payloadSize);
						break;
					}
				// A notice passes only its message text, with no payload buffer or size.
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ON_NOTICE: {
						EVT_LOBBY_ON_NOTICE cast = (EVT_LOBBY_ON_NOTICE)eventMsg;
						callback.OnNotice(cast.lobby, cast.noticeMsg);
						break;
					}
				// The add and update notifications for room entries and for lobby users pass a
				// listId and a position that locate the entry.
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ON_ADD_ROOMINFO: {
						EVT_LOBBY_ON_ADD_ROOMINFO cast = (EVT_LOBBY_ON_ADD_ROOMINFO)eventMsg;
						callback.OnAddRoomInfo(cast.lobby, cast.errorCode, cast.listId, cast.position, cast.roomInfo, cast.payload, cast.payloadSize);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ON_UPDATE_ROOMINFO: {
						EVT_LOBBY_ON_UPDATE_ROOMINFO cast = (EVT_LOBBY_ON_UPDATE_ROOMINFO)eventMsg;
						callback.OnUpdateRoomInfo(cast.lobby, cast.errorCode, cast.listId, cast.position, cast.roomInfo, cast.payload, cast.payloadSize);
						break;
					}
				// Removals pass the listId and the removed entry but no position.
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ON_REMOVE_ROOMINFO: {
						EVT_LOBBY_ON_REMOVE_ROOMINFO cast = (EVT_LOBBY_ON_REMOVE_ROOMINFO)eventMsg;
						callback.OnRemoveRoomInfo(cast.lobby, cast.errorCode, cast.listId, cast.roomInfo, cast.payload, cast.payloadSize);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ON_ADD_LOBBYUSER: {
						EVT_LOBBY_ON_ADD_LOBBYUSER cast = (EVT_LOBBY_ON_ADD_LOBBYUSER)eventMsg;
						callback.OnAddLobbyUser(cast.lobby, cast.errorCode, cast.listId, cast.position, cast.lobbyUser, cast.payload, cast.payloadSize);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ON_UPDATE_LOBBYUSER: {
						EVT_LOBBY_ON_UPDATE_LOBBYUSER cast = (EVT_LOBBY_ON_UPDATE_LOBBYUSER)eventMsg;
						callback.OnUpdateLobbyUser(cast.lobby, cast.errorCode, cast.listId, cast.position, cast.lobbyUser, cast.payload, cast.payloadSize);
						break;
					}
				case (int)DRADAVIOEvent.DRADAVIO_EVENT_LOBBY_ON_REMOVE_LOBBYUSER: {
						EVT_LOBBY_ON_REMOVE_LOBBYUSER cast = (EVT_LOBBY_ON_REMOVE_LOBBYUSER)eventMsg;
						callback.OnRemoveLobbyUser(cast.lobby, cast.errorCode, cast.listId, cast.lobbyUser, cast.payload, cast.payloadSize);
						break;
					}
			}
		}
	}
}
