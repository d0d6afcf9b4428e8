/*
 * Runs room scenarios on the same shared servers the lobby tests use: creating and joining rooms,
 * join tickets by number or by filters, password refusals, room messages, notices, kicks, network
 * status, restores, realtime room lists and a join timeout. Create and Join chain the two-step
 * flows; each remembers how many lobby events already existed and waits for the next ones, so they
 * work on a recorder that already holds lines. Tickets and rooms travel from LobbyRecorder fields
 * into the next request, and a RoomRecorder set on each joined room collects that room's events.
 * One test also exercises the room list's size freeze directly.
 */
using System.Linq;
using System.Text;
using DRADAVIO.Client;
using Xunit;

namespace GameClient.Tests
{
	public class RoomTests : IClassFixture<LobbyFixture>
	{
		readonly LobbyFixture f_;

		public RoomTests(LobbyFixture fixture)
		{
			f_ = fixture;
		}

		static byte[] Bytes(string text) { return Encoding.UTF8.GetBytes(text); }

		/// <summary>
		/// Creates a room with a ticket from the lobby and hands back the join ticket of the answer.
		/// </summary>
		IJoinRoomTicket Create(IObvoLin client, LobbyRecorder lobby, string title, string password)
		{
			// Indexing from seen lets this helper run after earlier events; its two answers are
			// expected at seen and seen + 1.
			int seen = lobby.events.Count;
			// The first step asks for a create ticket, and its answer echoes the payload mine.
			Assert.Equal(0, lobby.lobby.Req_GetTicketToCreateRoom(Bytes("mine"), 4, null));
			Net.Pump(() => lobby.events.Count > seen, client);
			Assert.Equal("TicketToCreateRoom 0 mine", lobby.events[seen]);
			// The room is created from that ticket with 4 as its maximum user count, which
			// CreateAndJoinARoom reads back, and the answer supplies the join ticket that is
			// returned.
			Assert.Equal(0, lobby.lobby.Req_CreateRoom_Timeout(lobby.createRoomTicket, title, 4, password, 5000, null, 0, "create"));
			Net.Pump(() => lobby.events.Count > seen + 1, client);
			Assert.Equal("CreateRoom 0 create", lobby.events[seen + 1]);
			return lobby.joinRoomTicket;
		}

		RoomRecorder Join(IObvoLin client, LobbyRecorder lobby, IJoinRoomTicket ticket, string password, params IObvoLin[] others)
		{
			int seen = lobby.events.Count;
			Assert.Equal(0, lobby.lobby.Req_JoinRoom_Timeout(ticket, password, 5000, null, 0, "join"));
			// The other clients are pumped alongside the joiner so the room's current members
			// handle their events while the join completes.
			Net.Pump(() => lobby.events.Count > seen, new[] { client }.Concat(others).ToArray());
			Assert.Equal("JoinRoom 0 join", lobby.events[seen]);
			// A RoomRecorder becomes the joined room's callback once the join answer is in.
			var room = new RoomRecorder(lobby.room);
			lobby.room.SetCallback(room);
			return room;
		}

		[Fact]
		public void CreateAndJoinARoom()
		{
			IObvoLin a = f_.Client();
			LobbyRecorder alice = f_.Join(a, 1001, 2);
			IJoinRoomTicket ticket = Create(a, alice, "Alice's room", "");
			RoomRecorder room = Join(a, alice, ticket, "");

			Assert.Equal("Alice's room", room.room.GetRoomTitle());
			Assert.Equal(4u, room.room.GetMaxUsers());
			Assert.Equal(GAMESTATE.GS_STANDBY, room.room.GetGameState());
			// The join answer's user list starts with the creator, 1001.
			Assert.Equal(1001UL, alice.userlist.At(0).GetUserNo());
			// The joined room is the lobby's first room, and the same object.
			Assert.Same(room.room, alice.lobby.GetMyRoomList().At(0));
		}

		[Fact]
		public void ARoomInsertedAndRemovedWhileTheListIsFrozenStaysOut()
		{
			IObvoLin a = f_.Client();
			LobbyRecorder alice = f_.Join(a, 1001, 2);
			// A room built directly, with null first arguments and the joined lobby, serves only
			// as a list entry here.
			var room = new Room(null, null, false, (Lobby)alice.lobby);
			var rooms = new RoomList();
			// While the size is frozen, an insert followed by a remove of the same room must
			// cancel out: the remove reports true, and once the size may change again the list is
			// still empty.
			rooms.PreventFromChangingSize();
			rooms.InsertRoom(room);
			Assert.True(rooms.RemoveRoom(room));
			rooms.AllowToChangeSize();
			Assert.Equal(0, rooms.GetCount());
		}

