namespace Progress.Common.Util;
using System;

/// <summary>
/// Use to designate an object as being Watchable.
/// </summary>
public interface IWatchable
{
    /// <summary>
    /// Single callback raised on the object when a watched event occurs.
    /// </summary>
    void watchEvent();
}
