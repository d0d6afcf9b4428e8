/*
 * Drives the client library from a single polling loop. Init creates one SingletonManager and
 * hands it to EventHandler and LobbyManager, so all three share the same log, engine and RPC
 * objects. Init also creates the queues that receive timeouts, connect results and receive
 * results. Each PollEventMsg ticks the engine, drains those queues into callbacks or queued
 * events, pops one event from EventHandler, and then runs keep-alives at most once per interval.
 * Init must run before PollEventMsg or the getters are used, and Release drops every reference
 * again.
 */
namespace DRADAVIO.Client
{
  using System;
  using System.Collections.ObjectModel;
  using Common;

  public sealed class ObvoLin : IObvoLin
  {
    // constants
    internal const int KEEP_ALIVE_INTERVAL = 1000;

    // fields
    XPN.Engine             engine_;
    private EventHandler   eventHandler_;
    private LobbyManager   lobbyManager_;
    private SingletonManager singletonInstance_;
    private RequestTimeoutResultQueue reqTimeoutResultQueue_;
    private ConnectResultQueue        connectResultQueue_;
    /// <summary>
    /// Drained by ProcessReceiveResult_NoLock. It is internal, and this class never adds to it; it
    /// only creates it empty, in Init and in Release.
    /// </summary>
    internal Collection<ReceiveResultQueue_NoLock> recvQueueCollection_;
    private ReceiveResultQueue        receiveResultQueue_;
    private bool                      secure_;
    /// <summary>
    /// Chooses which receive path PollEventMsg drains: false uses receiveResultQueue_, true uses
    /// the per-socket queues in recvQueueCollection_.
    /// </summary>
    private bool                      nolock_ = false;

    /// <summary>
    /// Set at construction, so the first keep-alive round runs on the first poll that comes more
    /// than one interval after the object was created.
    /// </summary>
    private DateTime                  prevKeepAliveTime_ = DateTime.Now;
    /// <summary>
    /// Stays at DateTime(0), tick zero, until the first receive result is dequeued.
    /// </summary>
    private DateTime currentReceiveResultTime_ = new DateTime(0);

    // methods
		public ObvoLin()
    {
		}

    /// <summary>
    /// One-way switch: nothing in this class sets nolock_ back to false.
    /// </summary>
    public void DisableLock()
    {
      nolock_ = true;
    }

    public void Init()
    {
      Init(false);
    }

    /// <summary>
    /// The SingletonManager is built first because the handler and lobby manager take it in their
    /// constructors; engine_ is a shortcut to the engine it holds. Calling Init again replaces
    /// every object, including the queues and anything still waiting in them.
    /// </summary>
    public void Init(bool secure)
    {
      singletonInstance_ = new SingletonManager();
      singletonInstance_.Init(this, new Common.Log(), new XPN.Engine(), new XRPC.XRPC(singletonInstance_), new XRPC.XRPCStub());

			engine_             = singletonInstance_.engine_;
      secure_             = secure;
      eventHandler_       = new EventHandler(singletonInstance_);
      lobbyManager_       = new LobbyManager(singletonInstance_, eventHandler_, secure_);
      reqTimeoutResultQueue_ = new RequestTimeoutResultQueue();
      connectResultQueue_ = new ConnectResultQueue();
      recvQueueCollection_ = new Collection<ReceiveResultQueue_NoLock>();
      receiveResultQueue_ = new ReceiveResultQueue();
      
      singletonInstance_.log_.DebugLog("[ObvoLin.Init()]");
    }

    public void Release()
    {
      // Release can be called before Init: the log and the lobby manager are only touched when
      // they exist.
      if (singletonInstance_ != null)
      {
        singletonInstance_.log_.DebugLog("[ObvoLin.Release()]");
      }

      engine_             = null;
      eventHandler_       = null;
      if (lobbyManager_ != null)
      {
        lobbyManager_.Release();
      }
      lobbyManager_       = null;
      reqTimeoutResultQueue_ = null;
      connectResultQueue_ = null;
      // Gets a fresh empty collection rather than null, which drops any registered no-lock queues.
      recvQueueCollection_ = new Collection<ReceiveResultQueue_NoLock>();
      receiveResultQueue_ = null;
      singletonInstance_  = null;      
    }

    public EventMsg PollEventMsg()
    {
      engine_.Tick();
      
      RemoveRequestTimeout();
      ProcessConnectResult();
      if (nolock_)
      {
        ProcessReceiveResult_NoLock();
      }
      else
      {
        ProcessReceiveResult();
      }

      // The event is popped only after the three drains, so an event queued by this round's
      // timeout, connect or receive handling can be returned by this same call. Keep-alives run
      // last.
      EventMsg ev = eventHandler_.PollEventMsg();
      PollKeepAlive();
      return ev;
    }

