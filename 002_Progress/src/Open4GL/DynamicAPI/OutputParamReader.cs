using System;

namespace Progress.Open4GL.DynamicAPI
{
	using Progress.Open4GL.Exceptions;
	
	/// <summary>
	/// This class is responsible for decoding a stream of bytes into the
	/// appropriate output parameter types; primitives and arrays.  It uses
	/// the O4GLDataTable class internally to decode the stream, so appropriate
	/// data tags can be parsed.
	/// </summary>
	class OutputParamReader
	{
		internal virtual int ProType
		{
			get
			{
				return proType;
			}
			
		}
		internal virtual O4GLDataTable OutputSet
		{
			get
			{
				return outputSet;
			}
			
			set
			{
				outputSet = value;
			}
			
		}
		internal virtual System.IO.Stream Stream
		{
			get
			{
				return stream;
			}
			
		}
		internal virtual object Value
		{
			get
			{
				return aValue;
			}
			
		}
		internal virtual Session Session
		{
			get
			{
				return m_session;
			}
			
		}
		
		/// <summary>indefinite extent tag </summary>
		public const int IEXTENT = - 32767;

		// trace levels
		private const int TRACE_DETAIL = 4;
		private const int TRACE_DATA_READ = 7;

		// error kind for an unexpected tag
		private const int BAD_TAG = 2;

		// tags read from the header of the output stream
		private const int TABLE_TAG = 1;
		private const int ERROR_TAG = 7;
		private const int ERROR_BUFFER_TAG = 8;
		private const int VERSION_ERROR_TAG = 10;

		// parameter data types
		private const int TYPE_NOT_INITIALIZED = 0;
		private const int TYPE_CHARACTER = 1;
		private const int TYPE_DATE = 2;
		private const int TYPE_LOGICAL = 3;
		private const int TYPE_INTEGER = 4;
		private const int TYPE_DECIMAL = 5;
		private const int TYPE_RECID = 7;
		private const int TYPE_RAW = 8;
		private const int TYPE_HANDLE = 10;
		private const int TYPE_MEMPTR = 11;
		private const int TYPE_ROWID = 13;
		private const int TYPE_COMHANDLE = 14;
		private const int TYPE_EMPTY = 16;
		private const int TYPE_DATETIME = 34;
		private const int TYPE_LONGCHAR = 39;
		private const int TYPE_DATETIME_TZ = 40;
		private const int TYPE_INT64 = 41;

		// parameter modes
		private const int MODE_OUTPUT = 2;
		private const int MODE_INPUT_OUTPUT = 4;

		private System.IO.Stream stream;
		private Session m_session;
		private O4GLDataTable outputSet;
		
		// data from first read from stream 
		private int proType;
		
		// the output value returned from parameter data stream 
		private System.Object aValue;
		
		// true iff the return-value-type-name update from appserver is null 
		private bool noValue = false;
		
		// RunTimeProperties.tracer 
		private Tracer trace;
		
