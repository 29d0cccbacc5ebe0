using System;
namespace Progress.Open4GL
{
  /// <summary>
  /// Holder for ABL parameters with <c>Open4GL.ParameterTypes.DATE</c> data type.
  /// </summary>
  public class DateHolder : Holder
  {
    /// <summary>
    /// Date value
    /// </summary>
    public virtual System.DateTime DateValue
    {
      get
      {
        // Unboxes the held object; a null or non-DateTime Value throws rather than yielding a
        // default date.
        return (System.DateTime)Value;
      }
      set { Value = value; }
    }
    /// <summary>
    /// Default Constructor
    /// </summary>
    public DateHolder() { }
    /// <summary>
    /// Contructor. Wraps parameter data value in a Holder object.
    /// </summary>
    public DateHolder(System.DateTime aValue)
    {
      Value = aValue;
    }
  } // class
} // namespace
