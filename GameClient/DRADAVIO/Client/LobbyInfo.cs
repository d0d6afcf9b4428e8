/*
 * Holds the values describing one lobby, taken once in the constructor and returned through the
 * ILobbyInfo getters. No member changes a field after construction, so each getter returns exactly
 * what the constructor was given. Counts such as the current user count are therefore a snapshot
 * taken when the object was built, not live values.
 */
namespace DRADAVIO.Client
{
    using System;

    internal sealed class LobbyInfo : ILobbyInfo
    {
        /// <summary>
        /// Arguments arrive in the same order as the columns of a lobby row parsed by
        /// LobbyInfoList, and each one is stored unchanged. Nothing is checked or converted, so a
        /// null or empty name or ip passes straight through to the getters.
        /// </summary>
        public LobbyInfo(
                          Int64 gameGroupId
                        , Int64 gameNo
                        , Int64 channelGroupId
                        , string channelGroupName
                        , UInt32 lobbyId
                        , string lobbyName
                        , UInt32 lobbyType
                        , string ip
                        , UInt32 port
                        , UInt32 maxUserCount
                        , UInt32 curUserCount
                        , UInt32 curRoomCount
                        )
        {
            this.gameGroupId_     = gameGroupId;
            this.gameNo_          = gameNo;
            this.channelGroupId_  = channelGroupId;
            this.channelGroupName_= channelGroupName;
            this.lobbyId_         = lobbyId;
            this.lobbyName_       = lobbyName;
            this.lobbyType_       = lobbyType;
            this.ip_              = ip;
            this.port_            = port;
            this.maxUserCount_    = maxUserCount;
            this.curUserCount_    = curUserCount;
            this.curRoomCount_    = curRoomCount;

            this.data_ = null;
        }
        // ---

        //
        // ILobbyInfoImplementation
        // 
        public UInt32 GetLobbyID()
        {
            return this.lobbyId_;
        }

        public string GetLobbyName()
        {
            return this.lobbyName_;
        }

        public Int64 GetChannelGroupId()
        {
            return this.channelGroupId_;
        }

        public string GetChannelGroupName()
        {
            return this.channelGroupName_;
        }

        /// <summary>
        /// The current and maximum user counts are not compared anywhere here. The current count
        /// can exceed the maximum if the source data says so.
        /// </summary>
        public UInt32 GetCurUserCount()
        {
            return this.curUserCount_;
        }

        public UInt32 GetMaxUserCount()
        {
            return this.maxUserCount_;
        }

        /// <summary>
        /// Ip and port are returned exactly as given. The port is a UInt32 and is not limited to
        /// the 0 to 65535 range of a network port.
        /// </summary>
        public string GetIp()
        {
            return this.ip_;
        }

        public UInt32 GetPort()
        {
            return this.port_;
        }
        // ---

        // ---
        private Int64 gameGroupId_;
        private Int64 gameNo_;
        private Int64 channelGroupId_;
        private string channelGroupName_;
        private UInt32 lobbyId_;
        private string lobbyName_;
        private UInt32 lobbyType_;
        private string ip_;
        private UInt32 port_;
        private UInt32 maxUserCount_;
        private UInt32 curUserCount_;
        private UInt32 curRoomCount_;
        private object data_;
        // ---
    }
}
