/*
 * Connects to one host through an XPN peer over XTCP and exposes that host as an XRPC remote.
 * Connect and ConnectXPNAddr only start the join. OnEvent later receives the peer events, sets or
 * clears remote_, and forwards the outcome to the OnConnected and OnDisconnected delegates. An
 * event that arrives while its delegate is null is not forwarded, so the delegates are set before
 * connecting. IsConnected, Call and Disconnect all depend on remote_.
 */
namespace DRADAVIO.Client
{
  internal class XRPCConnector
  {
    public delegate void OnConnected(int errorCode, object connectContext);
    public delegate void OnDisconnected(int errorCode);
    public delegate void RegisterRPC(XPN.IPeer peer);

    private Common.SingletonManager inst_;
    private XPN.IPeer peer_;
    private XRPC.IRemote remote_;

    private OnConnected fnOnConnected_;
    private OnDisconnected fnOnDisconnected_;
    private RegisterRPC fnRegisterRPC_;
    /// <summary>
    /// Stored by each connect call and handed back unchanged to OnConnected; a second connect call
    /// before the join answer overwrites it.
    /// </summary>
    private object connectContext_;

    private bool secure_;

    public XRPCConnector(Common.SingletonManager singletonInstance, bool secure)
    {
      inst_ = singletonInstance;
      secure_ = secure;
      peer_ = XPN.XPN.CreatePeer(XPN.SessionType.ServerClient, XPN.TransportType.XTCP, singletonInstance);
      // The peer is created once per connector, and OnEvent is registered with a null context.
      peer_.SetEventCallBack(OnEvent, null);
    }

    public bool IsConnected()
    {
      return (remote_ != null);
    }

    /// <summary>
    /// Returns 1 for a null ip, 2 when JoinSession refuses, and 0 once the join has started; the
    /// real result arrives later through OnConnected.
    /// </summary>
    public int Connect(string ip, uint port, object connectContext)
    {
      if (ip == null)
      {
        return 1;
      }

      connectContext_ = connectContext;

      int attribute = 0;
      if (secure_)
      {
        attribute |= 4;
      }

      // For port 7000 the session string ends in ";port=7000", since the port is written in
      // decimal.
      string session = string.Concat("XPN:/p=XTCP;ip=", ip, ";port=", port);

      if (peer_.JoinSession(session, attribute) == false)
      {
        return 2;
      }
      return 0;
    }

    /// <summary>
    /// Same as Connect, but the address string is passed to JoinSession as it is.
    /// </summary>
    public int ConnectXPNAddr(string xpnAddr, object connectContext)
    {
      if (xpnAddr == null)
      {
        return 1;
      }

      connectContext_ = connectContext;

      int attribute = 0;
      if (secure_)
      {
        attribute |= 4;
      }

      if (peer_.JoinSession(xpnAddr, attribute) == false)
      {
        return 2;
      }
      return 0;
    }

    public void Disconnect(int reason)
    {
      if (remote_ == null) 
      {
        return;
      }

      inst_.log_.DebugLog("XRPCConnector.Disconnect : reason=" + reason.ToString("X"));

      // remote_ is cleared before FreeRemote, so IsConnected turns false at once and the
      // EVTID_LEFT handler skips a second free. The reason is logged in hex, for example 255 as
      // FF.
      XRPC.IRemote remote = remote_;
      remote_ = null;
      inst_.xrpc_.FreeRemote(remote, reason);
      
      peer_.LeaveSession();
    }

    public XRPC.IRemote GetRemote()
    {
      return remote_;
    }

    public XRPC.IRemote GetRemotePlayer(uint xpnId)
    {
      return inst_.xrpc_.GetRemote(peer_, xpnId);
    }

