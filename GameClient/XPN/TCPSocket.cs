/*
 * Drives one IPv4 TCP socket with asynchronous connect and receive. The async completion callbacks
 * do not change TCPSocket state; they pack each outcome into a result object and enqueue it on a
 * queue taken from singletonInstance_.obvoLin_, and whoever drains those queues feeds OnConnected
 * and OnReceived. The order is Connect, then OnConnected, which marks the socket Connected and
 * starts the first receive. After that, each successful receive starts the next one. Close moves
 * the state to Disconnected, shuts the socket down and notifies onClose_.
 */
namespace XPN
{
	using System;
	
	using System.Diagnostics;
	
	
	using System.Net;
	using System.Net.Sockets;
	
	using Common;
	using DRADAVIO;
	using DRADAVIO.Client;
	
	public class TCPSocket : ITCPSocket
	{
		/// <summary>
		/// Carries what one BeginReceive needs back in its callback; each new instance allocates
		/// its own 1024-byte buffer.
		/// </summary>
		internal sealed class AsyncReceiveContext
		{
			public	TCPSocket				tcpSocket_;
			public	Socket					s_;
			public	ReceiveResultQueue		receiveResultQueue_;
			public	byte[]					buffer = new byte[BufferSize];	// Alloc when create
			public	const int				BufferSize = 1024;
		};
		
		internal sealed class AsyncConnectContext
		{
			public	Socket					s_;
			public	ConnectResultQueue		connectResultQueue_;
			public	ITCPSocket.OnConnectCallback
									resultCallback;
		};
		
		
		/// <summary>
		/// Runs when BeginConnect completes and turns the outcome into errorCode 0 (connected), 1
		/// (EndConnect returned but not connected), 2 (SocketException, with its code) or 3 (any
		/// other exception, with its message).
		/// </summary>
		internal static void OnAsyncConnected(IAsyncResult result)
		{			
			AsyncConnectContext	c = (AsyncConnectContext)result.AsyncState;
			ConnectResult		r = new ConnectResult();
			r.onConnectedCallback	= c.resultCallback;
			r.socket_				= c.s_;
						
			try
			{
				c.s_.EndConnect(result);
				if (!c.s_.Connected)
				{
					r.errorCode = 1;	// fail
					r.socketErrorCode = 0;
					r.errorMessage = "";
					r.stackTrace = "";
				}
				else
				{
					r.errorCode = 0;	// success
					r.socketErrorCode = 0;
					r.errorMessage = "";
					r.stackTrace = "";
				}
			}
			catch (SocketException e)
			{
				r.errorCode = 2;		// SocketException
				r.socketErrorCode = e.ErrorCode;
				r.errorMessage = "";
				r.stackTrace = e.StackTrace;
			}
			catch (Exception e)
			{
				r.errorCode = 3;		// unknown exception
				r.socketErrorCode = 0;
				r.errorMessage = e.Message;
				r.stackTrace = e.StackTrace;
			}
			finally
			{
				// Enqueuing in finally reports the result whichever branch ran; the stored
				// resultCallback lets the consumer route it back to OnConnected.
				c.connectResultQueue_.Enqueue(r);
			}
		}
		
