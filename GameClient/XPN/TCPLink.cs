/*
 * Holds the per-connection state of one link over an ITCPSocket: an opaque link context, a
 * separate per-connect context, the disconnect reason, handshake and security flags, and two
 * 16-bit sequence counters, one for sending and one for receiving.
 */
namespace XPN
{
	using System;
	
	
	
	
	using XDR;
	
	using Common;
	
	internal class TCPLink : ILink
	{
		private ITCPSocket		tcpSocket_;
		private Object			linkContext_;
		private Object			contextPerConnect_;
		private Int32			disconnectReason_;
		
		// for secure connection
		private UInt32			sendSeq_;
		private UInt32			recvSeq_;
		private Boolean			security_;
		internal global::XPN.Security.CryptoManager	cryptoManager_;
		
		private Boolean			handshaked_;
		
		public TCPLink(ITCPSocket tcpSocket)
		{
			this.tcpSocket_ = tcpSocket;
		}
		
		public void SetData(Object linkContext)
		{
			this.linkContext_ = linkContext;
		}
		
		public void SetConnectContext(Object context)
		{
			this.contextPerConnect_ = context;
		}
		
		public Object GetConnectContext()
		{
			return contextPerConnect_;
		}
		
		public ITCPSocket GetTCPSocket()
		{
			return tcpSocket_;
		}
		
		public void SetDisconnectReason(Int32 reason)
		{
			this.disconnectReason_ = reason;
		}
		
		public Int32 GetDisconnectReason()
		{
			return disconnectReason_;
		}
		
		public Boolean IsHandShaked()
		{
			return handshaked_;
		}
		
		public void SetHandShaked()
		{
			handshaked_ = true;
		}
		
		/// <summary>
		/// This overload sets both flags, while the parameterless one sets only handshaked_, so
		/// IsSecure becomes true only after this call.
		/// </summary>
		public void SetHandShaked(Int32 key)
		{
			handshaked_ = true;
			security_ = true;
		}
		
		public Boolean IsSecure()
		{
			return security_;
		}
		
		public UInt16 SendSeq()
		{
			// Returns the current counter and then increments it; the cast keeps the low 16 bits,
			// so a counter of 65536 is returned as 0.
			return (UInt16)((sendSeq_++)&0xffff);
		}
		
		/// <summary>
		/// Accepts only the exact expected number: on a match the expectation advances and wraps
		/// from 65535 to 0; any other value returns false and leaves the state as it was.
		/// </summary>
		public Boolean recvSeq(UInt32 recvSeq)
		{
			if (recvSeq == recvSeq_)
			{
				++recvSeq_;
				recvSeq_ &= 0xffff;
				return true;
			}
			return false;
		}
	};
}
