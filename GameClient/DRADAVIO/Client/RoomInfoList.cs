/*
 * Keeps an ordered list of RoomInfo entries, built from column-wise lists of room fields and
 * searched by room number. Lookups return the first match, or null when nothing matches, and
 * listId and fromIndex are only stored.
 */
using System.Collections.Generic;

namespace DRADAVIO.Client
{
  internal sealed class RoomInfoList : IRoomInfoList 
  {
      private uint listId_;
      private uint fromIndex_;
      private List<RoomInfo> roomInfoList_;

      public RoomInfoList()
      {
          listId_ = 0;
          fromIndex_ = 0;
          roomInfoList_ = new List<RoomInfo>();
      }

      public RoomInfoList(uint listId,
                          uint fromIndex,
                          List<uint> roomIdList,
                          List<uint> roomNoList,
                          List<string> titleList,
                          List<bool> hasPasswordList,
                          List<uint> curUsersList,
                          List<uint> curMalesList,
                          List<uint> curFemalesList,
                          List<uint> maxUsersList,
                          List<uint> roomStateList,
                          List<uint> gameStateList,
                          List<int> creationTimeList)
      {
          roomInfoList_ = new List<RoomInfo>();

          listId_ = listId;
          fromIndex_ = fromIndex;

          // The count comes from roomIdList; every other list must hold at least as many entries,
          // or its indexer throws ArgumentOutOfRangeException.
          uint count = (uint)roomIdList.Count;

          for (uint i = 0; i < count; ++i)
          {
              // Raw uint state values are cast to the ROOMSTATE and GAMESTATE enums as they are.
              roomInfoList_.Add(new RoomInfo(roomIdList[(int)i],
                                             roomNoList[(int)i],
                                             titleList[(int)i],
                                             hasPasswordList[(int)i],
                                             curUsersList[(int)i],
                                             curMalesList[(int)i],
                                             curFemalesList[(int)i],
                                             maxUsersList[(int)i],
                                             (ROOMSTATE)roomStateList[(int)i],
                                             (GAMESTATE)gameStateList[(int)i],
                                             creationTimeList[(int)i]));
          }
      }

      public IRoomInfo At(int index)
      {
          // An index at or past the end returns null; a negative index reaches the List indexer
          // and throws.
          if (roomInfoList_.Count <= index)
          {
              return null;
          }

          return roomInfoList_[index];
      }

      /// <summary>
      /// Example with 3 entries: index 3 appends and returns true, index 5 also appends but returns
      /// false, and index 1 inserts before the old second entry and returns true. A negative index
      /// throws from List.Insert.
      /// </summary>
      public bool Insert(int index, RoomInfo roomInfo)
      {
          if (roomInfoList_.Count == index)
          {
              roomInfoList_.Add(roomInfo);
              return true;
          }
          else if (roomInfoList_.Count < index)
          {
              roomInfoList_.Add(roomInfo);
              return false;
          }
          else
          {
              roomInfoList_.Insert(index, roomInfo);
              return true;
          }
      }

      public RoomInfo Find(uint roomNo)
      {
          RoomInfo find = null;

          for (int index = 0, num = roomInfoList_.Count; index < num; index++)
          {
              if (roomNo == roomInfoList_[index].GetRoomNo())
              {
                  find = roomInfoList_[index];
                  break;
              }
          }

          return find;
      }

      /// <summary>
      /// Only the first entry with that room number is removed; any later duplicates stay.
      /// </summary>
      public RoomInfo Remove(uint roomNo)
      {
          RoomInfo find = null;

          for (int index = 0, num = roomInfoList_.Count; index < num; index++)
          {
              if (roomNo == roomInfoList_[index].GetRoomNo())
              {
                  find = roomInfoList_[index];
                  roomInfoList_.RemoveAt(index);
                  break;
              }
          }

          return find;
      }

      /// <summary>
      /// Removes by Equals, which RoomInfo does not override, so the match is by reference; the
      /// result reports whether it was found.
      /// </summary>
      public bool RemoveRoomInfo(RoomInfo roomInfo)
      {
          return roomInfoList_.Remove(roomInfo);
      }
  }
}
