/*
 * Drives real clients against an in-process directory server and lobby host over loopback,
 * checking joins, refusals, timeouts, lobby messages, invites, notices, kicks, restores,
 * keep-alives and lobby user lists. LobbyFixture builds both servers once per test class through
 * IClassFixture, registers lobbies 1 and 2 and four users, and hands out clients that it releases
 * on disposal. Each test asks the fixture for clients, joins through LobbyInfo and Join, fires
 * requests, then calls Net.Pump until the recorders hold the expected lines. Because the servers
 * live for the whole class, a user number can already be joined when a test starts, and a later
 * join of that number can kick or update the earlier session, as two tests check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DRADAVIO.Client;
using Servers;
using Xunit;

namespace GameClient.Tests
{
	/// <summary>
	/// A directory server and an XPN host serving lobbies 1 and 2 to the users 1001 to 1003, and a
	/// client per user.
	/// </summary>
	public class LobbyFixture : IDisposable
	{
		/// <summary>
		/// Both servers are given port 0, and the port each actually listens on is read back
		/// through Port wherever a client or directory entry needs it.
		/// </summary>
		public readonly CdsServer cds = new CdsServer("127.0.0.1", 0);
		public readonly XpnHost host = new XpnHost("127.0.0.1", 0);
		/// <summary>
		/// Every client handed out by Client is kept here so Dispose can release it; the list only
		/// grows over the life of the fixture.
		/// </summary>
		public readonly List<IObvoLin> clients = new List<IObvoLin>();

		public LobbyFixture()
		{
			// Each lobby is registered twice: on the host that serves it, and in the directory
			// entry that points clients at the host's port. The numbers 1, 7 and 5 passed to the
			// host are the same values the entry lists as GameGroupID, GameNo and ChannelGroupID.
			foreach (uint lobbyId in new uint[] { 1, 2 }) {
				host.AddLobby(lobbyId, "Lobby " + lobbyId, 1, 7, 5);
				cds.AddLobby(new Dictionary<string, string> {
					{ "GameGroupID", "1" }, { "GameNo", "7" }, { "ChannelGroupID", "5" }, { "ChannelGroupName", "Channel" },
					{ "LobbyID", lobbyId.ToString() }, { "LobbyName", "Lobby " + lobbyId }, { "LobbyType", "1" }, { "IP", "127.0.0.1" },
					{ "Port", host.Port.ToString() }, { "MaxUserCount", "50" }, { "CurUserCount", "0" }, { "CurRoomCount", "0" }, { "Status", "1" } });
			}
			// Four users are registered, each with the ticket text ticket- followed by its user
			// number, which is how Join builds its ticket bytes. The trailing numbers are read
			// back by the tests: user 1001 comes back with age 20 and gender 2, and the female
			// filter in the user-list test matches 1001 and 1003 but not 1002.
			host.AddUser(1001, "ticket-1001", "alice", "Alice", 20, 2, "a1");
			host.AddUser(1002, "ticket-1002", "bob", "Bob", 30, 0, "b1");
			host.AddUser(1003, "ticket-1003", "carol", "Carol", 40, 2, "c1");
			host.AddUser(1004, "ticket-1004", "dave", "Dave", 50, 0, "d1");
		}

		public void Dispose()
		{
			// Clients are released first, while the host and directory server are still running.
			foreach (IObvoLin client in clients) {
				client.Release();
			}
			host.Dispose();
			cds.Dispose();
		}

		/// <summary>
		/// Creates and initializes a client; secure is passed to Init, and noLock calls DisableLock
		/// only after Init. The client is recorded for release at disposal, so the tests here do
		/// not release clients themselves.
		/// </summary>
		public IObvoLin Client(bool secure = false, bool noLock = false)
		{
			IObvoLin client = new ObvoLin();
			client.Init(secure);
			if (noLock) {
				client.DisableLock();
			}
			clients.Add(client);
			return client;
		}

		/// <summary>
		/// The lobby's entry in the directory server's list, as the game gets it.
		/// </summary>
		public ILobbyInfo LobbyInfo(IObvoLin client, uint lobbyId)
		{
			// A fresh recorder replaces whatever callback the lobby manager had, so a caller that
			// wants its own callback must set it after this method returns, as Join does.
			var recorder = new LobbyManagerRecorder();
			client.GetLobbyManager().SetCallback(recorder);
			// The list request goes to the directory server's real port with the values 1 and 7
			// the lobbies were registered with and a 5000 ms timeout; 0 is the accepted return,
			// and the list itself arrives later as an answer.
			Assert.Equal(0, client.GetLobbyManager().Req_GetLobbyInfoList_Timeout("127.0.0.1", (uint)cds.Port, 1, 7, 5000, null));
			// Only this client's queue is pumped, and the wait ends at the first answer whatever
			// its error code.
			Net.Pump(() => recorder.answers.Count > 0, client);
			// Scans the received list for the requested id; a directory answer without it makes
			// the method throw rather than return null.
			for (int i = 0; i < recorder.lobbyInfoList.GetCount(); ++i) {
				if (recorder.lobbyInfoList.At(i).GetLobbyID() == lobbyId) {
					return recorder.lobbyInfoList.At(i);
				}
			}
			throw new InvalidOperationException("no lobby " + lobbyId);
		}

		/// <summary>
		/// Joins the user to the lobby and hands back its recorders.
		/// </summary>
		public LobbyRecorder Join(IObvoLin client, ulong usn, uint lobbyId = 1)
		{
			var manager = new LobbyManagerRecorder();
			// The lookup must come first because it installs its own callback; setting manager
			// afterwards makes the join answer land in manager.
			ILobbyInfo info = LobbyInfo(client, lobbyId);
			client.GetLobbyManager().SetCallback(manager);
			// The ticket mirrors the one registered in the constructor: user 1002 sends the UTF-8
			// bytes of ticket-1002.
			byte[] ticket = Encoding.UTF8.GetBytes("ticket-" + usn);
			Assert.Equal(0, client.GetLobbyManager().Req_JoinLobbyTicket_Timeout(usn, ticket, ticket.Length, info, 5000, null, 0, null));
			Net.Pump(() => manager.answers.Count > 0, client);
			// With a null context the line ends in a bare space, so this checks error code 0 and
			// nothing else.
			Assert.Equal("JoinLobby 0 ", manager.answers[0]);
			// The lobby from the answer gets a LobbyRecorder as callback, so later lobby events of
			// this user collect in the returned recorder.
			var recorder = new LobbyRecorder(manager.lobby);
			manager.lobby.SetCallback(recorder);
			return recorder;
		}
	}

	public class LobbyTests : IClassFixture<LobbyFixture>
	{
		readonly LobbyFixture f_;

		public LobbyTests(LobbyFixture fixture)
		{
			f_ = fixture;
		}

		[Fact]
		public void JoinLobbyWithATicket()
		{
			IObvoLin client = f_.Client();
			ILobbyInfo info = f_.LobbyInfo(client, 1);
			var manager = new LobbyManagerRecorder();
			client.GetLobbyManager().SetCallback(manager);
			byte[] ticket = Encoding.UTF8.GetBytes("ticket-1001");
			byte[] payload = { 1, 2, 3 };
			// Three payload bytes and the context ctx go out with the join; the context must come
			// back unchanged in the answer line.
			Assert.Equal(0, client.GetLobbyManager().Req_JoinLobbyTicket_Timeout(1001, ticket, ticket.Length, info, 5000, payload, 3, "ctx"));
			Net.Pump(() => manager.answers.Count > 0, client);

			Assert.Equal("JoinLobby 0 ctx", manager.answers[0]);
			ILobby lobby = manager.lobby;
			Assert.Equal(1u, lobby.GetLobbyId());
			Assert.Equal("Lobby 1", lobby.GetLobbyName());
			// The user fields come from the host's registration of 1001: number, id, nickname, age
			// 20 and gender 2.
			Assert.Equal(new object[] { 1001UL, "alice", "Alice", 20u, 2u },
				new object[] { lobby.GetMyLobbyUser().GetUserNo(), lobby.GetMyLobbyUser().GetId(), lobby.GetMyLobbyUser().GetNick(), lobby.GetMyLobbyUser().GetAge(), lobby.GetMyLobbyUser().GetGender() });
			// The joined lobby is the first entry of the manager's lobby list, and the same
			// object.
			Assert.Same(lobby, client.GetLobbyManager().GetMyLobbyList().At(0));
		}

		[Fact]
		public void JoinOnTheSecureTransportAndTheRefusalsOfAJoin()
		{
			// A secure client with the lock disabled; its first join must still succeed.
			IObvoLin client = f_.Client(true, true);
			LobbyRecorder lobby = f_.Join(client, 1002);
			Assert.Equal("bob", lobby.lobby.GetMyLobbyUser().GetId());

			ILobbyInfo info = f_.LobbyInfo(client, 2);
			var manager = new LobbyManagerRecorder();
			client.GetLobbyManager().SetCallback(manager);
			byte[] wrong = Encoding.UTF8.GetBytes("ticket-9999");
			// A null ticket with length 0 is refused by the call itself with INVALID_PARAM and
			// queues no answer, which is why the pump below finds the wrong ticket's answer at
			// index 0.
			Assert.Equal(ErrorCode.DRADAVIO_CE_INVALID_PARAM, client.GetLobbyManager().Req_JoinLobbyTicket_Timeout(1002, null, 0, info, 5000, null, 0, null));
			Assert.Equal(0, client.GetLobbyManager().Req_JoinLobbyTicket_Timeout(1002, wrong, wrong.Length, info, 5000, null, 0, "wrong"));
			Net.Pump(() => manager.answers.Count > 0, client);
			// The host refuses the unknown ticket with INVALID_TICKET, and the context wrong comes
			// back with it.
			Assert.Equal("JoinLobby " + ErrorCode.DRADAVIO_LE_INVALID_TICKET + " wrong", manager.answers[0]);
			// A refused join leaves the recorder's lobby null and adds nothing to the lobby list,
			// which still holds only the earlier lobby 1 join.
			Assert.Null(manager.lobby);
			Assert.Equal(1, client.GetLobbyManager().GetMyLobbyList().GetCount());
		}

		/// <summary>
		/// Keeps what the transport hands up, per link.
		/// </summary>
		sealed class LinkRecorder : XPN.ITransportProviderCallback
		{
			/// <summary>
			/// Each entry pairs the link with a new array holding only the first len bytes of msg.
			/// </summary>
			public readonly List<KeyValuePair<XPN.ILink, byte[]>> received = new List<KeyValuePair<XPN.ILink, byte[]>>();

			public void OnInitCompleted(XPN.TransportProviderParams p, bool success) { }
			public void OnUninitCompleted(XPN.TransportProviderParams p) { }
			public void OnConnected(XPN.ILink link, int errorCode, object context) { }
			public void OnRecved(XPN.ILink link, int errorCode, byte[] msg, int len) { received.Add(new KeyValuePair<XPN.ILink, byte[]>(link, msg.Take(len).ToArray())); }
			public void OnDisconnected(XPN.ILink link, int errorCode) { }
		}

		[Fact]
		public void TwoSecureLinksOfOneTransportEachKeepTheirOwnKey()
		{
			IObvoLin client = f_.Client(true);
			// The transport is built beside the client's lobby manager: a SingletonManager is
			// initialized around the secure client with a fresh log, engine and XRPC pieces, and
			// the TCP transport is created from it.
			var inst = new Common.SingletonManager();
			inst.Init((ObvoLin)client, new Common.Log(), new XPN.Engine(), new XRPC.XRPC(inst), new XRPC.XRPCStub());
			var transport = new XPN.TcpTransportProvider(inst);
			var recorder = new LinkRecorder();
			// security = true makes both connections below secure links of this one transport, and
			// every message it receives lands in recorder.
			transport.Init(new XPN.TransportProviderParams { callback = recorder, security = true });
			string address = "XPN:/p=XTCP;ip=127.0.0.1;port=" + f_.host.Port;
			// Each connect is followed by a pump until one more message has arrived, so the first
			// received entry belongs to the first link and the second to the second.
			Assert.True(transport.Connect(address, null));
			Net.Pump(() => recorder.received.Count == 1, client);
			Assert.True(transport.Connect(address, null));
			Net.Pump(() => recorder.received.Count == 2, client);

			// A route message to the first link's own id comes back on it, encrypted with its key.
			byte[] route = new byte[] { 1, 0, 0, 0, 0 }.Concat(recorder.received[0].Value.Skip(5).Take(4)).Concat(new byte[8]).Concat(Bytes("back")).ToArray();
			// route copies four bytes from offset 5 of the first link's first message; the packet
			// is sized as the route plus GetMaxHeaderSizeOfUserMsg, and the route is written in
			// with its exact length.
			var packet = new XPN.XPNMemory((uint)route.Length + transport.GetMaxHeaderSizeOfUserMsg());
			packet.Write(route, (uint)route.Length);
			Assert.True(transport.Send(recorder.received[0].Key, packet, 0));
			Net.Pump(() => recorder.received.Count == 3, client);

			// The third message must arrive on the first link, not the second, and decode to
			// exactly the bytes sent; had the two links' keys been mixed, these bytes would
			// differ.
			Assert.Same(recorder.received[0].Key, recorder.received[2].Key);
			Assert.Equal(route, recorder.received[2].Value);
		}

		[Fact]
		public void AJoinTheServerNeverAnswersTimesOut()
		{
			// A loopback listener that is started but never accepted from or written to gives the
			// join a port where nothing answers; port 0 lets the system pick it.
			var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			silent.Start();
			IObvoLin client = f_.Client();
			// The lobby info is built by hand with the listener's port instead of coming from the
			// directory server.
			var info = new LobbyInfo(1, 7, 5, "Channel", 1, "Silent", 1, "127.0.0.1", (uint)((System.Net.IPEndPoint)silent.LocalEndpoint).Port, 50, 0, 0);
			var manager = new LobbyManagerRecorder();
			client.GetLobbyManager().SetCallback(manager);
			byte[] ticket = Encoding.UTF8.GetBytes("ticket-1001");
			// A 300 ms timeout keeps the wait short; the request itself is still accepted with 0.
			Assert.Equal(0, client.GetLobbyManager().Req_JoinLobbyTicket_Timeout(1001, ticket, ticket.Length, info, 300, null, 0, "late"));
			Net.Pump(() => manager.answers.Count > 0, client);
			// The answer carries COMMON_TIMEOUT as an int and the context late, and nothing is
			// added to the lobby list.
			Assert.Equal("JoinLobby " + (int)Common.ERROR_CODE.COMMON_TIMEOUT + " late", manager.answers[0]);
			Assert.Equal(0, client.GetLobbyManager().GetMyLobbyList().GetCount());
			silent.Stop();
		}

		/// <summary>
		/// UTF-8, the same encoding the recorders decode payload text with.
		/// </summary>
		static byte[] Bytes(string text) { return Encoding.UTF8.GetBytes(text); }

		[Fact]
		public void LobbyMessagesReachTheLobbyAndTheUser()
		{
			// The two users reach the host on different transports, one secure and one plain.
			IObvoLin a = f_.Client(true), b = f_.Client();
			LobbyRecorder alice = f_.Join(a, 1001, 2), bob = f_.Join(b, 1002, 2);
			string big = new string('x', 300);
			// 306 is the byte count of the text: 6 for hello and its space plus 300 for the x
			// characters.
			Assert.Equal(0, alice.lobby.Req_SendToLobby(Bytes("hello " + big), 306));
			Assert.Equal(0, bob.lobby.Req_SendToLobbyUser(1001, Bytes("to alice"), 8));
			// Both clients are pumped in one loop; the wait ends once each recorder holds an
			// event, and each must then hold exactly the one expected.
			Net.Pump(() => alice.events.Count > 0 && bob.events.Count > 0, a, b);

			Assert.Equal(new[] { "FromLobby hello " + big }, bob.events);
			// The direct message is reported with the sender's user number 1002.
			Assert.Equal(new[] { "FromUser 1002 to alice" }, alice.events);
		}

		[Fact]
		public void InvitesReachTheUserInThisOrAnotherLobby()
		{
			IObvoLin a = f_.Client(), b = f_.Client(), c = f_.Client();
			LobbyRecorder alice = f_.Join(a, 1001, 1), bob = f_.Join(b, 1002, 1), carol = f_.Join(c, 1003, 2);
			// 7 is the room number the invite carries; it comes back as the room number in both
			// recorded lines.
			Assert.Equal(0, alice.lobby.Req_InviteToOtherLobbyUser(7, 1002, 1, Bytes("come"), 4));
			Assert.Equal(0, alice.lobby.Req_InviteToOtherLobbyUser(7, 1003, 2, Bytes("come too"), 8));
			Net.Pump(() => bob.events.Count > 0 && carol.events.Count > 0, a, b, c);

			// Inside the same lobby the invite arrives as OnInvite; the room password is empty,
			// which leaves two spaces between 7 and the payload text.
			Assert.Equal(new[] { "Invite 1001 7  come" }, bob.events);
			// Across lobbies it arrives as OnInviteFromOtherLobby, with the inviter's lobby 1
			// before the room number.
			Assert.Equal(new[] { "InviteFromOtherLobby 1001 1 7 come too" }, carol.events);
		}

		[Fact]
		public void LeaveLobbyAnswersAndDropsTheLobby()
		{
			IObvoLin a = f_.Client();
			LobbyRecorder alice = f_.Join(a, 1001, 2);
			// The payload bye comes back in the answer line.
			Assert.Equal(0, alice.lobby.Req_LeaveLobby(Bytes("bye"), 3, null));
			Net.Pump(() => alice.events.Count > 0, a);

			Assert.Equal(new[] { "LeaveLobby 0 bye" }, alice.events);
			// Once the answer is in, the lobby is gone from the manager's list and further sends
			// on it return LOBBY_NOT_CONNECTED instead of 0.
			Assert.Equal(0, a.GetLobbyManager().GetMyLobbyList().GetCount());
			Assert.Equal(ErrorCode.DRADAVIO_CE_LOBBY_NOT_CONNECTED, alice.lobby.Req_SendToLobby(Bytes("x"), 1));
		}

		[Fact]
		public void NoticeKickAndDisconnectReachTheLobby()
		{
			IObvoLin a = f_.Client(), b = f_.Client(), c = f_.Client();
			// Users 1003 and 1001 both join lobby 1 on separate clients, so the lobby 1 notice
			// below reaches both.
			LobbyRecorder first = f_.Join(a, 1003, 1), other = f_.Join(b, 1001, 1);
			f_.host.Notice(1, "maintenance at noon");
			Net.Pump(() => first.events.Count > 0, a);
			Assert.Equal(new[] { "Notice maintenance at noon" }, first.events);

			// A second join of user 1003 from another client, even into lobby 2, makes the host
			// kick the first session with JOINED_BY_OTHERUSER, and the kicked lobby leaves the
			// first client's list.
			LobbyRecorder second = f_.Join(c, 1003, 2);
			Net.Pump(() => first.events.Count > 1, a);
			Assert.Equal("Kicked " + ErrorCode.DRADAVIO_LE_JOINED_BY_OTHERUSER, first.events[1]);
			Assert.Equal(0, a.GetLobbyManager().GetMyLobbyList().GetCount());

			// Dropping 1001 on the host gives its client a Disconnected event after the notice,
			// and that client's lobby list empties too.
			f_.host.Drop(1001);
			Net.Pump(() => other.events.Count > 1, b);
			Assert.Equal(new[] { "Notice maintenance at noon", "Disconnected" }, other.events);
			Assert.Equal(0, b.GetLobbyManager().GetMyLobbyList().GetCount());
		}

		[Fact]
		public void RestoreLobbyAfterADisconnect()
		{
			IObvoLin a = f_.Client();
			LobbyRecorder alice = f_.Join(a, 1001, 2);
			// The pump waits for the Disconnected event before the restore starts.
			f_.host.Drop(1001);
			Net.Pump(() => alice.events.Count > 0, a);

			ILobbyInfo info = f_.LobbyInfo(a, 2);
			var manager = new LobbyManagerRecorder();
			a.GetLobbyManager().SetCallback(manager);
			byte[] ticket = Bytes("ticket-1001");
			// The restore takes the same ticket and lobby info a join does and answers through
			// Ans_RestoreLobby.
			Assert.Equal(0, a.GetLobbyManager().Req_RestoreLobbyTicket_Timeout(1001, ticket, ticket.Length, info, 5000, null, 0, "again"));
			Net.Pump(() => manager.answers.Count > 0, a);

			Assert.Equal("RestoreLobby 0 again", manager.answers[0]);
			// No room was joined before the drop, so the answer's room ticket list is empty.
			Assert.Equal(0, manager.restoreRoomTicketList.GetCount());
			Assert.Equal(1001UL, manager.lobby.GetMyLobbyUser().GetUserNo());
			Assert.Same(manager.lobby, a.GetLobbyManager().GetMyLobbyList().At(0));
		}

		[Fact]
		public void KeepAliveGoesOutEachSecondUntilTheIntervalGrows()
		{
			IObvoLin a = f_.Client();
			LobbyRecorder alice = f_.Join(a, 1002, 2);
			// Pumping for 2.5 s at the default interval must let the host count between one and
			// three keep-alives for 1002; the range leaves room for timing.
			DateTime end = DateTime.Now.AddSeconds(2.5);
			Net.Pump(() => DateTime.Now > end, a);
			int alives = f_.host.Alives(1002);
			Assert.InRange(alives, 1, 3);

			// After the interval is raised to 60000, a further 1.5 s of pumping must add no
			// keep-alive to the host's count.
			alice.lobby.SetAliveInterval(60000);
			end = DateTime.Now.AddSeconds(1.5);
			Net.Pump(() => DateTime.Now > end, a);
			Assert.Equal(alives, f_.host.Alives(1002));
		}

		[Fact]
		public void AnswersStillReachTheirCallsOnceTheCallCountPassesSixteenBits()
		{
			IObvoLin a = f_.Client();
			LobbyRecorder alice = f_.Join(a, 1004, 2);
			// Per the test's name, the interval is set to 0 and 65535 direct SendKeepAlive calls
			// through the concrete Lobby type advance the call count beyond what sixteen bits hold
			// before any request is made.
			alice.lobby.SetAliveInterval(0);
			for (int i = 0; i < 65535; ++i) {
				((Lobby)alice.lobby).SendKeepAlive(DateTime.Now);
			}
			// Each request carries its loop index as context, and its answer must be the next
			// recorded event with that same context; the second request answers as
			// GetLobbyUserList 0 1.
			for (int i = 0; i < 2; ++i) {
				Assert.Equal(0, alice.lobby.Req_GetLobbyUserList(0, 10, LobbyUserSort.LUS_JOINTIME_ASCEND, null, i));
				Net.Pump(() => alice.events.Count > i, a);
				Assert.Equal("GetLobbyUserList 0 " + i, alice.events[i]);
			}
		}

		[Fact]
		public void LobbyUserListsFilterAndFollowTheLobby()
		{
			IObvoLin a = f_.Client(), b = f_.Client(), c = f_.Client(), d = f_.Client();
			LobbyRecorder alice = f_.Join(a, 1001, 1);
			// The female filter uses LUC_DONOTUSE and value 0, so the flag alone selects.
			ILobbyUserFilterList women = alice.lobby.CreateILobbyUserFilterList();
			women.AddFilter(LobbyUserFilter.LUF_FEMALE, LobbyUserComparison.LUC_DONOTUSE, 0);
			// 5 is the list id that every later add, update and remove line names.
			Assert.Equal(0, alice.lobby.Req_RealtimeLobbyUserList(5, 0, 10, LobbyUserSort.LUS_JOINTIME_ASCEND, women, "women"));
			Net.Pump(() => alice.events.Count > 0, a);
			Assert.Equal("RealtimeLobbyUserList 0 women", alice.events[0]);
			// Only 1001 matches when the list is made, so it has one entry, at position 0.
			Assert.Equal(1, alice.lobbyUserList.GetCount());

			// 1002 does not match and adds nothing; 1003 does and is added at position 1, after
			// 1001.
			f_.Join(b, 1002, 1);
			f_.Join(c, 1003, 1);
			Net.Pump(() => alice.events.Count > 1, a);
			Assert.Equal("AddLobbyUser 5 1 1003", alice.events[1]);

			// Joining 1003 again from another client reports an update at the same position
			// instead of a second add.
			f_.Join(d, 1003, 1);
			Net.Pump(() => alice.events.Count > 2, a);
			Assert.Equal("UpdateLobbyUser 5 1 1003", alice.events[2]);

			ILobbyUserFilterList older = alice.lobby.CreateILobbyUserFilterList();
			older.AddFilter(LobbyUserFilter.LUF_AGE, LobbyUserComparison.LUC_GREATER_AND_EQUAL, 30);
			// A one-off list, age at least 30, newest join first: 1003 (age 40) joined after 1002
			// (age 30), and 1001 (age 20) is filtered out, giving 1003 then 1002.
			Assert.Equal(0, alice.lobby.Req_GetLobbyUserList(0, 10, LobbyUserSort.LUS_JOINTIME_DESCEND, older, "older"));
			Net.Pump(() => alice.events.Count > 3, a);
			Assert.Equal("GetLobbyUserList 0 older", alice.events[3]);
			Assert.Equal(new ulong[] { 1003, 1002 }, Enumerable.Range(0, alice.lobbyUserList.GetCount()).Select(i => alice.lobbyUserList.At(i).GetUserNo()));

			// The latest 1003 session leaves its lobby, which removes 1003 from list 5; that
			// client is pumped too so the leave is processed.
			d.GetLobbyManager().GetMyLobbyList().At(0).Req_LeaveLobby(null, 0, null);
			Net.Pump(() => alice.events.Count > 4, a, d);
			Assert.Equal("RemoveLobbyUser 5 1003", alice.events[4]);

			// Releasing list 5 succeeds once; a second release finds no list and returns
			// LOBBYUSERLIST_NOT_FOUND.
			Assert.Equal(0, alice.lobby.Req_ReleaseLobbyUserList(5));
			Assert.Equal(ErrorCode.DRADAVIO_CE_LOBBY_LOBBYUSERLIST_NOT_FOUND, alice.lobby.Req_ReleaseLobbyUserList(5));
		}
	}
}