		/// <summary>
		/// Runs when a receive completes. It enqueues one result, then starts another receive only
		/// if this one succeeded, so the receive chain stops at the first close or error.
		/// </summary>
		internal static void OnAsyncReceived(IAsyncResult result)
		{			
			AsyncReceiveContext c = (AsyncReceiveContext)result.AsyncState;
			ReceiveResultQueue.ReceiveResult r = new ReceiveResultQueue.ReceiveResult();
			r.tcpSocket = c.tcpSocket_;
			r.errorCode = 0;
			r.socketErrorCode = 0;
			r.errorMessage = "";
			r.bytes = 0;
			r.buffer = null;
			
			int bytes = 0;
			try
			{				
				bytes = c.s_.EndReceive(result);
				r.bytes = bytes;
				// The result refers to this context's buffer itself; the next receive below gets a
				// new context with a freshly allocated buffer, so these bytes are not overwritten
				// by it.
				r.buffer = c.buffer;
				if (bytes == 0)
				{
					// EndReceive returning 0 bytes means the peer closed the connection in an
					// orderly way.
					r.errorCode = 1;/* Connection closed */
				}
				else if (bytes < 0)
				{
					r.errorCode = 10;/* RECEIVE_ERROR_NOTHING_RECEVIED */
				}
			}
			
			catch (SocketException e)
			{
				r.errorCode = 8;/* RECEIVE_ERROR_SOCKET_EXCEPTION */
				r.socketErrorCode = e.ErrorCode;
				r.errorMessage = e.Message;
			}
			catch (ArgumentNullException e)
			{
				r.errorCode = 3;/* RECEIVE_ERROR_ARGUMENT_NULL */
				r.socketErrorCode = 0;
				r.errorMessage = e.Message;
			}
			catch (ArgumentException e)
			{
				r.errorCode = 5;/* RECEIVE_ERROR_ARGUMENT */
				r.socketErrorCode = 0;
				r.errorMessage = e.Message;
			}
			catch (ObjectDisposedException e)
			{
				r.errorCode = 6;/* RECEIVE_ERROR_DISPOSED */
				r.socketErrorCode = 0;
				r.errorMessage = e.Message;
			}
			catch (InvalidOperationException e)
			{
				r.errorCode = 7;/* RECEIVE_ERROR_INVALID_OPERATION */
				r.socketErrorCode = 0;
				r.errorMessage = e.Message;

			}
			catch (Exception e)
			{
				r.errorCode = 9;/* RECEIVE_ERROR_UNKOWN_EXC */
				r.socketErrorCode = 0;
				r.errorMessage = e.Message;
			}
			finally
			{
  				c.receiveResultQueue_.Enqueue(r);
			}

			// A receive is re-armed only on success; after code 1 or any exception code, no
			// further receive is issued for this socket.
			if (r.errorCode == 0)
			{
				AsyncReceiveContext cc = new AsyncReceiveContext();
				cc.s_ = c.s_;
				cc.tcpSocket_ = c.tcpSocket_;
				cc.receiveResultQueue_ = c.receiveResultQueue_;

				try
				{
					cc.s_.BeginReceive(cc.buffer, 0, cc.buffer.Length, SocketFlags.None, new AsyncCallback(OnAsyncReceived), cc);
				}
				catch (Exception e)
				{
					/* RECEIVE_ERROR_RECV_PENDING_FAILED */
					ReceiveResultQueue.ReceiveResult rr = new ReceiveResultQueue.ReceiveResult();
					rr.tcpSocket = c.tcpSocket_;
					rr.errorCode = 0;
					rr.socketErrorCode = 0;
					rr.errorMessage = "";
					rr.bytes = 0;
					rr.buffer = null;
					
					if (e is ArgumentNullException)
					{
						rr.errorCode = 3;/* RECEIVE_ERROR_ARGUMENT_NULL */
						rr.socketErrorCode = 0;
						rr.errorMessage = e.Message;
					}
					else if (e is ObjectDisposedException)
					{
						rr.errorCode = 6;/* RECEIVE_ERROR_DISPOSED */
						rr.socketErrorCode = 0;
						rr.errorMessage = e.Message;
					}
					else if (e is ArgumentOutOfRangeException)
					{
						rr.errorCode = 4;/* RECEIVE_ERROR_AGRUMENT_OUTOFRANGE */
						rr.socketErrorCode = 0;
						rr.errorMessage = e.Message;
					}
					else if (e is SocketException)
					{
						rr.errorCode = 8;/* RECEIVE_ERROR_SOCKET_EXCEPTION */
						rr.socketErrorCode = 0;
						rr.errorMessage = e.Message;
					}
					else
					{
						rr.errorCode = 9;/* RECEIVE_ERROR_UNKOWN_EXC */
						rr.socketErrorCode = 0;
						rr.errorMessage = e.Message;
					}

					cc.receiveResultQueue_.Enqueue(rr);
				}
			}
		}
		
		private enum SocketState {Connected, Disconnected};
		private const string NOT_CONNECTED = "NotConnected";
		
