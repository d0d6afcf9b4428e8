/*
 * Parses a join-session answer: one command byte, then three 32-bit integers read in network byte
 * order and converted to host order. Any read error makes Load return false, and some fields may
 * already be set by then.
 */
using System.IO;
using System.Net;

namespace XPN
{
  internal class AnsJoinSession : Header
  {
    public uint xpnHostId;
    public uint xpnYourId;
    public uint errorCode;

    public AnsJoinSession()
    {
      cmdId = 2;
    }

    public bool Load(BinaryReader binaryReader)
    {
      try
      {
        cmdId = binaryReader.ReadByte();
        xpnHostId = (uint)IPAddress.NetworkToHostOrder(binaryReader.ReadInt32());
        xpnYourId = (uint)IPAddress.NetworkToHostOrder(binaryReader.ReadInt32());
        errorCode = (uint)IPAddress.NetworkToHostOrder(binaryReader.ReadInt32());
      }
      catch (System.Exception)
      {
        return false;
      }

      return true;
    }
  }
}
