using System;
namespace Progress.Open4GL
{
  /// <summary>
  /// Holder for ABL parameters with <c>Open4GL.ParameterTypes.DECIMAL</c> data type.
  /// </summary>
  public class DecimalHolder : Holder
  {
    /// <summary>
    /// Decimal value 
    /// </summary>
    public virtual decimal DecimalValue
    {
      get
      {
        return (decimal)Value;
      }
      set { Value = value; }
    }
    /// <summary>
    /// Default Constructor
    /// </summary>
    public DecimalHolder() { }
    /// <summary>
    /// Contructor. Wraps parameter data value in a Holder object.
    /// </summary>
    public DecimalHolder(decimal aValue)
    {
      Value = aValue;
    }
    /// <summary>
    /// Contructor. Wraps parameter data value in a Holder object.
    /// </summary>
    public DecimalHolder(double aValue)
    {
      // The double is converted to decimal on entry so the getter's decimal unbox succeeds; NaN or
      // infinite input throws OverflowException here.
      Value = (decimal)aValue;
    }
  } // class
} // namespace