		/// <summary>
		/// Starts Disconnected; only OnConnected sets Connected, and only Close sets it back.
		/// </summary>
		private SocketState		state_ = SocketState.Disconnected;
		/// <summary>
		/// One socket per TCPSocket, created at construction and closed by Close.
		/// </summary>
		private	Socket			client_ = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

		/// <summary>
		/// Holds only the bytes of the receive being dispatched; OnReceived resets it after the
		/// handler returns.
		/// </summary>
		private XPNStream			readStream_ = new XPNStream();
		
		private String			strLocalEndPoint_ = NOT_CONNECTED;
		private String			strRemoteEndPoint_ = NOT_CONNECTED;
		
		/// <summary>
		/// Buffer for the first receive only; later receives use the per-context 1024-byte buffers.
		/// </summary>
		private byte[]					readBuffer_;
		
		private ITCPSocket.TCPSocketConnectEventHandler	onConnected_;
		private Object									onConnectedContext_;
		
		private ITCPSocket.TCPSocketEventHandler		onReceived_;
		private Object									onReceivedContext_;
		
		private ITCPSocket.TCPSocketCloseEventHandler	onClose_;
		private Object									onCloseContext_;
		
		private ITCPSocket.TCPSocketEventHandler		onNetworkError_;
		private Object									onNetworkErrorContext_;
		
		private Object									data_;
		private	SingletonManager						singletonInstance_;
		
		
		internal TCPSocket(SingletonManager singletonInstance)
		{
			singletonInstance_ = singletonInstance;
			try
			{
				// Sized to the socket's receive buffer size; if reading that property throws, the
				// size falls back to 1024.
				readBuffer_ = new byte[client_.ReceiveBufferSize];
			}
			catch
			{
				readBuffer_ = new byte[AsyncReceiveContext.BufferSize];
			}
		}
		
		
		/// <summary>
		/// IPAddress.Parse and the IPEndPoint constructor run outside the try, so a malformed
		/// address or an out-of-range port throws to the caller. Returning true only means the
		/// connect was started; the outcome arrives later through the connect result queue and
		/// OnConnected.
		/// </summary>
		public override Boolean Connect(String ip, Int32 port)
		{
			IPAddress ipAddress		= IPAddress.Parse(ip);
			IPEndPoint remoteEndPoint	= new IPEndPoint(ipAddress, port);

			singletonInstance_.log_.DebugLog_XpnTcp("[Connect TCPSocket()] state(" + state_ + "), connect to " + remoteEndPoint.ToString());
			
			try
			{				
				AsyncConnectContext c = new AsyncConnectContext();
				c.s_ = client_;
				c.resultCallback = new ITCPSocket.OnConnectCallback(OnConnected);
				c.connectResultQueue_ = singletonInstance_.obvoLin_.GetConnectResultQueue();
				client_.BeginConnect(remoteEndPoint, new AsyncCallback(OnAsyncConnected), c);
			}
			catch (ArgumentNullException e)
			{
				singletonInstance_.log_.DebugLog_XpnTcp("[Connect TCPSocket()] state(" + state_ + "), " + e.ToString());
				return false;
			}
			catch (ArgumentOutOfRangeException e)
			{
				singletonInstance_.log_.DebugLog_XpnTcp("[Connect TCPSocket()] state(" + state_ + "), " + e.ToString());
				return false;
			}
			catch(SocketException e)
			{
				singletonInstance_.log_.DebugLog_XpnTcp("[Connect TCPSocket() state(" + state_ + "), SocketError(" + e.ErrorCode + ")]");
				singletonInstance_.log_.DebugLog_XpnTcp(e.StackTrace);
				
				// Of the caught failures, only a SocketException also notifies the network-error
				// handler.
				OnNetworkError();
				
				return false; // exit..
			}
			catch(ObjectDisposedException e)
			{
				singletonInstance_.log_.DebugLog_XpnTcp("[Connect TCPSocket()] state(" + state_ + "), " + e.ToString());
				return false;
			}
			
			return true; 
		}
		
