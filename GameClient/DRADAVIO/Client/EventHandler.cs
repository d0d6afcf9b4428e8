using System.Collections.Generic;

namespace DRADAVIO.Client
{
	/// <summary>
	/// Queues the events of the lobby manager, the lobbies and the rooms, hands them out one per
	/// poll, keeps the pending requests and dispatches each event to its callback.
	/// </summary>
	internal sealed class EventHandler
	{
		private Queue<EventMsg> eventQueue_ = new Queue<EventMsg>();
		private RequestTimeOutChecker requestTimeOutChecker_;
		private LobbyManagerDispatcher lobbyManagerDispatcher_ = new LobbyManagerDispatcher();
		private LobbyDispatcher lobbyDispatcher_ = new LobbyDispatcher();
		private RoomDispatcher roomDispatcher_ = new RoomDispatcher();

		public EventHandler(Common.SingletonManager singletonInstance)
		{
			requestTimeOutChecker_ = new RequestTimeOutChecker(singletonInstance);
		}

		public void QueueEvent(EventMsg eventMsg)
		{
			eventQueue_.Enqueue(eventMsg);
		}

		public EventMsg PollEventMsg()
		{
			return eventQueue_.Count > 0 ? eventQueue_.Dequeue() : null;
		}

		/// <summary>
		/// The event is kept as the request's context; it comes back from DeleteRequestItem when the
		/// answer arrives or the timeout fires.
		/// </summary>
		public uint InsertRequestItem(EventMsg eventMsg, int timeOut)
		{
			return requestTimeOutChecker_.InsertRequest(eventMsg, timeOut);
		}

		public object DeleteRequestItem(uint requestId)
		{
			return requestTimeOutChecker_.DeleteRequest(requestId);
		}

		public int Dispatch(EventMsg eventMsg)
		{
			if (eventMsg is EVT_LOBBYMANAGER) {
				lobbyManagerDispatcher_.Dispatch(eventMsg);
			} else if (eventMsg is EVT_LOBBY) {
				lobbyDispatcher_.Dispatch(eventMsg);
			} else if (eventMsg is EVT_ROOM) {
				roomDispatcher_.Dispatch(eventMsg);
			} else {
				return ErrorCode.DRADAVIO_CE_INVALID_EVENTMSG;
			}
			return ErrorCode.DRADAVIO_SUCCESS;
		}
	}
}
