/*
 * Checks that an XRPC call whose request type differs from the one a handler was registered with
 * gets an XRPC_CHECKSUM_ERROR reply, and that the handler does not run. Both Wire peers are
 * initialised on one XRPC. The caller's packet goes into the callee's hook, and the callee's reply
 * comes back through the caller's hook, so the whole round trip runs synchronously.
 */
using System.Collections.Generic;
using System.IO;
using DRADAVIO.Client;
using DRADAVIO.Client._XRPCArgs;
using XPN;
using Xunit;

namespace GameClient.Tests
{
	public class XrpcTests
	{
		/// <summary>
		/// A peer that keeps what is sent through it and the hook XRPC sets on it, so a test can
		/// hand one peer's packets to another's hook.
		/// </summary>
		sealed class Wire : IPeer
		{
			public readonly List<byte[]> sent = new List<byte[]>();
			public PlugIn.PeerHookEventHandler hook;

			public void SetEventCallBack(OnXpnEvent callback, object context) { }
			public bool Send(uint targetId, byte[] msg, object context, uint flags) { sent.Add(msg); return true; }
			public TransportType GetTransportProviderType() { return TransportType.XTCP; }
			public bool JoinSession(string fullAddressUrl, int flags) { return true; }
			public bool LeaveSession() { return true; }
			public void HookEventCallback(PlugIn.PeerHookEventHandler callback, string hookName, object hookContext) { hook = callback; }
			public bool UnhookEventCallback(string hookName) { return true; }

			public void Receive(uint senderId, byte[] packet)
			{
				// Wraps the raw packet as a receive event and invokes the hook stored by XRPCInit;
				// before XRPCInit the hook is null and this throws.
				var evt = new EVT_RECEIVED { senderId = senderId, recvedBuffer = new BinaryReader(new MemoryStream(packet)), bytesReceived = (uint)packet.Length };
				hook(this, EventID.EVTID_RECEIVED, evt, null, null);
			}
		}

		[Fact]
		public void ACallWhoseArgumentsTheCalleeRefusesIsAnsweredWithTheError()
		{
			var inst = new Common.SingletonManager();
			var xrpc = new XRPC.XRPC(inst);
			inst.Init(null, new Common.Log(), null, xrpc, new XRPC.XRPCStub());
			Wire caller = new Wire(), callee = new Wire();
			xrpc.XRPCInit(caller);
			xrpc.XRPCInit(callee);
			bool called = false;
			// The checksum comes from ReqArg_XL_OnNotice_1, while the call below sends
			// ReqArg_XL_Alive_1 under the same name.
			xrpc.Register(callee, "XL_OnNotice", stream => { called = true; return null; }, XRPC.Utils.XrpcCheckSumGenerate(typeof(ReqArg_XL_OnNotice_1)), null);
			var answers = new List<int>();

			XRPC.IRemote remote = xrpc.GetRemote(caller, 9);
			Assert.True(remote.AsyncCall(0, (r, result, errorCode, context) => answers.Add(errorCode), new AnsArg_XL_Alive_1(), null, "XL_OnNotice", new ReqArg_XL_Alive_1()));
			callee.Receive(1, caller.sent[0]);
			Assert.False(called);
			// The reply is delivered as from sender 9, the target id given to GetRemote.
			caller.Receive(9, callee.sent[0]);

			Assert.Equal(new[] { ErrorCode.XRPC_CHECKSUM_ERROR }, answers);
		}
	}
}
