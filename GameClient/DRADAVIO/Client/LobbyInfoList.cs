/*
 * Builds a read-only list of lobby descriptions from rows of strings, keeping only the rows that
 * pass the server's publication check. The constructor parses each accepted row into a LobbyInfo.
 * At and GetCount then serve those entries through ILobbyInfoList.
 */
namespace DRADAVIO.Client
{
    using System;
    using System.Collections.Generic;

    internal sealed class LobbyInfoList : ILobbyInfoList
    {
        // ILobbyListImplementation
        public ILobbyInfo At(int index)
        {
            // An index past the end returns null instead of throwing. A negative index still
            // reaches the List indexer and throws ArgumentOutOfRangeException.
            if (index >= this.lobbyInfoList_.Count) {
                return null;
            }
            return this.lobbyInfoList_[index];
        }

        public int GetCount()
        {
            return this.lobbyInfoList_.Count;
        }
        // ---

        public LobbyInfoList(List<StrList> chnDataList)
        {
            // Each row must hold at least 13 strings. Columns 0 to 11 feed the LobbyInfo
            // constructor in order, and column 12 is the filter value. A shorter row throws
            // ArgumentOutOfRangeException, and a non-numeric column throws FormatException out of
            // this constructor.
            int count = chnDataList.Count;
            for (int i = 0; i < count; ++i) {
                // ---
                List<string> strList = chnDataList[i].strList;
                // サーバが公開しているロビーだけを有効化する
                if (Convert.ToInt32(strList[12]) <= 2) {
                    // Example: a row whose column 12 is "2" is kept and one whose column 12 is "3"
                    // is dropped. Kept rows stay in input order.
                    LobbyInfo lobbyInfo = new LobbyInfo(  Convert.ToInt64(strList[0])
                                                        , Convert.ToInt64(strList[1])
                                                        , Convert.ToInt64(strList[2])
                                                        , strList[3]
                                                        , Convert.ToUInt32(strList[4])
                                                        , strList[5]
                                                        , Convert.ToUInt32(strList[6])
                                                        , strList[7]
                                                        , Convert.ToUInt32(strList[8])
                                                        , Convert.ToUInt32(strList[9])
                                                        , Convert.ToUInt32(strList[10])
                                                        , Convert.ToUInt32(strList[11])
                                                        );
                    this.lobbyInfoList_.Add(lobbyInfo);
                }
            }
        }
        // ---

        // ---
        private List<LobbyInfo> lobbyInfoList_ = new List<LobbyInfo>();
        // ---
    }
}
