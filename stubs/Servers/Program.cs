// Starts the stand-in servers on their own from a settings file (servers.json beside this file by
// default). They are stand-ins, not the real servers; see the README. Lines read from standard
// input drive the XPN host: notice, roomnotice, gamestate, kick, drop and droproom.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;
using DRADAVIO.Client;

namespace Servers
{
	static class Program
	{
		static int Main(string[] args)
		{
			string path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "servers.json");
			XpnHost host;
			using (JsonDocument settings = JsonDocument.Parse(File.ReadAllText(path))) {
				JsonElement xpn = settings.RootElement.GetProperty("xpn");
				host = new XpnHost(xpn.GetProperty("address").GetString(), xpn.GetProperty("port").GetInt32());
				host.Log = Console.WriteLine;
				foreach (JsonElement user in xpn.GetProperty("users").EnumerateArray()) {
					host.AddUser(user.GetProperty("usn").GetUInt64(), user.GetProperty("ticket").GetString(), user.GetProperty("id").GetString(),
						user.GetProperty("nick").GetString(), user.GetProperty("age").GetByte(), user.GetProperty("gender").GetByte(), user.GetProperty("avatarId").GetString());
				}
				JsonElement cds = settings.RootElement.GetProperty("cds");
				var server = new CdsServer(cds.GetProperty("address").GetString(), cds.GetProperty("port").GetInt32());
				foreach (JsonElement lobby in cds.GetProperty("lobbies").EnumerateArray()) {
					var row = new Dictionary<string, string>();
					foreach (JsonProperty column in lobby.EnumerateObject()) {
						row[column.Name] = column.Value.ToString();
					}
					server.AddLobby(row);
					host.AddLobby(uint.Parse(row["LobbyID"]), row["LobbyName"], uint.Parse(row["LobbyType"]), long.Parse(row["GameNo"]), long.Parse(row["ChannelGroupID"]));
				}
				Console.WriteLine("cds on " + cds.GetProperty("address").GetString() + ":" + server.Port + ", xpn host on " + host.Address + ":" + host.Port);
			}
			string line;
			while ((line = Console.ReadLine()) != null) {
				string[] words = line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
				try {
					switch (words.Length > 0 ? words[0] : "") {
						case "notice": host.Notice(uint.Parse(words[1]), string.Join(" ", words, 2, words.Length - 2)); break;
						case "roomnotice": host.RoomNotice(uint.Parse(words[1]), uint.Parse(words[2]), words[3]); break;
						case "gamestate": host.SetGameState(uint.Parse(words[1]), uint.Parse(words[2]), words[3] == "running" ? GAMESTATE.GS_RUNNING : GAMESTATE.GS_STANDBY); break;
						case "kick": host.KickFromRoom(uint.Parse(words[1]), uint.Parse(words[2]), ulong.Parse(words[3])); break;
						case "drop": host.Drop(ulong.Parse(words[1])); break;
						case "droproom": host.DropFromRooms(ulong.Parse(words[1])); break;
						default:
							Console.WriteLine("commands: notice <lobby> <text> | roomnotice <lobby> <room no> <text> | gamestate <lobby> <room no> standby|running"
								+ " | kick <lobby> <room no> <usn> | drop <usn> | droproom <usn>");
							break;
					}
				} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
					Console.WriteLine("bad command: " + line);
				}
			}
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
