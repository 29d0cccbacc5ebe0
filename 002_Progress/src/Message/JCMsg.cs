/*
 * Declares the jcMSG message ids as string constants, and each constant's value is its own name.
 * Callers can write JCMsg.jcMSG195 instead of a bare literal, and the exception still carries the
 * readable id. The numbering has gaps, so only the ids declared here exist as constants. The jcMsg
 * interface declares no members and serves only as a named type.
 */
namespace Progress.Message;

/// <summary>
/// The jcMSG message ids as the callers pass them (string ids). Each id names its
/// promsgs number in jcMsg_Fields, where an exception's text is looked up.
/// </summary>
public static class JCMsg
{
    /// <summary>
    /// These are const fields, so C# copies each value into every caller when it compiles. Changing
    /// a value changes the id a caller sends only after that caller is rebuilt. Renaming only the
    /// constant leaves the id that is sent unchanged.
    /// </summary>
    public const string jcMSG002 = "jcMSG002";
    public const string jcMSG003 = "jcMSG003";
    public const string jcMSG005 = "jcMSG005";
    public const string jcMSG007 = "jcMSG007";
    public const string jcMSG008 = "jcMSG008";
    public const string jcMSG009 = "jcMSG009";
    public const string jcMSG010 = "jcMSG010";
    public const string jcMSG011 = "jcMSG011";
    public const string jcMSG013 = "jcMSG013";
    public const string jcMSG014 = "jcMSG014";
    public const string jcMSG016 = "jcMSG016";
    public const string jcMSG017 = "jcMSG017";
    public const string jcMSG018 = "jcMSG018";
    public const string jcMSG019 = "jcMSG019";
    public const string jcMSG020 = "jcMSG020";
    public const string jcMSG038 = "jcMSG038";
    public const string jcMSG044 = "jcMSG044";
    public const string jcMSG045 = "jcMSG045";
    public const string jcMSG046 = "jcMSG046";
    public const string jcMSG047 = "jcMSG047";
    public const string jcMSG049 = "jcMSG049";
    public const string jcMSG072 = "jcMSG072";
    public const string jcMSG073 = "jcMSG073";
    public const string jcMSG075 = "jcMSG075";
    public const string jcMSG076 = "jcMSG076";
    public const string jcMSG095 = "jcMSG095";
    public const string jcMSG096 = "jcMSG096";
    public const string jcMSG099 = "jcMSG099";
    public const string jcMSG102 = "jcMSG102";
    public const string jcMSG136 = "jcMSG136";
    public const string jcMSG137 = "jcMSG137";
    public const string jcMSG138 = "jcMSG138";
    public const string jcMSG139 = "jcMSG139";
    public const string jcMSG140 = "jcMSG140";
    public const string jcMSG141 = "jcMSG141";
    public const string jcMSG142 = "jcMSG142";
    /// <summary>
    /// Ids from jcMSG158 to jcMSG172 run without gaps. Any id added between them must follow the
    /// same pattern, with the value equal to the name.
    /// </summary>
    public const string jcMSG158 = "jcMSG158";
    public const string jcMSG159 = "jcMSG159";
    public const string jcMSG160 = "jcMSG160";
    public const string jcMSG161 = "jcMSG161";
    public const string jcMSG162 = "jcMSG162";
    public const string jcMSG163 = "jcMSG163";
    public const string jcMSG164 = "jcMSG164";
    public const string jcMSG165 = "jcMSG165";
    public const string jcMSG166 = "jcMSG166";
    public const string jcMSG167 = "jcMSG167";
    public const string jcMSG168 = "jcMSG168";
    public const string jcMSG169 = "jcMSG169";
    public const string jcMSG170 = "jcMSG170";
    public const string jcMSG171 = "jcMSG171";
    public const string jcMSG172 = "jcMSG172";
    public const string jcMSG184 = "jcMSG184";
    public const string jcMSG193 = "jcMSG193";
    /// <summary>
    /// DataSetMetaData.validate raises this id with five arguments: the parameter number, the
    /// procedure name, the name of the property compared, and then the expected and actual values
    /// as strings.
    /// </summary>
    public const string jcMSG195 = "jcMSG195";
    public const string jcMSG196 = "jcMSG196";
    public const string jcMSG197 = "jcMSG197";
}

/// <summary>Java constant interface of the jcMSG messages; the numbers are in jcMsg_Fields.</summary>
public interface jcMsg
{
}
