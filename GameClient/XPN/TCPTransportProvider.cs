/*
 * Implements the XTCP transport over a TCP socket, framing each message with a 7-byte header: a
 * big-endian payload length, a sequence number and a flag byte. Connect creates a socket and wires
 * its events to this provider. Once the socket connects, OnConnected builds a TCPLink and sends a
 * connect request. DoOnReceived then parses frames from the socket's read stream until the answer
 * completes the handshake, after which payloads go to params_.callback. Sends pass through
 * SendPacket, which stamps the link's next sequence number and the flag bits; Init must have set
 * params_ before any handler runs.
 */
using System;
using System.IO;

namespace XPN
{
    class TcpTransportHeader
    {
        /// <summary>
        /// Length of the payload after the header, not counting the 7 header bytes; SendPacket
        /// takes it from the packet's written length before the header is saved.
        /// </summary>
        public UInt32 payloadLength;
        public UInt16 sequence;
        public byte flag;

        public static uint GetHeaderSize()
        {
            // 4 + 2 + 1 = 7 bytes.
            return sizeof(UInt32) + sizeof(UInt16) + sizeof(byte);
        }

        public bool Save(XPNMemory xpnMemory)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);

            // Multi-byte fields are written in network byte order; for example, a payloadLength of
            // 300 becomes the bytes 00 00 01 2C.
            writer.Write(System.Net.IPAddress.HostToNetworkOrder((Int32)payloadLength));
            writer.Write(System.Net.IPAddress.HostToNetworkOrder((Int16)sequence));
            writer.Write(flag);

