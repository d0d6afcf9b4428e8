using System;
using System.Collections.Generic;
using XPN;

namespace DRADAVIO.Client
{
	/// <summary>
	/// Connect results handed from the socket threads to the thread that calls PollEventMsg.
	/// </summary>
	public class ConnectResultQueue {
		private Queue<ITCPSocket.ConnectResult> queue_ = new Queue<ITCPSocket.ConnectResult>();
		private Object lock_ = new Object();

		public ConnectResultQueue() {
		}

		public void Enqueue(ITCPSocket.ConnectResult r) {
			lock (lock_) {
				queue_.Enqueue(r);
			}
		}

		public bool Dequeue(out ITCPSocket.ConnectResult r) {
			bool isSuccess = false;
			r = null;

			lock (lock_) {
				if (queue_.Count > 0) {
					r = queue_.Dequeue();
					isSuccess = true;
				}
			}

			return isSuccess;
		}
	} // class
} // namespace