		[Fact]
		public void TicketsToJoinByNumberOrByFilters()
		{
			IObvoLin a = f_.Client(), b = f_.Client();
			LobbyRecorder alice = f_.Join(a, 1001, 1), bob = f_.Join(b, 1002, 1);
			IJoinRoomTicket created = Create(a, alice, "Locked", "pw");
			// The room number is read from the concrete ticket's roomNo_ field.
			uint roomNo = ((JoinRoomTicket)created).roomNo_;

			// Four requests go out before any pumping, and their answers are expected in the order
			// sent.
			Assert.Equal(0, bob.lobby.Req_GetTicketToJoinRoom(roomNo, Bytes("let me"), 6, null));
			// 999 names no room, so its answer fails with CANNOT_FIND_ROOM and, carrying no
			// payload, records empty text.
			Assert.Equal(0, bob.lobby.Req_GetTicketToJoinRoom(999, null, 0, null));
			IRoomInfoFilterList open = bob.lobby.CreateIRoomInfoFilterList();
			open.AddFilter(RoomInfoFilter.RIF_HASPASSWORD, RoomInfoComparison.RIC_DONOTUSE, 0);
			// Auto join among rooms with a password succeeds because the Locked room has one, and
			// matchMaking true comes back as True.
			Assert.Equal(0, bob.lobby.Req_GetTicketToJoinRoomAuto(open, true, null, 0, null));
			IRoomInfoFilterList running = bob.lobby.CreateIRoomInfoFilterList();
			running.AddFilter(RoomInfoFilter.RIF_RUNNING, RoomInfoComparison.RIC_DONOTUSE, 0);
			// Auto join among running rooms finds none and fails with JOINROOMAUTO_FAILED,
			// reported with False.
			Assert.Equal(0, bob.lobby.Req_GetTicketToJoinRoomAuto(running, false, null, 0, null));
			Net.Pump(() => bob.events.Count > 3, b);

			Assert.Equal(new[] { "TicketToJoinRoom 0 let me", "TicketToJoinRoom " + ErrorCode.DRADAVIO_LE_CANNOT_FIND_ROOM + " ",
				"TicketToJoinRoomAuto 0 True", "TicketToJoinRoomAuto " + ErrorCode.DRADAVIO_LE_JOINROOMAUTO_FAILED + " False" }, bob.events);
			// The failed last answer overwrote joinRoomTicket with null.
			Assert.Null(bob.joinRoomTicket);
		}

		[Fact]
		public void AJoinWithTheWrongPasswordIsRefused()
		{
			IObvoLin a = f_.Client(), b = f_.Client();
			LobbyRecorder alice = f_.Join(a, 1001, 1), bob = f_.Join(b, 1002, 1);
			IJoinRoomTicket created = Create(a, alice, "Locked", "secret");
			// User 1002 gets its ticket for the locked room through a ticket-by-number request.
			Assert.Equal(0, bob.lobby.Req_GetTicketToJoinRoom(((JoinRoomTicket)created).roomNo_, null, 0, null));
			Net.Pump(() => bob.events.Count > 0, b);
			// The ticket is valid but the password guess differs from secret, so the join is
			// refused with INVALID_ROOMPASSWORD, no room is recorded and the lobby's room list
			// stays empty.
			Assert.Equal(0, bob.lobby.Req_JoinRoom_Timeout(bob.joinRoomTicket, "guess", 5000, null, 0, "join"));
			Net.Pump(() => bob.events.Count > 1, b);

			Assert.Equal("JoinRoom " + ErrorCode.DRADAVIO_RE_INVALID_ROOMPASSWORD + " join", bob.events[1]);
			Assert.Null(bob.room);
			Assert.Equal(0, bob.lobby.GetMyRoomList().GetCount());
		}

