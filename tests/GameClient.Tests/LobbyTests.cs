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
		public readonly CdsServer cds = new CdsServer("127.0.0.1", 0);
		public readonly XpnHost host = new XpnHost("127.0.0.1", 0);
		public readonly List<IObvoLin> clients = new List<IObvoLin>();

		public LobbyFixture()
		{
			foreach (uint lobbyId in new uint[] { 1, 2 }) {
				host.AddLobby(lobbyId, "Lobby " + lobbyId, 1, 7, 5);
				cds.AddLobby(new Dictionary<string, string> {
					{ "GameGroupID", "1" }, { "GameNo", "7" }, { "ChannelGroupID", "5" }, { "ChannelGroupName", "Channel" },
					{ "LobbyID", lobbyId.ToString() }, { "LobbyName", "Lobby " + lobbyId }, { "LobbyType", "1" }, { "IP", "127.0.0.1" },
					{ "Port", host.Port.ToString() }, { "MaxUserCount", "50" }, { "CurUserCount", "0" }, { "CurRoomCount", "0" }, { "Status", "1" } });
			}
			host.AddUser(1001, "ticket-1001", "alice", "Alice", 20, 2, "a1");
			host.AddUser(1002, "ticket-1002", "bob", "Bob", 30, 0, "b1");
			host.AddUser(1003, "ticket-1003", "carol", "Carol", 40, 2, "c1");
		}

		public void Dispose()
		{
			foreach (IObvoLin client in clients) {
				client.Release();
			}
			host.Dispose();
			cds.Dispose();
		}

		public IObvoLin Client(bool secure = false)
		{
			IObvoLin client = new ObvoLin();
			client.Init(secure);
			clients.Add(client);
			return client;
		}

		/// <summary>
		/// The lobby's entry in the directory server's list, as the game gets it.
		/// </summary>
		public ILobbyInfo LobbyInfo(IObvoLin client, uint lobbyId)
		{
			var recorder = new LobbyManagerRecorder();
			client.GetLobbyManager().SetCallback(recorder);
			Assert.Equal(0, client.GetLobbyManager().Req_GetLobbyInfoList_Timeout("127.0.0.1", (uint)cds.Port, 1, 7, 5000, null));
			Net.Pump(() => recorder.answers.Count > 0, client);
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
			ILobbyInfo info = LobbyInfo(client, lobbyId);
			client.GetLobbyManager().SetCallback(manager);
			byte[] ticket = Encoding.UTF8.GetBytes("ticket-" + usn);
			Assert.Equal(0, client.GetLobbyManager().Req_JoinLobbyTicket_Timeout(usn, ticket, ticket.Length, info, 5000, null, 0, null));
			Net.Pump(() => manager.answers.Count > 0, client);
			Assert.Equal("JoinLobby 0 ", manager.answers[0]);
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
			Assert.Equal(0, client.GetLobbyManager().Req_JoinLobbyTicket_Timeout(1001, ticket, ticket.Length, info, 5000, payload, 3, "ctx"));
			Net.Pump(() => manager.answers.Count > 0, client);

			Assert.Equal("JoinLobby 0 ctx", manager.answers[0]);
			ILobby lobby = manager.lobby;
			Assert.Equal(1u, lobby.GetLobbyId());
			Assert.Equal("Lobby 1", lobby.GetLobbyName());
			Assert.Equal(new object[] { 1001UL, "alice", "Alice", 20u, 2u },
				new object[] { lobby.GetMyLobbyUser().GetUserNo(), lobby.GetMyLobbyUser().GetId(), lobby.GetMyLobbyUser().GetNick(), lobby.GetMyLobbyUser().GetAge(), lobby.GetMyLobbyUser().GetGender() });
			Assert.Same(lobby, client.GetLobbyManager().GetMyLobbyList().At(0));
		}
	}
}
