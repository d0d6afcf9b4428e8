/*
 * Two static helpers: one copies the first count bytes of an array into a reused list, the other
 * turns a null string into an empty one.
 */
using System.Collections.Generic;

namespace DRADAVIO.Client
{
  internal sealed class DRADAVIOUtils
  {
    public static void ArrayToList(byte[] byteArray, int count, List<byte> aList)
    {
      aList.Clear();
      aList.Capacity = count;

      // A null array leaves the list cleared and empty.
      if (byteArray == null)
      {
        return;
      }

      for (uint i = 0; i < count; ++i)
      {
        aList.Add(byteArray[i]);
      }
    }

    public static string MakeStringNonNull(string canBeNull)
    {
      return canBeNull == null ? string.Empty : canBeNull;
    }
  }
}
