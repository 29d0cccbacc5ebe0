/*
 * Lists the ABL value kinds a converter accepts; BrgConverter sizes _conversions by their count.
 */
namespace PCVersion2
{
    public static class DList
    {
        /// <summary>The kinds of ABL value a BrgConverter converts from.</summary>
        public enum ConvertibleDItem
        {
            /// <summary>
            /// Member order sets each kind's slot in _conversions, so inserting a member shifts
            /// every later slot.
            /// </summary>
            UNKNOWN,
            CHARACTER,
            XC,
            DATE,
            DATETIME,
            DATETOFFSET,
            DECIMAL,
            FLOAT,
            DOUBLE,
            INT8,
            UINT8,
            INT16,
            UINT16,
            INT32,
            UINT32,
            INT64,
            UINT64,
            HANDLE,
            MEMPTR,
            OBJECT,
            CLRGCHANDLE
        }
    }
}
