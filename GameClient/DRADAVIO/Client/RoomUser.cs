/*
 * Stores one room member's profile as given at construction. Only the remote handle can change
 * afterwards, through SetRemote, and it is null until then.
 */
namespace DRADAVIO.Client
{
  internal sealed class RoomUser : IRoomUser
  {
    // fields
    private ulong userNo_;
    private string id_;
    private string nick_;
    /// <summary>
    /// Age and gender are kept as uint; RoomUserList widens them from bytes.
    /// </summary>
    private uint age_;
    private uint gender_;
    private string avatarId_;
    private uint roomXpnId_;
    private uint p2pXpnId_;
    private object data_;
    private XRPC.IRemote remote_;

    // methods
    public RoomUser(ulong userNo, 
                    string id, 
                    string nick, 
                    uint age, 
                    uint gender,
                    uint roomXpnId,
                    uint p2pXpnId,
                    string avatarId)
    {
      // In the parameter order, roomXpnId and p2pXpnId come before avatarId.
      userNo_ = userNo;
      id_ = id;
      nick_ = nick;
      age_ = age;
      gender_ = gender;
      roomXpnId_ = roomXpnId;
      p2pXpnId_ = p2pXpnId;
      avatarId_ = avatarId;
    }

    public ulong GetUserNo()
    {
      return userNo_;
    }

    public string GetId()
    {
      return id_;
    }

    public string GetNick()
    {
      return nick_;
    }

    public uint GetAge()
    {
      return age_;
    }

    public uint GetGender()
    {
      return gender_;
    }

    public uint GetRoomXpnId()
    {
      return roomXpnId_;
    }

    public XRPC.IRemote GetRemote()
    {
      return remote_;
    }

    public void SetRemote(XRPC.IRemote remote)
    {
      remote_ = remote;
    }
  }
}
