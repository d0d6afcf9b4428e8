namespace XPN
{
    class TransportProviderFactory
    {
        internal static ITransportProvider CreateTransportProvider(TransportType type, Common.SingletonManager singletonInstance)
        {
            if (type == TransportType.TRANSPORT_TYPE_TCP) {
                return new TcpTransportProvider(singletonInstance);
            }
            return null;
        }
    }
}