		/// <summary>
		/// This method uses the Trace object to output a string tag, which was generated from the integer tag
		/// returned from that byte read from the input stream.
		/// </summary>
		/// <param name="tag">the integer returned from a call to read a byte out of the OutputParam input stream.
		/// </param>
		private void  traceTag(int tag)
		{
			// The tag byte has already been consumed, so one is subtracted to trace the tag's own
			// offset.
			long pos = this.stream.Position - 1;
			string sPos = "TAG [0x" + pos.ToString("X4") + "] 0x" + tag.ToString("X2") + ": " + Tag.TagString(tag);
			
			trace.print(sPos, TRACE_DATA_READ);
		}
		
		
		/// <summary>
		/// The OutputParamReader constructor reads the first bits of data,
		/// which is similar for all the output param types, and decodes the
		/// data type that the value was sent in.
		/// The calling class should then call nextOutputParam.
		/// </summary>
		/// <param name="s">the input stream that information is read from.
		/// </param>
		/// <param name="session">the session the parameters belong to.
		/// </param>
		internal OutputParamReader(System.IO.Stream s, Session session)
		{
			stream = s;
			m_session = session;
			FGLErrorException errorToThrow = null;
			
			// Header order is one version byte, two skipped bytes, the return-type tag, then a
			// bracket tag. A TABLE_TAG bracket is followed by two size bytes. Reading in any other
			// order misaligns all later data.
			try
			{
				trace = RunTimeProperties.tracer;
				
				string s_1 = null;

				s_1 = "In OutputParamReader()";
				trace.print(s_1, TRACE_DATA_READ);

				// unused server version
				int i = stream.ReadByte();
				s_1 = "Server Version: 0x" + i.ToString("X2");
				trace.print(s_1, TRACE_DATA_READ);
				
				// unused bytes
				i = stream.ReadByte();
				i = stream.ReadByte();
				
				// get the type of return param
				int retTypeTag = stream.ReadByte();
				if (trace.TraceLevel >= TRACE_DATA_READ)
					traceTag(retTypeTag);
				
				int openBracket = stream.ReadByte();
				if (trace.TraceLevel >= TRACE_DATA_READ)
					traceTag(openBracket);
				// Error and error-buffer replies must open a table; any other bracket is rejected
				// before the error kind is considered.
				if ((retTypeTag == ERROR_TAG || retTypeTag == ERROR_BUFFER_TAG) && openBracket != TABLE_TAG)
				{
					throw new ClientException(BAD_TAG, Progress.Message.JCMsg.jcMSG016, new System.Object[]{ openBracket.ToString() });
				}
				if (openBracket == TABLE_TAG)
				{
					/* size of table */ int j = stream.ReadByte();
					/* size of table cont.*/ j = stream.ReadByte();
				}
				// most of the other output param types are the same.  Only dif is
				// length of table tag.
				if (retTypeTag == ERROR_TAG)
					errorToThrow = new FGLErrorException();
				else if (retTypeTag == VERSION_ERROR_TAG)
					errorToThrow = new VersionErrorException(openBracket);
				else if (retTypeTag != ERROR_BUFFER_TAG)
					throw new ClientException(BAD_TAG, Progress.Message.JCMsg.jcMSG016, new System.Object[]{ retTypeTag.ToString() });
			}
			catch (System.IO.IOException e)
			{
				ExceptionConverter.convertIOException(e);
			}
			// Only ERROR_BUFFER_TAG gets past the header with no pending error. ERROR_TAG and
			// VERSION_ERROR_TAG throw here, after the table size bytes were consumed. ReadByte()
			// returns -1 at end of stream, which matches no tag and throws BAD_TAG.
			if (errorToThrow != null)
				throw errorToThrow;
			
			// This table reads the same stream from just after the header.
			outputSet = new O4GLDataTable(ParameterMetaData.metaData, new StreamReader(this.stream), m_session);
			
			// Read and discard flags unused for protocol version 6 or lower
			try
			{
				// The first two rows (flags, then step count) are consumed here so
				// nextOutputParam() starts at the first parameter row. Column 2 holds the integer.
				outputSet.Read();
				int flags = ((System.Int32) outputSet.getParamObject(2, TYPE_INTEGER));
				trace.print("Flags (unused) = " + flags, TRACE_DETAIL);
			}
			catch (ProDataException pde)
			{
				throw ExceptionConverter.convertFromProDataException(pde);
			}
			
			// Read and discard server state unused for protocol version 6 or lower
			try
			{
				outputSet.Read();
				int stepcount = ((System.Int32) outputSet.getParamObject(2, TYPE_INTEGER));
				trace.print("Stepcount (unused) = " + stepcount, TRACE_DETAIL);
			}
			catch (ProDataException pde)
			{
				throw ExceptionConverter.convertFromProDataException(pde);
			}
		}
		
		
		/// <summary>
		/// This method reads the next byte from the Output parameter stream, which determines the parameter type,
		/// and then populates value, or not for a null value.
		/// </summary>
		/// <param name="pType">the param type from ProParameter to check correctness.
		/// </param>
		/// <param name="checkType">a boolean option to not check the type passed in.
		/// </param>
		/// <param name="isExtent">a boolean telling if this parameter is an extent or not.
		/// </param>
		/// <param name="unknown">
		/// </param>
		/// <param name="extentVal">if this parameter is an extent, then this hold the size of the extent.
		/// </param>
		internal virtual bool nextOutputParam(int pType, bool checkType, bool isExtent, UnknownType unknown, int extentVal)
		{
			proType = pType;
			noValue = false;
			trace.print("nextOutputParam(" + pType + ")", TRACE_DATA_READ);

			try
			{
				// At the end of the rows aValue is not cleared, so Value still holds the previous
				// parameter.
				if (!outputSet.Read())
					return false;

				// Row layout: column 1 is the type code, column 2 the value or the extent size,
				// and columns 3 onward the extent elements.
				int type = ((int) outputSet.GetInt32(1));
				if (isExtent)
				{
					// Only these types have holder or nullable arrays. Every other type, RECID
					// included, is forced to None, and the caller's value is unaffected since it
					// is passed by value.
					switch (type)
					{
						
						case TYPE_DATE: 
						case TYPE_LOGICAL: 
						case TYPE_INTEGER: 
						case TYPE_DECIMAL: 
						case TYPE_DATETIME: 
						case TYPE_DATETIME_TZ: 
						case TYPE_INT64: 
							break;
						
						default: 
							unknown = UnknownType.None;
							break;
						
					}
					int i = outputSet.GetInt32(2);
					aValue = createArrayValue(type, i, unknown);
					// The size is checked only when checkType is set and extentVal is not 0; with
					// 0 any size from the stream is accepted. The array is already read before a
					// mismatch throws.
					if ( (checkType) && (extentVal != 0) )
					{
						if (extentVal != i)
							throw new ClientException(Progress.Message.JCMsg.jcMSG197, null);
					}
				}
				else
					aValue = outputSet.getParamObject(2, type);
				
				// noValue needs both a null value and the table reporting no return value; an
				// unknown value alone leaves it false.
				if (aValue == null && outputSet.noReturnValue())
					noValue = true;
				
				// Type codes 0 and 16 skip the type check, so they pass for any pType.
				if (checkType && (type != TYPE_NOT_INITIALIZED) && (type != TYPE_EMPTY) && (proType != type))
					throw new Open4GLError(65L, null);
			}
			catch (ProDataException pde)
			{
				throw ExceptionConverter.convertFromProDataException(pde);
			}
			return true;
		}
		
		
		/// <summary>
		/// Whether or not the returnValue value is null.</summary>
		/// <returns> true iff return value is <code>null</code>. </returns>
		/// <seealso cref="nextOutputParam"></seealso>
		internal virtual bool noReturnValue()
		{
			return noValue;
		}
		
