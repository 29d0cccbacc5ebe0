/*
 * Maps only the MEMPTR and OBJECT items to ToByteArray in the inherited _conversions table; unlike
 * the other converters here, it sets no UNKNOWN entry.
 */
using System;

namespace Progress.ClrBridge
{
    public class BrgMemPtrFld : BrgConverter
    {
        public BrgMemPtrFld()
        {
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.MEMPTR]
                                        = ToByteArray;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.OBJECT]
                                        = ToByteArray;
        }
    }
}
