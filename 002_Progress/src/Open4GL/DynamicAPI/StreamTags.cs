namespace Progress.Open4GL.DynamicAPI
{

	/// <summary>  StreamTags,
    /// The result of any command comes back as a stream.  This stream contains
    /// extra information regarding the structure and other information regarding
    /// the data being returned.  The following tags have been defined (and re-defined)
    /// at different points in time.  The versions on either end may not match up.
 	/// </summary>
    public class StreamTags
    {
        /// <summary>
        /// These mirror Tag, with RECORD standing for Tag's ROW. They are mutable static fields
        /// rather than constants, so they cannot serve as switch labels. Tags 17 to 19 exist only
        /// in Tag.
        /// </summary>
        public StreamTags()
        {
        }
        //
        //  First byte of a header section of a stream represents a marker:
        public static int STREAM_TAG_TABLE = 1;
        public static int STREAM_TAG_RECORD = 2;
        public static int STREAM_TAG_UNKNOWN = 3;
        public static int STREAM_TAG_TODAY = 4;
        public static int STREAM_TAG_2BYTELEN = 5;
        public static int STREAM_TAG_0FLD = 6;
        public static int STREAM_TAG_ERROR = 7;
        public static int STREAM_TAG_NORMAL = 8;
        public static int STREAM_TAG_DELETE = 9;
        public static int STREAM_TAG_VRSN_ERR = 10;
        public static int STREAM_TAG_RETNOCHNG = 11;
        public static int STREAM_TAG_EMPTY_TAB = 14;
        public static int STREAM_TAG_4BYTELEN = 15;
        public static int STREAM_TAG_EXTENT = 16;
    }

}
