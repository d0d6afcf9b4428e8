/*
 * Runs a scripted lobby session from the command line. Run reads the user numbers, the tickets and
 * "secure", and Join creates each client; only the first Join fetches the lobby list and picks the
 * lobby that every later join uses. Each step sends one request through client one's or client
 * two's Printer, then calls Settle, which polls every client so callbacks reach the Printers.
 * Those Printers' fields (lobby, tickets, room) are what later steps read, so step order matters:
 * "join" targets the room made by "create", else room 1, and "restoreroom" needs a restore ticket
 * left by a room disconnect.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using DRADAVIO.Client;

namespace Example
{
	/// <summary>
	/// The lobby command: client one (and two, when a second user is given) joins the first lobby
	/// of the directory server's list, then the steps run in order, each followed by polling until
	/// the callbacks settle.
	/// </summary>
	class LobbyRun
	{
		/// <summary>
		/// Entries 1 to 4 feed the directory server request, and 5 and 6 are client one's user
		/// number and ticket. Later entries are the optional second user, "secure" and the steps.
		/// </summary>
		readonly string[] args_;
		/// <summary>
		/// clients_ and printers_ grow together, so index 0 of each is client one; "kick" appends a
		/// third pair that One and Two never reach.
		/// </summary>
		readonly List<IObvoLin> clients_ = new List<IObvoLin>();
		readonly List<Printer> printers_ = new List<Printer>();
		ulong usn1_;
		string ticket1_;
		ulong usn2_;
		string ticket2_;
		bool secure_;
		/// <summary>
		/// Set once by the first Join and reused for every later join and restore; still null after
		/// that Join means the list came back empty or not at all.
		/// </summary>
		ILobbyInfo info_;

		public LobbyRun(string[] args)
		{
			args_ = args;
		}

		static byte[] Bytes(string text) { return Encoding.UTF8.GetBytes(text); }

		Printer One { get { return printers_[0]; } }
		/// <summary>
		/// With no second user, Two is client one's Printer, so steps such as "senduser", "join"
		/// and "leaveroom" act through client one itself.
		/// </summary>
		Printer Two { get { return printers_.Count > 1 ? printers_[1] : printers_[0]; } }

		/// <summary>
		/// Polls every client until done() holds (at most limit seconds, five by default), then until
		/// no callback has come for 300 ms.
		/// </summary>
		void Settle(Func<bool> done, double limit = 5)
		{
			// quiet starts 300 ms ahead, so even when done() already holds the loop polls for at
			// least 300 ms, and each dispatched event pushes it 300 ms further; end caps the whole
			// wait at limit seconds.
			DateTime end = DateTime.Now.AddSeconds(limit), quiet = DateTime.Now.AddMilliseconds(300);
			while (DateTime.Now < end && (!done() || DateTime.Now < quiet)) {
				bool any = false;
				foreach (IObvoLin client in clients_) {
					EventMsg ev = client.PollEventMsg();
					if (ev != null) {
						client.DispatchMsg(ev);
						any = true;
						quiet = DateTime.Now.AddMilliseconds(300);
					}
				}
				// Sleeps only after a pass in which no client yielded an event, so a burst of
				// events is drained without delay.
				if (!any) {
					Thread.Sleep(10);
				}
			}
		}

		void Wait(double seconds)
		{
			// done never holds, so this polls and dispatches for the full span whether or not
			// events arrive.
			Settle(() => false, seconds);
		}

		void Check(string request, int errorCode)
		{
			// Zero counts as success and prints nothing; any other code is printed in decimal and
			// hex, e.g. 255 gives "error 255 (0xFF)", and the run carries on.
			if (errorCode != 0) {
				Console.WriteLine(request + " error " + errorCode + " (0x" + errorCode.ToString("X") + ")");
			}
		}

		/// <summary>
		/// A new client that joins the first lobby of the directory server's list.
		/// </summary>
		Printer Join(string name, ulong usn, string ticket)
		{
			IObvoLin client = new ObvoLin();
			client.Init(secure_);
			var printer = new Printer(name);
			clients_.Add(client);
			printers_.Add(printer);
			// Only the first call asks the directory server, through a temporary ListCatcher, and
			// waits with Program.Pump for up to ten seconds; if no lobby comes back this client
			// stays listed but never joins.
			if (info_ == null) {
				var catcher = new ListCatcher();
				client.GetLobbyManager().SetCallback(catcher);
				// The directory address comes from args_[1], and args_[2] to args_[4] are parsed
				// here, so a malformed number throws before any request goes out.
				Check("Req_GetLobbyInfoList_Timeout", client.GetLobbyManager().Req_GetLobbyInfoList_Timeout(args_[1], uint.Parse(args_[2]), uint.Parse(args_[3]), long.Parse(args_[4]), 5000, null));
				Program.Pump(client, () => catcher.done);
				info_ = catcher.list == null || catcher.list.GetCount() == 0 ? null : catcher.list.At(0);
				if (info_ == null) {
					return printer;
				}
			}
			// The Printer replaces the catcher before the join, so the join answer is printed and
			// its lobby is stored.
			client.GetLobbyManager().SetCallback(printer);
			return JoinWith(client, printer, usn, ticket, false);
		}

		Printer JoinWith(IObvoLin client, Printer printer, ulong usn, string ticket, bool restore)
		{
			byte[] bytes = Bytes(ticket);
			// Every Print raises answers, so any callback that arrives, not only the join answer,
			// ends the wait below.
			int seen = printer.answers;
			// A restore sends no payload, while a fresh join sends the two bytes of "hi".
			Check(restore ? "Req_RestoreLobbyTicket_Timeout" : "Req_JoinLobbyTicket_Timeout", restore
				? client.GetLobbyManager().Req_RestoreLobbyTicket_Timeout(usn, bytes, bytes.Length, info_, 5000, null, 0, null)
				: client.GetLobbyManager().Req_JoinLobbyTicket_Timeout(usn, bytes, bytes.Length, info_, 5000, Bytes("hi"), 2, null));
			Settle(() => printer.answers > seen);
			return printer;
		}

		/// <summary>
		/// Takes a ticket through ask, then joins the room with it.
		/// </summary>
		void JoinRoom(Printer printer, Func<int> ask, string password)
		{
			// Cleared first so a ticket from an earlier step cannot satisfy the wait; if none
			// arrives within Settle's five seconds, the join is skipped without a message.
			printer.joinRoomTicket = null;
			Check("ticket request", ask());
			Settle(() => printer.joinRoomTicket != null);
			if (printer.joinRoomTicket != null) {
				int seen = printer.answers;
				// joinRoomTicket is filled by the join-ticket answers or by Ans_CreateRoom, so
				// "create" reaches this with the ticket its create answer delivered.
				Check("Req_JoinRoom_Timeout", printer.lobby.Req_JoinRoom_Timeout(printer.joinRoomTicket, password, 5000, null, 0, null));
				Settle(() => printer.answers > seen);
			}
		}

		public int Run()
		{
			usn1_ = ulong.Parse(args_[5]);
			ticket1_ = args_[6];
			int next = 7;
			usn2_ = usn1_;
			ticket2_ = ticket1_;
			ulong usn2;
			// A second user is taken only when at least two arguments remain and the first parses
			// as a number; e.g. "... 7 t1 8 t2 secure send" gives user two 8, secure on and one
			// step "send".
			if (args_.Length > next + 1 && ulong.TryParse(args_[next], out usn2)) {
				usn2_ = usn2;
				ticket2_ = args_[next + 1];
				next += 2;
			}
			if (args_.Length > next && args_[next] == "secure") {
				secure_ = true;
				next++;
			}
			Join("one", usn1_, ticket1_);
			if (info_ == null) {
				Console.WriteLine("no lobby in the directory server's list");
				return 1;
			}
			// When no second user was given, or it has the same number, only client one exists.
			if (usn2_ != usn1_) {
				Join("two", usn2_, ticket2_);
			}
			for (; next < args_.Length; ++next) {
				// Splits at the first colon only, so "create:a:b" gives step "create" with
				// argument "a:b"; a step without a colon gets an empty argument.
				string[] step = args_[next].Split(new[] { ':' }, 2);
				string arg = step.Length > 1 ? step[1] : "";
				Console.WriteLine("-- " + args_[next]);
				// "restore" and "wait" run without a lobby, since restore rejoins and wait only
				// polls.
				if (One.lobby == null && step[0] != "restore" && step[0] != "wait") {
					Console.WriteLine("client one is in no lobby");
					continue;
				}
				switch (step[0]) {
					case "send": Check("Req_SendToLobby", One.lobby.Req_SendToLobby(Bytes("hello lobby"), 11)); break;
					case "senduser": Check("Req_SendToLobbyUser", Two.lobby.Req_SendToLobbyUser(usn1_, Bytes("hello one"), 9)); break;
					case "invite":
						Check("Req_InviteToOtherLobbyUser", One.lobby.Req_InviteToOtherLobbyUser(One.room == null ? 1 : One.room.GetRoomNo(),
							Two.lobby.GetMyLobbyUser().GetUserNo(), Two.lobby.GetLobbyId(), Bytes("join me"), 7));
						break;
					case "users": Check("Req_GetLobbyUserList", One.lobby.Req_GetLobbyUserList(0, 20, LobbyUserSort.LUS_JOINTIME_ASCEND, null, null)); break;
					case "realtimeusers": Check("Req_RealtimeLobbyUserList", One.lobby.Req_RealtimeLobbyUserList(1, 0, 20, LobbyUserSort.LUS_JOINTIME_ASCEND, null, null)); break;
					case "rooms": Check("Req_GetRoomInfoList", One.lobby.Req_GetRoomInfoList(0, 20, RoomInfoSort.RIS_ROOMNO_ASCEND, null, null)); break;
					case "realtimerooms": Check("Req_RealtimeRoomInfoList", One.lobby.Req_RealtimeRoomInfoList(2, 0, 20, RoomInfoSort.RIS_ROOMNO_ASCEND, null, null)); break;
					case "release":
						Check("Req_ReleaseLobbyUserList", One.lobby.Req_ReleaseLobbyUserList(1));
						Check("Req_ReleaseRoomInfoList", One.lobby.Req_ReleaseRoomInfoList(2));
						break;
					// Creates a third client with client two's user number and ticket, through
					// Join's normal path.
					case "kick": Join("three", usn2_, ticket2_); break;
					case "leave": Check("Req_LeaveLobby", One.lobby.Req_LeaveLobby(Bytes("bye"), 3, null)); break;
					case "leave2": Check("Req_LeaveLobby", Two.lobby.Req_LeaveLobby(Bytes("bye"), 3, null)); break;
					case "restore":
						// Cleared so only the restore answer can set the lobby again; if no lobby
						// comes back, later steps report that client one is in no lobby.
						One.lobby = null;
						JoinWith(clients_[0], One, usn1_, ticket1_, true);
						break;
					case "alive":
						// The argument is parsed as an int, and the same interval is applied to
						// the room when client one has one.
						One.lobby.SetAliveInterval(int.Parse(arg));
						if (One.room != null) {
							One.room.SetAliveInterval(int.Parse(arg));
						}
						break;
					case "create":
						One.createRoomTicket = null;
						Check("Req_GetTicketToCreateRoom", One.lobby.Req_GetTicketToCreateRoom(null, 0, null));
						Settle(() => One.createRoomTicket != null);
						if (One.createRoomTicket != null) {
							// The step's argument is used both as the new room's password and as
							// the password for joining it; the room title is "Room of " plus user
							// one's number.
							JoinRoom(One, () => One.lobby.Req_CreateRoom_Timeout(One.createRoomTicket, "Room of " + usn1_, 4, arg, 5000, null, 0, null), arg);
						}
						break;
					case "join": JoinRoom(Two, () => Two.lobby.Req_GetTicketToJoinRoom(One.room == null ? 1 : One.room.GetRoomNo(), null, 0, null), arg); break;
					case "autojoin":
						IRoomInfoFilterList filters = Two.lobby.CreateIRoomInfoFilterList();
						filters.AddFilter(RoomInfoFilter.RIF_AVAILABLETOJOIN, RoomInfoComparison.RIC_DONOTUSE, 0);
						JoinRoom(Two, () => Two.lobby.Req_GetTicketToJoinRoomAuto(filters, true, null, 0, null), "");
						break;
					case "sendroom": Check("Req_SendRoom", One.room.Req_SendRoom(Bytes("hello room"), 10)); break;
					case "senduserroom":
						IRoomUser target = null;
						// Keeps the last room user whose number matches client one; with no match
						// or no list, target stays null and is passed as it is.
						for (int i = 0; Two.roomUsers != null && i < Two.roomUsers.GetCount(); ++i) {
							if (Two.roomUsers.At(i).GetUserNo() == usn1_) {
								target = Two.roomUsers.At(i);
							}
						}
						Check("Req_SendUser", Two.room.Req_SendUser(target, Bytes("hello in the room"), 17));
						break;
					case "status":
						foreach (KeyValuePair<ulong, int> status in One.room.GetNetworkStatus()) {
							Console.WriteLine("one: network status of " + status.Key + ": " + status.Value);
						}
						break;
					case "leaveroom": Check("Req_LeaveRoom", Two.room.Req_LeaveRoom(null, 0, null)); break;
					case "restoreroom": Check("Req_RestoreRoom_Timeout", One.lobby.Req_RestoreRoom_Timeout(One.restoreRoomTicket, 5000, null, 0, null)); break;
					case "wait": Wait(double.Parse(arg)); break;
					default: Console.WriteLine("unknown step " + args_[next]); break;
				}
				// After every step, waits until 300 ms pass with no callback, capped at five
				// seconds.
				Settle(() => true);
			}
			foreach (IObvoLin client in clients_) {
				client.Release();
			}
			return 0;
		}

		/// <summary>
		/// Records only the lobby list answer; done is set even for an error answer, where list may
		/// be null, which Join treats as no lobby.
		/// </summary>
		class ListCatcher : ILobbyManagerCallback
		{
			public bool done;
			public ILobbyInfoList list;

			public void Ans_GetLobbyInfoList(ILobbyManager lobbyManager, int errorCode, ILobbyInfoList lobbyInfoList, object context) { done = true; list = lobbyInfoList; }
			public void Ans_JoinLobbyAnonymous(ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context) { }
			public void Ans_JoinLobby(ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context) { }
			public void Ans_RestoreLobby(ILobbyManager lobbyManager, int errorCode, ILobby lobby, IRestoreRoomTicketList restoreRoomTicketList, byte[] payload, int payloadSize, object context) { }
		}
	}
}
