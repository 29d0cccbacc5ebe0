/*
 * Offers a Java-style message formatting entry point that turns a pattern and an argument array
 * into text through .NET composite formatting.
 */
namespace Progress.Java.Text
{
    using CultureInfo = System.Globalization.CultureInfo;

    public class MessageFormat
    {
        public MessageFormat(string pattern)
        {
        }

        public static string format(string pattern, object[] arguments)
        {
            // With null arguments the pattern is returned as is, so doubled quotes stay doubled
            // and braces are not parsed.
            if (arguments == null)
                return pattern;
            // For example, "it''s {0}" with {"x"} gives "it's x".
            return string.Format(pattern.Replace("''", "'"), arguments);    // '' is a quote in a Java pattern
        }

        public Progress.Java.Lang.StringBuffer format(object source, System.Text.StringBuilder result, Progress.Java.Text.FieldPosition ignore)
        {
            throw new System.Exception();
        }

        public Progress.Java.Lang.StringBuffer format(object[] source, System.Text.StringBuilder result, Progress.Java.Text.FieldPosition ignore)
        {
            throw new System.Exception();
        }

        public void setLocale(CultureInfo theLocale)
        {
            throw new System.Exception();
        }
    }
}
