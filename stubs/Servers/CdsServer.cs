// Stand-in for the directory server (the CDS) that the lobby manager asks for its lobby list. It is
// not the real server: it answers CDS_ReqChannelList from its own in-memory lobby table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using XDR.Translator;

namespace Servers
{
	/// <summary>
	/// Frames are a 4-byte big-endian length, then the XDR message. Rows of table "LobbyServer" are
	/// selected by the key columns of the request's key type and sorted by its order column.
	/// </summary>
	public sealed class CdsServer : IDisposable
	{
		public const string LobbyTable = "LobbyServer";
		public static readonly string[] LobbyColumns = {
			"GameGroupID", "GameNo", "ChannelGroupID", "ChannelGroupName", "LobbyID", "LobbyName",
			"LobbyType", "IP", "Port", "MaxUserCount", "CurUserCount", "CurRoomCount", "Status" };
		static readonly Dictionary<string, string[]> keyColumns_ = new Dictionary<string, string[]> {
			{ "DRADAVIO", new[] { "LobbyType", "GameNo", "ChannelGroupID" } } };

		readonly TcpListener listener_;
		readonly List<Dictionary<string, string>> lobbies_ = new List<Dictionary<string, string>>();

		public int Port { get { return ((IPEndPoint)listener_.LocalEndpoint).Port; } }

		public CdsServer(string address, int port)
		{
			listener_ = new TcpListener(IPAddress.Parse(address), port);
			listener_.Start();
			Listen(listener_, Serve);
		}

		/// <summary>
		/// Serves each connection the listener accepts on a thread of its own, until it stops.
		/// </summary>
		internal static void Listen(TcpListener listener, Action<TcpClient> serve)
		{
			new Thread(() => {
				try {
					while (true) {
						TcpClient client = listener.AcceptTcpClient();
						new Thread(() => serve(client)) { IsBackground = true }.Start();
					}
				} catch (SocketException) {
				} catch (ObjectDisposedException) {
				}
			}) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Adds one row of the lobby table; columns not given are empty.
		/// </summary>
		public void AddLobby(IDictionary<string, string> row)
		{
			lock (lobbies_) {
				lobbies_.Add(LobbyColumns.ToDictionary(c => c, c => row.ContainsKey(c) ? row[c] : ""));
			}
		}

		public void Dispose()
		{
			listener_.Stop();
		}

		void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream()) {
				try {
					var reader = new BinaryReader(stream);
					while (true) {
						int length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
						var req = new CDS_ReqChannelList();
						req.Load(new BinaryReader(new MemoryStream(reader.ReadBytes(length))));
						CDS_ResChannelList res = Answer(req);

						var body = new MemoryStream();
						var writer = new BinaryWriter(body);
						writer.Write(IPAddress.HostToNetworkOrder(res.GetLength()));
						res.Save(writer);
						writer.Flush();
						stream.Write(body.GetBuffer(), 0, (int)body.Length);
					}
				} catch (IOException) {
				}
			}
		}

		CDS_ResChannelList Answer(CDS_ReqChannelList req)
		{
			var res = new CDS_ResChannelList();
			res.contextid = req.contextid;
			res.table = req.table;
			res.columns.AddRange(req.columns.Count > 0 ? req.columns : LobbyColumns.ToList());
			string[] keys;
			if (req.table != LobbyTable || !keyColumns_.TryGetValue(req.keyType, out keys) || req.keyData.Count > keys.Length
				|| res.columns.Any(c => !LobbyColumns.Contains(c)) || (req.order != "" && !LobbyColumns.Contains(req.order))) {
				res.error = 1;
				return res;
			}
			List<Dictionary<string, string>> rows;
			lock (lobbies_) {
				rows = lobbies_.Where(row => req.keyData.Select((value, i) => row[keys[i]] == value).All(match => match)).ToList();
			}
			if (req.order != "") {
				rows = rows.OrderBy(row => long.TryParse(row[req.order], out long n) ? n : long.MaxValue).ThenBy(row => row[req.order], StringComparer.Ordinal).ToList();
			}
			foreach (Dictionary<string, string> row in rows) {
				var strList = new StrList();
				strList.strList.AddRange(res.columns.Select(c => row[c]));
				res.chnDataList.Add(strList);
			}
			return res;
		}
	}
}