		/// <summary>This method creates each of the primitive arrays.
		/// 
		/// </summary>
		/// <param name="type">the type of array to create
		/// </param>
		/// <param name="extentValue">the size of the array to create. </param>
		private System.Object createArrayValue(int type, int extentValue, UnknownType unknown)
		{
			
			System.Array array = null;
			
			// An indefinite extent yields null with no elements read.
			if (extentValue == IEXTENT)
				return null;
			// Negative sizes between -32766 and -1 are taken as their absolute value, so -3 builds
			// three elements.
			if (extentValue < 0 && extentValue > IEXTENT)
				extentValue = System.Math.Abs(extentValue);
			
			switch (type)
			{
				
				case TYPE_DATE: 
				case TYPE_DATETIME: 
				case TYPE_DATETIME_TZ: 
					// Holder arrays get one fresh holder per slot, so unknown elements are holders
					// with no value set. Nullable arrays leave null and plain arrays leave the
					// type's default.
					if (unknown == UnknownType.HolderClass)
					{
						DateHolder[] dateholder = new DateHolder[extentValue];
						for (int counter = 0; counter < extentValue; counter++)
							dateholder[counter] = new DateHolder();
						array = dateholder;
					}
					else if (unknown == UnknownType.NullableType)
					{
						System.Nullable<System.DateTime>[] dateArray = new System.Nullable<System.DateTime>[extentValue];
						array = dateArray;
					}
					else
					{
						System.DateTime[] dateArray = new System.DateTime[extentValue];
						array = dateArray;
					}
					break;
				
				case TYPE_INTEGER: 
					if (unknown == UnknownType.HolderClass)
					{
						IntHolder[] intholder = new IntHolder[extentValue];
						for (int counter = 0; counter < extentValue; counter++)
							intholder[counter] = new IntHolder();
						array = intholder;
					}
					else if (unknown == UnknownType.NullableType)
					{
						System.Nullable<int>[] intArray = new System.Nullable<int>[extentValue];
						array = intArray;
					}
					else
					{
						int[] intArray = new int[extentValue];
						array = intArray;
					}
					break;
				
				case TYPE_MEMPTR: 
					Memptr[] memptrArray = new Memptr[extentValue];
					array = memptrArray;
					break;
				
				case TYPE_RECID: 
				case TYPE_INT64: 
					if (unknown == UnknownType.HolderClass)
					{
						LongHolder[] longHolder = new LongHolder[extentValue];
						for (int counter = 0; counter < extentValue; counter++)
							longHolder[counter] = new LongHolder();
						array = longHolder;
					}
					else if (unknown == UnknownType.NullableType)
					{
						System.Nullable<long>[] longArray = new System.Nullable<long>[extentValue];
						array = longArray;
					}
					else
					{
						long[] longArray = new long[extentValue];
						array = longArray;
					}
					break;
				
				case TYPE_HANDLE: 
					Handle[] handleArray = new Handle[extentValue];
					array = handleArray;
					break;
				
				case TYPE_COMHANDLE: 
					COMHandle[] comHandleArray = new COMHandle[extentValue];
					array = comHandleArray;
					break;
				
				case TYPE_RAW: 
					byte[][] rawArray = new byte[extentValue][];
					array = rawArray;
					break;
				
				case TYPE_ROWID: 
					Rowid[] rowidArray = new Rowid[extentValue];
					array = rowidArray;
					break;
				
				case TYPE_CHARACTER:
				case TYPE_LONGCHAR:
					string[] s = new string[extentValue];
					array = s;
					break;
				
				case TYPE_LOGICAL: 
					if (unknown == UnknownType.HolderClass)
					{
						BooleanHolder[] boolHolder = new BooleanHolder[extentValue];
						for (int counter = 0; counter < extentValue; counter++)
							boolHolder[counter] = new BooleanHolder();
						array = boolHolder;
					}
					else if (unknown == UnknownType.NullableType)
					{
						System.Nullable<bool>[] boolArray = new System.Nullable<bool>[extentValue];
						array = boolArray;
					}
					else
					{
						bool[] boolArray = new bool[extentValue];
						array = boolArray;
					}
					break;
				
				case TYPE_DECIMAL: 
					if (unknown == UnknownType.HolderClass)
					{
						DecimalHolder[] decimalHolder = new DecimalHolder[extentValue];
						for (int counter = 0; counter < extentValue; counter++)
							decimalHolder[counter] = new DecimalHolder();
						array = decimalHolder;
					}
					else if (unknown == UnknownType.NullableType)
					{
						System.Nullable<decimal>[] decimalArray = new System.Nullable<decimal>[extentValue];
						array = decimalArray;
					}
					else
					{
						decimal[] decimalArray = new decimal[extentValue];
						array = decimalArray;
					}
					break;
				
				default: 
					throw new Open4GLError(65L, null);
				
			}
			
			try
			{
				// Coming from nextOutputParam(), every type without a holder array has unknown
				// already set to None, so this cast only meets holder arrays.
				Holder[] holderArray = null;
				if (unknown == UnknownType.HolderClass)
					holderArray = ((Holder[]) array);
				// Elements sit in columns 3 to extentValue+2; an extent of 3 reads columns 3, 4
				// and 5. Null elements keep the slot's initial value.
				for (int counter = 1; counter <= extentValue; counter++)
				{
					object valueOut = outputSet.getParamObject(counter + 2, type);
					if (valueOut != null)
					{
						if (unknown == UnknownType.HolderClass)
							holderArray[counter - 1].Value = valueOut;
						else
							array.SetValue(valueOut, counter - 1);
					}
				}
				if (unknown == UnknownType.HolderClass)
					array = holderArray;
			}
			catch (ProDataException pde)
			{
				throw ExceptionConverter.convertFromProDataException(pde);
			}
			
			return array;
		}
		
