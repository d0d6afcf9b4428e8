/*
 * Implements a small RPC layer on top of XPN peers. A caller gets an IRemote, whose AsyncCall
 * builds an 11-byte header plus a 4-byte argument checksum and the serialized arguments, registers
 * a waiter keyed by sequence number when a callback is given, and sends the packet. Incoming
 * packets reach XRPC.OnRPCHook once XRPCInit hooks it into the peer: requests are dispatched
 * through XRPCStub by the hash of the function name, and answers are matched to their waiter by
 * sequence number, load the result message on success and invoke the callback. The
 * SingletonManager instance carries the shared state: the per-peer, per-id waiter pools and the
 * stub table.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Reflection;
using System.Collections.Generic;

using XPN;
using static XPN.PlugIn;

namespace XRPC
{
    /// <summary>
    /// Bundles what a stub invocation needs: the peer and sender id, the registered function, the
    /// reader positioned after the checksum, the bytes left, and the header's id, sequence and call
    /// flag.
    /// </summary>
    internal class CallContext
    {
        public XPN.IPeer peer_;
        public uint callerID_;
        public RPCFunction rpcFunction_;
        public BinaryReader xmemPtr_;
        public uint bytesReceived_;
        public bool bNeed2Answer_;

        public uint funcid_, seq_, callflag_;
        public object context_;

        public CallContext(XPN.IPeer peer, uint callerID, RPCFunction rpcFunction, BinaryReader xmemPtr, uint bytesReceived, bool bNeed2Answer, uint funcid, uint seq, uint callflag, object context) {
            peer_ = peer;
            callerID_ = callerID;
            rpcFunction_ = rpcFunction;
            xmemPtr_ = xmemPtr;
            bytesReceived_ = bytesReceived;
            bNeed2Answer_ = bNeed2Answer;

            funcid_ = funcid;
            seq_ = seq;
            callflag_ = callflag;
            context_ = context;
        }
    }

    /// <summary>
    /// GetLength must equal the number of bytes Save writes, because AsyncCall sizes a fixed buffer
    /// from it.
    /// </summary>
    internal abstract class IMessage
    {
        public abstract int GetLength();
        public abstract void Save(BinaryWriter Stream);
        public abstract void Load(BinaryReader Stream);
    }

    /// <summary>
    /// Handle to one remote object, identified by peer plus xpnID, owning the waiter pool that
    /// holds its pending calls.
    /// </summary>
    internal class IRemote
    {
        Common.SingletonManager inst_;
        private XPN.IPeer peer_;
        private uint xpnID_;
        /// <summary>
        /// Sequence counter for calls that expect an answer; being a ushort, it wraps from 65535 to
        /// 0.
        /// </summary>
        private ushort seq_;

        private WaiterPool waiterPool_ = new WaiterPool();

        public delegate void AsyncRPCResultCallback(IRemote remote, IMessage result, int errorcode, object context);

        public IRemote(Common.SingletonManager inst, XPN.IPeer peer, uint xpnID)
        {
            inst_ = inst;
            peer_ = peer;
            xpnID_ = xpnID;

            // Registers this remote's pool in the shared per-peer table; a later remote with the
            // same peer and id replaces this entry.
            if (inst_.waiterPools_.ContainsKey(peer_))
            {
                inst_.waiterPools_[peer_][xpnID] = waiterPool_;
            }
            else
            {
                Dictionary<uint, WaiterPool> dic0 = new Dictionary<uint, WaiterPool>();
                dic0[xpnID] = waiterPool_;

                inst_.waiterPools_.Add(peer_, dic0);
            }
        }
        /// <summary>
        /// First removes this remote's pool from the shared table, leaving the other remotes of the
        /// peer theirs, then fails each pending call by invoking its callback with disconnectReason
        /// as the error code.
        /// </summary>
        public void Release(int disconnectReason)
        {
            inst_.log_.DebugLog_Xrpc("Remote.Release : reason=" + disconnectReason.ToString("X"));
            /*
             * 원격을 Free 할 시에는 Waiter Pool 에 등록된 모든 rpc 가 꺠진다.. 
             * 콜백 함수를 호출해서 응답을 주고 Waiter Pool 에서 정리한다..
             */
            Dictionary<uint, WaiterPool> pools;
            // The entry is removed only while it still refers to this pool, so releasing an older
            // remote never unregisters a newer one created for the same peer and id.
            if (inst_.waiterPools_.TryGetValue(peer_, out pools) && pools.ContainsKey(xpnID_) && pools[xpnID_] == waiterPool_)
            {
                pools.Remove(xpnID_);
                // The peer's entry is dropped once it holds no remotes, so the table keeps no
                // empty maps.
                if (pools.Count == 0)
                    inst_.waiterPools_.Remove(peer_);
            }

            Dictionary<IPeer, Dictionary<uint, RetRPCInfo>>.Enumerator enumer = waiterPool_.GetEnumerator();
            while (enumer.MoveNext())
            {
                KeyValuePair<IPeer, Dictionary<uint, RetRPCInfo>> pair0 = enumer.Current;
                Dictionary<uint, RetRPCInfo> dic0 = pair0.Value;
                Dictionary<uint, RetRPCInfo>.Enumerator enumer2 = dic0.GetEnumerator();

                while (enumer2.MoveNext())
                {
                    KeyValuePair<uint, RetRPCInfo> pair1 = enumer2.Current;
                    RetRPCInfo retInfo = pair1.Value;

                    // result_ is handed back as it was registered, without a Load, since no answer
                    // arrived.
                    retInfo.callbackFunc_(retInfo.remote_, retInfo.result_, disconnectReason, retInfo.context_);
                }
            }

            // The pending calls are cleared only after every callback has run.
            waiterPool_.DeleteWaiterPool(peer_);
        }
        public bool AsyncCall(uint cf, AsyncRPCResultCallback resultCallback, IMessage result, object context, string funcName, IMessage args_)
        {
            if (null == funcName)
                return false;

            // 15 bytes are the 11-byte header plus the 4-byte checksum. A MemoryStream over a
            // given array cannot grow, so Save writing more than GetLength throws, and writing
            // less leaves trailing zero bytes in the packet.
            byte[] headerBytes = new byte[15 + args_.GetLength()];
            MemoryStream memStream = new MemoryStream(headerBytes);

            // With UTF8 each of the four ASCII ID characters is written as one byte, which keeps
            // the header at 11 bytes.
            BinaryWriter buffer = new BinaryWriter(memStream, new UTF8Encoding());

            if (resultCallback != null)
            {
                // The waiter is stored under the current seq before the postfix increment below,
                // so the header carries the same number the answer will be matched on.
                waiterPool_.SetWaiterData(peer_, seq_, this, resultCallback, result, context);

                Utils.AssembleXrpcRequestHeader(buffer, Utils.GetXrpcFunctionNameHashValue(funcName), seq_++, true, cf);
            }
            else
            {
                // Without a callback the header gets seq 0 and a clear need-to-answer bit, and no
                // waiter is stored.
                Utils.AssembleXrpcRequestHeader(buffer, Utils.GetXrpcFunctionNameHashValue(funcName), 0, false, cf);
            }

            // The checksum describes the argument type's field layout; the receiving stub rejects
            // the call when it differs from the checksum the stub was registered with.
            uint checksum = Utils.XrpcCheckSumGenerate(args_.GetType());
            buffer.Write(IPAddress.HostToNetworkOrder((Int32)checksum));

            args_.Save(buffer);

            buffer.Flush();
            buffer.Close();
            memStream.Close();

            // A send failure returns false and drops the waiter stored above.
            if (false == peer_.Send(xpnID_, headerBytes, null, cf | (uint)SendFlag.RETURN_EVENT))
            {
                // (ushort)(seq_ - 1) recovers the seq used above even across a wrap: seq_ at 0
                // after 65535 gives -1, which casts to 65535.
                if (resultCallback != null)
                    waiterPool_.DeleteWaiterData(peer_, (ushort)(seq_ - 1));
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// One pending call: the remote, the callback, the message to load the answer into and the
    /// caller's context, all passed back to the callback.
    /// </summary>
    internal class RetRPCInfo
    {
        public IRemote remote_;
        public IRemote.AsyncRPCResultCallback callbackFunc_;
        public IMessage result_;
        public object context_;

        public RetRPCInfo(IRemote remote, IRemote.AsyncRPCResultCallback callbackFunc, IMessage result, object context) {
            remote_ = remote;
            callbackFunc_ = callbackFunc;
            result_ = result;
            context_ = context;
        }
    }

    /// <summary>
    /// Registration entry for one function on one peer; its checksum is compared against every
    /// incoming call.
    /// </summary>
    internal class RPCBasicInfo
    {
        public uint securityFlag_;
        public RPCFunction rpcFunction_;
        public uint handlerID_;
        public uint checkSum_;
        public object context_ = 0;

        public RPCBasicInfo(uint sf, RPCFunction rpcFunction, uint handlerID, uint checkSum, object context) {
            securityFlag_ = sf;
            rpcFunction_ = rpcFunction;
            handlerID_ = handlerID;
            checkSum_ = checkSum;
            context_ = context;
        }
    }

    /// <summary>
    /// Pairs a stub delegate with the checksum it was registered under.
    /// </summary>
    internal class RPCFunction
    {
	    XRPC.RCPStubFunction funcptr_;
        public uint checksum_;

	    public RPCFunction(XRPC.RCPStubFunction funcptr, uint checksum) { 
            funcptr_ = funcptr;
            checksum_ = checksum;
        }

        /// <summary>
        /// The stub reads its arguments straight from the stream, which sits just past the
        /// checksum.
        /// </summary>
        public IMessage Call(BinaryReader stream, uint bytes)
        {
            return funcptr_(stream);
        }
    }

    internal class Utils
    {

        /// <summary>
        /// 11 = 4 ID bytes + 1 bit byte + 4 function id bytes + 2 sequence bytes; the 4-byte
        /// checksum follows the header and is not counted here.
        /// </summary>
        public const uint XRPC_HEADER_SIZE = 11;
        public const string XRPC_ID = "XRPC";
        public const uint XRPC_ID_SIZE = 4;
        public const string XRPC_RQ_ID = "R";
        public const string XRPC_AS_ID = "A";
        public const uint XRPC_BITSET_INFO_SIZE = 1;
        public const uint XRPC_FUNC_ID_SIZE = 4;
        public const uint XRPC_SEQNUM_SIZE = 2;
        public const uint XRPC_CHECKSUM_SIZE = 4;

        /* 
         * 1byte Bit Description 
         * skip, skip, skip, skip
         * -> Request/Answer Bit, Method Invocation/Failer Bit, 
         * 4bit Extend flag
         */
        public const uint XPRC_RA_BIT = 0x80;
        /// <summary>
        /// 0x40 marks a request whose caller waits for an answer.
        /// </summary>
        public const uint XPRC_NEED2ANSWER_BIT = 0x40;
        /// <summary>
        /// The low four bits of the bit byte carry the caller's call flag.
        /// </summary>
        public const uint XRPC_CALLFLAG_MASK = 0x0F;


        /// <summary>
        /// Builds a signature of a message type from its public fields: a field named nMsgID is
        /// skipped and not counted; among the first eight others a bit is set at the field's index
        /// unless its type is Int32, UInt32, Int64, UInt64 or Double; the field count goes into
        /// bits 27 and up. Example: fields int a, string b, double c set bit 1 and add 3 &lt;&lt;
        /// 27, giving 0x18000002.
        /// </summary>
        public static uint XrpcCheckSumGenerate(Type type) {

            FieldInfo[] fieldInfo = type.GetFields();
            uint numOfParam = (uint)fieldInfo.Length;
            uint checkSum = 0;

            int index = 0;
            uint fieldSize = 0;
            foreach (FieldInfo field in fieldInfo)
            {
                if (field.Name == "nMsgID")
                {
                    numOfParam--;
                    continue;
                }

                // Fields past the eighth add no bit but still count in numOfParam.
                if (index >= 8)
                    continue;

                Type t = field.FieldType;
                if (t.IsValueType)
                {
                    if (t.Equals(typeof(Int32))
                        || t.Equals(typeof(UInt32))
                        || t.Equals(typeof(Int64))
                        || t.Equals(typeof(UInt64))
                        || t.Equals(typeof(Double)))
                    {
                        ++index;
                        continue;
                    }
                }

                fieldSize = (uint)(1 << index);
                checkSum |= fieldSize;

                ++index;
            }

            checkSum |= (numOfParam << 27);

            return checkSum;
        }
        /// <summary>
        /// PJW/ELF-style string hash masked to 31 bits; caller and callee must hash the same name
        /// to meet, and names with equal hashes share one stub slot. Example "ab": 0x61, then (0x61
        /// &lt;&lt; 4) + 0x62 = 0x672.
        /// </summary>
        public static uint GetXrpcFunctionNameHashValue(string funcName)
        {
            uint hashValue = 0;
            uint g = 0;
            for (int i = 0; i < funcName.Length; i++)
            {
                hashValue = (hashValue << 4) + funcName[i];

                // When the top nibble is set it is folded into bits 4..7 and then cleared, so
                // after each character the value stays below 2^28.
                g = hashValue & 0xF0000000;

                if (0 != g)
                {
                    hashValue = hashValue ^ (g >> 24);
                    hashValue = hashValue & ~g;
                }
            }
            return hashValue & 0x7FFFFFFF;
        }
        /// <summary>
        /// Writes the 11-byte request header. Example: need2Answer true and flag 0x15 give the bit
        /// byte 0x80 | 0x40 | 0x05 = 0xC5; function id and seq follow in network byte order.
        /// </summary>
        public static void AssembleXrpcRequestHeader(BinaryWriter header, uint rpcFuncID, uint seq, bool need2Answer, uint flag)
        {
            foreach (char c in XRPC_ID)
            {
                header.Write(c);
            }

            uint bitValue = 0x00;
            
            /*request*/
            bitValue |= XPRC_RA_BIT;

            if (need2Answer)
			    bitValue |= XPRC_NEED2ANSWER_BIT;
            else
                bitValue &= 0xffffffbf;


            uint callflag = XRPC_CALLFLAG_MASK & flag;
            bitValue |= callflag;

			header.Write((byte)bitValue);

			header.Write(IPAddress.HostToNetworkOrder((int)rpcFuncID));
            // seq is written as 16 bits, so only its low half survives.
            header.Write(IPAddress.HostToNetworkOrder((short)seq));
			
        }
        /// <summary>
        /// Reads the header fields back; on a wrong ID every out value is zeroed and false is
        /// returned, with the reader left just after the mismatched character.
        /// </summary>
        public static bool DisassembleXrpcHeader(BinaryReader header,
                                                out bool isRequest,
                                                out bool need2Answer,
                                                out uint flag,
                                                out uint rpcFuncID,
                                                out uint seq)
        {
            foreach(char c in XRPC_ID)
            {
                if (c != header.ReadChar())
                {
                    isRequest = false;
                    need2Answer = false;
                    flag = 0;
                    rpcFuncID = 0;
                    seq = 0;
                    return false;
                }
            }

            uint bitValue = header.ReadByte();
            isRequest = (XPRC_RA_BIT == (bitValue & XPRC_RA_BIT)) ? true : false;
            need2Answer = (XPRC_NEED2ANSWER_BIT == (bitValue & XPRC_NEED2ANSWER_BIT)) ? true : false;

            flag = bitValue & XRPC_CALLFLAG_MASK;

            rpcFuncID = (uint)IPAddress.NetworkToHostOrder(header.ReadInt32());
            // Reading as Int16 and casting to ushort keeps the range 0..65535: bytes FF FF give
            // -1, which becomes 65535.
            seq = (ushort)IPAddress.NetworkToHostOrder(header.ReadInt16());
            return true;
        }
        /// <summary>
        /// Checks, without moving the reader, that at least 11 bytes remain and that they begin
        /// with the ID.
        /// </summary>
        public static bool IsValidXrpcPacket(BinaryReader header)
        {
            long oldPos = header.BaseStream.Position;
            if ((header.BaseStream.Length - header.BaseStream.Position) < XRPC_HEADER_SIZE)
                return false;

            foreach (char c in XRPC_ID)
            {
                if (c != header.ReadChar())
                {
                    header.BaseStream.Position = oldPos;
                    return false;
                }
            }
            header.BaseStream.Position = oldPos;
            return true;
        }
    }

    /// <summary>
    /// Pending calls keyed first by peer, then by sequence number.
    /// </summary>
    internal class WaiterPool
    {
        private Dictionary<IPeer, Dictionary<uint, RetRPCInfo>> waiterPool_ = new Dictionary<IPeer, Dictionary<uint, RetRPCInfo>>();

        public WaiterPool() 
        {
        }
        public Dictionary<IPeer, Dictionary<uint, RetRPCInfo>>.Enumerator GetEnumerator()
        {
            return waiterPool_.GetEnumerator();
        }
        public RetRPCInfo GetWaiterData(IPeer peer, uint seq)
        {
            Dictionary<uint, RetRPCInfo> dic0;
            RetRPCInfo retInfo = null;
            if (waiterPool_.TryGetValue(peer, out dic0))
                dic0.TryGetValue(seq, out retInfo);
            return retInfo;
        }
        /// <summary>
        /// A seq already present is overwritten, e.g. when the ushort counter wraps onto a call
        /// still waiting.
        /// </summary>
        public void SetWaiterData(IPeer peer, uint seq, IRemote remote, IRemote.AsyncRPCResultCallback callbackFunc, IMessage result, object context)
        {
            if (false == waiterPool_.ContainsKey(peer))
            {   // 처음...

                Dictionary<uint, RetRPCInfo> dic0 = new Dictionary<uint, RetRPCInfo>();
                dic0.Add(seq, new RetRPCInfo(remote, callbackFunc, result, context));

                waiterPool_[peer] = dic0;
            }
            else
            {
                waiterPool_[peer].ContainsKey(seq);
                waiterPool_[peer][seq] = new RetRPCInfo(remote, callbackFunc, result, context);
            }
        }
        public void DeleteWaiterData(IPeer peer, uint seq)
        {
            if (waiterPool_.ContainsKey(peer) && waiterPool_[peer].ContainsKey(seq))
            {
                waiterPool_[peer].Remove(seq);
            }
        }
        public void DeleteWaiterPool(IPeer peer)
        {
            if (waiterPool_.ContainsKey(peer))
            {
                waiterPool_.Remove(peer);
            }
        }

    }

    /// <summary>
    /// Connects the RPC layer to a peer's event hooks and creates remotes and stub registrations on
    /// top of the shared SingletonManager state.
    /// </summary>
    internal class XRPC
    {
        Common.SingletonManager inst_;
        public XRPC(Common.SingletonManager inst)
        {
            inst_ = inst;
        }
        /// <summary>
        /// xpn peer 와 rpc 연결 ..
        /// </summary>
        public bool XRPCInit(XPN.IPeer peer)
        {
            // XRPCUninit removes the hook by this same name, so the two strings must stay equal.
            peer.HookEventCallback(new PeerHookEventHandler(OnRPCHook), "XRPCHook", null);
            return true;
        }

        public bool XRPCUninit(XPN.IPeer peer)
        {
            if (null == peer)
            {
                return false;
            }
            // The peer's stubs are dropped before the hook is removed.
            inst_.xrpcStub_.UnregisterPeer(peer);
            return peer.UnhookEventCallback("XRPCHook");
        }

        /***************************************
         * 원격 객체에 대한 인스턴스를 생성하여 반환한다.
        */
        public IRemote GetRemote(IPeer peer, uint id)
        {
            if (null == peer) {
                return null;
            }
            // Each call creates a new remote, which takes over the waiter pool slot for this peer
            // and id.
            return new IRemote(inst_, peer, id);
        }

        /***************************************
         * 원격객체 클래스를 delete 한다.
        */
        public void FreeRemote(IRemote remote, int disconnectReason)
        {
            if (null != remote)
            {
                remote.Release(disconnectReason);
            }
        }


        /// <summary>
        /// The checksum must equal what the caller's XrpcCheckSumGenerate yields for the argument
        /// type; security flag and handler id are registered as 0.
        /// </summary>
        public bool Register(IPeer peer, string funcName, RCPStubFunction rpcFunction, uint checksum, object context) {
            if (null == peer || null == rpcFunction || null == funcName) {
                return false;
            }

            inst_.xrpcStub_.Register(peer, 0, funcName, new RPCFunction(rpcFunction, checksum), 0, context);

            return true;
        }

        private PlugInReturnType OnRPCHook(IPeer peer, EventID evtId, Event evt, object context, object hookContext)
        {
            switch(evtId)
            {
                case EventID.EVTID_RECEIVED:        // 수신 XPCHook 받음...~!!
                {
                    EVT_RECEIVED recvEvt = (EVT_RECEIVED)evt;
                    BinaryReader headPackStream = recvEvt.recvedBuffer;

                    // Packets without the XRPC ID are passed on for other hooks; XRPC packets are
                    // consumed below.
                    if (false == Utils.IsValidXrpcPacket(headPackStream))
                    {
                        return PlugInReturnType.HOOK_PASS;
                    }
                    uint ret = 0;

                    bool isRequest;
                    bool need2Answer;
                    uint flag;
                    uint rpcFuncId;
                    uint seq;
                    if (false == Utils.DisassembleXrpcHeader(headPackStream, out isRequest, out need2Answer, out flag, out rpcFuncId, out seq))
                    {
                        return PlugInReturnType.HOOK_RETURN;
                    }

                    if (isRequest)
                    {
                        // The byte count passed excludes the 11-byte header; a nonzero return
                        // signals a failed call.
                        ret = inst_.xrpcStub_.Call(peer, recvEvt.senderId, rpcFuncId, headPackStream, recvEvt.bytesReceived - Utils.XRPC_HEADER_SIZE, ret, need2Answer, seq, flag);

                        if (0 != ret && need2Answer)
                        {   // 리모트에 대한 호출이 실패할 경우!!
                            // The caller gets an answer carrying the error code, with no result.
                            MemoryStream answer = new MemoryStream();
                            BinaryWriter writer = new BinaryWriter(answer, new UTF8Encoding());
                            foreach (char c in Utils.XRPC_ID)
                                writer.Write(c);
                            // The bit byte holds only the call flag, so the request and
                            // need-to-answer bits are clear and the receiver takes the packet as
                            // an answer.
                            writer.Write((byte)flag);
                            writer.Write(IPAddress.HostToNetworkOrder((int)rpcFuncId));
                            writer.Write(IPAddress.HostToNetworkOrder((short)seq));
                            writer.Write(IPAddress.HostToNetworkOrder((int)ret));
                            writer.Flush();
                            peer.Send(recvEvt.senderId, answer.ToArray(), null, flag | (uint)SendFlag.RETURN_EVENT);
                        }
                    }
                    else
                    {
                        // Answers carry a 4-byte result code right after the header; 0 means
                        // success.
                        ret = (uint)IPAddress.NetworkToHostOrder(headPackStream.ReadInt32());
                        RetRPCInfo info = null;
                        // The pool is found by the sender id, which matches the xpnID the IRemote
                        // registered under.
                        WaiterPool pool = inst_.FindWaiterPool(peer, recvEvt.senderId);
                        if (null != pool)
                        {
                            info = pool.GetWaiterData(peer, seq);
                        }
                        if (null == info)
                        {
                            // An answer with no matching waiter, e.g. one already answered or
                            // released, is consumed and dropped.
                            return PlugInReturnType.HOOK_RETURN;
                        }
                        if (0 == ret)
                        {   // 정상..
                            if (null != info.result_)
                            {
                                // On a nonzero code the result message stays unloaded and only the
                                // code reaches the callback.
                                info.result_.Load(headPackStream);
                            }
                        }

                        // cleanup
                        pool.DeleteWaiterData(peer, seq);

                        // The waiter was removed just before this call, so a repeated answer with
                        // the same seq finds nothing.
                        info.callbackFunc_(info.remote_, info.result_, (int)ret, info.context_);
                    }
                    return PlugInReturnType.HOOK_RETURN;
                }
                case EventID.EVTID_INITIALIZED:
                case EventID.EVTID_UNINITIALIZED:
                case EventID.EVTID_JOINED:
                case EventID.EVTID_LEFT:
                case EventID.EVTID_CHANGED_HOST:
                    // Lifecycle events are left to other hooks.
                    return PlugInReturnType.HOOK_PASS;
                default: return PlugInReturnType.HOOK_PASS;
            }
        }

        /// <summary>
        /// A stub reads its arguments from the stream and returns a message.
        /// </summary>
        public delegate IMessage RCPStubFunction(BinaryReader stream);
    }

    /// <summary>
    /// Callee-side table of callable functions, keyed by peer and then by the function name hash.
    /// </summary>
    internal class XRPCStub
    {

        private Dictionary<IPeer, Dictionary<uint, RPCBasicInfo>> rpcTable = new Dictionary<IPeer, Dictionary<uint, RPCBasicInfo>>();
        public XRPCStub()
        {
        }

        public void Register(IPeer peer, uint sf, string funcName, RPCFunction rpcFunction, uint hID, object ctx)
        {
            uint checkSum = rpcFunction.checksum_;
            uint rpcFuncId = Utils.GetXrpcFunctionNameHashValue(funcName);

            if (rpcTable.ContainsKey(peer))
            {
                // Registering the same name again, or one with the same hash, replaces the earlier
                // entry.
                rpcTable[peer][rpcFuncId] = new RPCBasicInfo(sf, rpcFunction, hID, checkSum, ctx);
            }
            else
            {
                Dictionary<uint, RPCBasicInfo> dic0 = new Dictionary<uint,RPCBasicInfo>();
                dic0[rpcFuncId] = new RPCBasicInfo(sf, rpcFunction, hID, checkSum, ctx);

                rpcTable[peer] = dic0;
            }
        }
        public void UnregisterPeer(IPeer peer)
        {
            rpcTable.Remove(peer);
        }
        public uint Call(IPeer peer, uint senderId, uint funcId, BinaryReader stream, uint bytesReceived, uint errorCode, bool bNeed2Answer, uint seq, uint callflag)
        {
            // The checksum follows the header directly and is consumed even when the function is
            // unknown.
            uint checkSum = (uint)IPAddress.NetworkToHostOrder(stream.ReadInt32());

            if (rpcTable.ContainsKey(peer))
            {
                RPCBasicInfo info;
                rpcTable[peer].TryGetValue(funcId, out info);
                if (null != info)
                {
                    // A checksum mismatch is the only case returning a nonzero code; a peer or
                    // function id missing from the table returns 0 as well.
                    if (checkSum != info.checkSum_) {
                        return (uint)Error.ERROR_RPC_INVALIDFUNCTION;
                    }
                    // 4 is subtracted for the checksum just read, leaving the argument byte count.
                    CallContext context = new CallContext(peer, senderId, info.rpcFunction_, stream, bytesReceived - sizeof(Int32), bNeed2Answer, funcId, seq, callflag, info.context_);
                    RPCCallEvent((uint)Error.ICE_ERROR_CODE_NOERROR, 0, context);
                }           
            }
            return 0;
        }

        /// <summary>
        /// Runs the stub synchronously with the reader positioned at the arguments.
        /// </summary>
        public void RPCCallEvent(uint errorCode, uint numberOfBytesTransferred, object context) {
            CallContext con = (CallContext)context;
            IMessage resultMessage = con.rpcFunction_.Call(con.xmemPtr_, con.bytesReceived_);
        }
    }
}
