// Stand-in for the game's XPN host, serving as lobby server and room server. It is not the real
// server: it speaks the XPN TCP transport and XRPC as the client's own code reads them, keeps its
// lobbies, users, sessions and rooms in memory, answers from them and pushes from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using DRADAVIO.Client;
using DRADAVIO.Client._XRPCArgs;

namespace Servers
{
	/// <summary>
	/// One listener; every connection gets its own XPN id and is served on its own thread, under
	/// one lock for the whole state.
	/// </summary>
	public sealed partial class XpnHost : IDisposable
	{
		const uint HostXpnId = 1;
		const byte XPNTF_INTERNAL = 1;
		const byte XPNTF_SECURE = 2;

		/// <summary>
		/// One client connection of the transport.
		/// </summary>
		sealed class Conn
		{
			public TcpClient client;
			public NetworkStream stream;
			public uint xpnId;
			public ushort sendSeq;
			public XPN.Security.CryptoManager crypto;
			public LobbySession session;
			public RoomRow room;
		}

		readonly TcpListener listener_;
		readonly object lock_ = new object();
		readonly Dictionary<uint, Conn> conns_ = new Dictionary<uint, Conn>();
		readonly Dictionary<uint, Func<Conn, BinaryReader, XRPC.IMessage>> functions_ = new Dictionary<uint, Func<Conn, BinaryReader, XRPC.IMessage>>();
		readonly Dictionary<uint, uint> checksums_ = new Dictionary<uint, uint>();
		readonly Dictionary<uint, string> names_ = new Dictionary<uint, string>();

		/// <summary>
		/// When set, gets a line for every call a client makes.
		/// </summary>
		public Action<string> Log;
		uint nextXpnId_ = 100;

		public string Address { get; private set; }
		public int Port { get { return ((IPEndPoint)listener_.LocalEndpoint).Port; } }

		public XpnHost(string address, int port)
		{
			Address = address;
			RegisterLobby();
			RegisterRoom();
			listener_ = new TcpListener(IPAddress.Parse(address), port);
			listener_.Start();
			CdsServer.Listen(listener_, Serve);
		}

		public void Dispose()
		{
			listener_.Stop();
			lock (lock_) {
				foreach (Conn conn in conns_.Values.ToList()) {
					conn.client.Close();
				}
			}
		}

		/// <summary>
		/// Reads the transport's frames: 4-byte length, 2-byte sequence and a flag byte, all
		/// big-endian, then the payload.
		/// </summary>
		void Serve(TcpClient client)
		{
			Conn conn = new Conn { client = client, stream = client.GetStream() };
			lock (lock_) {
				conn.xpnId = nextXpnId_++;
				conns_[conn.xpnId] = conn;
			}
			try {
				BinaryReader reader = new BinaryReader(conn.stream);
				while (true) {
					int length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
					reader.ReadInt16();
					byte flag = reader.ReadByte();
					byte[] payload = reader.ReadBytes(length);
					if (payload.Length < length) {
						break;
					}
					lock (lock_) {
						if ((flag & XPNTF_INTERNAL) != 0) {
							Handshake(conn, payload);
						} else {
							if ((flag & XPNTF_SECURE) != 0 && conn.crypto != null) {
								payload = conn.crypto.Decrypt(payload);
							}
							Receive(conn, payload);
						}
					}
				}
			} catch (IOException) {
			} catch (ObjectDisposedException) {
			}
			lock (lock_) {
				conns_.Remove(conn.xpnId);
				Closed(conn);
			}
			client.Close();
		}