		/// <summary>Receive any large parameters: MEMPTR and LONGCHAR data.
		/// </summary>
		/// <param name="parms">
		/// </param>
		/// <param name="outputParmStream">
		/// </param>
		/// <returns>
		/// </returns>
		public int recvLargeParams(ParameterSet parms, System.IO.Stream outputParmStream)
		{
			int numBytesRead = 0;
			
			try
			{
				int mode, numParams = parms.NumParams;
				// Parameters are 1-based. Only OUTPUT and INPUT-OUTPUT MEMPTR or LONGCHAR
				// parameters are read, in parameter order, from this stream.
				for (int i = 1; i <= numParams; i++)
				{
					mode = parms.getMode(i);
					if (mode == MODE_OUTPUT || mode == MODE_INPUT_OUTPUT)
					{
						if (parms.getProType(i) == TYPE_MEMPTR)
						{
							numBytesRead += MemptrParamStream.recvMemptrParam(parms, i, outputParmStream);
						}
						else if (parms.getProType(i) == TYPE_LONGCHAR)
						{
							numBytesRead += LongCharParamStream.recvLongCharParam(parms, i, outputParmStream);
						}
					}
				}
			}
			catch (System.IO.IOException e)
			{
				ExceptionConverter.convertIOException(e);
			}
			
			if (numBytesRead > 0)
			{
				// We keep track if there are any large params being streamed. Because
				// they are streamed after normal output parameters in outputParms by
				// MPproxy by looking at the first tag we can determine if large parameters
				// were returned with outputParms.
				parms.ReadHdr = true;
			}
			
			return numBytesRead;
		}
	}
}