		/// <summary>
		/// Sends synchronously on the calling thread. A send on a Disconnected socket is rejected
		/// without closing, while a thrown exception closes the socket with the send-failed reason,
		/// which fires onClose_.
		/// </summary>
		public override Boolean Send(Byte[] byteArray, UInt32 offset, UInt32 length)
		{
			if (state_ == SocketState.Disconnected)
			{
				singletonInstance_.log_.DebugLog_XpnTcp("[Send TCPSocket()] state(" + state_ + "), Error : Write on disconnected socket");
				return false;
			}

			try
			{
				int nSent = client_.Send(byteArray, (int)offset, (int)length, SocketFlags.None);
				singletonInstance_.log_.DebugLog_XpnTcp(
					"[TCPSocket.Send(" + nSent + "[" + length + "])] state(" + state_ + "), "
					+ strLocalEndPoint_ + "<->" + strRemoteEndPoint_);

				singletonInstance_.log_.DebugLog_XpnTcp_Packet(byteArray, offset, (UInt32)nSent);
				
				// A partial send returns false without closing the socket.
				return nSent == length;
			}
			catch (SocketException e)
			{
				singletonInstance_.log_.DebugLog_XpnTcp ("[Send TCPSocket() : SocketError("+ e.ErrorCode +")] state(" + state_ + "), " + e.Message);
				singletonInstance_.log_.DebugLog_XpnTcp (e.StackTrace);
				Close (ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_SENDFAILED);
				return false;
			}
			catch (Exception e)
			{
				singletonInstance_.log_.DebugLog_XpnTcp("[Send TCPSocket()] state(" + state_ + "), " + e.Message);
				singletonInstance_.log_.DebugLog_XpnTcp(e.StackTrace);
				Close (ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_SENDFAILED);
				return false;
			}
		}
		
		public override void SetData(Object data)
		{
			this.data_ = data;
		}

		public override Object GetData()
		{
			return data_;
		}
		
		public override XPNStream GetReadStream()
		{
			return readStream_;
		}
		
		public override void SetOnConnected(ITCPSocket.TCPSocketConnectEventHandler callback, Object context)
		{
			this.onConnected_		= callback;
			this.onConnectedContext_= context;
		}
		
		public override void SetOnReceived(ITCPSocket.TCPSocketEventHandler callback, Object context)
		{
			this.onReceived_		= callback;
			this.onReceivedContext_	= context;
		}
		
		public override void SetOnClose(ITCPSocket.TCPSocketCloseEventHandler callback, Object context)
		{
			this.onClose_			= callback;
			this.onCloseContext_	= context;
		}
		
		/// <summary>
		/// Dispatches one queued receive result by errorCode. Code 0 appends the bytes to
		/// readStream_, calls the handler and then resets the stream, so the handler must take what
		/// it needs during the call. Code 1 closes with the read-stream-closed reason. Code 6
		/// closes with the socket-disposed reason, and any other code closes with -1. Closing
		/// happens only while Connected, so results that arrive after Close are only logged.
		/// </summary>
		public void OnReceived(Byte[] buffer, Int32 bytesReceived, Int32 errorCode, Int32 socketError, String errorMsg)
		{
			singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.OnReceived] bytes(" + bytesReceived + "), error(" + errorCode + "), socketError(" + socketError + "), state(" + state_ + "), " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);
			
			if (errorCode == 0)/* RECEIVE_ERROR_SUCCESS */
			{
				readStream_.Write(buffer, bytesReceived);
				singletonInstance_.log_.DebugLog_XpnTcp_Packet(readStream_, buffer, bytesReceived, bytesReceived);
				
				if (onReceived_ != null)
					onReceived_(this, onReceivedContext_);

				readStream_.Reset();
			}
			else if (errorCode == 1)/* RECEIVE_ERROR_CONNECTION_CLOSED */
			{
				if (state_ == SocketState.Connected)
					Close(ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_READSTREAMCLOSED);
			}
			else
			{
				if (state_ == SocketState.Connected)
				{
					int iReason = 0;
					if (errorCode == 6)
						iReason = ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_SOCKETDISPOSED;
					else
						iReason = -1;

					Close(iReason);
				}
			}
		}
		
