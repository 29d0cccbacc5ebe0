/*
 * Routes the XC, CHARACTER, OBJECT and UNKNOWN items in the inherited _conversions table to
 * ToString, so every listed kind of source item goes through the same conversion.
 */
using System;

namespace Progress.ClrBridge
{
    public class BrgLongChrFld : BrgConverter
    {
        public BrgLongChrFld()
        {
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.XC]
                                        = ToString;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.CHARACTER]
                                        = ToString;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.OBJECT]
                                        = ToString;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.UNKNOWN]
                                        = ToString;
        }
    }
}
