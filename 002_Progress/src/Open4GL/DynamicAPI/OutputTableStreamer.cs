/*
 * Turns the table and dataset output parameters of a call into ADO.NET objects read from one
 * shared stream. createResults walks the parameters in order and pairs each table or dataset
 * parameter with the next schema indicator. It then builds an empty container, reusing and
 * clearing the caller's object for input-output parameters, and stores it with parms.setValue.
 * fillResults then walks the same parameters, fills each stored object from the stream and skips
 * the headers of tables whose value is null. Because every reader consumes the same stream,
 * createResults must run before fillResults.
 */
using System;
using System.Collections;
using System.Data;

namespace Progress.Open4GL.DynamicAPI
{
	using Progress.Open4GL.Exceptions;

	/// <summary>Converts the InputStream into OutputParameters
	/// {@code (Special Case Handling Of OutputTable Parameters)}. MetaDataSchemas
	/// are passed as a List.
	/// </summary>
	public class OutputTableStreamer
	{
		// trace levels
		private const int TRACE_CHECKUP = 3;
		private const int TRACE_DATA_READ = 7;

		// error kind for an unexpected tag
		private const int BAD_TAG = 2;

		// tag that opens a table in the stream
		private const int TABLE_TAG = 1;

		/// <summary>
		/// The tag byte has just been read, so its offset is Position - 1; a read that leaves
		/// Position at 0x12 is logged as [0x0011].
		/// </summary>
		private void  traceTag(int tag)
		{
			long pos = this.inputStream.Position - 1;
			string sPos = "TAG [0x" + pos.ToString("X4") + "] 0x" + tag.ToString("X2") + ": " + Tag.TagString(tag);
			
			trace.print(sPos, TRACE_DATA_READ);
		}
		
		public OutputTableStreamer(ParameterSet p, MetaSchema s, System.IO.Stream inp) : this(p, s, inp, null)
		{
		}
		
		/// <summary>
		/// Marks the parameter set output-ready and keeps the schema list, whose entries are
		/// consumed one per table or dataset parameter, in parameter order.
		/// </summary>
		public OutputTableStreamer(ParameterSet p, MetaSchema s, System.IO.Stream inp, Session curSession)
		{
			parms = p;
			schemas = s.Schemas;
			parms.setOutputReady();
			inputStream = inp;
			session = curSession;
			trace = RunTimeProperties.tracer;
		}
		
