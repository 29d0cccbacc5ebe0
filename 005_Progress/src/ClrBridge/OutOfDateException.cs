using System;
using System.Reflection;

namespace Progress.ClrBridge
{
    /// <summary>A hybrid's proxy type no longer fits the value the ABL class gives a field.</summary>
    public class OutOfDateException : Exception
    {
        public OutOfDateException(IAblProxy hybrid, FieldInfo field, object value)
            : base(String.Format("The proxy type {0} is out of date: field {1} of type {2} cannot hold a {3}.",
                                 hybrid.GetType().FullName, field.Name, field.FieldType.FullName, value.GetType().FullName))
        {
        }
    }
}
