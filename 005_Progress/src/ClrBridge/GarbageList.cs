/*
 * Accumulates, under a lock, a comma-separated list of opaque ids each followed by a tag F, D or
 * S, which GetGarbageAndClear hands back and empties; for example AddFinalized(5) then
 * AddDisposed(9) give "5,F,9,D".
 */
using System;
using System.Text;

namespace Progress.ClrBridge
{
  public class GarbageList
  {
    StringBuilder _garbage;
    object _garbageLock;

    public GarbageList()
    {
      _garbage = new StringBuilder();
      _garbageLock = new object();
    }

    public void AddFinalized(ulong opaqueid)
    {
      Add(opaqueid, ",F");
    }

    public void AddDisposed(ulong opaqueid)
    {
      Add(opaqueid, ",D");
    }

    public void AddUnsubscribed(ulong opaqueid)
    {
      Add(opaqueid, ",S");
    }

    private void Add(ulong opaqueid, string tag)
    {
      lock (_garbageLock)
      {
        if (_garbage.Length > 0)
        {
          _garbage.Append(",");
        }
        _garbage.Append(opaqueid.ToString());
        _garbage.Append(tag);
      }
    }

    public bool HasGarbage()
    {
      // Reads Length without taking the lock.
      return (_garbage.Length > 0);
    }

    public string GetGarbageAndClear()
    {
      string returnedGarbage;
      lock (_garbageLock)
      {
        returnedGarbage = _garbage.ToString();

        if (_garbage.Length > 0)
        {
          // When nothing was recorded, the empty string is returned and the builder is kept.
          _garbage = new StringBuilder();
        }
      }
      return returnedGarbage;
    }
  }
}