		/// <summary>
		/// Builds the containers only, and the rows are read later by fillResults; results go out
		/// through parms.setValue, the return value is always null, and the session argument rather
		/// than the stored field is handed to each table.
		/// </summary>
		public virtual O4GLDataSet createResults(Session session)
		{
			
			int metaSchemaCount = 0;
			
			for (int i = 1, cnt = parms.NumParams; i <= cnt; i++)
			{
				if (parms.isDataTable(i))
				{
					if (parms.isOutput(i))
					{
						// metaSchemaCount advances for every table parameter, output or not, so
						// the schema list also holds entries for input tables.
						DataTableMetaDataIndicator currMDI = (DataTableMetaDataIndicator) schemas[metaSchemaCount];
						
						if (currMDI.GetMetaData() == null)
						{
							// A null schema leaves the parameter null, and fillResults later
							// consumes that table's header without reading rows.
							parms.setValue(i, null);
						}
						else
						{
							// recvLargeParams sets ReadHdr when large parameters were streamed
							// first; the pending header is consumed here once and the flag
							// cleared, so only the first table after them reads it.
							if (parms.ReadHdr)
							{
								/* One byte indicating type */ try
								{
									int tag = inputStream.ReadByte();
									if (trace.TraceLevel >= TRACE_DATA_READ)
										traceTag(tag);
									if (tag == TABLE_TAG)
									{
										/* size of table */
										tag = inputStream.ReadByte();
										/* size of table cont.*/
										tag = inputStream.ReadByte();
									}
								}
								catch (System.IO.IOException ioe)
								{
									ExceptionConverter.convertIOException(ioe);
								}
								parms.ReadHdr = false;
							}
							
							DataTableMetaData dtmdCurrent = (DataTableMetaData) currMDI.GetMetaData();
							
							if (parms.getStrongTypeName(i) != null)
								dtmdCurrent.StrongTypeName = parms.getStrongTypeName(i);
							
							System.Data.DataTable dt = null;
							// For input-output parameters the caller's DataTable is reused after
							// Clear, so its schema is kept but the old rows are dropped.
							if (!parms.isOutputOnly(i))
							{
								dt = ((System.Data.DataTable) parms.getValue(i));
								if (dt != null)
									dt.Clear();
							}
							
							O4GLDataTable output = new O4GLDataTable(dtmdCurrent, new StreamReader(inputStream) , i, null, dt, session);

							bool useCustom = false;
							if (parms.getStrongTypeName(i) != null)
								useCustom = true;

							// Columns are built from metadata only when neither a strong type nor
							// a caller table supplies them; on failure the rethrown message names
							// the table.
							if (!useCustom && dt==null)
							{
								try
								{
									output.FillColumns();
								}
								catch (Open4GLException oe)
								{
									string message = oe.Message;
									message += " in DataTable '" + dtmdCurrent.BufferName + "'.";
									throw new Open4GLException(message, oe);
								}
							}

							// Passes true when the columns came from a strong type or the caller's
							// table rather than from FillColumns.
							output.FillMetaData(dtmdCurrent, (useCustom || dt!=null));

							parms.setValue(i, output);
						}
					}
					metaSchemaCount++;
				}
				
				if (parms.isDataSet(i))
				{
					if (parms.isOutput(i))
					{
						DataSetMetaDataIndicator currMDI = (DataSetMetaDataIndicator) schemas[metaSchemaCount];
						
						if (currMDI.MetaData == null)
						{
							parms.setValue(i, null);
						}
						else
						{
							if (parms.ReadHdr)
							{
								/* One byte indicating type */ try
								{
									int tag = inputStream.ReadByte();
									if (trace.TraceLevel >= TRACE_DATA_READ)
										traceTag(tag);
									if (tag == TABLE_TAG)
									{
										/* size of table */
										tag = inputStream.ReadByte();
										/* size of table cont.*/
										tag = inputStream.ReadByte();
									}
								}
								catch (System.IO.IOException ioe)
								{
									ExceptionConverter.convertIOException(ioe);
								}
								parms.ReadHdr = false;
							}
							
							DataSetMetaData dsmdCurrent = currMDI.MetaData;
							bool useCustom = false;
							if (parms.getStrongTypeName(i) != null) useCustom = true;
							if (useCustom)
								dsmdCurrent.StrongTypeName = parms.getStrongTypeName(i);
							
							System.Data.DataSet ds = null;
							if (!parms.isOutputOnly(i))
							{
								ds = ((System.Data.DataSet) parms.getValue(i));
								if (ds != null)
									ds.Clear();
							}

							O4GLDataSet output = new O4GLDataSet(dsmdCurrent, null, currMDI.ParamNum, ds);
							for (int x = 0; x < currMDI.MetaData.TableCount; x++)
							{
								DataTableMetaData dtmdCurrent = (DataTableMetaData) dsmdCurrent.dtmdi[x].GetMetaData();
								System.Data.DataTable dt = null;
								// With a strong type or a caller DataSet, the x-th existing table
								// is matched to the x-th metadata table by position; otherwise a
								// new table is built and added.
								if (useCustom || ds != null)
								{
									dt = output.DataSet.Tables[x];
								}

								O4GLDataTable temp = new O4GLDataTable(dtmdCurrent, new StreamReader(inputStream), i, dt, null, session);
								if (dt == null)
								{
									try 
									{
										temp.FillColumns();
									}
									catch (Open4GLException oe)
									{
										string message = oe.Message;
										message += " in DataTable '" + dtmdCurrent.BufferName + "'.";
										throw new Open4GLException(message, oe);
									}
									output.addO4GLDataTable(temp);
									output.addDataTable(temp.DataTable);
								}
								else
								{
									output.addO4GLDataTable(temp);
								}

								temp.FillMetaData(dtmdCurrent, (useCustom || ds!=null));
							}
							// Relations are created only for DataSets built here. ChildIx and
							// ParentIx are 1-based, so ParentIx 1 selects Tables[0]; each column
							// pair is looked up by name, and no constraints are created.
							if (parms.getStrongTypeName(i) == null && ds==null)
							{
								for (int x = 0; x < currMDI.MetaData.NumRelations; x++)
								{
									DataRelationMetaData temp = dsmdCurrent.drmd[x];
									System.Data.DataTable child = output.DataSet.Tables[temp.ChildIx - 1];
									System.Data.DataTable parent = output.DataSet.Tables[temp.ParentIx - 1];
									System.Data.DataColumn[] child_cols = new System.Data.DataColumn[temp.NumPairs];
									System.Data.DataColumn[] parent_cols = new System.Data.DataColumn[temp.NumPairs];
									for (int i1 = 0; i1 < temp.NumPairs; i1++)
									{
										string parentID = temp.GetPair(i1 + 1, 1);
										string childID = temp.GetPair(i1 + 1, 2);
										parent_cols[i1] = parent.Columns[parentID];
										child_cols[i1] = child.Columns[childID];
									}
									System.Data.DataRelation relation = new System.Data.DataRelation(temp.Linkname , parent_cols, child_cols, false);
									output.DataSet.Relations.Add(relation);
								}
							}
							// Nested flags pair DataSet relation x with metadata relation x by
							// position; a flag is only ever set, never cleared.
							for (int x = 0; x < currMDI.MetaData.NumRelations; x++)
							{
								DataRelationMetaData temp = dsmdCurrent.drmd[x];
								System.Data.DataRelation rel = output.DataSet.Relations[x];
								if (temp.Nested) rel.Nested = true;
							}
							output.Session = session;
							parms.setValue(i, output);
						}
					}
					metaSchemaCount++;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Reads the row data into each object stored by createResults, following the same
		/// parameter order as the stream.
		/// </summary>
		public virtual void  fillResults(Session session)
		{
			try
			{
				int checkRest = 0;
				for (int i = 1, cnt = parms.NumParams; i <= cnt; i++)
				{
					if (parms.isDataTable(i))
					{
						if (parms.isOutput(i))
						{
							System.Object o = parms.getValue(i);
							if (o != null)
							{
								// Headers of the null tables seen since the last filled one are
								// consumed first, keeping the stream aligned with this table's
								// data.
								if (checkRest > 0)
								{
									processSkipTags(checkRest);
									checkRest = 0;
								}
								// Types are compared exactly; a DataSet that wraps a single table
								// fills only that table.
								if (o.GetType() == System.Type.GetType("Progress.Open4GL.DynamicAPI.O4GLDataSet"))
								{
									O4GLDataSet odt = (O4GLDataSet) o;
									if (odt.isJustDataTable)
									{
										O4GLDataTable temp = odt.getO4GLDataTable(0);
										temp.FillSelf();
									}
									else
										odt.FillSelf(parms);
								}
								if (o.GetType() == System.Type.GetType("Progress.Open4GL.DynamicAPI.O4GLDataTable"))
								{
									O4GLDataTable odt = (O4GLDataTable) o;
									odt.FillSelf();
								}
							}
							else
							{
								checkRest++;
								trace.print("\tOUTPUT table, parameter: " + i + " is null. Reading header", TRACE_CHECKUP);
							}
						}
					}
					if (parms.isDataSet(i))
					{
						if (parms.isOutput(i))
						{
							System.Object o = parms.getValue(i);
							if (o != null)
							{
								if (checkRest > 0)
								{
									processSkipTags(checkRest);
									checkRest = 0;
								}
								if (o.GetType() == System.Type.GetType("Progress.Open4GL.DynamicAPI.O4GLDataSet"))
								{
									O4GLDataSet ods = (O4GLDataSet) o;
									ods.FillSelf(parms);
								}
							}
							else
							{
								checkRest++;
								trace.print("\tOUTPUT table, parameter: " + i + " is null. Reading header", TRACE_CHECKUP);
							}
						}
					}
				}
				// Trailing null tables skip one header fewer than counted: two null tables at the
				// end give checkRest 2, and one header is read.
				if (checkRest > 0)
				{
					processSkipTags(checkRest - 1);
				}
			}
			catch (System.Exception e)
			{
				throw e;
			}
		}
		
		/// <summary>
		/// Each skipped header must be a table tag followed by two size bytes; any other byte,
		/// including -1 at the end of the stream, throws a ClientException.
		/// </summary>
		private void  processSkipTags(int numToSkip)
		{
			while (numToSkip > 0)
			{
				int tag = inputStream.ReadByte();
				if (trace.TraceLevel >= TRACE_DATA_READ)
					traceTag(tag);
				if (tag == TABLE_TAG)
				{
					/* size of table */
					tag = inputStream.ReadByte();
					/* size of table cont.*/
					tag = inputStream.ReadByte();
				}
				else
				{
					throw new ClientException(BAD_TAG, 16, new System.Object[]{ tag + ". Expected table tag" });
				}
				numToSkip--;
			}
		}
		private ParameterSet parms;
		/// <summary>
		/// Holds one metadata indicator per table or dataset parameter, indexed by metaSchemaCount.
		/// </summary>
		private System.Collections.ArrayList schemas;
		private System.Collections.ArrayList infoSet;
		private int numOutputSets;
		private System.IO.Stream inputStream;
		private Tracer trace;
		private Session session;
	}
}
