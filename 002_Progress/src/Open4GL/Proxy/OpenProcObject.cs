using System;
using Progress.Open4GL;
using Progress.Open4GL.DynamicAPI;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.Proxy
{
	/// <summary>
	/// This class represents an AppServer procedure handle and the Open4GL procedure.
	/// A procedure handle is essentially a state managed instance of an AppServer procedure.
	/// In the case of a procedure wrapped as a Dynamic AppServer object it also represents
	/// an instance of an object.
	/// </summary>
	public class OpenProcObject : Procedure
	{
    /// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="appObj">AppObject instance</param>
	/// <param name="procName">Name of the new Open4GL procedure object.</param>
	/// <param name="paramArray">Object passed to the AppServer stored procedure. In the Progress stored procedure this will appear as an INPUT pararmeter of type JAVA</param>
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
	  public OpenProcObject(ProObject appObj,
					   String procName,
					   ParamArray paramArray) : base(appObj)
	  {
      // The persistent procedure runs during construction. A MetaSchema selects the overload that
      // sends schema information.
      if (paramArray.MetaSchema == null)
          PersistProcObj = this.RunPersistentProcedure(procName, paramArray.ParamSet);
      else
          PersistProcObj = this.RunPersistentProcedure(procName, paramArray.ParamSet, paramArray.MetaSchema);
	  }

    /// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="appObj">AppObject instance</param>
	/// <param name="procName">Name of the new Open4GL procedure object.</param>
	/// <param name="stateModel">State model of the procedure</param>
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
	  public OpenProcObject(ProObject appObj,
					   String procName,
					   int stateModel) : base(appObj)
	  {
          // stateModel is passed through unchecked. The creating code uses 11 for singleton and 9
          // for single run.
          PersistProcObj = this.RunPersistentProcedure(procName, stateModel);
	  }

    /// <summary>
    /// Run an Open4GL procedure.
    /// </summary>
    /// <param name="procName">Name of the AppServer stored procedure OR Progress.Open4GL.dll file</param>
    /// <param name="paramArray">Object passed to the AppServer stored procedure. In the Progress stored procedure this will appear as an INPUT pararmeter of type JAVA</param>
    /// <exception cref="Open4GLException">May throw an Open4GLException if procedure includes OUTPUT PARAMETERS or PARAMETER BUFFERS</exception>
    public void RunProc(String procName, ParamArray paramArray)
    {
        RqContext rqCtx = null;

        if (!isSessionAvailable())
            throw new Open4GLException(NotAvailable, null);

        if (paramArray.MetaSchema == null)
            rqCtx = this.runProcedure(procName, paramArray.ParamSet);
        else
            rqCtx = this.runProcedure(procName, paramArray.ParamSet, paramArray.MetaSchema);
        // Released before the fill-error check, so the context is freed even when that check
        // throws.
        if (rqCtx != null)
            rqCtx._release();
        // Output data sets may be partly filled. The errors are raised only after the call has
        // completed.
        if (paramArray.ParamSet.DataSetFillErrors > 0)
            throw new Open4GLException(38L /*DATASET_FILL_ERRORS*/,
                         new System.Object[] { paramArray.ParamSet.DataSetFillErrorString });
    }

	}
}
