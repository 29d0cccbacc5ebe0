using System;
using System.IO;

using Progress.Open4GL.Exceptions;


namespace Progress.Open4GL.DynamicAPI
{
	public class InputParameterStreamer :InputTableStreamer
	{
		/// <summary>
		/// Sent in place of the extent when an extent parameter has extent 0.
		/// </summary>
		public const int IEXTENT = -32767;
		
		// used to indicate unbounded extent equivalent to -32767
		public InputParameterStreamer(Stream s) :base(s)
		{
		}

		/*
		 * method:
		 *  streamRow
		 * purpose:
		 *  Streams one parameter row to the output stream.
		 */

		protected internal override void streamRow(DataTableBase r1, DataTableMetaData metaData, bool unUsed, int rowNum)
		{
			ParameterDataTable r = (ParameterDataTable) r1;
			try
			{
				Object val = null;
				int type = 0;
				Object mode = null;
				bool ext = false;
				int extent = 0;
				// Columns are read in order as type, value, mode, extent flag and extent. The
				// fix-up at column 5 relies on val and ext already being set. A sixth column
				// raises Open4GLError.
				for (int i = 1; i <= metaData.numColumns; i++)
				{
					// Iterate thru
					switch (i)
					{
							
						case 1: 
							type = (int) r.getValue(i);
							break;
						
						case 2:
							val = r.getValue(i);													
							break;
							
						case 3:
							mode = r.getValue(i);								
							break;
							
						case 4:
							ext = (bool) r.getValue(i);								
							break;
							
						case 5:
							extent = (int) r.getValue(i);
							//we need to fix case of metadata which would indicate that
							//the array size is zero because of delays in server computing
							//the real number
							if (ext && extent == 0 && val != null) 
							{
								// When ext is set, val must be an Array, or this cast throws.
								Array ar = (Array)val;
								extent = ar.Length;
							}							
							break;
							
						default : 
							
							throw new Open4GLError();
							
					}
				}
				
				// A value of 16 represents an extent field, and a value of 2 a scalar
				//  
				if (ext)
					stream.WriteByte(16); // table parameter
				else
					stream.WriteByte(2);	// value parameter
				//
				if ((int) mode == 2 )
				{
				    // For mode 2 the value is dropped, so nulls are streamed in its place.
				    val = null;
				}

				if (RunTimeProperties.EnableTracing)
				{
					// Only want to format this when tracing is on
					String strVal = null;
					if (ext && val != null)
					{
						Array ar = (Array)val;
						for (int i=0; i < ar.Length; i++)
							strVal = strVal + getValueString(ar.GetValue(i)) + " ";
					}
					else
						strVal = getValueString(val);
					
					Tracer tracer = RunTimeProperties.tracer;

					tracer.print("\t" +  ParameterSet.inOutString((int)mode) + " " + rowNum + ":" + 
							"\tType: " + Parameter.proToName(type) + 
							"   Value: " + strVal, 3);
				}

				streamer.streamColumn(type, metaData.getProColumnType(1));
				
				if (ext)
				{
					Array ar = null;
					if (val != null)
						ar = (Array)val;
					//just decided to be careful
					if (ar != null && ar.Length != extent)
					  throw new IndexOutOfRangeException();
					// After the length check, extent equals the array length whenever val is set.
					if (extent == 0)
						streamer.streamColumn((int)IEXTENT, 4); // Unbounded extent
					else
						streamer.streamColumn(extent, 4); // Bounded Extent
					// An unbounded extent sends one null value after IEXTENT.
					if (extent == 0)
						streamer.streamColumn(null, DotNETDataType.defaultType(type));
					else
					{
						Object aval = null;
						for (int j = 0; j < extent; j++)
						{
							if (ar != null)
							  aval = ar.GetValue(j);
							streamer.streamColumn(aval, DotNETDataType.defaultType(type));
						}
					}
				}
				else // not an extent
					streamer.streamColumn(val, DotNETDataType.defaultType(type));
								
				// Each row goes out as the byte 16 or 2, then type, optional extent, value or
				// values, and finally mode.
				streamer.streamColumn(mode, metaData.getProColumnType(3));
			}
			catch (ProDataException e)
			{
				throw new Open4GLError(e);
			}
			catch (IOException e1)
			{
				// convertIOException always throws, so an I/O failure never returns normally.
				ExceptionConverter.convertIOException(e1);
			}
		}

		
		/// <summary> Stream the parameters associated with this parameter set's large
		/// input parameters that cannot be sent with the call (which
		/// are sent in-line with the message prior to the call). Iterates through
		/// the set and streams these directly to the output stream.
		/// </summary>
		public int sendLargeParams(ParameterSet parms, Stream inputParmStream)
		{
			int totalSent = 0;
			try
			{
				int mode;
				for (int i = 1; i <= parms.NumParams; i++)
				{
					mode = parms.getMode(i);
					// Only parameters with mode 1 or 4 and type 11 or 39 are sent here. The result
					// is the sum of what the two stream helpers report.
					if ((mode == 1) || (mode == 4))
					{
						if (parms.getProType(i) == 11)
							totalSent += MemptrParamStream.sendMemptrParam(parms, i, inputParmStream);
						else if (parms.getProType(i) == 39)
							totalSent += LongCharParamStream.sendLongCharParam(parms, i, inputParmStream);
					}
				}
			}
			catch (IOException e)
			{
				ExceptionConverter.convertIOException(e);
			}
			return totalSent;
		}


		private string getValueString(Object aValue)
		{
			string ret;
			if (aValue != null)
			{
				ret = aValue.ToString();
			}
			else
				ret = "<null>";
			if (aValue != null)
			{
				// These checks run after ToString, so a matching type replaces the default text.
				if (aValue is COMHandle)
				{
					ret = ((COMHandle)aValue).Long.ToString();
				}
				if(aValue is Handle)
				{
					ret = ((Handle)aValue).Long.ToString();
				}
				if (aValue is System.Globalization.GregorianCalendar)
				{
					// The "r" format gives RFC 1123 date text.
					ret =  SupportClass.CalendarManager.manager.GetDateTime((System.Globalization.GregorianCalendar)aValue).ToString("r");
				}
			}
			return ret;
		}
		
    }
}
