/*
 * Routes one room event to the IRoomCallback of the room it belongs to. It picks the callback
 * method by event id and passes the fields of the matching event class. Events for a room without
 * a callback, and ids that have no case, are dropped with nothing logged.
 */
namespace DRADAVIO.Client
{
  internal sealed class RoomDispatcher
  {
    public void Dispatch(EventMsg eventMsg)
    {
      // The event must be an EVT_ROOM whose room is a Room: a null from the as-cast makes the
      // .room access throw, and a room of another type fails the cast.
      IRoomCallback cb = ((Room)(eventMsg as EVT_ROOM).room).GetCallback();
      
      if (cb == null)
      {
        return;
      }

      // Each case casts to its own concrete event class, so an id paired with the wrong class
      // throws InvalidCastException instead of being skipped.
      switch (eventMsg.id)
      {
        case (int)EVENTMSG_ID.EVTID_ON_RECEIVED_FROMROOM:
          {
            EVT_ROOM_ON_RECEIVED_FROMROOM evt = (EVT_ROOM_ON_RECEIVED_FROMROOM)eventMsg;
            cb.OnReceiveFromRoom(evt.room, evt.payload, evt.payloadSize);
            break;
          }
        case (int)EVENTMSG_ID.EVTID_ON_RECEIVED_FROMUSER:
          {
            EVT_ROOM_ON_RECEIVED_FROMUSER evt = (EVT_ROOM_ON_RECEIVED_FROMUSER)eventMsg;
            cb.OnReceiveFromUser(evt.room, evt.roomUser, evt.payload, evt.payloadSize);
            break;
          }
        case (int)EVENTMSG_ID.EVTID_ANS_LEAVEROOM:
          {
            EVT_ROOM_ANS_LEAVE_ROOM evt = (EVT_ROOM_ANS_LEAVE_ROOM)eventMsg;
            // The Ans_ callbacks receive errorCode and the event's context; of the On callbacks,
            // only OnKicked gets an error code.
            cb.Ans_LeaveRoom(evt.room, evt.errorCode, evt.payload, evt.payloadSize, evt.context);
            break;
          }
        case (int)EVENTMSG_ID.EVTID_ANS_GET_ROOMUSERLIST:
          {
            EVT_ROOM_ANS_GET_ROOMUSERLIST evt = (EVT_ROOM_ANS_GET_ROOMUSERLIST)eventMsg;
            cb.Ans_GetRoomUserList(evt.room, evt.errorCode, evt.roomUserList, evt.payload, evt.payloadSize, evt.context);
            break;
          }
        case (int)EVENTMSG_ID.EVTID_ANS_SET_ROOMPROPERTY:
          {
            EVT_ROOM_ANS_SET_ROOMPROPERTY evt = (EVT_ROOM_ANS_SET_ROOMPROPERTY)eventMsg;
            cb.Ans_SetRoomProperty(evt.room, evt.errorCode, evt.payload, evt.payloadSize, evt.context);
            break;
          }
        case (int)EVENTMSG_ID.EVTID_ANS_SET_ROOMPASSWORD:
          {
            EVT_ROOM_ANS_SET_ROOMPASSWORD evt = (EVT_ROOM_ANS_SET_ROOMPASSWORD)eventMsg;
            cb.Ans_SetRoomPassword(evt.room, evt.errorCode, evt.payload, evt.payloadSize, evt.context);
            break;
          }
        case (int)EVENTMSG_ID.EVTID_ON_DISCONNECTED:
          {
            EVT_ROOM_ON_DISCONNECTED evt = (EVT_ROOM_ON_DISCONNECTED)eventMsg;
            // Disconnection passes restoreRoomTicket instead of an error code.
            cb.OnDisconnected(evt.room, evt.restoreRoomTicket);
            break;
          }
        case (int)EVENTMSG_ID.EVTID_ON_KICKED:
          {
            EVT_ROOM_ON_KICKED evt = (EVT_ROOM_ON_KICKED)eventMsg;
            cb.OnKicked(evt.room, evt.errorCode, evt.payload, evt.payloadSize);
            break;
          }
        case (int)EVENTMSG_ID.EVTID_ON_JOINROOMUSER:
          {
            EVT_ROOM_ON_JOINROOMUSER evt = (EVT_ROOM_ON_JOINROOMUSER)eventMsg;
            cb.OnJoinRoomUser(evt.room, evt.roomUser, evt.payload, evt.payloadSize);
            break;
          }
        case (int)EVENTMSG_ID.EVTID_ON_LEAVEROOMUSER:
          {
            EVT_ROOM_ON_LEAVEROOMUSER evt = (EVT_ROOM_ON_LEAVEROOMUSER)eventMsg;
            cb.OnLeaveRoomUser(evt.room, evt.roomUser, evt.payload, evt.payloadSize);
            break;
          }
        case (int)EVENTMSG_ID.EVTID_ON_UPDATE_ROOMPROPERTY:
          {
            EVT_ROOM_ON_UPDATE_ROOMPROPERTY evt = (EVT_ROOM_ON_UPDATE_ROOMPROPERTY)eventMsg;
            // Only the room is passed, with no payload.
            cb.OnUpdateRoomProperty(evt.room);
            break;
          }
        case (int)EVENTMSG_ID.EVTID_ON_NOTICE:
          {
            EVT_ROOM_ON_NOTICE evt = (EVT_ROOM_ON_NOTICE)eventMsg;
            cb.OnNotice(evt.room, evt.noticeMsg);
            break;
          }
        case (int)EVENTMSG_ID.EVTID_ON_NOTIFY_NETWORKSTATUS:
          {
            EVT_ROOM_ON_NOTIFY_NETWORKSTATUS evt = (EVT_ROOM_ON_NOTIFY_NETWORKSTATUS)eventMsg;
            cb.OnNofifyNetworkStatus(evt.room, evt.networkStatusList);
            break;
          }
      }
    }
  }
}
