/*
 * Registers ToDateTime in the inherited _conversions table for the DATE, DATETIME, OBJECT and
 * UNKNOWN items, so all four kinds of source item go through the same conversion.
 */
using System;

namespace Progress.ClrBridge
{
    public class BrgDateFld : BrgConverter
    {
        public BrgDateFld()
        {
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.DATE]
                                        = ToDateTime;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.OBJECT]
                                        = ToDateTime;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.DATETIME]
                                        = ToDateTime;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.UNKNOWN]
                                        = ToDateTime;
        }
    }
}
