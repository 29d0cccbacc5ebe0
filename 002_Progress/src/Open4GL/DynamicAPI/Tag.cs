/*
 * Numeric tags that mark tables, rows, column values and column lengths in a result stream, plus a
 * lookup that turns a tag into its name for trace output. StreamReader switches on these
 * constants, and its traceTag prints the name from TagString at trace level 7.
 */
using System;

namespace Progress.Open4GL.DynamicAPI
{
    public class Tag
    {
        public const int STREAM_TAG_TABLE = 1;
        public const int STREAM_TAG_ROW = 2;
        public const int STREAM_TAG_UNKNOWN = 3;
        public const int STREAM_TAG_TODAY = 4;
        public const int STREAM_TAG_2BYTELEN = 5;
        public const int STREAM_TAG_0FLD = 6;
        public const int STREAM_TAG_ERROR = 7;
        public const int STREAM_TAG_NORMAL = 8;
        public const int STREAM_TAG_DELETE = 9;
        public const int STREAM_TAG_VRSN_ERR = 10;
        public const int STREAM_TAG_RETNOCHNG = 11;

        public const int STREAM_TAG_EMPTY_TAB = 14;
        public const int STREAM_TAG_4BYTELEN = 15;
        public const int STREAM_TAG_EXTENT = 16;
        public const int STREAM_TAG_BIMAGE = 17;
        public const int STREAM_TAG_LONGCHR = 18;
        public const int STREAM_TAG_LOB = 19;

        /// <summary>
        /// Indexed by tag minus 1, so entry 0 belongs to tag 1; tags 12 and 13 have no constant and
        /// map to &lt;ILLEGAL-TAG&gt;.
        /// </summary>
        static string[] streamTagStrings =
        {
            "STREAM_TAG_TABLE",
            "STREAM_TAG_ROW",
            "STREAM_TAG_UNKNOWN",
            "STREAM_TAG_TODAY",
            "STREAM_TAG_2BYTELEN",
            "STREAM_TAG_0FLD",
            "STREAM_TAG_ERROR",
            "STREAM_TAG_NORMAL",
            "STREAM_TAG_DELETE",
            "STREAM_TAG_VRSN_ERR",
            "STREAM_TAG_RETNOCHNG",
            "<ILLEGAL-TAG>",
            "<ILLEGAL-TAG>",
            "STREAM_TAG_EMPTY_TAB",
            "STREAM_TAG_4BYTELEN",
            "STREAM_TAG_EXTENT",
            "STREAM_TAG_BIMAGE"
        };

        /// <summary>
        /// Example: TagString(5) reads index 4 and returns STREAM_TAG_2BYTELEN. Zero, -1 (end of
        /// stream) and anything above the array's 17 entries return &lt;ILLEGAL-TAG&gt;.
        /// </summary>
        public static String TagString(int tag)
        {
            if (tag > 0 && tag <= streamTagStrings.Length)
            {
                return streamTagStrings[tag - 1];
            }
            return "<ILLEGAL-TAG>";
        }
    }
}