		[Fact]
		public void RoomMessagesMembersAndLeave()
		{
			// The second client uses the secure transport.
			IObvoLin a = f_.Client(), b = f_.Client(true);
			LobbyRecorder alice = f_.Join(a, 1001, 1), bob = f_.Join(b, 1002, 1);
			RoomRecorder aliceRoom = Join(a, alice, Create(a, alice, "Chat", ""), "");
			Assert.Equal(0, bob.lobby.Req_GetTicketToJoinRoom(aliceRoom.room.GetRoomNo(), null, 0, null));
			Net.Pump(() => bob.events.Count > 0, b);
			// The creator's client is pumped during the join so it sees the newcomer as
			// JoinRoomUser 1002.
			RoomRecorder bobRoom = Join(b, bob, bob.joinRoomTicket, "", a);
			Net.Pump(() => aliceRoom.events.Count > 0, a);
			Assert.Equal(new[] { "JoinRoomUser 1002" }, aliceRoom.events);

			Assert.Equal(0, aliceRoom.room.Req_SendRoom(Bytes("hi all"), 6));
			// userlist comes from user 1002's join answer; its first entry is the creator 1001,
			// who receives the message as FromUser 1002.
			Assert.Equal(0, bobRoom.room.Req_SendUser(bob.userlist.At(0), Bytes("hi alice"), 8));
			Net.Pump(() => aliceRoom.events.Count > 1 && bobRoom.events.Count > 0, a, b);
			Assert.Equal("FromUser 1002 hi alice", aliceRoom.events[1]);
			Assert.Equal(new[] { "FromRoom hi all" }, bobRoom.events);

			// Leaving answers the leaver with its payload and tells the remaining member with
			// LeaveRoomUser; the room then drops out of the leaver's room list.
			Assert.Equal(0, bobRoom.room.Req_LeaveRoom(Bytes("bye"), 3, null));
			Net.Pump(() => aliceRoom.events.Count > 2 && bobRoom.events.Count > 1, a, b);
			Assert.Equal("LeaveRoom 0 bye", bobRoom.events[1]);
			Assert.Equal("LeaveRoomUser 1002", aliceRoom.events[2]);
			Assert.Equal(0, bob.lobby.GetMyRoomList().GetCount());
		}

		[Fact]
		public void RoomNoticesKickPropertyAndNetworkStatus()
		{
			IObvoLin a = f_.Client(), b = f_.Client();
			LobbyRecorder alice = f_.Join(a, 1001, 2), bob = f_.Join(b, 1003, 2);
			RoomRecorder aliceRoom = Join(a, alice, Create(a, alice, "Game", ""), "");
			uint roomNo = aliceRoom.room.GetRoomNo();
			Assert.Equal(0, bob.lobby.Req_GetTicketToJoinRoom(roomNo, null, 0, null));
			Net.Pump(() => bob.events.Count > 0, b);
			RoomRecorder bobRoom = Join(b, bob, bob.joinRoomTicket, "", a);
			// The creator waits for a network status map with both members; the value for 1003 is
			// 0 while connected and changes to 1 after the drop below.
			Net.Pump(() => aliceRoom.networkStatus != null && aliceRoom.networkStatus.Count == 2, a);
			Assert.Equal(0, aliceRoom.room.GetNetworkStatus()[1003]);

			// A host notice and a change of game state to running reach the room as Notice and
			// UpdateRoomProperty lines after the join line.
			f_.host.RoomNotice(2, roomNo, "round two");
			f_.host.SetGameState(2, roomNo, GAMESTATE.GS_RUNNING);
			Net.Pump(() => aliceRoom.events.Count > 2, a);
			Assert.Equal(new[] { "JoinRoomUser 1003", "Notice round two", "UpdateRoomProperty GS_RUNNING" }, aliceRoom.events);

			// Dropping 1003 from rooms disconnects its room and removes the room from that user's
			// lobby room list.
			f_.host.DropFromRooms(1003);
			Net.Pump(() => bobRoom.events.Contains("Disconnected") && aliceRoom.room.GetNetworkStatus()[1003] == 1, a, b);
			Assert.Equal(0, bob.lobby.GetMyRoomList().GetCount());

			// Kicking the creator arrives with NO_AUTHORIZATION as the reason and empties its room
			// list too.
			f_.host.KickFromRoom(2, roomNo, 1001);
			Net.Pump(() => aliceRoom.events.Count > 3, a);
			Assert.Equal("Kicked " + ErrorCode.DRADAVIO_RE_NO_AUTHORIZATION, aliceRoom.events[3]);
			Assert.Equal(0, alice.lobby.GetMyRoomList().GetCount());
		}