    public void PollKeepAlive()
    {
      // Example: the last round ran at t=0 ms and now is t=1200 ms, so diffTime is 1200 > 1000 and
      // a round runs; at exactly 1000 ms it waits for the next poll. DateTime.Now is wall-clock
      // time, so a clock change shifts the schedule.
      double diffTime = (DateTime.Now.Subtract(prevKeepAliveTime_)).TotalMilliseconds;
      if (diffTime > KEEP_ALIVE_INTERVAL)
      {
        lobbyManager_.PollLobbyKeepAlive();

        // Every entry of the lobby list is cast to Lobby, so an entry of another type would throw
        // InvalidCastException.
        ILobbyList lobbyList = lobbyManager_.GetMyLobbyList();
        {
          for (int lobbyIndex = 0; lobbyIndex < lobbyList.GetCount(); ++lobbyIndex)
          {
            ((Lobby)lobbyList.At(lobbyIndex)).PollRoomKeepAlive();
          }
        }

        lobbyManager_.PollOrphanRoomKeepAlive();
        lobbyManager_.PollTempOrphanRoomKeepAlive();

        // The timestamp is taken after the round, so the interval counts from the end of the work,
        // not from its start.
        prevKeepAliveTime_ = DateTime.Now;
      }
    }

    public int DispatchMsg(EventMsg eventMsg)
    {
      return eventHandler_.Dispatch(eventMsg);
    }

    public ILobbyManager GetLobbyManager()
    {
      return lobbyManager_;
    }

    public RequestTimeoutResultQueue GetTimeoutRequestQueue()
    {
      return reqTimeoutResultQueue_;
    }

    public ConnectResultQueue GetConnectResultQueue()
    {
      return connectResultQueue_;
    }

    public ReceiveResultQueue GetReceiveResultQueue()
    {
      return receiveResultQueue_;
    } 

    public bool NoLock()
    {
      return nolock_;
    }

    public void SetDebugOutputCallback(DebugOutput debugOutput, DebugOutput debugOutputLine)
    {
      singletonInstance_.log_.SetCallback(debugOutput, debugOutputLine);
    }

    /// <summary>
    /// For each timed-out request id, DeleteRequestItem removes the pending request and returns its
    /// event; ids with nothing pending come back null and are skipped. Join and restore kinds hand
    /// their pending lobby or room to the owner's timeout handler and then clear the reference,
    /// while a lobby info list request cancels its request instead. Every non-null event, of any
    /// id, then gets COMMON_TIMEOUT and is queued, so the caller receives it as an ordinary answer
    /// carrying a timeout error.
    /// </summary>
    private void RemoveRequestTimeout()
    {
      uint requestId;
      while (reqTimeoutResultQueue_.Dequeue(out requestId))
      {
        // A direct cast, so anything returned that is not an EventMsg throws here.
        EventMsg eventMsg = (EventMsg)eventHandler_.DeleteRequestItem(requestId);
        if (eventMsg != null)
        {
          if (eventMsg.id == (int)EVENTMSG_ID.EVTID_ANS_GET_LOBBYINFOLIST)
          {
            var evt = (eventMsg as EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST);
            if (evt != null)
            {
              LobbyManager lobbyManager = (evt.lobbyManager as LobbyManager);
              if (lobbyManager != null)
              {
                lobbyManager.CancelRequestToCds();
              }
              else
              {
                singletonInstance_.log_.DebugLog("[ObvoLin.RemoveRequestTimeout] cannot cancel cds request : lobbymanager is null");
              }
            }
            else
            {
              singletonInstance_.log_.DebugLog("[ObvoLin.RemoveRequestTimeout] cannot cancel cds request : event is null or is not EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST");
            }
          }
          else if (eventMsg.id == (int)EVENTMSG_ID.EVTID_ANS_JOIN_LOBBY_ANONYMOUS)
          {
            var evt = (eventMsg as EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS);
            if (evt != null)
            {
              LobbyManager lobbyManager = (evt.lobbyManager as LobbyManager);
              if (lobbyManager != null)
              {
                lobbyManager.OnLobbyJoinedTimeout(evt.prelobby_);
              }
              else
              {
                singletonInstance_.log_.DebugLog("[ObvoLin.RemoveRequestTimeout] lobbymanager is invalid");
              }
              // Cleared even when the lobby manager is missing, so the queued timeout event never
              // carries the pending lobby.
              evt.prelobby_ = null;
            }
            else
            {
              singletonInstance_.log_.DebugLog("[ObvoLin.RemoveRequestTimeout] event is invalid");
            }
          }
          else if (eventMsg.id == (int)EVENTMSG_ID.EVTID_ANS_JOIN_LOBBY)
          {
            var evt = (eventMsg as EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY);
            if (evt != null)
            {
              LobbyManager lobbyManager = (evt.lobbyManager as LobbyManager);
              if (lobbyManager != null)
              {
                lobbyManager.OnLobbyJoinedTimeout(evt.prelobby_);
              }
              else
              {
                singletonInstance_.log_.DebugLog("[ObvoLin.RemoveRequestTimeout] lobbymanager is invalid");
              }
              evt.prelobby_ = null;
            }
            else
            {
              singletonInstance_.log_.DebugLog("[ObvoLin.RemoveRequestTimeout] event is invalid");
            }
          }
          else if (eventMsg.id == (int)EVENTMSG_ID.EVTID_ANS_RESTORE_LOBBY)
          {
            var evt = (eventMsg as EVTIMPL_LOBBYMANAGER_ANS_RESTORE_LOBBY);
            if (evt != null)
            {
              LobbyManager lobbyManager = (evt.lobbyManager as LobbyManager);
              if (lobbyManager != null)
              {
                lobbyManager.OnLobbyJoinedTimeout(evt.prelobby_);
              }
              else
              {
                singletonInstance_.log_.DebugLog("[ObvoLin.RemoveRequestTimeout] lobbymanager is invalid");
              }
              evt.prelobby_ = null;
            }
            else
            {
              singletonInstance_.log_.DebugLog("[ObvoLin.RemoveRequestTimeout] event is invalid");
            }
          }
          else if (eventMsg.id == (int)EVENTMSG_ID.EVTID_ANS_CREATE_ROOM)
          {            
            var evt = (eventMsg as EVTIMPL_LOBBY_ANS_CREATE_ROOM);
            if (evt != null)
            {
              Lobby lobby = (evt.lobby as Lobby);
              if (lobby != null)
              {
                lobby.OnRoomJoinedTimeout(evt.preroom_);
              }
              else
              {
                singletonInstance_.log_.DebugLog("[ObvoLin.RemoveRequestTimeout] lobby is invalid");
              }
              evt.preroom_ = null;
            }
            else
            {
              singletonInstance_.log_.DebugLog("[ObvoLin.RemoveRequestTimeout] event is invalid");
            }
          }
          else if (eventMsg.id == (int)EVENTMSG_ID.EVTID_ANS_JOIN_ROOM)
          {
            var evt = (eventMsg as EVTIMPL_LOBBY_ANS_JOIN_ROOM);
            if (evt != null)
            {
              Lobby lobby = (evt.lobby as Lobby);
              if (lobby != null)
              {
                lobby.OnRoomJoinedTimeout(evt.preroom_);
              }
              else
              {
                singletonInstance_.log_.DebugLog("[ObvoLin.RemoveRequestTimeout] lobby is invalid");
              }
              evt.preroom_ = null;
            }
            else
            {
              singletonInstance_.log_.DebugLog("[ObvoLin.RemoveRequestTimeout] event is invalid");
            }
          }
          else if (eventMsg.id == (int)EVENTMSG_ID.EVTID_ANS_RESTORE_ROOM)
          {
            var evt = (eventMsg as EVTIMPL_LOBBY_ANS_RESTORE_ROOM);
            if (evt != null)
            {
              Lobby lobby = (evt.lobby as Lobby);
              if (lobby != null)
              {
                lobby.OnRoomJoinedTimeout(evt.preroom_);
              }
              else
              {
                singletonInstance_.log_.DebugLog("[ObvoLin.RemoveRequestTimeout] lobby is invalid");
              }
              evt.preroom_ = null;
            }
            else
            {
              singletonInstance_.log_.DebugLog("[ObvoLin.RemoveRequestTimeout] event is invalid");
            }
          }
          // Reached for every id, including ids that have no special case above.
          eventMsg.errorCode = (int)ERROR_CODE.COMMON_TIMEOUT;
          eventHandler_.QueueEvent(eventMsg);
        }
      }
    }

