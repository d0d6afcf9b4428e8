/*
 * Creates a Peer for the given session and transport types.
 */
namespace XPN
{
    class XPN
    {
        static internal IPeer CreatePeer(SessionType stype, TransportType ttype, Common.SingletonManager singletonInstance)
        {
            return new Peer(stype, ttype, singletonInstance);
        }
    }
}
