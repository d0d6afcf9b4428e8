/*
 * Builds restore tickets for one lobby from parallel room id, address and session type lists, then
 * serves them by position or removes them by room id.
 */
using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{
	internal class RestoreRoomTicketList :IRestoreRoomTicketList{
		private List<RestoreRoomTicket> restoreRoomTicketList_ = new List<RestoreRoomTicket>();
		public RestoreRoomTicketList(uint lobbyId, List<uint> roomIdList,List<string> xpnAddrList,List<byte> sessionTypeList)
		{
			// roomIdList's count drives the loop, so the other two lists need at least as many
			// entries; each ticket starts its own 60-second timer.
			int nCount = roomIdList.Count;
			for( int i = 0; i < nCount; i++) {
				restoreRoomTicketList_.Add(new RestoreRoomTicket(lobbyId, roomIdList[i],xpnAddrList[i],sessionTypeList[i]));
			}
		}

		public IRestoreRoomTicket At(int index)
		{
			if( restoreRoomTicketList_.Count <= index )
				return null;

			return restoreRoomTicketList_[index];
		}

		public int GetCount()
		{
			return restoreRoomTicketList_.Count;
		}

		public RestoreRoomTicket Remove(uint roomId)
		{
			RestoreRoomTicket retRestoreRoomTicket = null;
			int nCount = restoreRoomTicketList_.Count;
			for( int i = 0; i < nCount; i++) {
				if( roomId == restoreRoomTicketList_[i].GetRoomId() ) {
					retRestoreRoomTicket = restoreRoomTicketList_[i];
					restoreRoomTicketList_.RemoveAt(i);
					break;
				}
			}
			return retRestoreRoomTicket;
		}
	}
}
