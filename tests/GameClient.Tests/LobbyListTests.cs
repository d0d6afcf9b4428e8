using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DRADAVIO.Client;
using Servers;
using Xunit;

namespace GameClient.Tests
{
	public class LobbyListTests
	{
		/// <summary>
		/// Only lobby id, name, game number and status vary between rows.
		/// </summary>
		static Dictionary<string, string> Row(uint lobbyId, string name, long gameNo, int status)
		{
			return new Dictionary<string, string> {
				{ "GameGroupID", "1" }, { "GameNo", gameNo.ToString() }, { "ChannelGroupID", "5" }, { "ChannelGroupName", "Channel" },
				{ "LobbyID", lobbyId.ToString() }, { "LobbyName", name }, { "LobbyType", "1" }, { "IP", "127.0.0.1" }, { "Port", "1" },
				{ "MaxUserCount", "50" }, { "CurUserCount", "3" }, { "CurRoomCount", "0" }, { "Status", status.ToString() } };
		}

		[Fact]
		public void ClientLifeDeliversTimeoutsAsCommonTimeoutOnThePollingThread()
		{
			// Started but never accepted from, so the connect succeeds and no answer comes; the
			// 300 ms timeout decides the result.
			var silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			var log = new List<string>();
			IObvoLin client = new ObvoLin();
			client.Init(true);
			client.DisableLock();
			client.SetDebugOutputCallback(null, log.Add);
			var recorder = new LobbyManagerRecorder();
			client.GetLobbyManager().SetCallback(recorder);

			Assert.Equal(0, client.GetLobbyManager().Req_GetLobbyInfoList_Timeout("127.0.0.1", (uint)((IPEndPoint)silent.LocalEndpoint).Port, 1, 7, 300, "ctx"));
			Net.Pump(() => recorder.answers.Count > 0, client);

			Assert.Equal(new[] { "GetLobbyInfoList " + (int)Common.ERROR_CODE.COMMON_TIMEOUT + " ctx" }, recorder.answers);
			// The recorder notes each callback's thread, so this checks delivery on the thread
			// that pumped.
			Assert.Equal(Thread.CurrentThread.ManagedThreadId, recorder.threads[0]);
			Assert.Contains(log, line => line.StartsWith("LobbyManager.Req_GetLobbyInfoList"));
			Assert.Null(client.PollEventMsg());
			client.Release();
			silent.Stop();
		}

		[Fact]
		public void TheNoLockQueueKeepsEveryResultWhileItsReaderFallsBehind()
		{
			var queue = new ReceiveResultQueue_NoLock();
			var writer = new Thread(() => {
				for (int i = 0; i < 600; ++i) {
					queue.Enqueue(new ReceiveResultQueue_NoLock.ReceiveResult { bytes = i });
				}
			});
			writer.IsBackground = true;
			writer.Start();
			// The writer gets a head start and can enqueue all 600 before reading begins, so
			// nothing may be lost while the reader lags; the 5-second deadline bounds the read
			// loop.
			Thread.Sleep(200);

			var read = new List<int>();
			ReceiveResultQueue_NoLock.ReceiveResult result;
			for (DateTime end = DateTime.Now.AddSeconds(5); read.Count < 600 && DateTime.Now < end; ) {
				if (queue.Dequeue(out result)) {
					read.Add(result.bytes);
				} else {
					Thread.Sleep(1);
				}
			}
			Assert.Equal(Enumerable.Range(0, 600), read);
		}

		[Fact]
		public void LobbyListComesFromTheDirectoryServer()
		{
			using (var cds = new CdsServer("127.0.0.1", 0)) {
				cds.AddLobby(Row(20, "Twenty", 7, 1));
				cds.AddLobby(Row(10, "Ten", 7, 2));
				// Of these rows, the game 8 row and the status 3 row are left out, and the rest
				// come back ordered by LobbyID, 10 before 20, though added 20 first.
				cds.AddLobby(Row(15, "Closed", 7, 3));
				cds.AddLobby(Row(30, "Other game", 8, 1));
				IObvoLin client = new ObvoLin();
				client.Init();
				var recorder = new LobbyManagerRecorder();
				client.GetLobbyManager().SetCallback(recorder);

				Assert.Equal(0, client.GetLobbyManager().Req_GetLobbyInfoList_Timeout("127.0.0.1", (uint)cds.Port, 1, 7, 5000, null));
				Net.Pump(() => recorder.answers.Count > 0, client);

				// A null context shows as nothing after the final space.
				Assert.Equal("GetLobbyInfoList 0 ", recorder.answers[0]);
				Assert.Equal(2, recorder.lobbyInfoList.GetCount());
				ILobbyInfo first = recorder.lobbyInfoList.At(0);
				Assert.Equal(new object[] { 10u, "Ten", 5L, "Channel", 3u, 50u },
					new object[] { first.GetLobbyID(), first.GetLobbyName(), first.GetChannelGroupId(), first.GetChannelGroupName(), first.GetCurUserCount(), first.GetMaxUserCount() });
				Assert.Equal(20u, recorder.lobbyInfoList.At(1).GetLobbyID());
				client.Release();
			}
		}

		[Fact]
		public void BadRequestsAreRefusedWithTheirCodes()
		{
			var closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			uint port = (uint)((IPEndPoint)closed.LocalEndpoint).Port;
			// The port is freed again so connecting to it is refused.
			closed.Stop();
			IObvoLin client = new ObvoLin();
			client.Init();
			var recorder = new LobbyManagerRecorder();
			ILobbyManager lobbyManager = client.GetLobbyManager();
			lobbyManager.SetCallback(recorder);

			Assert.Equal(ErrorCode.DRADAVIO_CE_INVALID_PARAM, lobbyManager.Req_GetLobbyInfoList_Timeout(null, port, 1, 7, 5000, null));
			Assert.Equal(0, lobbyManager.Req_GetLobbyInfoList_Timeout("127.0.0.1", port, 1, 7, 5000, null));
			// A second request while the first is pending is refused at once, and only the first
			// one answers, with the connect failure.
			Assert.Equal(ErrorCode.DRADAVIO_CE_LLS_OVERLAPPED_REQUEST, lobbyManager.Req_GetLobbyInfoList_Timeout("127.0.0.1", port, 1, 7, 5000, null));
			Net.Pump(() => recorder.answers.Count > 0, client);

			Assert.Equal("GetLobbyInfoList " + ErrorCode.DRADAVIO_CE_LLS_CONNECT_FAIL + " ", recorder.answers[0]);
			client.Release();
		}
	}
}
