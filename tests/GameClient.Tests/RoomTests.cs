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
			int seen = lobby.events.Count;
			Assert.Equal(0, lobby.lobby.Req_GetTicketToCreateRoom(Bytes("mine"), 4, null));
			Net.Pump(() => lobby.events.Count > seen, client);
			Assert.Equal("TicketToCreateRoom 0 mine", lobby.events[seen]);
			Assert.Equal(0, lobby.lobby.Req_CreateRoom_Timeout(lobby.createRoomTicket, title, 4, password, 5000, null, 0, "create"));
			Net.Pump(() => lobby.events.Count > seen + 1, client);
			Assert.Equal("CreateRoom 0 create", lobby.events[seen + 1]);
			return lobby.joinRoomTicket;
		}

		RoomRecorder Join(IObvoLin client, LobbyRecorder lobby, IJoinRoomTicket ticket, string password, params IObvoLin[] others)
		{
			int seen = lobby.events.Count;
			Assert.Equal(0, lobby.lobby.Req_JoinRoom_Timeout(ticket, password, 5000, null, 0, "join"));
			Net.Pump(() => lobby.events.Count > seen, new[] { client }.Concat(others).ToArray());
			Assert.Equal("JoinRoom 0 join", lobby.events[seen]);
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
			Assert.Equal(1001UL, alice.userlist.At(0).GetUserNo());
			Assert.Same(room.room, alice.lobby.GetMyRoomList().At(0));
		}
	}
}
