/*
 * Passes receive results between threads as a first-in, first-out queue guarded by one lock, so
 * Enqueue and Dequeue may run on different threads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using XPN;

namespace DRADAVIO.Client
{
	public class ReceiveResultQueue {
		private Queue<ReceiveResult> queue_ = new Queue<ReceiveResult>();
		private Object lock_ = new Object();

		public class ReceiveResult {
			public TCPSocket tcpSocket;
			public int errorCode;
			public int socketErrorCode;
			public string errorMessage;
			public int bytes;
			public byte[] buffer;
			/// <summary>
			/// Stamped when the result object is created, not when it is enqueued.
			/// </summary>
			public DateTime timeStamp = DateTime.Now;
		}
		public ReceiveResultQueue() {
		}

		public void Enqueue(ReceiveResult r) {
			lock (lock_) {
				queue_.Enqueue(r);
			}
		}

		/// <summary>
		/// Never waits: returns false with r null when nothing is queued.
		/// </summary>
		public bool Dequeue(out ReceiveResult r) {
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
