/*
 * Tracks pending requests by a 16-bit sequence id and gives each one a RequestItem built with the
 * timeout queue from singletonInstance_.obvoLin_. DeleteRequest removes an entry and returns its
 * context. RequestTimeoutResultQueue carries request ids between threads under a lock.
 */
using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{
	internal sealed class RequestTimeOutChecker {
		private Common.SingletonManager singletonInstance_;
		private uint requestSeq_;
		private Dictionary<uint, RequestItem> requestItemList_ = new Dictionary<uint, RequestItem>();
		public RequestTimeOutChecker(Common.SingletonManager singletonInstance) {
			singletonInstance_ = singletonInstance;
			requestSeq_ = 0;
		}
		public uint InsertRequest(object context,int timeOut) {
			// Masking wraps ids into 0 to 65535: after 65535 is returned the counter reaches
			// 65536, and this line turns it back to 0.
			requestSeq_ &= 0xffff;
			RequestItem requestItem = new RequestItem( singletonInstance_.obvoLin_.GetTimeoutRequestQueue(), requestSeq_, context,timeOut);
			requestItemList_[requestSeq_] = requestItem;
			return requestSeq_++;
		}
		public object  DeleteRequest(uint requestId) {
			if( requestItemList_.ContainsKey(requestId) ) {
				RequestItem requestItem = requestItemList_[ requestId ];
				// The timer is disabled before the entry is dropped; an unknown id gives null.
				requestItem.DisableTimer();
				requestItemList_.Remove(requestId);
				return requestItem.context_;
			}
			else {
				return null;
			}

		}
		public bool ContainsRequest(uint requestId)
		{
			return requestItemList_.ContainsKey(requestId);
		}

	} // class

	public class RequestTimeoutResultQueue {
		private Queue<uint> queue_ = new Queue<uint>();
		private Object csLock_ = new Object();

		public RequestTimeoutResultQueue() {
		}

		public void Enqueue(uint reqId) {
			lock (csLock_) {
				queue_.Enqueue(reqId);
			}
		}

		public bool Dequeue(out uint reqId) {
			bool isSuccess = false;
			reqId = 0;

			lock (csLock_) {
				if (queue_.Count > 0) {
					reqId = queue_.Dequeue();
					isSuccess = true;
				}
			}

			return isSuccess;
		}
	} // class
} // namespace
