/*
 * Gives derived field converters a table of conversion functions sized to the ConvertibleDItem
 * enum, plus protected helpers that turn a boxed ABL value into a boxed .NET value and can be
 * stored in _conversions.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Progress.ClrBridge
{
    /// <summary>
    /// Base of the field converters: _conversions holds, for each kind of ABL value
    /// (indexed by PCVersion2.DList.ConvertibleDItem), the conversion to the field's .NET type.
    /// </summary>
    public class BrgConverter
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>
        /// Slots start null; a kind whose slot is never set has no conversion.
        /// </summary>
        protected Func<object, object>[] _conversions =
            new Func<object, object>[Enum.GetNames(typeof(PCVersion2.DList.ConvertibleDItem)).Length];

        /// <summary>
        /// Convert with the invariant culture parses strings with '.' as the decimal point whatever
        /// the thread culture, and throws OverflowException for out-of-range values, such as 300
        /// passed to ToSByte.
        /// </summary>
        protected object ToSByte(object value) { return Convert.ToSByte(value, Invariant); }
        protected object ToByte(object value) { return Convert.ToByte(value, Invariant); }
        protected object ToInt16(object value) { return Convert.ToInt16(value, Invariant); }
        protected object ToUInt16(object value) { return Convert.ToUInt16(value, Invariant); }
        protected object ToInt32(object value) { return Convert.ToInt32(value, Invariant); }
        protected object ToUInt32(object value) { return Convert.ToUInt32(value, Invariant); }
        protected object ToInt64(object value) { return Convert.ToInt64(value, Invariant); }
        protected object ToUInt64(object value) { return Convert.ToUInt64(value, Invariant); }
        protected object ToDecimal(object value) { return Convert.ToDecimal(value, Invariant); }
        protected object ToSingle(object value) { return Convert.ToSingle(value, Invariant); }
        protected object ToDouble(object value) { return Convert.ToDouble(value, Invariant); }
        protected object ToString(object value) { return Convert.ToString(value, Invariant); }
        /// <summary>
        /// No conversion is done here: anything but a byte[] throws InvalidCastException.
        /// </summary>
        protected object ToByteArray(object value) { return (byte[])value; }
        protected object ToProHandle(object value) { return new ProHandle(Convert.ToUInt64(value, Invariant)); }

        protected object ToDateTime(object value)
        {
            // Takes the offset's clock time and drops the offset itself.
            if (value is DateTimeOffset)
                return ((DateTimeOffset)value).DateTime;
            return Convert.ToDateTime(value, Invariant);
        }

        /// <summary>A CLR GC handle from the ABL runtime stands for the object it holds.</summary>
        protected object ToObject(object value)
        {
            // A long is read as a GCHandle's IntPtr and replaced by the object the handle holds.
            if (value is long)
                return GCHandle.FromIntPtr(new IntPtr((long)value)).Target;
            return value;
        }
    }
}
