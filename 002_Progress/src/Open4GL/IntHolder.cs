using System;
namespace Progress.Open4GL
{
  /// <summary>
  /// Holder for ABL parameters with <c>Open4GL.ParameterTypes.INTEGER</c> data type.
  /// </summary>
  public class IntHolder : Holder
  {
    public virtual int IntValue
    {
      get
      {
        // A null Value reads as 0, so an unset holder and one holding zero look the same here;
        // IsNull tells them apart.
        if (Value == null)
          return 0;
        return (int)Value;
      }
      set { Value = value; }
    }
    /// <summary>
    /// Default Constructor
    /// </summary>
    public IntHolder() { }
    /// <summary>
    /// Contructor. Wraps parameter data value in a Holder object.
    /// </summary>
    public IntHolder(int aValue)
    {
      Value = aValue;
    }
  } // class
} // namespace