		/// <summary>
		/// Results for a different Socket object are dropped, so a stale completion cannot change
		/// this instance.
		/// </summary>
		private void OnConnected(Socket s, Int32 errorCode, Int32 socketError, String errorMsg, String stackTrace)
		{
			if (s != client_)
			{
				singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.OnConnected] An OnConnected event arrived, but socket does not match. The event is ignored.");
				return;
			}
			
			// On success, the endpoint strings are captured for logging, the state becomes
			// Connected and the first receive is started. The handler is then told 0, or 4 if
			// starting the receive threw. On failure the connect errorCode is passed through
			// unchanged.
			if (errorCode == 0)
			{
				try
				{
					strLocalEndPoint_ = client_.LocalEndPoint.ToString();
					strRemoteEndPoint_ = client_.RemoteEndPoint.ToString();
				}
				catch (SocketException e)
				{
					singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.OnConnected] failed to get endpoint. socketError(" + e.ErrorCode + ")");
					onConnected_(this, onConnectedContext_, 2);
				}
				catch (Exception e)
				{
					singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.OnConnected] failed to get endpoint. (" + e.ToString() + ")");
					onConnected_(this, onConnectedContext_, 3);
				}
								
				// State must be Connected before the receive is started, because OnReceived and
				// Close act only on a Connected socket.
				state_ = SocketState.Connected;
				singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.OnConnected] state(" + state_ + "), " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);
				
				AsyncReceiveContext c = new AsyncReceiveContext();
				c.s_ = client_;
				c.tcpSocket_ = this;
				c.receiveResultQueue_ = singletonInstance_.obvoLin_.GetReceiveResultQueue();
				// The first receive uses readBuffer_, sized in the constructor, instead of the
				// context's default array.
				c.buffer = readBuffer_;

				int iResult = 0;

				try
				{
					client_.BeginReceive(c.buffer, 0, c.buffer.Length, SocketFlags.None, new AsyncCallback(OnAsyncReceived), c);
				}
				catch (Exception e)
				{
					singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.OnConnected] state(" + state_ + "), ReceivePendingFailed (" + e.Message + ") : " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);
					iResult = 4;	// ERROR_RECEIVE_PENDING_FAILED
				}

				if (onConnected_ != null)
					onConnected_(this, onConnectedContext_, iResult);
			}
			else
			{
				singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.OnConnected] state(" + state_ + "), errorCode(" + errorCode + "), socketError(" + socketError + "), errorMsg(" + errorMsg + ")");
				onConnected_(this, onConnectedContext_, errorCode);
			}
		}
		
		private Boolean IsConnected(SocketState state) {
			return (state!=SocketState.Disconnected);
		}
		
		/// <summary>
		/// Calling Close again is harmless: a socket that is not Connected returns true at once.
		/// The state is set to Disconnected before shutdown and before the callback, so a
		/// re-entrant Close, for example from onClose_ or a late receive result, returns early and
		/// onClose_ fires once per connection.
		/// </summary>
		public override Boolean Close(Int32 disconnectReason)
		{
			singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.Close] : state(" + state_ + "), " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);
			
			if (!IsConnected(state_))
				return true;
			
			state_ = SocketState.Disconnected;
			
			try
			{
				// A failure to shut down the send side is only logged, so the socket is still
				// closed and onClose_ still notified.
				client_.Shutdown(SocketShutdown.Send);
			}
			catch (SocketException e)
			{
				singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.Shutdown] : state(" + state_ + "), + SocketException(" + e.ErrorCode + "), " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);
			}
			
			client_.Close();
			
			if (onClose_ != null)
				onClose_(this, disconnectReason, onCloseContext_);

			return true;
		}
		
		/// <summary>
		/// Notifies onNetworkError_ if one is set; the only call site shown is the SocketException
		/// path of Connect.
		/// </summary>
		private void OnNetworkError()
		{
			singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.Shutdown] state(" + state_ + "), OnNetworkError" );

			if (onNetworkError_ != null)
				onNetworkError_(this, onNetworkErrorContext_);
		}
	};
}
