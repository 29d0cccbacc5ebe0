/*
 * Re-exposes each SchemaColumn member as an int constant, for places that need a plain int column
 * position, such as a case label or a getValue(int) argument.
 */
namespace Progress.Open4GL.DynamicAPI
{
    /// <summary>
    /// Column numbers of the field meta data schema, as ints.
    /// </summary>
    public class ProDataSetSchema
    {
        /// <summary>
        /// Values follow the enum: COL_DT_TYPE is 1 and COL_HELP_STR is 11. Renumbering
        /// SchemaColumn changes these values.
        /// </summary>
        public const int COL_DT_TYPE = (int)SchemaColumn.Type;
        public const int COL_DIMS = (int)SchemaColumn.Extent;
        public const int COL_NAME = (int)SchemaColumn.Name;
        public const int COL_POSITION = (int)SchemaColumn.Position;
        public const int COL_USER_ORDER = (int)SchemaColumn.UserOrder;
        public const int COL_FLAG = (int)SchemaColumn.Flag;
        public const int COL_INITIAL_VALUE = (int)SchemaColumn.InitialValue;
        public const int COL_CAPTION = (int)SchemaColumn.Caption;
        public const int COL_XMLMAPPING = (int)SchemaColumn.XMLMapping;
        public const int COL_EXTENDED_PROPS = (int)SchemaColumn.ExtendedProperties;
        public const int COL_HELP_STR = (int)SchemaColumn.HelpStr;
    }
}
