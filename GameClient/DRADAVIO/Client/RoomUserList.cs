/*
 * Holds the members of a room, built from column-wise lists of user fields. Members are found and
 * removed by user number, taking the first match.
 */
using System.Collections.Generic;

namespace DRADAVIO.Client
{
  internal sealed class RoomUserList : IRoomUserList
  {
    // fields
    private List<RoomUser> roomUserList_;

    // methods
    public RoomUserList(List<ulong> usnList,
                        List<string> userIdList,
                        List<string> nickList,
                        List<byte> ageList,
                        List<byte> genderList,
                        List<uint> xpnIdList,
                        List<uint> p2pXpnIdList,
                        List<string> avatarIdList)
    {
      roomUserList_ = new List<RoomUser>();

      // The count comes from usnList; each other list needs at least that many entries, or its
      // indexer throws.
      int count = usnList.Count;

      for (int index = 0; index < count; ++index)
      {
        // Byte ages and genders widen to uint; xpnIdList becomes the room XPN id and p2pXpnIdList
        // the p2p one.
        roomUserList_.Add(new RoomUser(usnList[index], 
                                       userIdList[index], 
                                       nickList[index],
                                       ageList[index],
                                       genderList[index],
                                       xpnIdList[index],
                                       p2pXpnIdList[index],
                                       avatarIdList[index]));
      }
    }

    public IRoomUser At(int index)
    {
      // An index at or past the end gives null; a negative one throws from the List indexer.
      if (roomUserList_.Count <= index)
      {
        return null;
      }

      return roomUserList_[index];
    }

    public int GetCount()
    {
      return roomUserList_.Count;
    }

    /// <summary>
    /// Same rule as RoomInfoList.Insert: an index equal to the count appends and returns true, a
    /// larger one appends and returns false, and a smaller one inserts at that position.
    /// </summary>
    public bool Insert(int index, RoomUser roomUser)
    {
      if (roomUserList_.Count == index)
      {
        roomUserList_.Add(roomUser);
        return true;
      }
      else if (roomUserList_.Count < index)
      {
        roomUserList_.Add(roomUser);
        return false;
      }
      else
      {
        roomUserList_.Insert(index, roomUser);
        return true;
      }
    }

    public RoomUser Find(ulong userNo)
    {
      RoomUser find = null;

      for (int index = 0, num = roomUserList_.Count; index < num; index++)
      {
        if (userNo == roomUserList_[index].GetUserNo())
        {
          find = roomUserList_[index];
          break;
        }
      }

      return find;
    }

    /// <summary>
    /// Removes only the first member with that number and returns it, or returns null when none
    /// matches.
    /// </summary>
    public RoomUser Remove(ulong userNo)
    {
      RoomUser find = null;

      for (int index = 0, num = roomUserList_.Count; index < num; index++)
      {
        if (userNo == roomUserList_[index].GetUserNo())
        {
          find = roomUserList_[index];
          roomUserList_.RemoveAt(index);

          break;
        }
      }

      return find;
    }
  }
}
