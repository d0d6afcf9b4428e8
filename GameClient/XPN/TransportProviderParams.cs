/*
 * Settings handed to a transport provider's Init, including its callback and security flag.
 */
using System;

namespace XPN
{
    class TransportProviderParams
    {
        public ITransportProviderCallback callback;
        public String fullAddressUrl;
        public bool security;
        public object userContext;
    }
}
