namespace Progress.Message
{
    /// <summary>Numbers of the bridge's messages (texts in ProMessage).</summary>
    public struct BRMsg
    {
        public const long brMSG002 = 2;
        public const long brMSG004 = 4;
        public const long brMSG051 = 51;
    }
}
