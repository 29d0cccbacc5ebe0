/*
 * Exposes three public static int fields, each set to zero, and has no behaviour.
 */
namespace Progress.Java.Util
{

    public class Calendar
    {
        public Calendar()
        {
        }

        public static int ZONE_OFFSET = 0;

        public static int DST_OFFSET = 0;

        public static int DAY_OF_MONTH = 0;
    }
}
