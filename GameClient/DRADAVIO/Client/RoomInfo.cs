/*
 * Holds one entry of a room listing: its id, number, title, password flag, user counts, capacity,
 * room and game state, and creation time. The constructor and Update assign the same eleven
 * fields, so an existing object can be refreshed in place and every holder of the reference sees
 * the new values.
 */
namespace DRADAVIO.Client
{
  internal sealed class RoomInfo : IRoomInfo
  {
    private uint roomId_;
    private uint roomNo_;
    private string title_;
    private bool hasPassword_;
    private uint curUsers_;
    private uint curMales_;
    private uint curFemales_;
    private uint maxUsers_;
    private ROOMSTATE roomState_;
    private GAMESTATE gameState_;
    /// <summary>
    /// Kept as the signed int it was given; this class does not interpret its unit.
    /// </summary>
    private int creationTime_;
    private object data_;

    public RoomInfo(uint roomId,
                    uint roomNo, 
                    string title, 
                    bool hasPassword, 
                    uint curUsers, 
                    uint curMales, 
                    uint curFemales, 
                    uint maxUsers, 
                    ROOMSTATE roomState, 
                    GAMESTATE gameState, 
                    int creationTime)
    {
      roomId_ = roomId;
      roomNo_ = roomNo;
      title_ = title;
      hasPassword_ = hasPassword;
      curUsers_ = curUsers;
      curMales_ = curMales;
      curFemales_ = curFemales;
      maxUsers_ = maxUsers;
      roomState_ = roomState;
      gameState_ = gameState;
      creationTime_ = creationTime;
    }

    public uint GetRoomNo()
    {
      return roomNo_;
    }

    public string GetRoomTitle()
    {
      return title_;
    }

    public GAMESTATE GetGameState()
    {
      return gameState_;
    }

    /// <summary>
    /// Update overwrites roomNo too, so lookups by room number, such as RoomInfoList.Find, match
    /// the new number afterwards and not the old one.
    /// </summary>
    public void Update(uint roomId,
                       uint roomNo,
                       string title,
                       bool hasPassword,
                       uint curUsers,
                       uint curMales,
                       uint curFemales,
                       uint maxUsers,
                       ROOMSTATE roomState,
                       GAMESTATE gameState,
                       int creationTime)
    {
      roomId_ = roomId;
      roomNo_ = roomNo;
      title_ = title;
      hasPassword_ = hasPassword;
      curUsers_ = curUsers;
      curMales_ = curMales;
      curFemales_ = curFemales;
      maxUsers_ = maxUsers;
      roomState_ = roomState;
      gameState_ = gameState;
      creationTime_ = creationTime;
    }
  }
}
