/*
 * Records where a room can be restored, and marks itself invalid once, 60 seconds after
 * construction, through a one-shot timer; SetInvalid can also end it sooner.
 */
using System;
using System.Threading;

namespace DRADAVIO.Client
{
	internal class RestoreRoomTicket : IRestoreRoomTicket {
		private uint lobbyId_;
		private uint roomId_;
		private string xpnAddr_;
		private byte sessionType_;
		private bool isValid_;
		private Timer invalidTimer_;

		public RestoreRoomTicket(uint lobbyId, uint roomId, string xpnAddr, byte sessionType) {
			lobbyId_ = lobbyId;
			roomId_ = roomId;
			xpnAddr_ = xpnAddr;
			sessionType_ = sessionType;
			isValid_ = true;
			// A due time of 60000 ms with an infinite period makes one callback on a thread-pool
			// thread; the field keeps the timer referenced.
			invalidTimer_ = new Timer(this.OnInvalidTime, 0, 60000, System.Threading.Timeout.Infinite);
		}
		public uint GetRoomId() {
			return roomId_;
		}
		public string GetXPNAddr() {
			return xpnAddr_;
		}
		public byte GetSessionType() {
			return sessionType_;
		}

		public uint GetLobbyId() {
			return lobbyId_;
		}
		public bool IsValid() {
			return isValid_;
		}
		public void SetInvalid() {
			isValid_ = false;
		}
		private void OnInvalidTime(System.Object state ) {
			SetInvalid();
		}
	}
} // DRADAVIO.Client
