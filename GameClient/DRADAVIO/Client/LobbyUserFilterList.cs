/*
 * Collects lobby user filters as three parallel lists, where index i of each list gives one
 * filter's flag, comparison mode and value.
 */
using System.Collections.Generic;

namespace DRADAVIO.Client
{
	internal sealed class LobbyUserFilterList : ILobbyUserFilterList {
		private List<uint> lobbyUserFilterList_ = new List<uint>();
		private List<byte> compareModeList_ = new List<byte>();
		private List<long> compareValueList_ = new List<long>();

		public LobbyUserFilterList()
		{
		}
		public void AddFilter(LobbyUserFilter filterFlag, LobbyUserComparison comparison, long value)
		{
			lobbyUserFilterList_.Add((uint)filterFlag);
			compareModeList_.Add((byte)comparison);
			compareValueList_.Add(value);
		}
		/// <summary>
		/// The getters hand out the live lists, so a caller's changes show up here.
		/// </summary>
		public List<uint> GetFilterList() { return lobbyUserFilterList_; }
		public List<byte> GetCompareModeList() { return compareModeList_; }
		public List<long> GetCompareValueList() { return compareValueList_; }
	}
}