		[Fact]
		public void RestoreARoomWithTheTicketOfItsDisconnect()
		{
			IObvoLin a = f_.Client();
			LobbyRecorder alice = f_.Join(a, 1002, 2);
			RoomRecorder room = Join(a, alice, Create(a, alice, "Back", ""), "");
			// After the drop the first room event is Disconnected, and it carries the restore
			// ticket.
			f_.host.DropFromRooms(1002);
			Net.Pump(() => room.events.Count > 0, a);

			Assert.Equal(0, alice.lobby.Req_RestoreRoom_Timeout(room.restoreRoomTicket, 5000, null, 0, "restore"));
			// The lobby recorder already holds three lines from Create and Join, so the restore
			// answer is the fourth, at index 3.
			Net.Pump(() => alice.events.Count > 3, a);
			Assert.Equal("RestoreRoom 0 restore", alice.events[3]);
			Assert.Equal("Back", alice.room.GetRoomTitle());
			Assert.Same(alice.room, alice.lobby.GetMyRoomList().At(0));

			// A ticket with the same XPN address but room number 9999 finds no room and is
			// answered with CANNOT_FIND_ROOM.
			var unknown = new RestoreRoomTicket(2, 9999, ((RestoreRoomTicket)room.restoreRoomTicket).GetXPNAddr(), 0);
			Assert.Equal(0, alice.lobby.Req_RestoreRoom_Timeout(unknown, 5000, null, 0, "unknown"));
			Net.Pump(() => alice.events.Count > 4, a);
			Assert.Equal("RestoreRoom " + ErrorCode.DRADAVIO_RE_CANNOT_FIND_ROOM + " unknown", alice.events[4]);
		}

		[Fact]
		public void RoomsOfADroppedLobbyGoBackIntoItsRestoreAndThoseOfALeftLobbyLiveOn()
		{
			IObvoLin a = f_.Client();
			LobbyRecorder alice = f_.Join(a, 1004, 1);
			RoomRecorder room = Join(a, alice, Create(a, alice, "Kept", ""), "");
			f_.host.Drop(1004);
			// Three lines from Create and Join come first, so Disconnected is at index 3.
			Net.Pump(() => alice.events.Count > 3, a);
			Assert.Equal("Disconnected", alice.events[3]);

			ILobbyInfo info = f_.LobbyInfo(a, 1);
			var manager = new LobbyManagerRecorder();
			a.GetLobbyManager().SetCallback(manager);
			byte[] ticket = Bytes("ticket-1004");
			// Restoring the lobby hands back one room ticket and puts the same room object into
			// the restored lobby's room list.
			Assert.Equal(0, a.GetLobbyManager().Req_RestoreLobbyTicket_Timeout(1004, ticket, ticket.Length, info, 5000, null, 0, null));
			Net.Pump(() => manager.answers.Count > 0, a);
			Assert.Equal(1, manager.restoreRoomTicketList.GetCount());
			Assert.Same(room.room, manager.lobby.GetMyRoomList().At(0));

			var restored = new LobbyRecorder(manager.lobby);
			manager.lobby.SetCallback(restored);
			// The restored lobby is then left; the room must keep sending keep-alives, shown by
			// the host's count growing over 2.5 s, and must still accept a send.
			Assert.Equal(0, manager.lobby.Req_LeaveLobby(null, 0, null));
			Net.Pump(() => restored.events.Count > 0, a);
			int alives = f_.host.RoomAlives(1004);
			System.DateTime end = System.DateTime.Now.AddSeconds(2.5);
			Net.Pump(() => System.DateTime.Now > end, a);
			Assert.True(f_.host.RoomAlives(1004) > alives);
			Assert.Equal(0, room.room.Req_SendRoom(Bytes("still here"), 10));
		}

