namespace XRPC
{
    /// <summary>
    /// Results of XRPCStub.Call, taken from the XRPC codes of DRADAVIO.Client.ErrorCode.
    /// </summary>
    internal enum Error
    {
        ICE_ERROR_CODE_NOERROR = DRADAVIO.Client.ErrorCode.XRPC_SUCCESS,
        ERROR_RPC_INVALIDFUNCTION = DRADAVIO.Client.ErrorCode.XRPC_CHECKSUM_ERROR,
    }

    /// <summary>
    /// Flag bits XRPC adds to a peer send, beside the XPN bits (4 secure, 16 packed, 32 broadcast,
    /// 64 not to self).
    /// </summary>
    internal enum SendFlag : uint
    {
        RETURN_EVENT = 1,
    }
}
