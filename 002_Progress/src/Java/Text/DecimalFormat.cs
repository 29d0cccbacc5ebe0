/*
 * Formats Int32 values as decimal digits, padded with leading zeros to the length of the pattern
 * passed to the constructor.
 */
namespace Progress.Java.Text
{

    public class DecimalFormat
    {
        private int numZeros = 0;

        public DecimalFormat()
        {
        }

        public DecimalFormat(string format)
        {
            numZeros = format.Length;
        }

        public string FormatLong(System.Int32 val)
        {
            // A pattern of 000 gives the spec D3, so 7 becomes 007. Without a pattern the spec is
            // plain D.
            string formatSpec = "D";
            if (numZeros != 0)
                formatSpec += numZeros.ToString();
            return val.ToString(formatSpec);
        }
    }
}