		[Fact]
		public void RoomListsFilterSortAndFollowTheRooms()
		{
			IObvoLin a = f_.Client(), b = f_.Client();
			LobbyRecorder watcher = f_.Join(a, 1003, 1), bob = f_.Join(b, 1002, 1);
			foreach (uint listId in new uint[] { 1, 2, 3 }) {
				// Ids 1 to 3 are released first with their results ignored, so this works whether
				// or not a list exists under those ids.
				watcher.lobby.Req_ReleaseRoomInfoList(listId);
			}
			IRoomInfoFilterList noPassword = watcher.lobby.CreateIRoomInfoFilterList();
			noPassword.AddFilter(RoomInfoFilter.RIF_NON_HASPASSWORD, RoomInfoComparison.RIC_DONOTUSE, 0);
			// Realtime list 3 shows rooms without a password, in ascending room number.
			Assert.Equal(0, watcher.lobby.Req_RealtimeRoomInfoList(3, 0, 100, RoomInfoSort.RIS_ROOMNO_ASCEND, noPassword, "rt"));
			Net.Pump(() => watcher.events.Count > 0, a);
			Assert.Equal("RealtimeRoomInfoList 0 rt", watcher.events[0]);
			// before counts the leading non-null entries, up to 100, and is the position the new
			// highest-numbered room takes: with two rooms listed, before is 2.
			int before = Enumerable.Range(0, 100).TakeWhile(i => watcher.lobby.GetRealtimeRoomInfoList(3).At(i) != null).Count();

			RoomRecorder room = Join(b, bob, Create(b, bob, "Open room", ""), "");
			// The locked room is created but never joined; the password filter keeps it out of
			// list 3, so only the open room's add and update lines appear.
			Create(b, bob, "Locked room", "pw");
			uint roomNo = room.room.GetRoomNo();
			Net.Pump(() => watcher.events.Count > 2, a);
			Assert.Equal("AddRoomInfo 3 " + before + " " + roomNo, watcher.events[1]);
			Assert.Equal("UpdateRoomInfo 3 " + before + " " + roomNo, watcher.events[2]);
			Assert.Equal("Open room", watcher.lobby.GetRealtimeRoomInfoList(3).At(before).GetRoomTitle());

			// A one-off list with no filter, in descending room number, puts the newer locked room
			// first and the open room second.
			Assert.Equal(0, watcher.lobby.Req_GetRoomInfoList(0, 100, RoomInfoSort.RIS_ROOMNO_DESCEND, null, "get"));
			Net.Pump(() => watcher.events.Count > 3, a);
			Assert.Equal("GetRoomInfoList 0 get", watcher.events[3]);
			Assert.Equal("Locked room", watcher.roomInfoList.At(0).GetRoomTitle());
			Assert.Equal(roomNo, watcher.roomInfoList.At(1).GetRoomNo());

			// The open room's only member leaves, which removes the room from list 3.
			Assert.Equal(0, room.room.Req_LeaveRoom(null, 0, null));
			Net.Pump(() => watcher.events.Count > 4, a, b);
			Assert.Equal("RemoveRoomInfo 3 " + roomNo, watcher.events[4]);
			// Releasing list 3 makes GetRealtimeRoomInfoList return null and a second release
			// return ROOMINFOLIST_NOT_FOUND.
			Assert.Equal(0, watcher.lobby.Req_ReleaseRoomInfoList(3));
			Assert.Null(watcher.lobby.GetRealtimeRoomInfoList(3));
			Assert.Equal(ErrorCode.DRADAVIO_CE_LOBBY_ROOMINFOLIST_NOT_FOUND, watcher.lobby.Req_ReleaseRoomInfoList(3));
		}

		[Fact]
		public void AJoinTheRoomServerNeverAnswersTimesOutAndDropsThePreRoom()
		{
			var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			silent.Start();
			IObvoLin a = f_.Client();
			LobbyRecorder alice = f_.Join(a, 1003, 1);
			// A hand-built join ticket points at a listener that never answers.
			var ticket = new JoinRoomTicket("XPN:/p=XTCP;ip=127.0.0.1;port=" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port, 1, 1, "t");
			// After the 300 ms timeout the join answers COMMON_TIMEOUT with context late, and no
			// room is recorded.
			Assert.Equal(0, alice.lobby.Req_JoinRoom_Timeout(ticket, "", 300, null, 0, "late"));
			Net.Pump(() => alice.events.Count > 0, a);

			Assert.Equal("JoinRoom " + (int)Common.ERROR_CODE.COMMON_TIMEOUT + " late", alice.events[0]);
			Assert.Null(alice.room);
			// A null ticket is refused by the call itself with INVALID_PARAM.
			Assert.Equal(ErrorCode.DRADAVIO_CE_INVALID_PARAM, alice.lobby.Req_JoinRoom_Timeout(null, "", 300, null, 0, null));
			silent.Stop();
		}
	}
}
