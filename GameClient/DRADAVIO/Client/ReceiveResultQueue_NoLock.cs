using System;
using System.Net.Sockets;
using XPN;

namespace DRADAVIO.Client
{
	class ReceiveResultQueue_NoLock {
		private const int N = 500;
		private ReceiveResult[] array_ = new ReceiveResult[ N ];
		private volatile int rIndex_ = 0;
		private volatile int wIndex_ = 0;

		public class ReceiveResult {
			public TCPSocket_NoLock tcpSocket;
			public int errorCode;
			public int socketErrorCode;
			public string errorMessage;
			public int bytes;
			public byte[] buffer;
			public DateTime timeStamp = DateTime.Now;
		}
		public ReceiveResultQueue_NoLock() {
		}

		/// <summary>
		/// Holds one writer and one reader only. With 499 results pending the ring is full, and the
		/// writer waits for the reader to take one, so wIndex_ never catches up with rIndex_.
		/// </summary>
		public void Enqueue(ReceiveResult r) {
			while( (wIndex_ + 1) % N == rIndex_ ) {
				System.Threading.Thread.Sleep(1);
			}
			array_[wIndex_] = r;
			if( wIndex_ == (N-1) ) {
				wIndex_ =0;
			}
			else {
				wIndex_++;
			}
		}

		public bool Dequeue(out ReceiveResult r) {
			bool isSuccess = false;
			r = null;

			if( rIndex_ != wIndex_ ) {
				r = array_[rIndex_];
				// Clearing the slot lets the buffer be collected once the reader has taken it.
				array_[rIndex_] = null;
				isSuccess = true;
				rIndex_++;
				if( rIndex_ == N ) {
					rIndex_ = 0;
				}
			}
			return isSuccess;
		}
	} // class
} // namespace
