/*
 * Fills the inherited _conversions table with one delegate per numeric source item: 8- to 64-bit
 * signed and unsigned integers, plus decimal, float and double. The untyped OBJECT and UNKNOWN
 * items use ToInt32. That is the only difference from BrgLongIntFld, which sends those two items
 * to ToInt64 instead.
 */
using System;

namespace Progress.ClrBridge
{
    public class BrgIntFld : BrgConverter
    {
        public BrgIntFld()
        {
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.INT8]
                                        = ToSByte;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.UINT8]
                                        = ToByte;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.INT16]
                                        = ToInt16;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.UINT16]
                                        = ToUInt16;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.INT32]
                                        = ToInt32;
            // OBJECT is set in the middle of the typed entries, but like UNKNOWN further down it
            // maps to ToInt32. The order of these assignments has no effect because no index is
            // written twice.
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.OBJECT]
                                        = ToInt32;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.UINT32]
                                        = ToUInt32;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.INT64]
                                        = ToInt64;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.UINT64]
                                        = ToUInt64;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.DECIMAL]
                                        = ToDecimal;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.FLOAT]
                                        = ToSingle;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.DOUBLE]
                                        = ToDouble;
            _conversions[(int)PCVersion2.DList.ConvertibleDItem.UNKNOWN]
                                        = ToInt32;
        }
    }
}
