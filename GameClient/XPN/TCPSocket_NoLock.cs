/*
 * Wraps one IPv4 TCP socket for the client and turns asynchronous connect and receive completions
 * into result objects that are enqueued rather than handled on the completion thread. Connect
 * starts BeginConnect. OnAsyncConnected then fills a ConnectResult that carries OnConnected as its
 * callback and enqueues it on the queue taken from obvoLin_. OnConnected records the endpoints,
 * marks the socket Connected, registers receiveResultQueue_ in recvQueueCollection_ and starts a
 * receive chain. In that chain each successful OnAsyncReceived enqueues its result and re-arms the
 * next receive. OnReceived takes the fields a receive result carries, feeds data to readStream_
 * and the onReceived_ handler, and turns a shutdown or an error into Close, which raises onClose_
 * once per connection.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace XPN
{
    // A simple class with handlers for input, output, and errors
    public class TCPSocket_NoLock : ITCPSocket
    {
        /// <summary>
        /// Only two states exist: Close checks this to act only once, and Send and OnReceived use
        /// it to reject work after the socket is closed.
        /// </summary>
        private enum SocketState
        {
            Connected = 0,
            Disconnected = 1,
        };

        /// <summary>
        /// Carries what OnAsyncConnected needs through BeginConnect's state object, because that
        /// static callback has no instance to read from.
        /// </summary>
        internal class AsyncConnectContext
        {
            public Socket s_;
            public DRADAVIO.Client.ConnectResultQueue connectResultQueue_;
            public OnConnectCallback resultCallback;
        }

        /// <summary>
        /// State for one pending receive. Every re-armed receive gets a new instance with its own
        /// buffer, so a buffer already enqueued in a ReceiveResult is not written again by the next
        /// receive.
        /// </summary>
        internal class AsyncReceiveContext_NoLock
        {
            /// <summary>
            /// Size of the buffer each re-armed receive gets, and the fallback size for readBuffer_
            /// when the socket's receive buffer size can't be read.
            /// </summary>
            public const int BufferSize = 1024;
            public TCPSocket_NoLock tcpSocket_;
            public Socket s_;
            public DRADAVIO.Client.ReceiveResultQueue_NoLock receiveResultQueue_;
            public byte[] buffer = new byte[BufferSize];
        }

        private SocketState state_ = SocketState.Disconnected;
        /// <summary>
        /// Created once per instance. After Close disposes it, a later Connect on this instance
        /// fails in its ObjectDisposedException catch and returns false.
        /// </summary>
        private Socket client_ = new Socket
            (AddressFamily.InterNetwork,
                SocketType.Stream, 
                ProtocolType.Tcp);
        /// <summary>
        /// Used as the buffer for the first receive only; later receives use the 1024-byte buffer
        /// in each new context.
        /// </summary>
        private byte[] readBuffer_;
        private XPNStream readStream_ = new XPNStream();

        /// <summary>
        /// Set in OnConnected and used only in log lines; both stay NotConnected if reading the
        /// endpoints throws.
        /// </summary>
        private string strLocalEndPoint_ = NOT_CONNECTED;
        private string strRemoteEndPoint_ = NOT_CONNECTED;
        private const string NOT_CONNECTED = "NotConnected";

        private TCPSocketConnectEventHandler onConnected_ = null;
        private object onConnectedContext_ = null;

        private TCPSocketEventHandler onReceived_ = null;
        private object onReceivedContext_ = null;

        private TCPSocketCloseEventHandler onClose_ = null;
        private object onCloseContext_ = null;

        private TCPSocketEventHandler onNetworkError_ = null;
        private object onNetworkErrorContext_ = null;

        /// <summary>
        /// Opaque per-socket value; TcpTransportProvider stores the TCPLink here so its handlers
        /// can find the link from the socket.
        /// </summary>
        private object data_ = null;
        private Common.SingletonManager singletonInstance_;
        /// <summary>
        /// Collects results from every OnAsyncReceived in this socket's chain. It is added to
        /// recvQueueCollection_ in OnConnected and removed in Close, or as soon as the first
        /// receive fails to start.
        /// </summary>
        internal DRADAVIO.Client.ReceiveResultQueue_NoLock receiveResultQueue_ = new DRADAVIO.Client.ReceiveResultQueue_NoLock();

        internal TCPSocket_NoLock(Common.SingletonManager singletonInstance)
        {
            singletonInstance_ = singletonInstance;
            try {
                // ReceiveBufferSize is read from the socket options; if that query throws, the
                // 1024-byte context size is used instead.
                readBuffer_ = new byte[client_.ReceiveBufferSize];
            } catch (Exception) {
                readBuffer_ = new byte[AsyncReceiveContext_NoLock.BufferSize];
            }
        }

        /// <summary>
        /// Runs on the completion thread of BeginConnect, touches no instance state and only fills
        /// a ConnectResult. The finally block enqueues that result on success, on each caught
        /// exception and on the early return when the socket reports not connected, so each
        /// completed attempt produces one queued result.
        /// </summary>
        internal static void OnAsyncConnected(IAsyncResult result)
        {
            AsyncConnectContext context =
                (AsyncConnectContext)result.AsyncState;
            ConnectResult details = new ConnectResult();
            details.onConnectedCallback = context.resultCallback;

            details.socket_ = context.s_;
            try
            {
                // EndConnect throws for a refused or failed connect, and the SocketException
                // branch then keeps the native error code in socketErrorCode.
                context.s_.EndConnect(result);
                if (!context.s_.Connected) {
                    details.errorCode = 1;  // XPN_RESULT_CONNECT_FAILED;
                    details.socketErrorCode = 0; // XPN_RESULT_SUCCESS;
                    details.errorMessage = "";
                    details.stackTrace = "";
                    return;
                }
                details.errorCode = 0; // XPN_RESULT_SUCCESS;
                details.socketErrorCode = 0; // XPN_RESULT_SUCCESS;
                details.errorMessage = "";
                details.stackTrace = "";
            }
            catch (SocketException ex)
            {
                details.errorCode = 2; // XPN_RESULT_SOCKET_EXCEPTION;
                details.socketErrorCode = ex.ErrorCode;
                details.errorMessage = "";
                details.stackTrace = ex.StackTrace;
            }
            catch (Exception ex)
            {
                details.errorCode = 3; // XPN_RESULT_EXCEPTION;
                details.socketErrorCode = 0; // XPN_RESULT_SUCCESS;
                details.errorMessage = ex.Message;
                details.stackTrace = ex.StackTrace;
            }
            finally
            {
                context.connectResultQueue_.Enqueue(details);
            }
        }

        /// <summary>
        /// Completion callback for every receive in the chain. It turns EndReceive's outcome into
        /// one ReceiveResult, enqueues it, and starts the next receive only when that result is a
        /// success. A zero-byte read means the peer closed gracefully; it gets code 1, which ends
        /// the chain.
        /// </summary>
        internal static void OnAsyncReceived(IAsyncResult result) 
        {
            //Wrap the passed accept context into an AsyncReceiveContext_NoLock 
            //class as this is the type of class that OnAsyncReceived is 
            //expecting in the callback
            AsyncReceiveContext_NoLock context =
            (AsyncReceiveContext_NoLock)result.AsyncState;

            //結果は一つのメンバーごとのメンバー変数でメインスレッドに渡して下さい
            DRADAVIO.Client.ReceiveResultQueue_NoLock.ReceiveResult details;
            details = new DRADAVIO.Client.ReceiveResultQueue_NoLock.ReceiveResult();
            details.tcpSocket = context.tcpSocket_;
            details.errorCode = 0; // XPN_RESULT_SUCCESS;
            details.socketErrorCode = 0; // XPN_RESULT_SOCKET_ERROR_SUCCESS;
            details.errorMessage = "";
            details.bytes = 0;
            details.buffer = null;

            int readBytes = 0;
            try
            {
                //Read data from the client socket. 
                readBytes = context.s_.EndReceive(result);
                // The count and the buffer are kept even for a zero-byte read; OnReceived uses the
                // buffer only when errorCode is 0.
                details.bytes = readBytes;
                details.buffer = context.buffer;
                if (readBytes == 0)
                {
                    //shutdown
                    details.errorCode = 1; // XPN_RESULT_SHUTDOWN;
                }
                else if (readBytes < 0)
                {
                    details.errorCode = 10; // XPN_RESULT_SOCKET_ERROR;
                }

                //if you get here then it means that the app is still running and we can continue to wait for client messages
            }
            catch (SocketException se)
            {
                details.errorCode = 8; // XPN_RESULT_SOCKET_EXCEPTION;
                details.socketErrorCode = se.ErrorCode;
                details.errorMessage = se.Message;
            }
            catch (ArgumentNullException ane)
            {
                // ArgumentNullException is caught before ArgumentException, and
                // ObjectDisposedException before InvalidOperationException, because the first type
                // of each pair derives from the second; reversing either pair would not compile.
                details.errorCode = 3; // XPN_RESULT_EXCEPTION;
                details.socketErrorCode = 0; // XPN_RESULT_SUCCESS;
                details.errorMessage = ane.Message;
            }
            catch (ArgumentException ae)
            {
                details.errorCode = 5; // XPN_RESULT_ARGUMENT_EXCEPTION;
                details.socketErrorCode = 0; // XPN_RESULT_SUCCESS;
                details.errorMessage = ae.Message;
            }
            catch (ObjectDisposedException ode)
            {
                details.errorCode = 6; // XPN_RESULT_OBJECT_DISPOSED_EXCEPTION;
                details.socketErrorCode = 0; // XPN_RESULT_SUCCESS;
                details.errorMessage = ode.Message;
            }
            catch (System.InvalidOperationException ioe)
            {
                details.errorCode = 7; // XPN_RESULT_INVALID_OPERATION_EXCEPTION;
                details.socketErrorCode = 0; // XPN_RESULT_SUCCESS;
                details.errorMessage = ioe.Message;
            }
            catch (Exception ex)
            {
                details.errorCode = 9; // XPN_RESULT_EXCEPTION;
                details.socketErrorCode = 0; // XPN_RESULT_SUCCESS;
                details.errorMessage = ex.Message;
            }
            finally
            {
                // Enqueueing here, before the next BeginReceive below, puts this result in the
                // queue ahead of anything the next receive can produce, so results stay in arrival
                // order.
                context.receiveResultQueue_.Enqueue(details);
            }

            if (details.errorCode == 0) // XPN_RESULT_SUCCESS
            {
                // The fresh context gets a new 1024-byte buffer rather than reusing
                // context.buffer, which has just been handed to the queue.
                AsyncReceiveContext_NoLock nextContext =
                    new AsyncReceiveContext_NoLock();
                nextContext.s_ = context.s_;
                nextContext.tcpSocket_ = context.tcpSocket_;
                nextContext.receiveResultQueue_ = context.receiveResultQueue_;

                //Get the rest of the data.
                try
                {
                    nextContext.s_.BeginReceive(nextContext.buffer, 0,
                        nextContext.buffer.Length, 0, OnAsyncReceived, nextContext);
                }
                catch (Exception exception)
                {
                    // If re-arming throws, no further callback will come, so the failure is
                    // enqueued here as its own result after the success result already queued.
                    // ArgumentOutOfRangeException maps to code 4. Unlike the EndReceive path, the
                    // SocketException branch here leaves socketErrorCode at 0.
                    DRADAVIO.Client.ReceiveResultQueue_NoLock.ReceiveResult details2;
                    details2 = new DRADAVIO.Client.ReceiveResultQueue_NoLock.ReceiveResult();
                    details2.tcpSocket = context.tcpSocket_;
                    details2.errorCode = 0; // XPN_RESULT_SUCCESS;
                    details2.socketErrorCode = 0; // XPN_RESULT_SOCKET_ERROR_SUCCESS;
                    details2.errorMessage = "";
                    details2.bytes = 0;
                    details2.buffer = null;

                    if (exception is ArgumentNullException) {
                        details2.errorCode = 3; // XPN_RESULT_EXCEPTION;
                        details2.socketErrorCode = 0; // XPN_RESULT_SUCCESS;
                        details2.errorMessage = exception.Message;
                    }
                    else if (exception is ObjectDisposedException) {
                        details2.errorCode = 6; // XPN_RESULT_OBJECT_DISPOSED_EXCEPTION;
                        details2.socketErrorCode = 0; // XPN_RESULT_SUCCESS;
                        details2.errorMessage = exception.Message;
                    }
                    else if (exception is ArgumentOutOfRangeException) {
                        details2.errorCode = 4; // XPN_RESULT_BAD_LENGTH;
                        details2.socketErrorCode = 0; // XPN_RESULT_SUCCESS;
                        details2.errorMessage = exception.Message;
                    }
                    else if (exception is SocketException) {
                        details2.errorCode = 8; // XPN_RESULT_SOCKET_EXCEPTION;
                        details2.socketErrorCode = 0; // XPN_RESULT_SUCCESS;
                        details2.errorMessage = exception.Message;
                    }
                    else {
                        //Socket.BeginReceive might throw.
                        details2.errorCode = 9; // XPN_RESULT_EXCEPTION;
                        details2.socketErrorCode = 0; // XPN_RESULT_SUCCESS;
                        details2.errorMessage = exception.Message;
                    }
                    nextContext.receiveResultQueue_.Enqueue(details2);
                }
            }
        }

        /// <summary>
        /// Starts an asynchronous connect and returns true once BeginConnect has been issued; the
        /// outcome arrives later through the connect result queue and OnConnected. A false return
        /// means the attempt never started. IPAddress.Parse runs before the try, so a malformed ip
        /// string throws out of this method instead of returning false.
        /// </summary>
        public override bool Connect(string ip, int port)
        {
            IPAddress ipaddr = IPAddress.Parse(ip);
            IPEndPoint ipe = new IPEndPoint(ipaddr, port);
            singletonInstance_.log_.DebugLog_XpnTcp("[Connect TCPSocket()] state("+state_+"), connect to "+ipe.ToString());

            try
            {
                AsyncConnectContext context = new AsyncConnectContext();
                context.s_ = client_;
                // Binding the instance method OnConnected into the result lets the static
                // completion path reach this socket again.
                context.resultCallback = OnConnected;
                context.connectResultQueue_ = singletonInstance_.obvoLin_.GetConnectResultQueue();
                client_.BeginConnect(ipe, OnAsyncConnected, context);
            }
            catch (ArgumentNullException ane)
            {
                singletonInstance_.log_.DebugLog_XpnTcp("[Connect TCPSocket()] state(" + state_ + "), " + ane.ToString());
                return false;
            }
            catch (ArgumentOutOfRangeException arove)
            {
                singletonInstance_.log_.DebugLog_XpnTcp("[Connect TCPSocket()] state(" + state_ + "), " + arove.ToString());
                return false;
            }
            catch (SocketException se)
            {
                singletonInstance_.log_.DebugLog_XpnTcp("[Connect TCPSocket() state(" + state_ + "), SocketError(" + se.ErrorCode + ")]");
                singletonInstance_.log_.DebugLog_XpnTcp(se.StackTrace);
                // Only a SocketException goes to the network error handler; the other failures are
                // only logged.
                OnNetworkError();
                return false;
            }
            catch (ObjectDisposedException ode)
            {
                singletonInstance_.log_.DebugLog_XpnTcp("[Connect TCPSocket()] state(" + state_ + "), " + ode.ToString());
                return false;
            }

            return true;
        }


        // sync call...
        // return false if the packet is not written completely
        public override bool Send(byte[] byteArray, uint offset, uint length)
        {
            if (state_ == SocketState.Disconnected)
            {
                singletonInstance_.log_.DebugLog_XpnTcp("[Send TCPSocket()] state("+state_+"), Error : Write on disconnected socket");
                return false;
            }

            Int32 bytesSent;
            try
            {
                bytesSent = client_.Send(byteArray, (Int32)offset, (Int32)length, SocketFlags.None);
                singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.Send(" + bytesSent + "[" + length + "])] state(" + state_ + "), " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);
                singletonInstance_.log_.DebugLog_XpnTcp_Packet(byteArray, offset, (uint)bytesSent);
                return (bytesSent == (Int32)length);
            }
            catch (SocketException se)
            {
                singletonInstance_.log_.DebugLog_XpnTcp("[Send TCPSocket() : SocketError(" + se.ErrorCode + ")] state(" + state_ + "), " + se.Message);
                singletonInstance_.log_.DebugLog_XpnTcp(se.StackTrace);
                Close(DRADAVIO.Client.ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_SENDFAILED);
                return false;
            }
            catch (Exception e)
            {
                singletonInstance_.log_.DebugLog_XpnTcp("[Send TCPSocket()] state(" + state_ + "), " + e.Message);
                singletonInstance_.log_.DebugLog_XpnTcp(e.StackTrace);
                Close(DRADAVIO.Client.ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_SENDFAILED);
                return false;
            }
        }


        public override void SetData(object data)
        {
            data_ = data;
        }

        public override object GetData()
        {
            return data_;
        }

        public override XPNStream GetReadStream()
        {
            return readStream_;
        }

        public override void SetOnConnected(TCPSocketConnectEventHandler callback, object context)
        {
            // This context comes back as the second argument of every onConnected_ call.
            onConnected_        = callback;
            onConnectedContext_ = context;
        }

        public override void SetOnReceived(TCPSocketEventHandler callback, object context)
        {
            onReceived_         = callback;
            onReceivedContext_  = context;
        }

        public override void SetOnClose(TCPSocketCloseEventHandler callback, object context)
        {
            onClose_         = callback;
            onCloseContext_  = context;
        }

        // 내부에서 호출하는 콜백함수 이므로 락을 잡지 않습니다.
        public void OnReceived(
            byte[] buffer,
            int bytesReceived,
            int errorCode,
            int socketError,
            String errorMsg)
        {
            // Error codes are the ones OnAsyncReceived assigns: 0 means data, 1 means the peer
            // shut down, and any other value is a failure.
            singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.OnReceived] bytes(" + bytesReceived + "), error(" + errorCode + "), socketError(" + socketError + "), state(" +state_+ "), " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);

            if (errorCode == 0) // XPN_RESULT_SUCCESS
            {
                // The bytes are appended to readStream_ and the handler reads from that stream
                // during the call; Reset runs only after the handler returns, so data must be
                // consumed inside the handler.
                readStream_.Write(buffer, bytesReceived);
                singletonInstance_.log_.DebugLog_XpnTcp_Packet(readStream_, buffer, bytesReceived, bytesReceived);
                if (onReceived_ != null) {
                    onReceived_(this, onReceivedContext_);
                }
                readStream_.Reset();
            }
            else if (errorCode == 1) // XPN_RESULT_SHUTDOWN
            {
                if (state_ == SocketState.Connected) {
                    Close(DRADAVIO.Client.ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_READSTREAMCLOSED);
                }
            }
            else
            {
                // The Connected check skips Close when the socket is already closed, for example
                // when a failed receive result follows a local Close.
                if (state_ == SocketState.Connected) {
                    int disconnectReason = 0; // XPN_RESULT_SUCCESS;
                    // Example: code 6 from a disposed socket closes with the socket-disposed
                    // reason, while code 8 from a SocketException closes with -1.
                    if (errorCode == 6) { // XPN_RESULT_OBJECT_DISPOSED_EXCEPTION
                        disconnectReason = DRADAVIO.Client.ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_SOCKETDISPOSED;
                    } else {
                        disconnectReason = -1;
                    }
                    Close(disconnectReason);
                }
            }
        }

        /// <summary>
        /// Handles the queued connect result; results for any socket other than client_ are only
        /// logged. On success it stores the endpoints, marks the socket Connected, registers the
        /// receive queue, starts the first receive and reports 0 to onConnected_, or 4 if the
        /// receive could not start. If reading the endpoints throws, onConnected_ is also called
        /// with 2 or 3 and the setup continues. On failure, OnAsyncConnected's code (1, 2 or 3) is
        /// passed straight through.
        /// </summary>
        private void OnConnected(Socket s, int errorCode, int socketError, string errorMsg, string stackTrace)
        {
            if (s != client_) // socket mismatch
            {
                // not handle
                singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.OnConnected] An OnConnected event arrived, but socket does not match. The event is ignored.");
            }
            else
            {
                if (errorCode == 0) // XPN_RESULT_SUCCESS
                {
                    try {
                        strLocalEndPoint_ = client_.LocalEndPoint.ToString();
                        strRemoteEndPoint_ = client_.RemoteEndPoint.ToString();
                    } catch (SocketException ex) {
                        singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.OnConnected] failed to get endpoint. socketError(" + ex.ErrorCode + ")");
                        onConnected_(this, onConnectedContext_, 2); // XPN_RESULT_SOCKET_EXCEPTION;
                    } catch (Exception e) {
                        singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.OnConnected] failed to get endpoint. (" + e.ToString() + ")");
                        onConnected_(this, onConnectedContext_, 3); // XPN_RESULT_EXCEPTION;
                    }

                    // The state becomes Connected before the receive starts, so results of that
                    // receive, and Close, see a connected socket.
                    state_ = SocketState.Connected;
                    singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.OnConnected] state(" + state_ + "), " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);

                    AsyncReceiveContext_NoLock asyncReceiveContext =
                        new AsyncReceiveContext_NoLock();
                    asyncReceiveContext.s_ = client_;
                    asyncReceiveContext.tcpSocket_ = this;
                    asyncReceiveContext.receiveResultQueue_ = receiveResultQueue_;
                    asyncReceiveContext.buffer = readBuffer_;
                    int connectErrorCode = 0; // XPN_RESULT_SUCCESS

                    //Get receive data async.
                    try
                    {
                        // The queue is registered before BeginReceive so it is already in the
                        // collection when the first result can arrive; it is removed again if
                        // starting the receive throws.
                        singletonInstance_.obvoLin_.recvQueueCollection_.Add(receiveResultQueue_);
                        client_.BeginReceive(asyncReceiveContext.buffer, 0,
                            asyncReceiveContext.buffer.Length, 0,
                            OnAsyncReceived, asyncReceiveContext);
                    }
                    catch (Exception exception)
                    {
                        singletonInstance_.obvoLin_.recvQueueCollection_.Remove(receiveResultQueue_);
                        singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.OnConnected] state(" + state_ + "), ReceivePendingFailed (" + exception.Message + ") : " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);
                        connectErrorCode = 4; // XPN_RESULT_RECEIVE_PENDING_FAILED;
                    }

                    if (onConnected_ != null) {
                        onConnected_(this, onConnectedContext_, connectErrorCode);
                    }
                }
                else
                {
                    singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.OnConnected] state(" + state_ + "), errorCode(" + errorCode + "), socketError(" + socketError + "), errorMsg(" + errorMsg + ")");
                    onConnected_(this, onConnectedContext_, errorCode);
                }
            }
        }

        /// <summary>
        /// True for every state other than Disconnected; with two states, that means only
        /// Connected.
        /// </summary>
        private bool IsConnected(SocketState state)
        {
            return (state != SocketState.Disconnected);
        }

        /// <summary>
        /// Always returns true. The receive queue is removed from recvQueueCollection_ first, even
        /// when the socket is already closed. Only the first call after connecting shuts down
        /// sending, closes the socket and raises onClose_ with disconnectReason; later calls return
        /// at the state check.
        /// </summary>
        public override bool Close(int disconnectReason)
        {
            singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.Close] : state(" + state_ + "), " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);
            singletonInstance_.obvoLin_.recvQueueCollection_.Remove(receiveResultQueue_);

            // when you already closed
            if (IsConnected(state_) == false) {
                return true;
            }
            // The state changes before the socket is closed and onClose_ runs, so a Close
            // triggered again from the handler or from a late receive result returns early.
            state_ = SocketState.Disconnected;

            try {
                // Shutting down the send side can throw a SocketException if the peer is already
                // gone; that is logged and the socket is still closed.
                client_.Shutdown(SocketShutdown.Send);
            } catch (SocketException ex) {
                singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.Shutdown] : state(" + state_ + "), + SocketException(" + ex.ErrorCode + "), " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);
            }
            client_.Close();

            if (onClose_ != null)
            {
                //Raise Closed event.
                onClose_(this, disconnectReason, onCloseContext_);
            }
            return true;
        }


        /// <summary>
        /// Invokes onNetworkError_ if one is set; Connect's SocketException path is its only
        /// caller.
        /// </summary>
        private void OnNetworkError()
        {
            singletonInstance_.log_.DebugLog_XpnTcp("[TCPSocket.Shutdown] state(" + state_ + "), OnNetworkError");

            if (onNetworkError_ != null)
            {
                onNetworkError_(this, onNetworkErrorContext_);
            }
        }
    }
}
