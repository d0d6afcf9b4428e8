/*
 * Formats debug text and hands it to one line callback, and keeps shared client objects in one
 * holder. Log appends the current local time after " : " and drops the message when no callback
 * has been set. SingletonManager keeps the references given to Init and a two-level map from peer
 * and xpnId to WaiterPool.
 */
using System;
using System.Collections.Generic;
using DRADAVIO.Client;

namespace Common
{
    sealed class Log
    {
        private DebugOutput debugOutputLine_ = null;
        
        public Log()
        {
        }
        
        public void SetCallback(DebugOutput debugOutput, DebugOutput debugOutputLine)
        {
            // Each DebugLog variant writes only to this callback.
            debugOutputLine_ = debugOutputLine;
        }
        
        public void DebugLog(string msg)
        {
            if (debugOutputLine_ != null)
            {
                debugOutputLine_(msg + " : " + DateTime.Now.ToString());
            }
        }

        public void DebugLog_XpnTcp(string msg)
        {
            if (debugOutputLine_ != null)
            {
                // Example: "connect" becomes "[XpnTcp] connect : " followed by DateTime.Now in the
                // current culture's format.
                debugOutputLine_("[XpnTcp] " + msg + " : " + DateTime.Now.ToString());
            }
        }

        public void DebugLog_Xrpc(string msg)
        {
            if (debugOutputLine_ != null)
            {
                debugOutputLine_("[Xrpc] " + msg + " : " + DateTime.Now.ToString());
            }
        }

        public void DebugLog_XpnTcp_Packet(XPN.XPNStream readStream, byte[] readBuffer, int totalBytesRead, int bytesRead)
        {
        }

        public void DebugLog_XpnTcp_Packet(byte[] byteArray, uint offset, uint length)
        {
        }
    }

    sealed class SingletonManager
    {
        public DRADAVIO.Client.ObvoLin obvoLin_ = null;
        public Log log_ = null;
        public XPN.Engine engine_ = null;
        public XRPC.XRPC xrpc_ = null;
        public XRPC.XRPCStub xrpcStub_ = null;

        /// <summary>
        /// The outer key is the peer and the inner key is the xpnId.
        /// </summary>
        public Dictionary<XPN.IPeer, Dictionary<uint, XRPC.WaiterPool> > waiterPools_
            = new Dictionary<XPN.IPeer, Dictionary<uint, XRPC.WaiterPool>>();

        public SingletonManager()
        {
        }

        public void Init(DRADAVIO.Client.ObvoLin obvoLin, Log log, XPN.Engine engine, XRPC.XRPC xrpc, XRPC.XRPCStub xrpcStub)
        {
            obvoLin_ = obvoLin;
            log_ = log;
            engine_ = engine;
            xrpc_ = xrpc;
            xrpcStub_ = xrpcStub;
        }

        public XRPC.WaiterPool FindWaiterPool(XPN.IPeer peer, uint xpnId)
        {
			// Both levels are checked before indexing, since a Dictionary indexer throws
			// KeyNotFoundException on a missing key. A miss at either level returns null.
			if(waiterPools_.ContainsKey(peer) && waiterPools_[peer].ContainsKey(xpnId))
			{
				return waiterPools_[peer][xpnId];
			}
			return null;
		}
    }
}
