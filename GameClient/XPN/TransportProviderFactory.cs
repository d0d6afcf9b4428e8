/*
 * Creates the TCP transport provider for the XTCP transport type and returns null for any other
 * type.
 */
namespace XPN
{
    class TransportProviderFactory
    {
        internal static ITransportProvider CreateTransportProvider(TransportType type, Common.SingletonManager singletonInstance)
        {
            if (type == TransportType.XTCP) {
                return new TcpTransportProvider(singletonInstance);
            }
            return null;
        }
    }
}
