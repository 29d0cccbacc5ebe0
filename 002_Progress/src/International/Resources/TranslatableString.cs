/*
 * Holds a message string together with its description, maximum length, error number and
 * translatable flag. getString doubles the single quotes in the pattern and passes it with the
 * arguments to MessageFormat.format. ToString renders the object as constructor-call text: it
 * escapes backslashes and double quotes, then turns newlines inside the text into string
 * concatenation with NEWLINE. Every constructor runs InitBlock, which sets the shared static
 * NEWLINE before any helper reads it.
 */
namespace Progress.International.Resources
{
    using StringBuilder = System.Text.StringBuilder;
    using MessageFormat = Progress.Java.Text.MessageFormat;

    public class TranslatableString
    {
        /// <summary>
        /// Shared by all instances. processEscapeCharacters and manyToOne read its length, so a
        /// constructor must have run before ToString is called.
        /// </summary>
        internal static string NEWLINE;

        internal string tranString;
        internal string description;
        internal double maxLength;
        internal string errNumber;
        internal bool translatable;

        private void InitBlock()
        {
            NEWLINE = "\n";
        }

        public virtual string String
        {
            get
            {
                return tranString;
            }
            set
            {
                tranString = value;
            }
        }

        public virtual string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        public virtual double MaxLength
        {
            get
            {
                return maxLength;
            }
            set
            {
                maxLength = value;
            }
        }

        public virtual string ErrNumber
        {
            get
            {
                return errNumber;
            }
            set
            {
                errNumber = value;
            }
        }

        public virtual bool Translatable
        {
            get
            {
                return translatable;
            }
            set
            {
                translatable = value;
            }
        }

        /// <summary>
        /// Delegates with an empty error number. InitBlock also runs inside the delegated
        /// constructor.
        /// </summary>
        public TranslatableString(string theString, string theDescription, double theLength, bool translate)
            : this(theString, theDescription, theLength, "", translate)
        {
            InitBlock();
        }

        public TranslatableString(string theString, string theDescription, double theLength, string theErrNumber, bool translate)
        {
            InitBlock();
            tranString = theString;
            description = theDescription;
            maxLength = theLength;
            errNumber = theErrNumber;
            translatable = translate;
        }

        public virtual string getString(object[] args)
        {
            string pattern = tranString;
            int quotePos;

            // Only arguments whose runtime type full name equals java.lang.String have their
            // quotes doubled. The doubled string replaces the element in the caller's own array.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].GetType().FullName.Equals("java.lang.String"))
                {
                    quotePos = ((string)args[i]).IndexOf('\'');
                    if (quotePos > -1)
                        args[i] = formatSingleQuotes((string)args[i], quotePos);
                }
            }

            // formatSingleQuotes needs the position of the first quote, and from there it doubles
            // that quote and every later one.
            quotePos = pattern.IndexOf('\'');
            if (quotePos > -1)
                pattern = formatSingleQuotes(pattern, quotePos);

            return MessageFormat.format(pattern, args);
        }

        // Doubles every single quote in source, starting with the one at loc.
        public static string formatSingleQuotes(string source, int loc)
        {
            StringBuilder result = new StringBuilder(source);
            int resultOffset = 0;
            int sourceOffset = 0;

            // The first insertion happens before any search, so loc must already point at a quote.
            // A loc of -1 would make Insert throw.
            do
            {
                result.Insert(loc + resultOffset, '\'');
                // resultOffset is how far result has shifted from source, and sourceOffset is
                // where the next search starts. For a'b'c with loc 1, the quote is inserted at 1,
                // resultOffset becomes 3 and sourceOffset 2. Searching b'c gives 1, so the next
                // insert is at 4, giving a''b''c.
                resultOffset = resultOffset + loc + 2;
                sourceOffset = sourceOffset + loc + 1;
                loc = source.Substring(sourceOffset).IndexOf('\'');
            } while (loc > -1);

            return result.ToString();
        }

        public override string ToString()
        {
            // Backslashes are escaped before double quotes. In the other order, the backslashes
            // just added for quotes would be doubled again.
            string str = escapeSpecialCharacters(tranString);
            string desc = escapeSpecialCharacters(description);
            str = manyToOne(str);
            desc = manyToOne(desc);
            return "TranslatableString(\"" + str + "\", \"" + desc + "\", " + maxLength + ", \"" + errNumber + "\", " + translatable.ToString() + ")";
        }

        private string escapeSpecialCharacters(string oldString)
        {
            string result = processEscapeCharacters(oldString, '\\');
            result = processEscapeCharacters(result, '"');
            return result;
        }

        private string processEscapeCharacters(string oldString, int special)
        {
            // A null string, such as a null description, throws here at ToCharArray.
            string result = new string(oldString.ToCharArray());
            int pos = 0;
            int newlineLength = NEWLINE.Length;

            while (pos <= result.Length && (pos = result.IndexOf((char)special, pos)) != -1)
            {
                int end = pos + newlineLength;
                // An occurrence where a NEWLINE match starts is left without a backslash.
                if (!(end <= result.Length && result.Substring(pos, end - pos).Equals(NEWLINE)))
                {
                    StringBuilder buffer = new StringBuilder(result);
                    buffer.Insert(pos, "\\");
                    result = buffer.ToString();
                    // Moves past the inserted backslash and the escaped character so the same
                    // character is not found again. For a"b, the quote at 1 becomes a\"b and the
                    // search resumes at 3.
                    pos += 2;
                }
            }
            return result;
        }

        private string manyToOne(string oldString)
        {
            int newlineLength = NEWLINE.Length;
            int length = oldString.Length;
            string result = "";
            int start = 0;
            int pos;

            while (true)
            {
                pos = oldString.IndexOf(NEWLINE, start);
                if (pos == -1)
                {
                    result += oldString.Substring(start);
                    break;
                }
                // Only a newline that is followed by more text becomes a break in the quoted
                // literal, and a newline at the very end is dropped. For ab\ncd\n the result is
                // ab" + NEWLINE + "cd.
                if (pos + newlineLength < length)
                {
                    result = result + oldString.Substring(start, pos - start) + "\" + NEWLINE + \"";
                    start = pos + newlineLength;
                }
                else
                {
                    result += oldString.Substring(start, pos - start);
                    break;
                }
            }
            return result;
        }
    }
}
