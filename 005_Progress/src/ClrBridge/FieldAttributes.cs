using System;

namespace Progress.ClrBridge
{
    /* Set on the control fields of a hybrid's proxy type; HybridTypeManager
     * hands them to IClrToPro.GetField to fetch the field's value. */

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FieldIndexAttribute : Attribute
    {
        public FieldIndexAttribute(int index) { Index = index; }
        public int Index { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FieldDTypeAttribute : Attribute
    {
        public FieldDTypeAttribute(int dtype) { DType = dtype; }
        public int DType { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FieldDepthAttribute : Attribute
    {
        public FieldDepthAttribute(int depth) { Depth = depth; }
        public int Depth { get; private set; }
    }
}
