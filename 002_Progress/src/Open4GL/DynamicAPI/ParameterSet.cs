namespace Progress.Open4GL.DynamicAPI
{
    using System;
    using System.IO;
    using System.Data;
    using Progress.Open4GL;
    using Progress.Open4GL.Exceptions;
    using Progress.Open4GL.DynamicAPI;


    /// <summary>
    /// This class implements the handling of the runtime procedure output
    /// parameters and the return value from a function. It also handles
    /// the input parameter values in SET request records and provides
    /// methods to set the parameters, and the function return value.
    /// </summary>
    public class ParameterSet
    {
        // These constants indicate the input/output mode of each
        // parameter in the ProcedureCallRequestRecord.

        public const int INPUT = 1;
        /// <summary>
        /// The three mode values are distinct bits 1, 2 and 4. Every setter rewrites a mode of 3 to
        /// INPUT_OUTPUT, and setParameter rejects everything else outside these three. So a stored
        /// Param.mode is only ever 1, 2 or 4.
        /// </summary>
        public const int OUTPUT = 2;
        public const int INPUT_OUTPUT = 4;

        /// <summary>
        /// These function-return settings are written only by setFunction and reset by cleanUp.
        /// setLongCharFunction changes funcDatatype and the function flag but leaves them as they
        /// were. They are internal, so other classes in the assembly can also set them directly.
        /// </summary>
        internal bool funcIsExtent = false;      // if true, function return is an array
        private int funcExtentValue = 0;        // only valid if funcIsExtent true
        internal UnknownType funcUnknownType = UnknownType.None;

        /// <summary>
        /// Slot n holds the parameter at 1-based position n + 1. A slot is null until a setter
        /// fills it, and cleanUp sets it back to null. The length is fixed by the constructor and
        /// never changes.
        /// </summary>
        private Param[] parameters;                 // an array of parameter objects
        /// <summary>
        /// Set at the start of setScalarValues and cleared by cleanUp. While it is true, the next
        /// setParameter call wipes the whole set before storing its value.
        /// </summary>
        private bool outputReady = false;           // if true, the output params can be retreived
        private bool hasDataTableField = false;     // if true, at least one of the params is a DataTable input and/or output
        private bool hasOutputDataTableField = false; // if true, at least one of the params is a DataTable output
        private bool hasInputDataTableField = false; // if true, at least one of the params is a DataTable input
        /// <summary>
        /// Output counters include INPUT_OUTPUT settings as well as OUTPUT ones. They count
        /// setParameter calls since the last cleanUp.
        /// </summary>
        private int numOutputTables = 0;            // number of output DataTables
        private int numTables = 0;                  // number of DataTables
        private bool hasDataSetField = false;       // if true, at least one of the params is a DataSet input and/or output
        private bool hasOutputDataSetField = false; // if true, at least one of the params is a DataSet output
        private bool hasInputDataSetField = false; // if true, at least one of the params is a DataSet input
        private int numOutputDataSets = 0;          // number of output DataSets
        private int numDataSets = 0;                // number of DataSets
        private bool function = false;              // if true, function return value is present
        private int funcDatatype = 0;               // the datatype of the function return
        private object functionValue = null;        // the function return value
        private object procedureValue = null;       // the procedure return value
        /// <summary>
        /// Zeroed only by the constructor. Only IncrementDataSetFillErrors changes it, and cleanUp
        /// leaves it and the error string untouched.
        /// </summary>
        private int numDataSetFillErrors = 0;
        private string strDataSetFillError = "";
        private bool readHdr = false;

        internal int i;

        /// <summary>
        /// Number of DataTable or dynamic DataTable settings with OUTPUT or INPUT_OUTPUT mode since
        /// the last cleanUp.
        /// </summary>
        internal int NumOutputTables
        {
            get
            {
                return numOutputTables;
            }
        }

        /// <summary>
        /// Number of DataTable or dynamic DataTable settings in any mode since the last cleanUp.
        /// </summary>
        internal int NumTables
        {
            get
            {
                return numTables;
            }
        }

        internal bool ReadHdr
        {
            get { return readHdr; }
            set { readHdr = value; }
        }

        /// <summary>
        /// numParams fixes the number of positions for the life of the object. A negative count
        /// makes the array allocation throw OverflowException. Zero is allowed: allSet is then true
        /// at once, and setScalarValues reads no parameters. The explicit resets give the same
        /// state that cleanUp produces.
        /// </summary>
        public ParameterSet(int numParams)
        {
            function = false;
            outputReady = false;
            hasDataTableField = false;
            hasOutputDataTableField = false;
            hasInputDataTableField = false;
            numOutputTables = 0;
            numTables = 0;
            hasDataSetField = false;
            hasOutputDataSetField = false;
            hasInputDataSetField = false;
            numOutputDataSets = 0;
            numDataSets = 0;
            numDataSetFillErrors = 0;
            strDataSetFillError = "";
            readHdr = false;
            parameters = new Param[numParams];
        }

        /// <summary>
        /// This is the capacity fixed at construction, not the number of positions that have been
        /// set. Unset slots are counted too.
        /// </summary>
        public int NumParams
        {
            get
            {
                return parameters.Length;
            }
        }

        /// <summary>
        /// Throws Open4GLError 1 unless a setXxxFunction call has marked a function return. cleanUp
        /// clears that mark, so after the first setParameter on a finished call this throws again
        /// until a function type is set anew. Before setScalarValues has run, the value is null.
        /// </summary>
        public object FunctionReturnValue
        {
            get
            {
                if (!function)
                    throw new Open4GLError(1, null);
                else
                    return functionValue;
            }
        }

        /// <summary>
        /// Null until setScalarValues reads the procedure's return value, and null again after
        /// cleanUp.
        /// </summary>
        public object ProcedureReturnValue
        {
            get
            {
                return procedureValue;
            }
        }

        public int DataSetFillErrors
        {
            get
            {
                return numDataSetFillErrors;
            }
        }

        /// <summary>
        /// Free-form text kept next to the error count. Nothing in this class reads it or resets it
        /// after construction.
        /// </summary>
        public string DataSetFillErrorString
        {
            get
            {
                return strDataSetFillError;
            }
            set { strDataSetFillError = value; }
        }

        /// <summary>
        /// Public so that code outside this class can count fill errors against this set.
        /// DataSetFillErrors reports the running total.
        /// </summary>
        public void IncrementDataSetFillErrors()
        {
            numDataSetFillErrors++;
        }

        internal bool isFunction()
        {
            return (function);
        }


        /// <summary>
        /// Maps a stored mode to its name for messages. Any other value, including 3 and 0, gives
        /// an empty string rather than an exception.
        /// </summary>
        internal static String inOutString(int inOut)
        {
            switch (inOut)
            {
                case INPUT:
                    return "INPUT";
                case OUTPUT:
                    return "OUTPUT";
                case INPUT_OUTPUT:
                    return "INPUT_OUTPUT";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Set the parameter at the position indicated to a boolean value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="b">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setBooleanParameter(int position, bool b, int m)
        {
            // Mode 3 is rewritten to INPUT_OUTPUT, as in every setter. The innermost setParameter
            // repeats this, so the stored mode is the same either way. Setters that take a typed
            // value go through the overload with no holder, which records UnknownType.None.
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, Convert.ToBoolean(b), m, Parameter.BOOLEAN, false, 0, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a boolean value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setBooleanParameter(int position, object o, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            // Object overloads without a holder flag pass hasHolder true, so the parameter is
            // recorded as UnknownType.HolderClass.
            setParameter(position, o, m, Parameter.BOOLEAN, false, 0, true, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a boolean value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setBooleanParameter(int position, object o, int m, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            // hasHolder true records UnknownType.HolderClass, and false records UnknownType.None.
            setParameter(position, o, m, Parameter.BOOLEAN, false, 0, hasHolder, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a boolean value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setBooleanParameter(int position, object o, int m, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            // The UnknownType given is stored unchanged. This is the only form that can record a
            // holder kind other than HolderClass or None.
            setParameter(position, o, m, Parameter.BOOLEAN, false, 0, unknown, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a boolean value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="b">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setBooleanArrayParameter(int position, bool[] b, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            // Array setters store isExtent true and extentValue exactly as given. Nothing here
            // compares extentValue with the length of the array passed in. During setScalarValues,
            // extentValue sizes the metadata used to read the array back.
            setParameter(position, b, m, Parameter.BOOLEAN, true, extentValue, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a boolean value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setBooleanArrayParameter(int position, object o, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.BOOLEAN, true, extentValue, true, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a boolean value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setBooleanArrayParameter(int position, object o, int m, int extentValue, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.BOOLEAN, true, extentValue, hasHolder, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a boolean value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setBooleanArrayParameter(int position, object o, int m, int extentValue, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.BOOLEAN, true, extentValue, unknown, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to an integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="n">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setIntegerParameter(int position, int n, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            // Same pattern as the boolean setters: a typed int records no holder, and the object
            // overloads below record a holder unless told otherwise.
            setParameter(position, n, m, Parameter.INTEGER, false, 0, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to an integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setIntegerParameter(int position, object o, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.INTEGER, false, 0, true, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to an integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setIntegerParameter(int position, object o, int m, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.INTEGER, false, 0, hasHolder, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to an integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setIntegerParameter(int position, object o, int m, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.INTEGER, false, 0, unknown, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to an integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setIntegerArrayParameter(int position, object o, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.INTEGER, true, extentValue, true, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to an integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setIntegerArrayParameter(int position, object o, int m, int extentValue, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.INTEGER, true, extentValue, hasHolder, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to an integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="n">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setIntegerArrayParameter(int position, int[] n, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, n, m, Parameter.INTEGER, true, extentValue, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to an integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setIntegerArrayParameter(int position, object o, int m, int extentValue, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.INTEGER, true, extentValue, unknown, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a long value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="l">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setLongParameter(int position, long l, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, l, m, 7, false, 0, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a long value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setLongParameter(int position, object o, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, 7, false, 0, true, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a long value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setLongParameter(int position, object o, int m, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, 7, false, 0, hasHolder, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a long value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setLongParameter(int position, object o, int m, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, 7, false, 0, unknown, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a long value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="l">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setLongArrayParameter(int position, long[] l, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, l, m, 7, true, extentValue, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a long value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setLongArrayParameter(int position, object o, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, 7, true, extentValue, true, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a long value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setLongArrayParameter(int position, object o, int m, int extentValue, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, 7, true, extentValue, hasHolder, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a long value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setLongArrayParameter(int position, object o, int m, int extentValue, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, 7, true, extentValue, unknown, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a 64-bit integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="l">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setInt64Parameter(int position, long l, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, l, m, Parameter.INT64, false, 0, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a 64-bit integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setInt64Parameter(int position, object o, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.INT64, false, 0, true, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a 64-bit integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setInt64Parameter(int position, object o, int m, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.INT64, false, 0, hasHolder, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a 64-bit integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setInt64Parameter(int position, object o, int m, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.INT64, false, 0, unknown, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a 64-bit integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="l">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setInt64ArrayParameter(int position, long[] l, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, l, m, Parameter.INT64, true, extentValue, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a 64-bit integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setInt64ArrayParameter(int position, object o, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.INT64, true, extentValue, true, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a 64-bit integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setInt64ArrayParameter(int position, object o, int m, int extentValue, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.INT64, true, extentValue, hasHolder, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a 64-bit integer value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setInt64ArrayParameter(int position, object o, int m, int extentValue, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.INT64, true, extentValue, unknown, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a decimal value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="d">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setDecimalParameter(int position, decimal d, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, d, m, Parameter.DECIMAL, false, 0, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a decimal value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setDecimalParameter(int position, object o, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DECIMAL, false, 0, true, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a decimal value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setDecimalParameter(int position, object o, int m, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DECIMAL, false, 0, hasHolder, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a decimal value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setDecimalParameter(int position, object o, int m, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DECIMAL, false, 0, unknown, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a decimal value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="d">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setDecimalArrayParameter(int position, decimal[] d, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, d, m, Parameter.DECIMAL, true, extentValue, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a decimal value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setDecimalArrayParameter(int position, object o, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DECIMAL, true, extentValue, true, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a decimal value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setDecimalArrayParameter(int position, object o, int m, int extentValue, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DECIMAL, true, extentValue, hasHolder, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a decimal value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setDecimalArrayParameter(int position, object o, int m, int extentValue, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DECIMAL, true, extentValue, unknown, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a string value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="s">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setStringParameter(int position, string s, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            // Only the typed string overload exists for CHARACTER, so a string parameter is always
            // recorded with UnknownType.None.
            setParameter(position, s, m, Parameter.CHARACTER, false, 0, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a string value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="s">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setStringArrayParameter(int position, string[] s, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, s, m, Parameter.CHARACTER, true, extentValue, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a DateTime value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="d">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setDateParameter(int position, DateTime d, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, d, m, Parameter.DATE, false, 0, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a DateTime value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setDateParameter(int position, object o, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATE, false, 0, true, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a DateTime value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setDateParameter(int position, object o, int m, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATE, false, 0, hasHolder, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a DateTime value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setDateParameter(int position, object o, int m, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATE, false, 0, unknown, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a DateTime value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="d">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setDateArrayParameter(int position, DateTime[] d, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, d, m, Parameter.DATE, true, extentValue, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a DateTime value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setDateArrayParameter(int position, object o, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATE, true, extentValue, true, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a DateTime value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setDateArrayParameter(int position, object o, int m, int extentValue, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATE, true, extentValue, hasHolder, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a DateTime value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setDateArrayParameter(int position, object o, int m, int extentValue, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATE, true, extentValue, unknown, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a byte[] (RAW) value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="b">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setByteParameter(int position, byte[] b, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            // A single byte[] is a scalar RAW value (isExtent false). Only the byte[][] form below
            // is stored as an array.
            setParameter(position, b, m, Parameter.RAW, false, 0, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a byte[][] (RAW[]) value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="b">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setByteArrayParameter(int position, byte[][] b, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, b, m, Parameter.RAW, true, extentValue, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a Rowid value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="r">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setRowidParameter(int position, Rowid r, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, r, m, Parameter.ROWID, false, 0, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a Rowid value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="r">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setRowidArrayParameter(int position, Rowid[] r, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, r, m, Parameter.ROWID, true, extentValue, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a Memptr value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="p">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setMemptrParameter(int position, Memptr p, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, p, m, Parameter.MEMPTR, false, 0, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a Memptr value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="p">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setMemptrArrayParameter(int position, Memptr[] p, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, p, m, Parameter.MEMPTR, true, extentValue, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a Handle value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="h">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setHandleParameter(int position, Handle h, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, h, m, Parameter.HANDLE, false, 0, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a Handle value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="h">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setHandleArrayParameter(int position, Handle[] h, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, h, m, Parameter.HANDLE, true, extentValue, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a COMHandle value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="h">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setCOMHandleParameter(int position, COMHandle h, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, h, m, Parameter.COM_HANDLE, false, 0, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a COMHandle value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="h">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setCOMHandleArrayParameter(int position, COMHandle[] h, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, h, m, Parameter.COM_HANDLE, true, extentValue, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a DataTable value
        /// doing no type or any other checking.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="r">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setDataTableParameter(int position, DataTable r, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            // DataTable setters also raise the table counters and flags in setParameter, once per
            // call. The stored value is the DataTable passed in. getOutputParameter later expects
            // an O4GLDataTable in the same slot.
            setParameter(position, r, m, Parameter.DATATABLE, false, 0, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a DataTable value
        /// doing no type or any other checking.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="r">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="strongTypeName">	the name of the strongly typed DataTable </param>
        public virtual void setDataTableParameter(int position, DataTable r, int m, String strongTypeName)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            // strongTypeName is stored as given and returned by getStrongTypeName. This class does
            // not interpret it.
            setParameter(position, r, m, Parameter.DATATABLE, false, 0, strongTypeName);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a dynamic DataTable value
        /// doing no type or any other checking.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="dt">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setDynDataTableParameter(int position, DataTable dt, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            // A dynamic DataTable counts toward the same table counters and flags as a static one.
            setParameter(position, dt, m, Parameter.DYNAMIC_DATATABLE, false, 0, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a DataSet value
        /// doing no type or any other checking.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="ds">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setDataSetParameter(int position, DataSet ds, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            // DataSet setters raise the DataSet counters and flags in setParameter, once per call.
            setParameter(position, ds, m, Parameter.DATASET, false, 0, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a DataSet value
        /// doing no type or any other checking.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="ds">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="strongTypeName">	the name of the strongly typed DataSet </param>
        public virtual void setDataSetParameter(int position, DataSet ds, int m, String strongTypeName)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, ds, m, Parameter.DATASET, false, 0, strongTypeName);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a dynamic DataSet value
        /// doing no type or any other checking.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="ds">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setDynDataSetParameter(int position, DataSet ds, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, ds, m, Parameter.DYNAMIC_DATASET, false, 0, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a DateTime value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setDateTimeParameter(int position, object o, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            // As with the other object overloads, no flag means the value is assumed to be in a
            // holder (UnknownType.HolderClass).
            setParameter(position, o, m, Parameter.DATETIME, false, 0, true, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a DateTime value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setDateTimeParameter(int position, object o, int m, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATETIME, false, 0, hasHolder, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a DateTime value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setDateTimeParameter(int position, object o, int m, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATETIME, false, 0, unknown, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a DateTime value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="d">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setDateTimeArrayParameter(int position, DateTime[] d, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, d, m, Parameter.DATETIME, true, extentValue, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a DateTime value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setDateTimeArrayParameter(int position, object o, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATETIME, true, extentValue, true, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a DateTime value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setDateTimeArrayParameter(int position, object o, int m, int extentValue, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATETIME, true, extentValue, hasHolder, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a DateTime value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setDateTimeArrayParameter(int position, object o, int m, int extentValue, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATETIME, true, extentValue, unknown, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a DateTimeTZ value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setDateTimeTZParameter(int position, object o, int m, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATETIME_TZ, false, 0, hasHolder, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a DateTimeTZ value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setDateTimeTZParameter(int position, object o, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATETIME_TZ, false, 0, true, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a DateTimeTZ value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setDateTimeTZParameter(int position, object o, int m, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATETIME_TZ, false, 0, unknown, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a DateTimeTZ value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="d">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setDateTimeTZArrayParameter(int position, DateTime[] d, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, d, m, Parameter.DATETIME_TZ, true, extentValue, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a DateTimeTZ value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setDateTimeTZArrayParameter(int position, object o, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATETIME_TZ, true, extentValue, true, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a DateTimeTZ value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="hasHolder">		whether parameter is in a holder </param>
        public virtual void setDateTimeTZArrayParameter(int position, object o, int m, int extentValue, bool hasHolder)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATETIME_TZ, true, extentValue, hasHolder, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a DateTimeTZ value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="o">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        /// <param name="unknown">		whether parameter is in a particular holder and if so, which one </param>
        public virtual void setDateTimeTZArrayParameter(int position, object o, int m, int extentValue, UnknownType unknown)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, o, m, Parameter.DATETIME_TZ, true, extentValue, unknown, null);
        }

        /// <summary>
        /// Set the parameter at the position indicated to a long character value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="s">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        public virtual void setLongCharParameter(int position, string s, int m)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, s, m, Parameter.LONGCHAR, false, 0, null);
        }

        /// <summary>
        /// Set the array parameter at the position indicated to a long character value
        /// doing no type or any other checking to ensure that the value
        /// and parameter are consistent.
        ///  </summary>
        /// <param name="position">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="s">			the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="extentValue">	the max extent value of the array </param>
        public virtual void setLongCharArrayParameter(int position, string[] s, int m, int extentValue)
        {
            if (m == 3) m = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
            setParameter(position, s, m, Parameter.LONGCHAR, true, extentValue, null);
        }

        /// <summary>
        /// Get the parameter value at the position indicated.
        /// 
        /// This method is used to obtain the value of an INPUT parameter.
        /// Output parameters can only be accessed after a ProcedureCall and getOutputParameters has been completed.
        /// Value will be null if the parameter is a DataTable or DataSet.
        ///  </summary>
        /// <param name="p">		the parameter's position in the ProcedureCall parameter list </param>
        /// <returns> the value of the parameter at position p
        /// </returns>
        public virtual System.Object getParameter(int p)
        {
            // Positions are 1-based: p = 1 reads slot 0. A p outside 1..NumParams throws
            // IndexOutOfRangeException, and an unset position throws NullReferenceException.
            // outputReady is not checked. After a call this returns whatever setScalarValues left
            // in the slot: the output value for OUTPUT and INPUT_OUTPUT scalars, or the original
            // value for INPUT ones.
            int n = p - 1;
            return parameters[n].aValue;
        }

        /// <summary>
        /// Get the inOut mode of the parameter at position p.
        ///  </summary>
        /// <param name="p">		the parameter's position in the ProcedureCall parameter list </param>
        /// <returns> the parameter's inOut mode
        /// </returns>
        public virtual int getParameterInOut(int p)
        {
            // 1-based like getParameter. The result is 1, 2 or 4, never 3.
            int n = p - 1;
            return parameters[n].mode;
        }

        /// <summary>
        /// Get the value of an OUTPUT (or INPUT/OUTPUT) parameter
        /// after a ProcedureCall has completed.
        /// 
        /// This method will return null if the parameter is a DataTable or DataSet that has not
        /// yet been filled. To actually fill the DataTable or DataSet use the equivalent
        /// ProDataTable or ProDataSet GetOutputParameter... method.
        ///  </summary>
        /// <param name="p">		the parameter's position in the ProcedureCall parameter list
        /// </param>
        /// <returns> the parameter value
        /// </returns>
        public virtual System.Object getOutputParameter(int p)
        {
            int n = p - 1;

            // The readiness check comes before any slot access. Before a call has been read, even
            // an out-of-range position gets error 21 rather than an index exception.
            if (!outputReady)
                throw new Open4GLException(21, null);

            // INPUT-only parameters are refused with error 22, which carries the 1-based position
            // as text.
            int m = parameters[n].mode;
            if ((m != OUTPUT) && (m != INPUT_OUTPUT))
                throw new Open4GLException(22, new System.Object[] { p.ToString() });

            int t = parameters[n].proDataType;
            if (t == Parameter.DATATABLE || t == Parameter.DYNAMIC_DATATABLE)
            {
                // For table types the slot must hold an O4GLDataTable by this point; any other
                // non-null value makes the cast throw InvalidCastException. FillSelf runs before
                // the DataTable is returned, so the rows are loaded on this call.
                O4GLDataTable o4DT = ((O4GLDataTable)parameters[n].aValue);
                if (o4DT != null)
                {
                    o4DT.FillSelf();
                    return o4DT.DataTable;
                }
                else
                    return null;
            }
            else if (t == Parameter.DATASET || t == Parameter.DYNAMIC_DATASET)
            {
                O4GLDataSet o4DS = ((O4GLDataSet)parameters[n].aValue);
                if (o4DS != null)
                {
                    // The DataSet fill is given this ParameterSet as an argument, unlike the
                    // DataTable fill.
                    o4DS.FillSelf(this);
                    return o4DS.DataSet;
                }
                else
                    return null;
            }
            else
            {
                // Scalars and arrays were already stored by setScalarValues, so no further reading
                // happens here.
                return parameters[n].aValue;
            }
        }

        /// <summary>
        /// Get the MetaData of an OUTPUT (or INPUT/OUTPUT) parameter
        /// after a ProcedureCall has completed.
        /// This method is used to get the MetaData of a DataTable or DataSet output parameter
        /// without forcing the underlying reader to read the contents of the DataSet.
        /// This method is useful when you are using an IDataReader interface.
        /// When you are using the getOutputParameter method to get a DataTable or
        /// a DataSet, the contents of the DataSet is completely loaded into memory,
        /// at the time you call getOutputParameter. This method does not forces this load,
        /// and returns the metadata first, thus allowing you to read the contents of the
        /// dataset one chunk at a time, using the IDataReader interface by calling Read.
        ///  </summary>
        /// <param name="p">		the parameter's position in the ProcedureCall parameter list
        /// </param>
        /// <returns> the Meta Data of a DataTable or DataSet
        /// </returns>
        public virtual System.Object getOutputParameterMetaData(int p)
        {
            // Unlike getOutputParameter, this does not check outputReady. Only the mode is
            // checked, and no fill is triggered.
            int n = p - 1;

            int m = parameters[n].mode;
            if ((m != OUTPUT) && (m != INPUT_OUTPUT))
                throw new Open4GLException(22, new System.Object[] { p.ToString() });

            int t = parameters[n].proDataType;
            if (t == Parameter.DATATABLE || t == Parameter.DYNAMIC_DATATABLE)
            {
                O4GLDataTable o4DT = ((O4GLDataTable)parameters[n].aValue);
                if (o4DT != null)
                {
                    // Returns only the metadata, leaving the rows unread in the underlying reader.
                    return o4DT.getMetaData();
                }
                else
                    return null;
            }
            else if (t == Parameter.DATASET || t == Parameter.DYNAMIC_DATASET)
            {
                O4GLDataSet o4DS = ((O4GLDataSet)parameters[n].aValue);
                if (o4DS != null)
                {
                    return o4DS.getMetaData();
                }
                else
                    return null;
            }
            else
            {
                // For non-table types there is no metadata, so the stored value itself is
                // returned.
                return parameters[n].aValue;
            }
        }

        /// <summary>
        /// The has... flags below are set by setParameter and cleared only by cleanUp. They report
        /// whether any parameter of that kind and direction has been set since then.
        /// </summary>
        internal bool hasDataTable()
        {
            return hasDataTableField;
        }

        internal bool hasDataSet()
        {
            return hasDataSetField;
        }

        internal bool hasInputDataTable()
        {
            return hasInputDataTableField;
        }

        internal bool hasInputDataSet()
        {
            return hasInputDataSetField;
        }

        internal bool hasOutputDataTable()
        {
            return hasOutputDataTableField;
        }

        internal bool hasOutputDataSet()
        {
            return hasOutputDataSetField;
        }

        /// <summary>
        /// setOutputReady and setOutputNotReady only flip the flag. They read and clear nothing
        /// else.
        /// </summary>
        internal void setOutputReady()
        {
            outputReady = true;
        }

        internal void setOutputNotReady()
        {
            outputReady = false;
        }

        /// <summary>
        /// True only when every slot has been set at least once since construction or the last
        /// cleanUp. With zero parameters it is true at once.
        /// </summary>
        internal bool allSet()
        {
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i] == null)
                    return (false);
            }
            return (true);
        }

        /// <summary>
        /// These accessors take 1-based positions, like the public API. A bad position throws
        /// IndexOutOfRangeException, and an unset one throws NullReferenceException.
        /// </summary>
        internal int getMode(int position)
        {
            return parameters[position - 1].mode;
        }

        internal int getProType(int position)
        {
            return parameters[position - 1].proDataType;
        }

        internal bool getIsExtent(int position)
        {
            return parameters[position - 1].isExtent;
        }

        internal int getExtentValue(int position)
        {
            return parameters[position - 1].extentValue;
        }

        internal String getStrongTypeName(int position)
        {
            return (parameters[position - 1].strongTypeName);
        }

        internal bool isInput(int position)
        {
            int m = parameters[position - 1].mode;
            return ((m == INPUT) || (m == INPUT_OUTPUT));
        }

        internal bool isOutput(int position)
        {
            int m = parameters[position - 1].mode;
            return ((m == OUTPUT) || (m == INPUT_OUTPUT));
        }

        /// <summary>
        /// INPUT_OUTPUT is not output-only; only a stored mode of OUTPUT returns true.
        /// </summary>
        internal bool isOutputOnly(int position)
        {
            int m = parameters[position - 1].mode;
            return ((m == OUTPUT));
        }

        /// <summary>
        /// Dynamic and static DataTables are treated alike here and in isDataTableFast.
        /// </summary>
        internal bool isDataTable(int position)
        {
            int pt = parameters[position - 1].proDataType;
            return ((pt == Parameter.DATATABLE) || (pt == Parameter.DYNAMIC_DATATABLE));
        }

        internal bool isDataSet(int position)
        {
            int pt = parameters[position - 1].proDataType;
            return ((pt == Parameter.DATASET) || (pt == Parameter.DYNAMIC_DATASET));
        }

        /// <summary>
        /// The ...Fast variants take a 0-based slot index, not a position. setScalarValues calls
        /// them with its loop index. Passing a 1-based position here reads the wrong slot.
        /// </summary>
        internal bool isInputFast(int position)
        {
            int m = parameters[position].mode;
            return ((m == INPUT) || (m == INPUT_OUTPUT));
        }

        internal bool isOutputFast(int position)
        {
            int m = parameters[position].mode;
            return ((m == OUTPUT) || (m == INPUT_OUTPUT));
        }

        internal bool isDataTableFast(int position)
        {
            int pt = parameters[position].proDataType;
            return ((pt == Parameter.DATATABLE) || (pt == Parameter.DYNAMIC_DATATABLE));
        }

        internal bool isDataSetFast(int position)
        {
            int pt = parameters[position].proDataType;
            return ((pt == Parameter.DATASET) || (pt == Parameter.DYNAMIC_DATASET));
        }

        /// <summary>
        /// 1-based. Returns the raw slot value, with no readiness or mode check and no DataTable or
        /// DataSet fill.
        /// </summary>
        internal Object getValue(int position)
        {
            return parameters[position - 1].aValue;
        }

        /// <summary>
        /// Replaces only the value. Mode, type, extent and the table and DataSet counters stay as
        /// setParameter left them, and cleanUp does not run.
        /// </summary>
        internal void setValue(int position, Object v)
        {
            parameters[position - 1].aValue = v;
        }

        /// <summary>
        /// Create output parameters and a return value from a procedure or function
        /// call from the StreamReader.
        /// Had to take out the code that creates the DataTableParameters because
        /// it left the StreamReader off the expected record type.
        ///  </summary>
        /// <param name="paramReader">	the reader of the output parameters </param>
        /// <param name="newRet">	set to false when the procedure returned no value </param>
        /// <returns> the procedure return value
        /// </returns>
        internal System.Object setScalarValues(Progress.Open4GL.DynamicAPI.OutputParamReader paramReader, BooleanHolder newRet)
        {
            // The reader must be positioned at the start of the output data. Values are consumed
            // in a fixed order: the function value if there is one, then the procedure return
            // value, then every parameter in position order, then a terminating read that must
            // find nothing. Changing that order would misalign every later value.
            Tracer tracer = RunTimeProperties.tracer;

            // Defaults to true. It becomes false only when the procedure value is null and the
            // reader reports that no return value was sent.
            newRet.BooleanValue = true;

            // Mark the ParameterSet as containing the Procedure Output now, 
            // so that parameter values may be read.
            setOutputReady();
            // Saved so that each array read can swap in a temporary OutputSet and put this one
            // back afterwards.
            O4GLDataTable topLevelOutputSet = paramReader.OutputSet;

            bool validData = false;

            Object aReturnValue;
            ArrayParameterMetaData anArrayParamMetaData;
            O4GLDataTable anArrayDataTable;
            if (isFunction())
            {
                tracer.print("Getting function value", Tracer.PARAM);
                // An array function return is read through a table sized by funcExtentValue. For
                // example, a function set up with extent 5 is read into a table built for 5
                // values.
                if (funcIsExtent)
                {
                    // for an array, we need to override the OutputSet so that the
                    // O4GLTableMetaData knows how many columns to expect in the
                    // O4GLDataTable (which in this case is just the array data).
                    // We just need to create a meta data and O4GLDataTable with enough columns
                    // to store the array data in.
                    anArrayParamMetaData = new ArrayParameterMetaData(funcExtentValue);
                    // The temporary table wraps the same underlying stream in a new StreamReader.
                    // Reads through it therefore advance the position that later reads continue
                    // from.
                    anArrayDataTable = new O4GLDataTable
                        (anArrayParamMetaData.MetaData, new StreamReader(paramReader.Stream), paramReader.Session);
                    paramReader.OutputSet = anArrayDataTable;
                }

                try
                {
                    // The second argument, true, is the same prescan value that the parameter loop
                    // uses.
                    validData = paramReader.nextOutputParam(funcDatatype, true, funcIsExtent, funcUnknownType, funcExtentValue);
                    // restore OutputSet
                    if (funcIsExtent)
                        paramReader.OutputSet = topLevelOutputSet;
                }
                catch (ClientException ce)
                {
                    throw ExceptionConverter.convertToSystemErrorException(ce);
                }

                // Error 23 covers both a missing function value and a missing procedure return
                // value. Error 24 is used for parameters.
                if (!validData)
                    throw new SystemErrorException(23, null);

                // This is stored only. The method returns the procedure value, not this one.
                functionValue = paramReader.Value;
            }

            // get the return value from the procedure
            try
            {
                // The procedure return value is always read as CHARACTER, without extent or
                // holder, whatever the function type is.
                validData = paramReader.nextOutputParam(Parameter.CHARACTER, true, false,
                    UnknownType.None, 0);
                procedureValue = paramReader.Value;
            }
            catch (ClientException ce)
            {
                throw ExceptionConverter.convertToSystemErrorException(ce);
            }

            if (!validData)
                throw new SystemErrorException(23, null);

            // Nothing is read between the two, so this is the same value just stored in
            // procedureValue.
            aReturnValue = paramReader.Value;
            if (aReturnValue == null && paramReader.noReturnValue())
                newRet.BooleanValue = false;

            tracer.print("Getting output parameters", Tracer.PARAM);

            // Every position is read, including INPUT-only ones, because the reader must step over
            // each parameter's entry to stay aligned. Any unset slot throws NullReferenceException
            // here.
            for (int i = 0; i < NumParams; i++)
            {
                bool prescanValues = true;

                // Array parameters get their own temporary OutputSet, sized by the extentValue
                // given when the parameter was set.
                if (parameters[i].isExtent)
                {
                    // create a ParameterMetaData and ParameterHeader for the array parameter
                    int ev = parameters[i].extentValue;
                    anArrayParamMetaData = new ArrayParameterMetaData(ev);
                    anArrayDataTable = new O4GLDataTable
                        (anArrayParamMetaData.MetaData, new StreamReader(paramReader.Stream), paramReader.Session);
                    paramReader.OutputSet = anArrayDataTable;
                }

                try
                {
                    validData =
                        paramReader.nextOutputParam(
                        parameters[i].proDataType, prescanValues,
                        parameters[i].isExtent,
                        parameters[i].unknown,
                        parameters[i].extentValue
                        );
                }
                catch (ClientException ce)
                {
                    throw ExceptionConverter.convertToSystemErrorException(ce);
                }

                // restore OutputSet
                if (parameters[i].isExtent)
                    paramReader.OutputSet = topLevelOutputSet;

                // After a valid read, DataTable and DataSet slots and INPUT-only slots keep their
                // existing value; the read only advances the reader past them. All other slots
                // take the value just read.
                if (!validData)
                    throw new SystemErrorException(24, null);

                // record the DataTable/DataSet state, but don't read it now;
                // input-only parameters keep their value
                if (isDataTableFast(i) || isDataSetFast(i) || !isOutputFast(i))
                    continue;

                // in this case we can just set the parameter value
                parameters[i].aValue = paramReader.Value;

                // Tracing only. The formatting below does not change the stored value.
                if (RunTimeProperties.EnableTracing)
                {
                    object obj = parameters[i].aValue;
                    string objString;
                    if (obj != null)
                        objString = obj.ToString();
                    else
                        objString = "null";
                    if (obj != null) {
                        // Handles are shown by their Long value rather than by ToString.
                        if (obj is COMHandle) {
                            objString = ((COMHandle)obj).Long.ToString();
                        }
                        if (obj is Handle) {
                            objString = ((Handle)obj).Long.ToString();
                        }
                        // Calendar values are converted to a DateTime and printed with the "r"
                        // (RFC 1123) pattern.
                        if (obj is System.Globalization.GregorianCalendar) {
                            objString = SupportClass.CalendarManager.manager.GetDateTime((System.Globalization.GregorianCalendar)(obj)).ToString("r");
                        }
                    }

                    tracer.print("\tOUTPUT Parameter " + (i + 1) + ": " +
                        objString, Tracer.ALL_FIELD_VALUES);
                }
            }

            // finished with prescan of outputs, set masterRecord to false and clear
            // out varData
            try
            {
                // Final read with type 0 and prescan false. Finding valid data here means the
                // reader held more values than this set expects, which raises error 26.
                validData =
                    paramReader.nextOutputParam(0, false, false, UnknownType.None, 0);
            }
            catch (ClientException ce)
            {
                throw ExceptionConverter.convertToSystemErrorException(ce);
            }

            if (validData)
                throw new SystemErrorException(26, null);

            // The traced and returned value is the procedure's return value. The function value is
            // only available through FunctionReturnValue.
            tracer.print("       Return Value: " + aReturnValue, Tracer.ALL_FIELD_VALUES);

            return aReturnValue;
        }

        /// <summary>
        /// Returns the set to its freshly constructed state, apart from the fill-error count and
        /// text. The array keeps its length, and every slot becomes null, so all positions must be
        /// set again before allSet is true.
        /// </summary>
        internal void cleanUp()
        {
            setOutputNotReady();
            function = false;
            funcDatatype = 0;
            funcIsExtent = false;
            funcExtentValue = 0;
            funcUnknownType = UnknownType.None;
            functionValue = null;
            procedureValue = null;
            numOutputTables = 0;
            numTables = 0;
            hasDataTableField = false;
            hasOutputDataTableField = false;
            hasInputDataTableField = false;
            numOutputDataSets = 0;
            numDataSets = 0;
            hasDataSetField = false;
            hasOutputDataSetField = false;
            hasInputDataSetField = false;
            readHdr = false;

            for (int i = 0, max = NumParams; i < max; i++)
            {
                parameters[i] = null;
            }
        }

        /// <summary>
        /// Set the parameter at the position indicated to v.
        /// The parameter is not in a holder.
        /// This method is used by the generated classes.
        ///  </summary>
        /// <param name="p">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="v">		the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="proType">	the parameter's Progress data type </param>
        /// <param name="isExtent">	true = array. false = scalar </param>
        /// <param name="extentValue">	only valid if isExtent is true </param>
        /// <param name="strongTypeName">	the strongly typed name of a DataTable or DataSet </param>
        public virtual void setParameter(int p, System.Object v, int m, int proType,
            bool isExtent, int extentValue, string strongTypeName)
        {
            // The 7-argument form always records UnknownType.None.
            if (m == 3) m = INPUT_OUTPUT;
            setParameter(p, v, m, proType, isExtent, extentValue, UnknownType.None, strongTypeName);
        }


        /// <summary>
        /// Set the parameter at the position indicated to v.
        /// The hasHolder is passed in by the caller.
        /// This method is used by the run-time system itself, not the generated classes.
        ///  </summary>
        /// <param name="p">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="v">		the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="proType">	the parameter's Progress data type </param>
        /// <param name="isExtent">	true = array. false = scalar </param>
        /// <param name="extentValue">	only valid if isExtent is true </param>
        /// <param name="hasHolder">whether the parameter is in a Holder
        /// </param>
        /// <param name="strongTypeName">	the strongly typed name of a DataTable or DataSet </param>
        public virtual void setParameter(int p, System.Object v, int m, int proType,
            bool isExtent, int extentValue, bool hasHolder,
            string strongTypeName)
        {
            // hasHolder true maps to UnknownType.HolderClass, and false maps to UnknownType.None.
            UnknownType unknown;
            if (hasHolder)
                unknown = UnknownType.HolderClass;
            else
                unknown = UnknownType.None;

            if (m == 3) m = INPUT_OUTPUT;
            setParameter(p, v, m, proType, isExtent, extentValue, unknown, strongTypeName);
        }

        /// <summary>
        /// Set the parameter at the position indicated to v.
        /// The unknown is passed in by the caller.
        /// This method is used by the run-time system itself, not the generated classes.
        ///  </summary>
        /// <param name="p">		the parameter's position in the ProcedureCall parameter list </param>
        /// <param name="v">		the parameter value </param>
        /// <param name="m">		the parameter's inOut mode </param>
        /// <param name="proType">	the parameter's Progress data type </param>
        /// <param name="isExtent">	true = array. false = scalar </param>
        /// <param name="extentValue">	only valid if isExtent is true </param>
        /// <param name="unknown">	whether the parameter is in a particular holder, and if so, which one </param>
        /// <param name="strongTypeName">	the strongly typed name of a DataTable or DataSet </param>
        public virtual void setParameter(int p, System.Object v, int m, int proType,
            bool isExtent, int extentValue, UnknownType unknown,
            string strongTypeName)
        {
            // All setters end here, so the rules below apply to every parameter type.
            if (m == 3) m = INPUT_OUTPUT;
            // The first setParameter after a call has been read wipes every slot and the function
            // settings. A caller reusing this set must set every parameter again. Any
            // setXxxFunction made after the call but before this point is also lost.
            if (outputReady)
                cleanUp();

            // Converts the 1-based position to the slot index.
            int n = p - 1;

            // After the rewrite above, only 1, 2 and 4 get through. Zero, negatives and values
            // above 4 throw error 27. cleanUp has already run by then, even though the mode is
            // rejected.
            if ((m <= 0) || (m == 3) || (m > INPUT_OUTPUT))
                throw new Open4GLException(27, null); // if src bad


            try
            {
                // The Param object is replaced, not updated. An out-of-range position fails on
                // this first array access, before any counter changes, and is rethrown as error 28
                // with the 1-based position.
                parameters[n] = new Param();
                parameters[n].aValue = v;

                // Counters rise once per call. INPUT_OUTPUT raises both the output count and the
                // input flag.
                if (proType == Parameter.DATATABLE || proType == Parameter.DYNAMIC_DATATABLE)
                {
                    numTables++;
                    hasDataTableField = true;
                    if ((m == OUTPUT) || (m == INPUT_OUTPUT))
                    {
                        numOutputTables++;
                        hasOutputDataTableField = true;
                    }
                    if ((m == INPUT) || (m == INPUT_OUTPUT))
                        hasInputDataTableField = true;
                }

                if (proType == Parameter.DATASET || proType == Parameter.DYNAMIC_DATASET)
                {
                    numDataSets++;
                    hasDataSetField = true;
                    if ((m == OUTPUT) || (m == INPUT_OUTPUT))
                    {
                        numOutputDataSets++;
                        hasOutputDataSetField = true;
                    }
                    if ((m == INPUT) || (m == INPUT_OUTPUT))
                        hasInputDataSetField = true;
                }

                // Written only after the counters. Since nothing in the try block can throw after
                // the first array access, a slot is never left half-filled.
                parameters[n].mode = m;
                parameters[n].proDataType = proType;
                parameters[n].isExtent = isExtent;
                parameters[n].extentValue = extentValue;
                parameters[n].unknown = unknown;
                parameters[n].strongTypeName = strongTypeName;
            }
            catch (System.Exception e)
            {
                throw new Open4GLException(28, new System.Object[] { p.ToString() }, e);
            }
        }

        /// <summary>
        /// Set the function return type to boolean, keeping the current
        /// array and unknown settings of the function return.
        ///  </summary>
        public virtual void setBooleanFunction()
        {
            // The no-argument function setters keep funcIsExtent and funcUnknownType from earlier
            // settings but always reset the extent value to 0.
            setFunction(Parameter.BOOLEAN, funcIsExtent, funcUnknownType, 0);
        }

        /// <summary>
        /// hasHolder true maps to UnknownType.HolderClass, and false maps to UnknownType.None.
        /// </summary>
        public virtual void setBooleanFunction(bool isArray, bool hasHolder, int extentValue)
        {
            UnknownType unknown;
            if (hasHolder)
                unknown = UnknownType.HolderClass;
            else
                unknown = UnknownType.None;

            setFunction(Parameter.BOOLEAN, isArray, unknown, extentValue);
        }

        public virtual void setBooleanFunction(bool isArray, UnknownType unknown, int extentValue)
        {
            setFunction(Parameter.BOOLEAN, isArray, unknown, extentValue);
        }

        public virtual void setIntegerFunction()
        {
            setFunction(Parameter.INTEGER, funcIsExtent, funcUnknownType, 0);
        }

        public virtual void setIntegerFunction(bool isArray, bool hasHolder, int extentValue)
        {
            UnknownType unknown;
            if (hasHolder)
                unknown = UnknownType.HolderClass;
            else
                unknown = UnknownType.None;

            setFunction(Parameter.INTEGER, isArray, unknown, extentValue);
        }

        public virtual void setIntegerFunction(bool isArray, UnknownType unknown, int extentValue)
        {
            setFunction(Parameter.INTEGER, isArray, unknown, extentValue);
        }

        public virtual void setInt64Function()
        {
            setFunction(Parameter.INT64, funcIsExtent, funcUnknownType, 0);
        }

        public virtual void setInt64Function(bool isArray, bool hasHolder, int extentValue)
        {
            UnknownType unknown;
            if (hasHolder)
                unknown = UnknownType.HolderClass;
            else
                unknown = UnknownType.None;

            setFunction(Parameter.INT64, isArray, unknown, extentValue);
        }

        public virtual void setInt64Function(bool isArray, UnknownType unknown, int extentValue)
        {
            setFunction(Parameter.INT64, isArray, unknown, extentValue);
        }

        public virtual void setLongFunction()
        {
            setFunction(7, funcIsExtent, funcUnknownType, 0);
        }

        public virtual void setLongFunction(bool isArray, bool hasHolder, int extentValue)
        {
            setFunction(7, isArray, UnknownType.None, extentValue);
        }

        public virtual void setLongFunction(bool isArray, UnknownType unknown, int extentValue)
        {
            setFunction(7, isArray, UnknownType.None, extentValue);
        }

        public virtual void setDecimalFunction()
        {
            setFunction(Parameter.DECIMAL, funcIsExtent, funcUnknownType, 0);
        }

        public virtual void setDecimalFunction(bool isArray, bool hasHolder, int extentValue)
        {
            UnknownType unknown;
            if (hasHolder)
                unknown = UnknownType.HolderClass;
            else
                unknown = UnknownType.None;

            setFunction(Parameter.DECIMAL, isArray, unknown, extentValue);
        }

        public virtual void setDecimalFunction(bool isArray, UnknownType unknown, int extentValue)
        {
            setFunction(Parameter.DECIMAL, isArray, unknown, extentValue);
        }

        public virtual void setStringFunction()
        {
            setFunction(Parameter.CHARACTER, funcIsExtent, funcUnknownType, 0);
        }

        public virtual void setStringFunction(bool isArray, bool hasHolder, int extentValue)
        {
            setFunction(Parameter.CHARACTER, isArray, UnknownType.None, extentValue);
        }

        public virtual void setStringFunction(bool isArray, UnknownType unknown, int extentValue)
        {
            setFunction(Parameter.CHARACTER, isArray, UnknownType.None, extentValue);
        }

        /// <summary>
        /// Sets only the type and the function flag. Extent, extent value and holder settings stay
        /// as they were, and setFunction is not called.
        /// </summary>
        public virtual void setLongCharFunction()
        {
            funcDatatype = Parameter.LONGCHAR;
            function = true;
        }

        public virtual void setDateTimeFunction()
        {
            setFunction(Parameter.DATETIME, funcIsExtent, funcUnknownType, 0);
        }

        public virtual void setDateTimeFunction(bool isArray, bool hasHolder, int extentValue)
        {
            UnknownType unknown;
            if (hasHolder)
                unknown = UnknownType.HolderClass;
            else
                unknown = UnknownType.None;

            setFunction(Parameter.DATETIME, isArray, unknown, extentValue);
        }

        public virtual void setDateTimeFunction(bool isArray, UnknownType unknown, int extentValue)
        {
            setFunction(Parameter.DATETIME, isArray, unknown, extentValue);
        }

        public virtual void setDateTimeTZFunction()
        {
            setFunction(Parameter.DATETIME_TZ, funcIsExtent, funcUnknownType, 0);
        }

        public virtual void setDateTimeTZFunction(bool isArray, bool hasHolder, int extentValue)
        {
            UnknownType unknown;
            if (hasHolder)
                unknown = UnknownType.HolderClass;
            else
                unknown = UnknownType.None;

            setFunction(Parameter.DATETIME_TZ, isArray, unknown, extentValue);
        }

        public virtual void setDateTimeTZFunction(bool isArray, UnknownType unknown, int extentValue)
        {
            setFunction(Parameter.DATETIME_TZ, isArray, unknown, extentValue);
        }

        public virtual void setDateFunction()
        {
            setFunction(Parameter.DATE, funcIsExtent, funcUnknownType, 0);
        }

        public virtual void setDateFunction(bool isArray, bool hasHolder, int extentValue)
        {
            UnknownType unknown;
            if (hasHolder)
                unknown = UnknownType.HolderClass;
            else
                unknown = UnknownType.None;

            setFunction(Parameter.DATE, isArray, unknown, extentValue);
        }

        public virtual void setDateFunction(bool isArray, UnknownType unknown, int extentValue)
        {
            setFunction(Parameter.DATE, isArray, unknown, extentValue);
        }

        public virtual void setByteFunction()
        {
            setFunction(Parameter.RAW, funcIsExtent, funcUnknownType, 0);
        }

        public virtual void setByteFunction(bool isArray, bool hasHolder, int extentValue)
        {
            setFunction(Parameter.RAW, isArray, UnknownType.None, extentValue);
        }

        public virtual void setByteFunction(bool isArray, UnknownType unknown, int extentValue)
        {
            setFunction(Parameter.RAW, isArray, UnknownType.None, extentValue);
        }

        public virtual void setRowidFunction()
        {
            setFunction(Parameter.ROWID, funcIsExtent, funcUnknownType, 0);
        }

        public virtual void setRowidFunction(bool isArray, bool hasHolder, int extentValue)
        {
            setFunction(Parameter.ROWID, isArray, UnknownType.None, extentValue);
        }

        public virtual void setRowidFunction(bool isArray, UnknownType unknown, int extentValue)
        {
            setFunction(Parameter.ROWID, isArray, UnknownType.None, extentValue);
        }

        /// <summary>
        /// Always throws Open4GLException, after funcDatatype has already been set to MEMPTR.
        /// </summary>
        public virtual void setMemptrFunction()
        {
            funcDatatype = Parameter.MEMPTR;
            throw new Open4GLException("MEMPTR not supported as return type for remote function.");
        }

        public virtual void setHandleFunction()
        {
            setFunction(Parameter.HANDLE, funcIsExtent, funcUnknownType, 0);
        }

        public virtual void setHandleFunction(bool isArray, bool hasHolder, int extentValue)
        {
            setFunction(Parameter.HANDLE, isArray, UnknownType.None, extentValue);
        }

        public virtual void setHandleFunction(bool isArray, UnknownType unknown, int extentValue)
        {
            setFunction(Parameter.HANDLE, isArray, UnknownType.None, extentValue);
        }

        public virtual void setCOMHandleFunction()
        {
            setFunction(Parameter.COM_HANDLE, funcIsExtent, funcUnknownType, 0);
        }

        public virtual void setCOMHandleFunction(bool isArray, bool hasHolder, int extentValue)
        {
            setFunction(Parameter.COM_HANDLE, isArray, UnknownType.None, extentValue);
        }

        public virtual void setCOMHandleFunction(bool isArray, UnknownType unknown, int extentValue)
        {
            setFunction(Parameter.COM_HANDLE, isArray, UnknownType.None, extentValue);
        }

        /// <summary>
        /// Overwrites all five function-return settings at once. It does not call cleanUp, so if it
        /// runs while outputReady is true, the next setParameter clears what it set. When reusing a
        /// set after a call, set the parameters first and the function type after them.
        /// </summary>
        private void setFunction(int dtype, bool isArray, UnknownType unknownFuncType, int extentValue)
        {
            funcDatatype = dtype;
            function = true;
            funcIsExtent = isArray;
            funcUnknownType = unknownFuncType;
            funcExtentValue = extentValue;
        }
    } // end of ParameterSet
}
