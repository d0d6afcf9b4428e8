/*
 * Declares the contracts of the XPN networking layer: a peer that sends messages, joins and leaves
 * sessions and reports EventID events to a callback, plus session and transport providers beneath
 * it. Each provider is paired with a callback interface whose methods report the results of its
 * calls, as Init is followed by OnInitCompleted and Uninit by OnUninitCompleted. Data crosses as
 * byte arrays going in and XPNMemory packets going out.
 */
using System;

namespace XPN
{
    #region XpnIPeer.cs
    enum PlugInReturnType
    {
        HOOK_PASS = 0,
        HOOK_RETURN,
    };

    enum TransportType
    {
        XTCP,
    };

    enum SessionType
    {
        ServerClient,
        /// <summary>
        /// HostPeer shares ServerClient's value, so the two cannot be told apart at run time.
        /// </summary>
        HostPeer = ServerClient,
    };

    enum EventID
    {
        EVTID_INITIALIZED,
        EVTID_UNINITIALIZED,
        EVTID_RECEIVED,
        EVTID_SENT,
        EVTID_JOINED,
        EVTID_LEFT,
        EVTID_CHANGED_HOST,
        EVTID_SYSTEM,

        /// <summary>
        /// User-defined ids start at 10000, far from the built-in ids 0 to 7.
        /// </summary>
        EVTID_USER = 10000,
    }

    interface Event
    {
        EventID GetEvtId();
    }

    delegate void OnXpnEvent(IPeer peer, EventID eventID, Event evt, Object context);

    interface IPeer
    {
        void SetEventCallBack(OnXpnEvent callback, Object context);
        bool Send(uint targetId, byte[] msg, Object context, uint flags);
        TransportType GetTransportProviderType();

        bool JoinSession(string fullAddressUrl, int flags);
        bool LeaveSession();
        /// <summary>
        /// Hooks are named; UnhookEventCallback takes the same name and returns a bool.
        /// </summary>
        void HookEventCallback(PlugIn.PeerHookEventHandler callback, string hookName, Object hookContext);
        bool UnhookEventCallback(string hookName);
    }

    interface ILink
    {
        void SetData(Object data);
    }
    #endregion

    #region SessionProvider.cs
    interface ISessionProviderCallback
    {
        void OnInitCompleted(SessionProviderParams p, bool success);
        void OnUninitCompleted(int errorCode, bool success);
        void OnJoined(uint host, uint player, int errorCode);
        void OnLeft(uint player, int errorCode);
        /// <summary>
        /// The message is len bytes starting at offset in msg, unlike the transport's OnRecved,
        /// which has no offset.
        /// </summary>
        void OnRecved(uint player, int errorCode, byte[] msg, int offset, int len);
    }

    interface ISessionProvider
    {
        bool Init(SessionProviderParams p);
        bool Uninit();
        bool Join(string targetAddr);
        bool Leave();
        bool Send(uint id, XPNMemory packet, Object context, uint flags);
        uint GetMaxHeaderSizeOfUserMsg();
        SessionProviderParams GetParams();
    }
    #endregion

    #region TransportProvider.cs
    interface ITransportProviderCallback
    {
        void OnInitCompleted(TransportProviderParams p, bool success);
        void OnUninitCompleted(TransportProviderParams p);
        /// <summary>
        /// errorCode reports the outcome of a Connect call.
        /// </summary>
        void OnConnected(ILink link, int errorCode, object context);
        void OnRecved(ILink link, int errorCode, byte[] msg, int len);
        void OnDisconnected(ILink link, int errorCode);
    }

    interface ITransportProvider
    {
        bool Init(TransportProviderParams p);
        bool Uninit();
        bool Connect(string addr, Object context);
        bool Disconnect(ILink link, int reason);
        bool Send(ILink link, XPNMemory msg, uint flags);
        uint GetMaxHeaderSizeOfUserMsg();
    }
    #endregion
}
