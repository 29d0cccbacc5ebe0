/*
 * Maps the CLRGCHANDLE, OBJECT and UNKNOWN items to ToObject in the inherited _conversions table,
 * so all three go through one conversion.
 */
using System;

namespace Progress.ClrBridge
{
    public class BrgGCHandle : BrgConverter
    {
        public BrgGCHandle()
        {
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.CLRGCHANDLE]
                                        = ToObject;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.OBJECT]
                                        = ToObject;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.UNKNOWN]
                                        = ToObject;
        }
    }
}
