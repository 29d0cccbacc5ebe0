using System;
namespace Progress.Open4GL
{
  /// <summary>
  /// Holder for ABL parameters with <c>Open4GL.ParameterTypes.INT64</c> data type.
  /// </summary>
  public class LongHolder : Holder
  {
    public virtual long LongValue
    {
      get
      {
        // Null reads as 0L, as in IntHolder; a boxed int (not long) in Value makes this unbox
        // throw InvalidCastException.
        return Value == null ? 0L : (long)Value;
      }
      set { Value = value; }
    }
    /// <summary>
    /// Default Constructor
    /// </summary>
    public LongHolder() { }
    /// <summary>
    /// Contructor. Wraps parameter data value in a Holder object.
    /// </summary>
    public LongHolder(long aValue)
    {
      Value = aValue;
    }
  } // class
} // namespace
