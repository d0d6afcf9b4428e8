using System;
using System.Collections.Generic;
using System.Threading;
using DRADAVIO.Client;
using Xunit;

namespace GameClient.Tests
{
	/// <summary>
	/// Pumps clients the way a game does: poll, dispatch what comes out, on the test's thread.
	/// </summary>
	static class Net
	{
		public static void Pump(Func<bool> done, params IObvoLin[] clients)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!done()) {
				Assert.True(DateTime.Now < end, "timed out waiting for the client");
				bool any = false;
				foreach (IObvoLin client in clients) {
					EventMsg ev = client.PollEventMsg();
					if (ev != null) {
						client.DispatchMsg(ev);
						any = true;
					}
				}
				if (!any) {
					Thread.Sleep(5);
				}
			}
		}
	}

	/// <summary>
	/// Records every lobby manager answer as a line, with the thread it ran on.
	/// </summary>
	class LobbyManagerRecorder : ILobbyManagerCallback
	{
		public readonly List<string> answers = new List<string>();
		public readonly List<int> threads = new List<int>();
		public ILobbyInfoList lobbyInfoList;
		public ILobby lobby;
		public IRestoreRoomTicketList restoreRoomTicketList;

		void Add(string answer)
		{
			answers.Add(answer);
			threads.Add(Thread.CurrentThread.ManagedThreadId);
		}

		public void Ans_GetLobbyInfoList(ILobbyManager lobbyManager, int errorCode, ILobbyInfoList lobbyInfoList, object context)
		{
			this.lobbyInfoList = lobbyInfoList;
			Add("GetLobbyInfoList " + errorCode + " " + context);
		}

		public void Ans_JoinLobbyAnonymous(ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context)
		{
			Add("JoinLobbyAnonymous " + errorCode + " " + context);
		}

		public void Ans_JoinLobby(ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context)
		{
			this.lobby = lobby;
			Add("JoinLobby " + errorCode + " " + context);
		}

		public void Ans_RestoreLobby(ILobbyManager lobbyManager, int errorCode, ILobby lobby, IRestoreRoomTicketList restoreRoomTicketList, byte[] payload, int payloadSize, object context)
		{
			this.lobby = lobby;
			this.restoreRoomTicketList = restoreRoomTicketList;
			Add("RestoreLobby " + errorCode + " " + context);
		}
	}
}
