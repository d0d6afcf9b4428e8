/*
 * Collects room search filters as three parallel lists: the i-th entry of each list, added
 * together by one AddFilter call, forms one filter. The getters return the live lists, so changes
 * made through them alter this object.
 */
using System.Collections.Generic;

namespace DRADAVIO.Client
{
  internal sealed class RoomInfoFilterList : IRoomInfoFilterList
  {
    private List<uint> roomFilterList_ = new List<uint>();
    private List<byte> compareModeList_ = new List<byte>();
    private List<long> compareValueList_ = new List<long>();

    public RoomInfoFilterList()
    {

    }
        
    public void AddFilter(RoomInfoFilter filterFlag, RoomInfoComparison comparison, long value)
    {
      roomFilterList_.Add((uint)filterFlag);
      compareModeList_.Add((byte)comparison);
      compareValueList_.Add(value);
    }

    public List<uint> GetFilterList()
    {
      return roomFilterList_;
    }

    public List<byte> GetCompareModeList()
    {
      return compareModeList_;
    }

    public List<long> GetCompareValueList()
    {
      return compareValueList_;
    }
  }
}
