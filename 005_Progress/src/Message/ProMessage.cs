/*
 * Looks up the format string for a BRMsg number and fills it with String.Format. A number missing
 * from the table throws KeyNotFoundException, and too few arguments for the placeholders throws
 * FormatException.
 */
using System;
using System.Collections.Generic;

namespace Progress.Message
{
    /// <summary>Gives the text of a BRMsg message, with its arguments filled in.</summary>
    public static class ProMessage
    {
        private static readonly Dictionary<long, string> _texts = new Dictionary<long, string>
        {
            { BRMsg.brMSG002, "Could not find assembly '{0}'." },
            { BRMsg.brMSG004, "The underlying type of the enumeration is not an integral type." },
            { BRMsg.brMSG051, "There is no buffer '{0}' among the children of this {1}." },
        };

        public static string GetMessage(long messageId, params object[] args)
        {
            return String.Format(_texts[messageId], args);
        }
    }
}
