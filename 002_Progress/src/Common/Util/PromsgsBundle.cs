/*
 * Looks up the fixed text of an Open Client message number and returns null when the number has no
 * entry. The table is static and built once for the type, so every instance shares it, and lookups
 * never change it. ExceptionMessageAdapter.format fills each place in a text from left to right,
 * and getMessage there appends the number in parentheses.
 */
namespace Progress.Common.Util
{
    using System.Collections.Generic;
    using IProMessage = Progress.Common.Message.IProMessage;

    /// <summary>
    /// The Open Client's promsgs texts, by message number (the numbers of
    /// Progress.Message.jcMsg_Fields). %s places take the message arguments in order.
    /// </summary>
    public class PromsgsBundle : IProMessage
    {
        /// <summary>
        /// Keys are long message numbers, and the int literals widen to long. A collection
        /// initializer calls Add for each pair, so a number listed twice would throw when the type
        /// is first used, and every later use of the type would then fail; keep each number once.
        /// The order in the list does not matter. The number of places should match what callers
        /// pass, because format fills a missing argument with an empty string and drops extra ones.
        /// For example, 7219 with arguments Qty and 3 gives "Field Qty has 3 elements: array index
        /// is out of range."
        /// </summary>
        private static readonly Dictionary<long, string> m_texts = new Dictionary<long, string>
        {
            { 7128, "The procedure was not run as a user-defined function, so it has no function return value." },
            { 7175, "Communication error on the AppServer connection: %s" },
            { 7176, "Open Client error:%s" },
            { 7177, "Cannot convert the 4GL %s value to %s." },
            { 7178, "The output result set is not open." },
            { 7180, "The result set is closed." },
            { 7181, "Column %s cannot be read: columns must be read in ascending order within a row." },
            { 7182, "Error reading the output result set." },
            { 7183, "Column number %s is out of range." },
            { 7184, "Field %s is not in the table." },
            { 7185, "The .NET type of the value does not fit the 4GL data type of the parameter." },
            { 7186, "Objects of type %s cannot be passed as a 4GL parameter." },
            { 7187, "An object of class %s cannot be converted to the 4GL data type %s." },
            { 7188, "Unsupported 4GL data type %s." },
            { 7189, "Unexpected data in the stream from the AppServer: %s" },
            { 7190, "More than one schema description was received for one parameter." },
            { 7191, "Data error: %s" },
            { 7192, "The error set returned by the AppServer has no rows." },
            { 7193, "The error set returned by the AppServer has more than one row." },
            { 7194, "Output parameters are not available until the procedure has run." },
            { 7195, "Parameter %s is not an OUTPUT or INPUT-OUTPUT parameter." },
            { 7196, "Invalid output data was received for a parameter." },
            { 7197, "Invalid output data was received for an array parameter." },
            { 7199, "More output data was received than there are output parameters." },
            { 7200, "Invalid parameter mode: it must be INPUT, OUTPUT or INPUT-OUTPUT." },
            { 7201, "Parameter %s could not be set." },
            { 7203, "Connect failure: %s" },
            { 7204, "The session's reference count is already zero." },
            { 7209, "Communication layer error: %s" },
            { 7211, "ERROR condition: %s" },
            { 7213, "Error reading the output parameters." },
            { 7215, "Field number is out of range for the table schema." },
            { 7217, "Field %s is an array field: give an array index of 1 or more." },
            { 7218, "Field %s: an array index must be 1 or more." },
            { 7219, "Field %s has %s elements: array index %s is out of range." },
            { 7220, "Field %s is not an array field: it has no index above 1." },
            { 7221, "Field %s is defined more than once in the table schema." },
            { 7222, "Field %s is not in the table." },
            { 7224, "The persistent procedure is no longer valid: it was deleted or its session is gone." },
            { 7227, "Error reading the list of procedures deleted by the AppServer: %s" },
            { 7235, "The output stream is closed." },
            { 7234, "The AppServer stopped the request while its input was being sent." },
            { 7236, "Unexpected end of data from the AppServer." },
            { 7237, "The input stream is closed." },
            { 7238, "The data type of an output parameter does not match its declared type." },
            { 7239, "Error reading data from the AppServer stream." },
            { 7241, "STOP condition: %s" },
            { 7242, "The AppServer procedure executed a QUIT statement." },
            { 7243, "The 4GL procedure raised an error without an error message." },
            { 7249, "Invalid state for %s: current state=%s" },
            { 7250, "Invalid output schema: %s" },
            { 7252, "Client requested STOP." },
            { 7253, "Server requested STOP." },
            { 7259, "The proxy was generated for a version of the Open Client that this runtime does not support." },
            { 7260, "The AppServer session is not available." },
            { 8408, "Invalid message format received from the AppServer." },
            { 8409, "Communication error with the AppServer broker: %s" },
            { 8510, "Invalid NameServer message version %s; expected version %s." },
            { 8555, "A %s message cannot be handled by a %s server." },
            { 8821, "Host %s is unknown or cannot be reached." },
            { 9274, "A field name must not be null." },
            { 9275, "A field extent must not be negative." },
            { 9276, "Invalid 4GL data type for a field." },
            { 9277, "A field with this name is already defined in the table schema." },
            { 9278, "No schema is available for a temp-table parameter." },
            { 9280, "The data type %s has no 4GL equivalent." },
            { 9312, "Column %s has no .NET data type." },
            { 9986, "An unexpected %s protocol error occured: %s" },
            { 9987, "The %s %s network functionality is not supported." },
            { 9988, "Invalid %s protocol configuration: %s" },
            { 9989, "Cannot find the support library for the %s protocol." },
            { 9990, "The %s protocol connection failed: %s" },
            { 9991, "%s server authentication failed: %s" },
            { 9992, "%s client authentication failed: %s" },
            { 9993, "The %s network protocol connection to %s timed out." },
            { 9994, "The %s connection to %s was aborted: %s" },
            { 9995, "The %s %s authenticaiton was rejected: %s" },
            { 9996, "A %s network protocol error occured: %s" },
            { 9997, "A %s option parameter failed: %s" },
            { 9998, "An AIA error was returned thru %s: %s" },
            { 9999, "%s proxy authentication failed: %s" },
            { 12017, "The 4GL data type %s cannot be used for a DataColumn." },
            { 12029, "Unsupported data type for a function return value." },
            { 12038, "Client ASK pings are not supported over the %s protocol." },
            { 12040, "Parameter %s of procedure %s does not match its schema: %s is %s, expected %s." },
            { 12041, "Parameter %s of procedure %s does not match its schema: column %s is %s, expected %s." },
            { 12042, "The extent of an array output parameter does not match its declared extent." },
        };

        /// <summary>
        /// Example: 7183 returns its text with one %s, and with argument 5 the adapter yields
        /// "Column number 5 is out of range. (7183)". An unknown number returns null. The adapter
        /// then uses its arguments joined by spaces, or "Message number" and the number when there
        /// are none, still followed by the number in parentheses.
        /// </summary>
        public virtual string getMessage(long messageId)
        {
            string text;
            return m_texts.TryGetValue(messageId, out text) ? text : null;
        }
    }
}
