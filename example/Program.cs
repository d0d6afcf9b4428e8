/*
 * Command-line entry point: Main picks one of four commands by the first argument and an exact
 * argument count, and otherwise prints usage and returns 2. "index" and "download" exercise the
 * data index and the downloader, while "lobbylist" and "lobby" use the lobby client. Pump is the
 * poll loop shared with LobbyRun, which calls it while fetching the lobby list. Each command
 * returns 0 on success and 1 when a lookup, download or request fails.
 */
using System;
using System.IO;
using System.Threading;
using DRADAVIO.Client;
using TestTool.Exporter;
using UnityEngine;

namespace Example
{
	static class Program
	{
		static int Main(string[] args)
		{
			// A known command with the wrong number of arguments falls through to usage; "lobby"
			// needs at least the command, four directory values, a user number and a ticket.
			switch (args.Length > 0 ? args[0] : "") {
				case "index": if (args.Length == 4) return Index(args[1], args[2], args[3]); break;
				case "download": if (args.Length == 2 || args.Length == 3) return Download(args[1], args.Length == 3 ? args[2] : null); break;
				case "lobbylist": if (args.Length == 5) return LobbyList(args[1], uint.Parse(args[2]), uint.Parse(args[3]), long.Parse(args[4])); break;
				case "lobby": if (args.Length >= 7) return new LobbyRun(args).Run(); break;
			}
			Console.Error.WriteLine("usage:\n"
				+ "  index <index file> <table> <key>\n"
				+ "  download <url>                      a simple download\n"
				+ "  download <folder url> <list name>   an update download of a list bundle\n"
				+ "  lobbylist <cds address> <cds port> <lobby type> <game number>\n"
				+ "  lobby <cds address> <cds port> <lobby type> <game number> <usn> <ticket> [<usn2> <ticket2>] [secure] <step>...\n"
				+ "    steps: send senduser invite users realtimeusers rooms realtimerooms release kick leave leave2 restore alive:<msec>\n"
				+ "           create create:<password> join join:<password> autojoin sendroom senduserroom status leaveroom restoreroom wait:<seconds>");
			return 2;
		}

		// Loads an escape index file into the shared group and prints one entry of it.
		static int Index(string file, string table, string key)
		{
			EscapeHashTableGroup group = DataIndexManager.GetDM().GetDataGroup();
			using (FileStream stream = File.OpenRead(file)) {
				group.Load(stream);
			}
			// The table is checked before the key, so a missing table and a missing key print
			// different messages.
			if (group.GetTable(table, false) == null) {
				Console.WriteLine("no table " + table);
				return 1;
			}
			EscapeHashIndex index = group.GetValue(table, key);
			if (index == null) {
				Console.WriteLine("no key " + key + " in " + table);
				return 1;
			}
			Console.WriteLine(table + " " + index.nKey + ": start " + index.nStart + ", end " + index.nEnd);
			// Extras are listed from index 0 until GetExtra returns null.
			for (int i = 0; index.GetExtra(i) != null; ++i) {
				Console.WriteLine("  extra " + i + ": " + index.GetExtra(i));
			}
			return 0;
		}

		// Runs a simple download of url, or an update download of the list bundle list in folder,
		// pumping UpdateDownload() until the completer has run.
		static int Download(string url, string list)
		{
			var wrap = new UDownloadWrap();
			bool done = false;
			// The completer only flags completion and prints the result; the loop below stops on
			// that flag.
			Action<WWW> completer = www => {
				done = true;
				Console.WriteLine("completer: " + (www == null ? "null" : www.url + (www.error == null ? "" : " error " + www.error)));
			};
			if (list == null) {
				wrap.Download(url, completer);
			} else {
				wrap.DownloadUpdate(url, list, completer, (asset, got) => {
					string what = got == null ? "null" : got is WWW ? "WWW " + ((WWW)got).url : "cache " + got;
					Console.WriteLine("loader: " + asset + " <- " + what);
					Console.WriteLine("  progress " + wrap.downloadProgress + ", remains " + wrap.downloadRemains + ", fails " + wrap.downloadFails + ", LastError \"" + wrap.LastError + "\"");
				});
			}
			// Stops when the completer has run, after 100000 pumps, or when UpdateDownload returns
			// false while the completer has not run and UDownload's queue is empty; it never
			// sleeps between pumps.
			for (int pumps = 0; !done && pumps < 100000; ++pumps) {
				if (!wrap.UpdateDownload() && !done && UDownload._queue.Count == 0) {
					break;
				}
			}
			Console.WriteLine("LastError \"" + wrap.LastError + "\"");
			if (list != null) {
				Console.WriteLine("cache folder " + Application.temporaryCachePath + UDownloadWrap.UpdatesDirectory);
			}
			// Success needs both a completer call and LastError equal to the empty string.
			return done && wrap.LastError == "" ? 0 : 1;
		}

		// Polls the client and dispatches what it hands out until done() or ten seconds have passed.
		internal static void Pump(IObvoLin client, Func<bool> done)
		{
			// done is checked before each poll, so a condition that already holds returns at once;
			// unlike Settle there is no quiet period after it holds.
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!done() && DateTime.Now < end) {
				EventMsg ev = client.PollEventMsg();
				if (ev != null) {
					client.DispatchMsg(ev);
				} else {
					Thread.Sleep(10);
				}
			}
		}

		// Asks the directory server for the lobbies of a lobby type and game number.
		static int LobbyList(string address, uint port, uint lobbyType, long gameNo)
		{
			IObvoLin client = new ObvoLin();
			client.Init();
			var printer = new Printer("client");
			client.GetLobbyManager().SetCallback(printer);
			int errorCode = client.GetLobbyManager().Req_GetLobbyInfoList_Timeout(address, port, lobbyType, gameNo, 5000, null);
			if (errorCode != 0) {
				Console.WriteLine("Req_GetLobbyInfoList_Timeout error " + errorCode);
				return 1;
			}
			// Any printed callback ends the wait, and the exit code depends only on whether one
			// arrived, not on its error code.
			Pump(client, () => printer.answers > 0);
			client.Release();
			return printer.answers > 0 ? 0 : 1;
		}
	}
}