		void Handshake(Conn conn, byte[] payload)
		{
			int type = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(payload, 0));
			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);
			if (type == XPN.TCP_TP.ReqSecureConnect.nMsgID) {
				XPN.TCP_TP.AnsSecureConnect ans = new XPN.TCP_TP.AnsSecureConnect();
				ans.IV.AddRange(RandomNumberGenerator.GetBytes(4));
				ans.Key_Cipher.AddRange(RandomNumberGenerator.GetBytes(4));
				ans.Save(writer);
				Send(conn, ms.ToArray(), XPNTF_INTERNAL);
				conn.crypto = new XPN.Security.CryptoManager(ans.Key_Cipher.ToArray(), ans.IV.ToArray());
			} else if (type == XPN.TCP_TP.ReqConnect.nMsgID) {
				new XPN.TCP_TP.AnsConnect().Save(writer);
				Send(conn, ms.ToArray(), XPNTF_INTERNAL);
			} else {
				conn.client.Close();
				return;
			}
			// The join answer: command 2, the host's id, the client's id and no error.
			ms = new MemoryStream();
			writer = new BinaryWriter(ms);
			writer.Write((byte)XPN.Header.HPSP_CMDID_ANS_JOIN_SESSION);
			writer.Write(IPAddress.HostToNetworkOrder((int)HostXpnId));
			writer.Write(IPAddress.HostToNetworkOrder((int)conn.xpnId));
			writer.Write(0);
			SendUser(conn, ms.ToArray());
		}

		void Send(Conn conn, byte[] payload, byte flag)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);
			writer.Write(IPAddress.HostToNetworkOrder(payload.Length));
			writer.Write(IPAddress.HostToNetworkOrder((short)conn.sendSeq++));
			writer.Write(flag);
			writer.Write(payload);
			try {
				conn.stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
			} catch (IOException) {
			} catch (ObjectDisposedException) {
			}
		}

		/// <summary>
		/// A session packet, encrypted on a secure connection.
		/// </summary>
		void SendUser(Conn conn, byte[] payload)
		{
			if (conn.crypto != null) {
				Send(conn, conn.crypto.Encrypt(payload), XPNTF_SECURE);
			} else {
				Send(conn, payload, 0);
			}
		}

		/// <summary>
		/// A direct message holds the command byte, the packing byte and an XRPC message; a route
		/// message is passed on as it is to the connection it names.
		/// </summary>
		void Receive(Conn conn, byte[] payload)
		{
			if (payload[0] == XPN.Header.HPSP_CMDID_ROUTE_MSG) {
				uint recverId = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(payload, 5));
				Conn recver;
				if (conns_.TryGetValue(recverId, out recver)) {
					SendUser(recver, payload);
				}
				return;
			}
			if (payload[0] != XPN.Header.HPSP_CMDID_DIRECT_MSG) {
				return;
			}
			BinaryReader reader = new BinaryReader(new MemoryStream(payload, 2, payload.Length - 2));
			bool isRequest, need2Answer;
			uint flag, funcId, seq;
			if (!XRPC.Utils.IsValidXrpcPacket(reader) || !XRPC.Utils.DisassembleXrpcHeader(reader, out isRequest, out need2Answer, out flag, out funcId, out seq) || !isRequest) {
				return;
			}
			uint checksum = (uint)IPAddress.NetworkToHostOrder(reader.ReadInt32());
			Func<Conn, BinaryReader, XRPC.IMessage> function;
			int errorCode = 0;
			XRPC.IMessage result = null;
			if (Log != null) {
				Log("xpn id " + conn.xpnId + " calls " + (names_.ContainsKey(funcId) ? names_[funcId] : funcId.ToString()));
			}
			if (!functions_.TryGetValue(funcId, out function)) {
				errorCode = ErrorCode.XRPC_INVALID_RPCINFO;
			} else if (checksums_[funcId] != checksum) {
				errorCode = ErrorCode.XRPC_CHECKSUM_ERROR;
			} else {
				result = function(conn, reader);
			}
			if (need2Answer) {
				MemoryStream ms = new MemoryStream();
				BinaryWriter writer = new BinaryWriter(ms);
				WriteXrpcHeader(writer, false, funcId, seq);
				writer.Write(IPAddress.HostToNetworkOrder(errorCode));
				if (errorCode == 0 && result != null) {
					result.Save(writer);
				}
				SendDirect(conn, ms.ToArray());
			}
		}

		static void WriteXrpcHeader(BinaryWriter writer, bool request, uint funcId, uint seq)
		{
			writer.Write(Encoding.ASCII.GetBytes(XRPC.Utils.XRPC_ID));
			writer.Write((byte)(request ? XRPC.Utils.XPRC_RA_BIT : 0));
			writer.Write(IPAddress.HostToNetworkOrder((int)funcId));
			writer.Write(IPAddress.HostToNetworkOrder((short)seq));
		}

		void SendDirect(Conn conn, byte[] xrpc)
		{
			byte[] payload = new byte[xrpc.Length + 2];
			Array.Copy(xrpc, 0, payload, 2, xrpc.Length);
			SendUser(conn, payload);
		}

		/// <summary>
		/// Calls a function the client registered; no answer is asked for.
		/// </summary>
		void Push(Conn conn, string funcName, XRPC.IMessage args)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);
			WriteXrpcHeader(writer, true, XRPC.Utils.GetXrpcFunctionNameHashValue(funcName), 0);
			writer.Write(IPAddress.HostToNetworkOrder((int)XRPC.Utils.XrpcCheckSumGenerate(args.GetType())));
			args.Save(writer);
			SendDirect(conn, ms.ToArray());
		}

		/// <summary>
		/// Registers a function the clients call, by name, with its argument type.
		/// </summary>
		void On<T>(string funcName, Func<Conn, T, XRPC.IMessage> function) where T : XRPC.IMessage, new()
		{
			uint funcId = XRPC.Utils.GetXrpcFunctionNameHashValue(funcName);
			checksums_[funcId] = XRPC.Utils.XrpcCheckSumGenerate(typeof(T));
			names_[funcId] = funcName;
			functions_[funcId] = (conn, reader) => {
				T arg = new T();
				arg.Load(reader);
				return function(conn, arg);
			};
		}

		void Closed(Conn conn)
		{
			if (conn.session != null) {
				RemoveSession(conn.session);
			}
			if (conn.room != null) {
				conn.room.members.First(m => m.conn == conn).conn = null;
				NetworkStatus(conn.room);
			}
		}

		/// <summary>
		/// Closes the connection of the user's lobby session, as a dropped line would.
		/// </summary>
		public void Drop(ulong usn)
		{
			lock (lock_) {
				foreach (Conn conn in conns_.Values) {
					if (conn.session != null && conn.session.user.usn == usn) {
						conn.client.Client.Shutdown(SocketShutdown.Both);
					}
				}
			}
		}

		static bool Compare(long a, byte mode, long b)
		{
			switch (mode) {
				case 1: return a > b;
				case 2: return a >= b;
				case 3: return a == b;
				case 4: return a <= b;
				case 5: return a < b;
				case 6: return a != b;
				default: return true;
			}
		}

		/// <summary>
		/// A realtime list as last pushed: the window's parameters, and the entries shown in order
		/// with a snapshot of each to tell updates.
		/// </summary>
		sealed class View
		{
			public ReqArg_XL_RealtimeRoomInfoList_1 arg;
			public List<ulong> keys = new List<ulong>();
			public Dictionary<ulong, string> snapshots = new Dictionary<ulong, string>();
			public Dictionary<ulong, object> entities = new Dictionary<ulong, object>();
		}

		/// <summary>
		/// Pushes what changed between what a view shows and now (key, snapshot, entity in order):
		/// removals first, then additions at their positions and updates; a change of order among
		/// the kept entries is pushed as their removal and addition.
		/// </summary>
		static void Diff(View view, List<Tuple<ulong, string, object>> now, Action<string, uint, object> push)
		{
			HashSet<ulong> keptKeys = new HashSet<ulong>(now.Select(e => e.Item1).Intersect(view.keys));
			if (!view.keys.Where(keptKeys.Contains).SequenceEqual(now.Select(e => e.Item1).Where(keptKeys.Contains))) {
				keptKeys.Clear();
			}
			foreach (ulong key in view.keys) {
				if (!keptKeys.Contains(key)) {
					push("Remove", 0, view.entities[key]);
				}
			}
			for (int i = 0; i < now.Count; ++i) {
				if (!keptKeys.Contains(now[i].Item1)) {
					push("Add", (uint)i, now[i].Item3);
				} else if (view.snapshots[now[i].Item1] != now[i].Item2) {
					push("Update", (uint)i, now[i].Item3);
				}
			}
			view.keys = now.Select(e => e.Item1).ToList();
			view.snapshots = now.ToDictionary(e => e.Item1, e => e.Item2);
			view.entities = now.ToDictionary(e => e.Item1, e => e.Item3);
		}

		static IEnumerable<T> Window<T>(IEnumerable<T> items, ReqArg_XL_RealtimeRoomInfoList_1 arg)
		{
			return items.Skip((int)arg.fromIndex).Take((int)arg.count);
		}
	}
}
