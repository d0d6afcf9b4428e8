/*
 * Hands each queued lobby-manager answer event to the callback set on the LobbyManager that
 * produced it, choosing the callback method by event id. The event is dropped when no callback is
 * set, for example after Release has cleared it, and unknown ids are ignored.
 */
namespace DRADAVIO.Client
{
	sealed class LobbyManagerDispatcher
	{
		public LobbyManagerDispatcher()
		{
		}

		public void Dispatch(EventMsg eventMsg)
		{
			// The callback is read at dispatch time, not at queue time. Any event not of type
			// EVT_LOBBYMANAGER, or without a LobbyManager, throws InvalidCastException.
			ILobbyManagerCallback callback = ((LobbyManager)((EVT_LOBBYMANAGER)eventMsg).lobbyManager).GetCallback();
			if(callback == null)
			{
				return;
			}

			switch(eventMsg.id)
			{
				case DradavioConstants.DRADAVIO_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST:
				{
					EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST ev = (EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST)eventMsg;
					callback.Ans_GetLobbyInfoList(ev.lobbyManager, 
						ev.errorCode, ev.lobbyInfoList, ev.context);
					break;
				}
				
				// Produced by OnLobbyJoined when the join type is ANONYMOUS.
				case DradavioConstants.DRADAVIO_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS:
				{
					EVT_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS ev = (EVT_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS)eventMsg;
					callback.Ans_JoinLobbyAnonymous(ev.lobbyManager, 
						ev.errorCode, ev.lobby, ev.payload, ev.payloadSize, ev.context);
					break;
				}
				
				case DradavioConstants.DRADAVIO_LOBBYMANAGER_ANS_JOIN_LOBBY:
				{
					EVT_LOBBYMANAGER_ANS_JOIN_LOBBY ev = (EVT_LOBBYMANAGER_ANS_JOIN_LOBBY)eventMsg;
					callback.Ans_JoinLobby(ev.lobbyManager, 
						ev.errorCode, ev.lobby, ev.payload, ev.payloadSize, ev.context);
					break;
				}
				
				case DradavioConstants.DRADAVIO_LOBBYMANAGER_ANS_RESTORE_LOBBY:
				{
					EVT_LOBBYMANAGER_ANS_RESTORE_LOBBY ev = (EVT_LOBBYMANAGER_ANS_RESTORE_LOBBY)eventMsg;
					callback.Ans_RestoreLobby(ev.lobbyManager, 
						ev.errorCode, ev.lobby, ev.restoreRoomTicketList, ev.payload, ev.payloadSize, ev.context);
					break;
				}
				
				default:
					break;
			}
		}
	}
}
