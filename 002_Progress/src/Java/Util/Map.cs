namespace Progress.Java.Util
{
    using System;
    /// <summary>
    /// Holds no entries or state, only a no-argument constructor.
    /// </summary>
    public class Map
    {
        public Map()
        {
        }
    }
}
