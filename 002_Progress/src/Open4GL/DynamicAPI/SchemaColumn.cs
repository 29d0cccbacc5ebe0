namespace Progress.Open4GL.DynamicAPI
{
    /// <summary>
    /// Column positions of the field meta data rows of a table schema
    /// (FieldParamMetaSchema.metaDataV2).
    /// </summary>
    public enum SchemaColumn
    {
        Type = 1,
        Extent = 2,
        Name = 3,
        Position = 4,
        UserOrder = 5,
        Flag = 6,
        InitialValue = 7,
        Caption = 8,
        XMLMapping = 9,
        ExtendedProperties = 10,
        HelpStr = 11
    }
}
