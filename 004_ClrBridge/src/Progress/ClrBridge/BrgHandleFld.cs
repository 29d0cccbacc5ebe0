/*
 * Sets ToProHandle as the conversion for the HANDLE, OBJECT and UNKNOWN items in the inherited
 * _conversions table; no other item gets an entry here.
 */
using System;

namespace Progress.ClrBridge
{
    public class BrgHandleFld : BrgConverter
    {
        public BrgHandleFld()
        {
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.HANDLE]
                                        = ToProHandle;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.OBJECT] 
                                        = ToProHandle;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.UNKNOWN]
                                        = ToProHandle;
        }
    }
}