            writer.Flush();
            // GetBuffer returns the stream's whole backing array, which can be longer than what
            // was written, so ms.Length limits the copy to the 7 header bytes.
            bool written = xpnMemory.Write(ms.GetBuffer(), (uint)ms.Length);
            writer.Close();
            return written;
        }

        public bool Load(BinaryReader binaryReader)
        {
            // Reads the fields in the order Save writes them and converts them back from network
            // order; the caller must make sure 7 bytes are available, which GetTransportHeader
            // checks.
            payloadLength = (UInt32)System.Net.IPAddress.NetworkToHostOrder(binaryReader.ReadInt32());
            sequence = (UInt16)System.Net.IPAddress.NetworkToHostOrder(binaryReader.ReadInt16());
            flag = binaryReader.ReadByte();
            return true;
        }
    }

    class TcpTransportProvider : ITransportProvider
    {
        private const int XPNTF_INTERNAL = (1 << 0);
        private const int XPNTF_SECURE = (1 << 1);
        /// <summary>
        /// A payload longer than this makes GetTransportHeader fail, and the link is disconnected.
        /// </summary>
        private const uint XTCP_MAX_PACKET_SIZE = 2072576;

        bool inited_ = false;
        TransportProviderParams params_;
        private Common.SingletonManager singletonInstance_;

        internal TcpTransportProvider(Common.SingletonManager singletonInstance)
{
            singletonInstance_ = singletonInstance;
        }

        /// <summary>
        /// A second Init without Uninit returns false and keeps the old params. Completion is
        /// reported synchronously through the new callback before this method returns.
        /// </summary>
        public bool Init(TransportProviderParams p)
        {
            if (inited_) {
                return false;
            }
            if (params_ != null) {
                params_ = null;
            }
            params_ = p;
            inited_ = true;

            params_.callback.OnInitCompleted(params_, true);
            return true;
        }

        /// <summary>
        /// Always returns true; OnUninitCompleted fires only if params were set, and params_ is
        /// cleared afterwards.
        /// </summary>
        public bool Uninit()
        {
            if (inited_) {
                inited_ = false;
            }

            if (params_ != null) {
                params_.callback.OnUninitCompleted(params_);
                params_= null;
            }
            return true;
        }

        /// <summary>
        /// Returns true once the socket's connect has started; the link and the connect result
        /// arrive later through OnConnected. The caller's context goes to the connect handler,
        /// while the receive and close handlers get this provider and find the link from the
        /// socket's data instead.
        /// </summary>
        public bool Connect(string addr, object context)
        {
            ITCPSocket tcpSocket = null;
            try {
                // NoLock() chooses between this socket class and the locking TCPSocket.
                if (singletonInstance_.obvoLin_.NoLock()) {
                    tcpSocket = new TCPSocket_NoLock(singletonInstance_);
                } else {
                    tcpSocket = new TCPSocket(singletonInstance_);
                }
            } catch (Exception ex) {
                singletonInstance_.log_.DebugLog("[TcpTransportProvider.Connect()] exception : " + ex.ToString());
                return false;
            }
            tcpSocket.SetOnConnected(OnConnected, context);
            tcpSocket.SetOnReceived(OnReceived, this);
            tcpSocket.SetOnClose(OnDisconnected, this);

            XPNAddress xpnaddr = new XPNAddress(addr);

            String ip = xpnaddr.GetValue("ip");
            String portStr = xpnaddr.GetValue("port");
            // The address string is parsed for ip and port keys; Convert.ToInt32 throws on a port
            // that is not numeric.
            int port = Convert.ToInt32(portStr);

            if (!tcpSocket.Connect(ip, port)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The reason is stored on the link before Close so DoOnDisconnected can read it; a null
        /// link returns false.
        /// </summary>
        public bool Disconnect(ILink link, int reason)
        {
            if (link == null) {
                return false;
            }
            TCPLink tcpLink = (TCPLink)link;
            tcpLink.SetDisconnectReason(reason);
            if (! tcpLink.GetTCPSocket().Close(reason)) {
                return false;
            }
            return true;
        }

        public bool Send(ILink link, XPNMemory msg, uint flags)
        {
            TCPLink tcpLink = (TCPLink)link;
            // Encryption needs the secure flag bit (4), a secure link and a completed handshake;
            // without all three the message is sent as is.
            if ((4u & flags) == 4u && // XPN_SEND_SECURE
                tcpLink.IsSecure() && tcpLink.IsHandShaked()) {
                return SendSecure(tcpLink, msg, flags);
            } else {
                return SendUnSecure(tcpLink, msg, flags);
            }
        }

        private bool IsSecure()
        {
            return params_.security;
        }

        /// <summary>
        /// Stores the link as the socket's data, which OnReceived and OnDisconnected depend on, and
        /// then sends the connect request.
        /// </summary>
        private bool DoOnConnected(TCPLink tcpLink)
        {
            ITCPSocket tcpSocket = tcpLink.GetTCPSocket();
            tcpSocket.SetData(tcpLink);

            if (!SendConnectRequest(tcpLink)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses as many complete frames as the read stream holds and stops if the provider is
        /// uninitialized. An oversized header, a wrong sequence number, a failed internal packet or
        /// a non-internal packet before the handshake each disconnect with a matching reason.
        /// </summary>
        private void DoOnReceived(TCPLink tcpLink, bool isConnector)
        {
            ITCPSocket tcpSocket = tcpLink.GetTCPSocket();
            TcpTransportHeader header = new TcpTransportHeader();

            while (inited_) {
                header.payloadLength = 0;
                header.sequence = 0;
                header.flag = 0;

                if (!GetTransportHeader(tcpSocket.GetReadStream(), header)) {
                    Disconnect(tcpLink, DRADAVIO.Client.ErrorCode.XPNTE_TOO_LARGE_PACKET);
                    return;
                }

                // GetTransportHeader leaves payloadLength at 0 when the header or its payload has
                // not fully arrived, so a zero here ends the loop until more data comes; a frame
                // with a real zero-length payload also ends it here.
                if (header.payloadLength == 0) {
                    return;
                }

                if (!tcpLink.recvSeq(header.sequence)) {
                    Disconnect(tcpLink, DRADAVIO.Client.ErrorCode.XPNTE_SEQUENCE_ERROR);
                    return;
                }

                // After the handshake every frame is treated as a user payload; before it, only
                // frames with the internal flag are accepted.
                if (tcpLink.IsHandShaked()) {
                    byte[] byteArray = new byte[header.payloadLength];
                    tcpSocket.GetReadStream().Read(byteArray, header.payloadLength);
                    HandleUserPacket(tcpLink, header, byteArray, header.payloadLength);
                }
                //inner packet
                else if ((header.flag & XPNTF_INTERNAL) != 0) {
                    //client
                    if (!DispatchInternalPacket(tcpLink, tcpSocket.GetReadStream(), isConnector)) {
                        Disconnect(tcpLink, DRADAVIO.Client.ErrorCode.XPNTE_HANDSHAKING_FAILED);
                        return;
                    }
                } else {
                    Disconnect(tcpLink, DRADAVIO.Client.ErrorCode.XPNTE_NOT_COMPLETED_HANDSHAKING);
                    return;
                }
            }
        }

        private void DoOnDisconnected(TCPLink tcpLink, bool connector)
        {
            // Before the handshake, a close counts as a connect failure and is reported through
            // OnConnected, but only on the connecting side; after the handshake it is reported as
            // a disconnect.
            if (! tcpLink.IsHandShaked()) {
                // deceide connecting fail reason
                int disconnectReason = tcpLink.GetDisconnectReason();
                // 991243 is skipped because HandleAnsConnect and HandleAnsSecureConnect disconnect
                // with it after already reporting OnConnected with the server's error code; a
                // reason of 0 is reported as a handshake failure.
                if (991243 != disconnectReason) // XPN_RESULT_CONNECTION_DROPPED_BY_SERVER_BY_HASH_MISSMATCH
                {
                    if (0 == disconnectReason) {
                        disconnectReason = DRADAVIO.Client.ErrorCode.XPNTE_HANDSHAKING_FAILED;
                    }

                    if (connector) {
                        params_.callback.OnConnected(
                            tcpLink,
                            disconnectReason,
                            tcpLink.GetConnectContext());
                    }
                }
            } else {
                params_.callback.OnDisconnected(tcpLink, tcpLink.GetDisconnectReason());
            }
        }

        // protocol --------------
        private bool SendConnectRequest(TCPLink tcpLink)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);

            // params_.security selects the secure or plain request; either one goes out through
            // InternalSend as an unencrypted internal packet.
            if (IsSecure()) {
                TCP_TP.ReqSecureConnect req = new TCP_TP.ReqSecureConnect();
                req.Save(writer);

                writer.Flush();
            } else {
                TCP_TP.ReqConnect req = new TCP_TP.ReqConnect();
                req.Save(writer);

                writer.Flush();
            }

            return InternalSend(tcpLink, ms.GetBuffer(), (uint)ms.Length);
        }

        private void HandleUserPacket(TCPLink tcpLink, TcpTransportHeader header, byte[] byteArray, uint bufLen)
        {
            // decripts user msg.
            if (tcpLink.IsSecure() && (header.flag & XPNTF_SECURE) == XPNTF_SECURE) {
                // A payload is decrypted only on a secure link and only when its header carries
                // the secure bit; bufLen stays the header's payload length.
                global::XPN.Security.CryptoManager manager = tcpLink.cryptoManager_;
                byteArray = manager.Decrypt(byteArray);
                params_.callback.OnRecved(tcpLink, 0, byteArray, (int)bufLen);
            } else {
                params_.callback.OnRecved(tcpLink, 0, byteArray, (int)bufLen);
            }
        }

        public uint GetMaxHeaderSizeOfUserMsg()
        {
            return TcpTransportHeader.GetHeaderSize();
        }

        //////////////////////////////////////////////////////////////////////////
        //
        //      INTERNAL HANDLER
        //
        private bool DispatchInternalPacket(TCPLink tcpLink, XPNStream stream, bool isConnector)
        {
            // Answers are accepted only on the connecting side; any other message type is ignored
            // and true is returned.
            int type = stream.PeekInt();

            switch (type) {
                case TCP_TP.AnsConnect.nMsgID: // TYPE_ANS_CONNECT
                    if (!isConnector) {
                        return false;
                    }
                    HandleAnsConnect(tcpLink, stream);
                    break;

                case TCP_TP.AnsSecureConnect.nMsgID: // TYPE_ANS_SEQURE_CONNECT
                    if (!isConnector) {
                        return false;
                    }
                    HandleAnsSecureConnect(tcpLink, stream);
                    break;

                default:
                    break;
            }
            return true;
        }

        private void HandleAnsConnect(TCPLink tcpLink, XPNStream stream)
        {
            //Parse
            TCP_TP.AnsConnect connect = new TCP_TP.AnsConnect();
            connect.Load(stream.GetBinaryReader());

            // A nonzero server error disconnects with 991243 so DoOnDisconnected does not report
            // the failure again; OnConnected is called in both cases with the server's code.
            if (connect.errorCode != 0) {
                Disconnect(tcpLink, 991243);
            } else {
                tcpLink.SetHandShaked();
            }
            params_.callback.OnConnected(tcpLink, (int)connect.errorCode, tcpLink.GetConnectContext());
        }

        private void HandleAnsSecureConnect(TCPLink tcpLink, XPNStream stream)
        {
            //Parse
            TCP_TP.AnsSecureConnect connect = new TCP_TP.AnsSecureConnect();
            connect.Load(stream.GetBinaryReader());

            if (connect.errorCode != 0) {
                Disconnect(tcpLink, 991243);
            } else {
                // The key and IV from the answer set up the link's CryptoManager, which SendSecure
                // and HandleUserPacket use from then on.
                tcpLink.cryptoManager_ = new global::XPN.Security.CryptoManager(connect.Key_Cipher.ToArray(), connect.IV.ToArray());
                tcpLink.SetHandShaked(0);
            }
            params_.callback.OnConnected(tcpLink, (int)connect.errorCode, tcpLink.GetConnectContext());
        }

        //////////////////////////////////////////////////////////////////////////
        //
        //      SEND HANDLER
        //

        private bool SendSecure(TCPLink tcpLink, XPNMemory packet, uint flags)
        {
            // The written bytes are encrypted in place, starting at the packet's position, before
            // the header is added.
            global::XPN.Security.CryptoManager manager = tcpLink.cryptoManager_;

            //Direct memory access
            byte[] byteArray = new byte[packet.GetWrittenLength()];
            Array.Copy(packet.GetByteArray(),packet.GetPosition(),byteArray,0, byteArray.Length);
            byteArray = manager.Encrypt(byteArray);
            Array.Copy(byteArray, 0, packet.GetByteArray(), packet.GetPosition(), byteArray.Length);

            return SendPacket(tcpLink, packet, flags, false);
        }

        private bool SendUnSecure(TCPLink tcpLink, XPNMemory packet, uint flags)
        {
            return SendPacket(tcpLink, packet, flags, false);
        }

        private bool InternalSend(TCPLink tcpLink, byte[] internalMsg, uint bufLen)
        {
            // The buffer is sized for the message plus the 7-byte header.
            XPNMemory packet = new XPNMemory(bufLen + TcpTransportHeader.GetHeaderSize());
            if (!packet.Write(internalMsg, bufLen)) {
                return false;
            }

            return SendPacket(tcpLink, packet, 0, true);
        }

        private bool SendPacket(TCPLink tcpLink, XPNMemory packet, uint flags, bool internalPacket)
        {
            TcpTransportHeader header = new TcpTransportHeader();
            header.payloadLength = packet.GetWrittenLength();
            // Bit 4 of flags sets XPNTF_SECURE, and internal packets also get XPNTF_INTERNAL, so
            // the connect request goes out with flag 1.
            header.flag |= (byte)((flags & 4u) == 4u ? XPNTF_SECURE : 0); // setting SECURE

            if (internalPacket) {
                header.flag |= XPNTF_INTERNAL;
            }

            // Each call takes the link's next send sequence, which the receiving side checks with
            // recvSeq.
            header.sequence = tcpLink.SendSeq();
            if (!header.Save(packet)) {
                return false;
            }

            return tcpLink.GetTCPSocket().Send(packet.GetByteArray(), packet.GetPosition(), packet.GetWrittenLength());
        }

        //////////////////////////////////////////////////////////////////////////
        //
        //      UTIL
        //

        private bool GetTransportHeader(XPNStream stream, TcpTransportHeader header)
        {
            // Returns false only for an oversized payload. It returns true without loading,
            // leaving the header zeroed, when fewer than 7 bytes or less than a full payload are
            // available. Example: with 10 bytes available, a length of 5 waits because only 3
            // payload bytes follow the header, while a length of 3 loads the header.
            uint available = stream.GetAvailableBytes();
            if (available < TcpTransportHeader.GetHeaderSize()) {
                return true;
            } 

            uint payloadLength = stream.PeekUInt();

            if (payloadLength > XTCP_MAX_PACKET_SIZE) {
                return false;
            }

            if (payloadLength > available - TcpTransportHeader.GetHeaderSize()) {
                return true;
            }

            BinaryReader binaryReader = stream.GetBinaryReader();
            header.Load(binaryReader);
            return true;
        }


        private void OnConnected(ITCPSocket tcpSocket, object context, int error)
        {
            // A socket-level connect failure is reported as a handshake failure with no link.
            if (error != 0) { // FAILED
                params_.callback.OnConnected(null, DRADAVIO.Client.ErrorCode.XPNTE_HANDSHAKING_FAILED, context);
            } else {
                TCPLink tcpLink = new TCPLink(tcpSocket);
                tcpLink.SetConnectContext(context);

                if (!DoOnConnected(tcpLink)) {
                    params_.callback.OnConnected(
                        null,
                        DRADAVIO.Client.ErrorCode.XPNTE_HANDSHAKING_FAILED,
                        context);

                    // The close handler is cleared first, so closing this half-set-up socket does
                    // not run OnDisconnected, which would report OnConnected a second time.
                    tcpSocket.SetOnClose(null, null);
                    tcpSocket.Close(DRADAVIO.Client.ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_XPNHANDSHAKINGFAILED);
                }
            }
        }

        private void OnReceived(ITCPSocket tcpSocket, object context)
        {
            TCPLink tcpLink = (TCPLink)tcpSocket.GetData();
            // The link is always treated as the connecting side, since this provider opens
            // connections only through Connect.
            DoOnReceived(tcpLink, true);
        }

        private void OnDisconnected(ITCPSocket tcpSocket, int disconnectReason, object context)
        {
            // The close reason from the socket replaces any reason Disconnect stored before.
            TCPLink tcpLink = (TCPLink)tcpSocket.GetData();
            tcpLink.SetDisconnectReason(disconnectReason);
            DoOnDisconnected(tcpLink, true);
        }
    }
}
