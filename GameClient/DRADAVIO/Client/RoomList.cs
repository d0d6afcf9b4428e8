/*
 * Holds a list of rooms whose size a caller can freeze. Between PreventFromChangingSize and
 * AllowToChangeSize, InsertRoom and RemoveRoom are recorded as DelayOperation entries instead of
 * being applied, so indexes stay stable while the list is walked. The recorded entries are
 * replayed in call order when the freeze ends.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DRADAVIO.Client
{
  internal sealed class RoomList : IRoomList
  {
    /// <summary>
    /// Compared with the default struct equality over op and room, which is how RemoveRoom finds a
    /// queued insert.
    /// </summary>
    public struct DelayOperation
    {
      public enum OpCode
      {
        Insert,
        Remove
      }

      public OpCode op;
      public Room   room;
      
      public DelayOperation(OpCode opcode, Room room)
      {
        op         = opcode;
        this.room  = room;
      }
    }

    // fields
    List<Room> roomList_ = new List<Room>();
    Collection<DelayOperation> delayOperations_ = new Collection<DelayOperation>();
    bool canChangeSize_ = true;

    // methods
    public RoomList()
    {
    }

    public IRoom At(int index)
    {
      if (index >= roomList_.Count)
      {
        return null;
      }
      
      return roomList_[index];
    }

    public int GetCount()
    {
      return roomList_.Count;
    }

    public void InsertRoom(Room room)
    {
      if (canChangeSize_)
      {
        roomList_.Add(room);
      }
      else
      {
        delayOperations_.Add(new DelayOperation(DelayOperation.OpCode.Insert, room));
      }
    }

    public bool RemoveRoom(Room room)
    {
      if (canChangeSize_)
      {
        return roomList_.Remove(room);
      }
      else
      {
        // Returns true as soon as the removal is queued, though the room stays in the list until
        // AllowToChangeSize. A room whose insert is still queued is found too.
        if (roomList_.Contains(room) || delayOperations_.Contains(new DelayOperation(DelayOperation.OpCode.Insert, room)))
        {
          delayOperations_.Add(new DelayOperation(DelayOperation.OpCode.Remove, room));
          return true;
        }
        else
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Same lookup as At, but typed as Room.
    /// </summary>
    public Room GetRoom(int index)
    {
      if (index >= roomList_.Count)
      {
        return null;
      }

      return roomList_[index];
    }

    internal void PreventFromChangingSize()
    {
      canChangeSize_ = false;
    }

    /// <summary>
    /// Replay follows call order: a queued insert followed by a queued remove of the same room
    /// leaves it out, and removing a room that is absent does nothing.
    /// </summary>
    internal void AllowToChangeSize()
    {
      canChangeSize_ = true;

      foreach (var op in delayOperations_)
      {
        if (op.op == DelayOperation.OpCode.Insert)
        {
          roomList_.Add(op.room);
        }
        else if (op.op == DelayOperation.OpCode.Remove)
        {
          roomList_.Remove(op.room);
        }
      }

      delayOperations_.Clear();
    }
  }
}
