// Starts the stand-in servers on their own from a settings file (servers.json beside this file by
// default). They are stand-ins, not the real servers; see the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace Servers
{
	static class Program
	{
		static int Main(string[] args)
		{
			string path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "servers.json");
			using (JsonDocument settings = JsonDocument.Parse(File.ReadAllText(path))) {
				JsonElement cds = settings.RootElement.GetProperty("cds");
				var server = new CdsServer(cds.GetProperty("address").GetString(), cds.GetProperty("port").GetInt32());
				foreach (JsonElement lobby in cds.GetProperty("lobbies").EnumerateArray()) {
					var row = new Dictionary<string, string>();
					foreach (JsonProperty column in lobby.EnumerateObject()) {
						row[column.Name] = column.Value.ToString();
					}
					server.AddLobby(row);
				}
				Console.WriteLine("cds on " + cds.GetProperty("address").GetString() + ":" + server.Port);
			}
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
