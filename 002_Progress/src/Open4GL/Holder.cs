using System;
namespace Progress.Open4GL
{
  /// <summary>
  /// Holder for ABL parameter values and function return values.
  /// </summary>
  public class Holder
  {
    /// <summary>
    /// Untyped storage shared by all typed holders; their getters cast it, so a mismatched type
    /// stored through Value makes them throw.
    /// </summary>
    private System.Object aValue;
    #region public methods
    /// <summary>
    /// Held value.
    /// </summary>
    public virtual System.Object Value
    {
      get
      {
        return aValue;
      }
      set { aValue = value; }
    }

    /// <summary>
    /// Default Constructor
    /// </summary>
    public Holder()
    {
      aValue = null;
    }
    /// <summary>
    /// Contructor. Wraps parameter data value in a Holder object.
    /// </summary>
    public Holder(System.Object o)
    {
      aValue = o;
    }
    /// <summary>
    /// Check to see if contained Value is (null).
    /// </summary>
    /// <returns>True or false.</returns>
    public bool IsNull
    {
      get
      {
        return aValue == null;
      }
    }
    #endregion
  } // class
} // namespace