    /// <summary>
    /// Calls the host; notConnected comes back when there is no remote, and a send failure gives
    /// DRADAVIO_CE_RPC_CALL_FAIL. With a result, answer runs when the answer comes or the call fails.
    /// </summary>
    public int Call(uint callFlag, string funcName, XRPC.IMessage args, XRPC.IMessage result, XRPC.IRemote.AsyncRPCResultCallback answer, int notConnected)
    {
      if (remote_ == null)
      {
        return notConnected;
      }
      return remote_.AsyncCall(callFlag, answer, result, null, funcName, args) ? ErrorCode.DRADAVIO_SUCCESS : ErrorCode.DRADAVIO_CE_RPC_CALL_FAIL;
    }

    /// <summary>
    /// Registers a function the host or another peer calls; handler gets its argument while live()
    /// holds.
    /// </summary>
    public void Register<T>(string funcName, System.Func<bool> live, System.Action<T> handler) where T : XRPC.IMessage, new()
    {
      // The argument is built and loaded before live() is checked, so the stream is read even when
      // the handler is skipped; the function always returns null.
      inst_.xrpc_.Register(peer_, funcName, stream => {
        T arg = new T();
        arg.Load(stream);
        if (live())
        {
          handler(arg);
        }
        return null;
      }, XRPC.Utils.XrpcCheckSumGenerate(typeof(T)), null);
    }

    public void SetOnConnect(OnConnected onConnected)
    {
      fnOnConnected_ = onConnected;
    }

    public void SetOnDisconnect(OnDisconnected onDisconnected)
    {
      fnOnDisconnected_ = onDisconnected;
    }

    public void SetRegisterRPC(RegisterRPC registerRPC)
    {
      fnRegisterRPC_ = registerRPC;
    }

    public void OnEvent(XPN.IPeer peer, XPN.EventID eventID, XPN.Event evt, object context)
    {
      switch (eventID)
      {
        case XPN.EventID.EVTID_INITIALIZED:
          {
            // XRPCInit runs before fnRegisterRPC_, so registrations made in that delegate come
            // after XRPC setup for this peer.
            inst_.xrpc_.XRPCInit(peer_);

            if (fnRegisterRPC_ != null)
            {
              fnRegisterRPC_(peer_);
            }

            break;
          }
        case XPN.EventID.EVTID_UNINITIALIZED:
          {
            inst_.xrpc_.XRPCUninit(peer_);
            break;
          }
        case XPN.EventID.EVTID_JOINED:
          {
            XPN.EVT_JOINED realevt = (XPN.EVT_JOINED)evt;

            int errorCode = 0;
            // An errorCode of 0 means the join succeeded and the host's remote is taken; otherwise
            // remote_ is cleared and the code is forwarded.
            if (realevt.errorCode == 0)
            {
              remote_ = inst_.xrpc_.GetRemote(peer_, realevt.hostId);
            }
            else
            {
              remote_ = null;
              errorCode = realevt.errorCode;
            }

            if (fnOnConnected_ != null)
            {
              fnOnConnected_(errorCode, connectContext_);
            }

            break;
          }
        case XPN.EventID.EVTID_LEFT:
          {
            XPN.EVT_LEFT realevt = (XPN.EVT_LEFT)evt;

            // Still set when the leave was not started by Disconnect, which clears remote_ first.
            // fnOnDisconnected_ runs in both cases.
            if (remote_ != null)
            {
              inst_.log_.DebugLog("XRPCConnector.OnEvent - Left, remote is not null");
              XRPC.IRemote remote = remote_;
              remote_ = null;
              inst_.xrpc_.FreeRemote(remote, (int)Common.ERROR_CODE.SDK_COMMON_CLOSED);
            }

            if (fnOnDisconnected_ != null)
            {
              fnOnDisconnected_(realevt.errorCode);
            }
            break;
          }
        case XPN.EventID.EVTID_CHANGED_HOST:
          {
            XPN.EVT_CHANGED_HOST realevt = (XPN.EVT_CHANGED_HOST)evt;

            // Later Calls go to the new host's remote.
            remote_ = inst_.xrpc_.GetRemote(peer_, realevt.newHost);
            break;
          }
      }
    }
  }
}
