/*
 * Sends the DATETOFFSET, OBJECT and UNKNOWN items in the inherited _conversions table to
 * ToDateTime, so DATETOFFSET uses the same conversion as the other two.
 */
using System;

namespace Progress.ClrBridge
{
    public class BrgTimeTzFld : BrgConverter
    {
        public BrgTimeTzFld()
        {
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.DATETOFFSET]
                                        = ToDateTime;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.OBJECT]
                                        = ToDateTime;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.UNKNOWN]
                                        = ToDateTime;
        }
    }
}