    private void ProcessConnectResult()
    {
      XPN.ITCPSocket.ConnectResult result = null;

      while (connectResultQueue_.Dequeue(out result))
      {
        // Connect callbacks run here, on the thread that calls PollEventMsg.
        result.onConnectedCallback(result.socket_, result.errorCode, result.socketErrorCode, result.errorMessage, result.stackTrace);
      }
    }

    public void ProcessReceiveResult_NoLock()
    {
      // Takes a snapshot of the collection first, so an OnReceived handler that adds or removes
      // queues does not break the enumeration. Queues added during the loop wait until the next
      // poll.
      var recvQueueArray = new ReceiveResultQueue_NoLock[this.recvQueueCollection_.Count];
      this.recvQueueCollection_.CopyTo(recvQueueArray, 0);
      foreach (ReceiveResultQueue_NoLock queue in recvQueueArray)
      {
        ReceiveResultQueue_NoLock.ReceiveResult result = null;
        while (queue.Dequeue(out result))
        {
          // Set before OnReceived, so a handler that calls GetCurrentReceiveResultTime sees the
          // time stamp of the result it is handling.
          currentReceiveResultTime_ = result.timeStamp;
          result.tcpSocket.OnReceived(result.buffer, result.bytes, result.errorCode, result.socketErrorCode, result.errorMessage);
        }
      }
    }

    private void ProcessReceiveResult()
    {
      ReceiveResultQueue.ReceiveResult result = null;

      while (receiveResultQueue_.Dequeue(out result))
      {
        currentReceiveResultTime_ = result.timeStamp;
        result.tcpSocket.OnReceived(result.buffer, result.bytes, result.errorCode, result.socketErrorCode, result.errorMessage);
      }
    }

    public DateTime GetCurrentReceiveResultTime()
    {
      return currentReceiveResultTime_;
    }
	}
}
