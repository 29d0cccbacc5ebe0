/*
 * Sends the DATETIME, OBJECT and UNKNOWN items to ToDateTime. Unlike BrgDateFld, it gives the DATE
 * item no entry, so that index keeps whatever the base table holds.
 */
using System;

namespace Progress.ClrBridge
{
    public class BrgTimeFld : BrgConverter
    {
        public BrgTimeFld()
        {
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.DATETIME]
                                        = ToDateTime;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.OBJECT]
                                        = ToDateTime;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.UNKNOWN]
                                        = ToDateTime;
        }
    }
}
