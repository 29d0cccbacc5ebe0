using System;
namespace Progress.Open4GL
{
  /// <summary>
  /// Holder for ABL parameters with <c>Open4GL.ParameterTypes.BOOLEAN</c> data type.
  /// </summary>
  public class BooleanHolder : Holder
  {
    /// <summary>
    /// The boolean value.
    /// </summary>
    public virtual bool BooleanValue
    {
      get
      {
        // Unboxes the held object; a null Value or one that is not a boxed bool throws here,
        // unlike IntHolder, which returns 0.
        return (Boolean)Value;
      }
      set { Value = value; }
    }
    /// <summary>
    /// Default Contructor:
    /// </summary>
    public BooleanHolder() { }
    /// <summary>
    /// Contructor: Wraps parameter data value in a Holder object.
    /// </summary>
    public BooleanHolder(bool aValue)
    {
      Value = aValue;
    }
  } // class
} // namespace
