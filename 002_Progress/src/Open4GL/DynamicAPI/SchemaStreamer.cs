using System;
using System.IO;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using Progress.Open4GL.Exceptions;
using Progress.Message;

namespace Progress.Open4GL.DynamicAPI
{
  /// <summary> SchemaStreamer streams the MetaSchema data that comes from the AppServer.
  /// 
  /// </summary>
  internal class SchemaStreamer
  {
    private ArrayList schema;
    private System.IO.Stream oStream;
    private int tableCount;
    private OutputBuffer outBuffer;
    private ColumnStreamer colStreamer;
    private ParameterSet paramSet;
    private Session session;
        
    /// <summary>
    /// With a null MetaSchema only the session is stored; streamOut0 then returns before touching
    /// the stream, buffer or parameters, so leaving them unset is harmless.
    /// </summary>
    internal SchemaStreamer(MetaSchema s, ParameterSet parms, System.IO.Stream o, OutputBuffer outStream, Session curSession)
    {
      session = curSession;

      if (s == null)
      {
        schema = null;
        tableCount = 0;
      }
      else
      {
        schema = s.Schemas;
        oStream = o;
        tableCount = s.SchemaCount;
        outBuffer = outStream;
        colStreamer = new ColumnStreamer();
        paramSet = parms;
      }
    }

    /// <summary>
    /// Wraps client, ProDataException and I/O failures from streaming in Open4GLError, so callers
    /// get one error type for these cases.
    /// </summary>
    internal virtual void  streamOut()
    {
      try
      {
        streamOut0();
      }
      catch (ClientException e)
      {
        throw new Progress.Open4GL.Exceptions.Open4GLError(e);
      }
      catch (ProDataException e)
      {
        throw new Progress.Open4GL.Exceptions.Open4GLError(e);
      }
      catch (IOException e)
      {
        throw new Progress.Open4GL.Exceptions.Open4GLError(e);
      }
    }

    /// <summary>
    /// Writes a stand-alone triplet: the 'R' version byte, the two caller-supplied length bytes
    /// (high first), then one payload byte. The caller passes 0 and 1, so the framed length matches
    /// the single byte that follows.
    /// </summary>
    private void  streamEmptyTable(byte high, byte low)
    {
      oStream.WriteByte((System.Byte) ((System.Byte) 82));
      /* version R */
      oStream.WriteByte((System.Byte) high);
      oStream.WriteByte((System.Byte) low);
      oStream.WriteByte((System.Byte) ((System.Byte) 14));
    }/* meta triplet */

    /// <summary> Stream out one DataTableMetaData object
    /// </summary>
    /// <param name="DataTableMetaData">to stream out
    /// </param>
    private void  streamOutDataTable(DataTable dt, DataTableMetaDataIndicator ind)
    {
      DataTableMetaData dtmd = (DataTableMetaData) ind.GetMetaData();

      // Is server V10 or later and no-schema-marshal true on the
      // datatable or at the global level?
      int schemaVer = 0;
      // schemaVer stays 0 for servers before V10. It is 4 when no-schema-marshal is set on this
      // table or globally, and 2 otherwise. It picks both the TableDataTable constructor and the
      // metadata layout used to stream.
      if (session.serverMajorVersion > 9)
      {
        if (ProDataTable.GetNoSchemaMarshal(dt) || RunTimeProperties.NoSchemaMarshal)
          schemaVer = 4; // key-less schema
        else
          schemaVer = 2; // V10 schema
      }

      TableDataTable tableDataTable = null;  
      FieldDataTable fieldDataTable = null;
      // Pre-V10 servers get only the basic table row and a field table built from the metadata,
      // with no per-column properties from the DataTable.
      if (session.serverMajorVersion < 10)
      {
        tableDataTable = new TableDataTable(ind.ParamNum, ind.InOut, dtmd.FieldCount);
        fieldDataTable = new FieldDataTable(dtmd);
      }
      else
      {
        // Create the common arguments
        int flags = 0;
        // Flag bits are OR-ed together, so the metadata and the DataTable can each set the same
        // bit (2) without conflict. With no DataTable, only the metadata bit can be set.
        if (dtmd.BImageFlag)
        {
          flags |= 2;
        }
        if (dt != null)
        {
          if (ProDataTable.GetDataSourceModified(dt))
            flags |= 16;
          if (ProDataTable.GetRejected(dt))
            flags |= 8;
          if (!ProDataTable.GetUndo(dt))
            flags |= 1;
          if (ProDataTable.GetBImageFlag(dt))
            flags |= 2;
        }
        
        // The table name comes from the metadata buffer name, then the DataTable name, then the
        // literal "buff". Null and empty names are both skipped.
        string tableName = null;
        if (dtmd.BufferName != null && dtmd.BufferName.Length != 0)
        {
          tableName = dtmd.BufferName;
        }
        if (tableName == null)
        {
          // If the table name was not found in the meta-data, check if the
          // dt has a name
          if (dt != null && dt.TableName != null && dt.TableName.Length != 0)
             tableName = dt.TableName;
        }
        
        // If we failed, use a default table name
        if (tableName == null)
        {
            tableName = "buff";
        }

        int undoTableIX = 0;
        
        String errorString = null;
        int defaultbufferhandle = 0;

        // The key-less schema builds no field table. Only the table row is streamed for it further
        // down.
        if (schemaVer == 4)
        {
          tableDataTable = new TableDataTable(ind.ParamNum, ind.InOut, dtmd.FieldCount,
                                              "utf-8", tableName, undoTableIX, 
                                              flags, errorString, defaultbufferhandle);
        }
        else
        {
          // Get Other specific properties..
          String indexCols = null;
          String indexInfo = null;
          String dataTableNamespaceURI = null;
          if (dt != null)
            dataTableNamespaceURI = dt.Namespace;
          String dataTableNamespacePrefix = null;
          if (dt != null)
            dataTableNamespacePrefix = dt.Prefix;
          if (dt != null)
            indexCols = GetMultiIxCols(dt);
          // Now create the datatables
          tableDataTable = new TableDataTable(ind.ParamNum, ind.InOut, dtmd.FieldCount,
                                              "utf-8", tableName, undoTableIX, 
                                              flags, errorString, defaultbufferhandle, indexCols,
                                              indexInfo, dataTableNamespaceURI, dataTableNamespacePrefix);
          fieldDataTable = new FieldDataTable(dtmd);

          // Per-column values are filled only when the caller passed a DataTable; otherwise the
          // field table holds just what FieldDataTable derives from the metadata.
          if (dt != null)
          {
            // validate position and user order values
            validateProperties(dt, dtmd);

            // Set field related information if dt is non-null.
            DataColumn dc;
            for (int i = 1; i <= dtmd.FieldCount; i++)
            {
              // fieldToColumn is 1-based and the Columns indexer is 0-based, so field 1 mapped to
              // column 1 reads Columns[0].
              int columnNum = dtmd.fieldToColumn(i, 1) - 1; // -> zero based
              
              dc = dt.Columns[columnNum];

              // column position
              int position = ProDataTable.GetPosition(dc);
              fieldDataTable.setValue(4, i, position);

              // column user order
              int uo = ProDataTable.GetUserOrder(dc);
              fieldDataTable.setValue(5, i, uo);

              // column initial val
              string initialVal = ProDataTable.GetInitialValue(dc);
              fieldDataTable.setValue(7, i, initialVal);

              // Mark extent columns.
              if (ProDataTable.IsExtentColumn(dc))
              {
                // Check if it was initially null.
                string baseCaption = ProDataTable.GetBaseCaption(dc);
                if (baseCaption != null)
                  fieldDataTable.setValue(8, i, baseCaption);
              }
              else
              {
                if (dc.Caption != null)
                  fieldDataTable.setValue(8, i, dc.Caption);
              }

              // handle embedded xml.
              fieldDataTable.setValue(9, i,
                                      dtmd.getProXMLMapping(dc.ColumnMapping));
            } // for
          } // dt != null
        } //default else
      } // V10 or later

      // Create the streams
      InputTableStreamer inputTableStreamer = new InputTableStreamer(outBuffer);
      // The stream calls must match the field-table choice above. Pre-V10 uses
      // streamSchemaResultSet, V10 schema streams both tables with the V2 metadata, and key-less
      // streams only the table row with V4.
      if (session.serverMajorVersion < 10)
      {
        // Stream out V71 schema
        inputTableStreamer.streamSchemaResultSet(tableDataTable, 
          TableParamMetaSchema.metaData,
          session.serverMajorVersion, schemaVer);
        inputTableStreamer.streamSchemaResultSet(fieldDataTable, FieldParamMetaSchema.metaData,
          session.serverMajorVersion, schemaVer);
      }
      else
      {
        if (schemaVer == 2)
        {
          // Stream out V10 schema
          inputTableStreamer.streamResultSet(tableDataTable, 
            TableParamMetaSchema.metaDataV2,
            session.serverMajorVersion, schemaVer);
          inputTableStreamer.streamResultSet(fieldDataTable, FieldParamMetaSchema.metaDataV2, 
            session.serverMajorVersion, schemaVer);
        }
        else
        {
          // Stream out key-less schema
          inputTableStreamer.streamResultSet(tableDataTable, 
            TableParamMetaSchema.metaDataV4,
            session.serverMajorVersion, schemaVer);
        }
      }
     
      // Stream the dataset triplet to the server
      oStream.WriteByte((System.Byte) ((System.Byte) 82)); /* version R */
      
      // The buffer length is written as two bytes, high byte first, after the 'R' version byte.
      // The payload that follows is exactly outBuffer.Len bytes.
      short len = (short) outBuffer.Len;
      oStream.WriteByte(Util.getHighByte(len));
      oStream.WriteByte(Util.getLowByte(len));

      oStream.Write(outBuffer.Buf, 0, outBuffer.Len);
    }
    
    // Validate presence of position and user order information and update
    // these values if they have duplicate or -1 values.
    private void validateProperties(DataTable dt, DataTableMetaData meta)
    {
      bool fixPos = false;
      bool fixUorder = false;
      HashSet<int> vals = new HashSet<int>();   // For checking dups.
      HashSet<int> posVals = new HashSet<int>();  // For checking valid pos values.

      for (int i = 1; i <= meta.FieldCount; i++)
      {
        int columnNum = meta.fieldToColumn(i, 1) - 1; // -> zero based

        // Once a property is known to need renumbering, it is not read again. The scan stops early
        // when both need it.
        if (!fixPos)
        {
          int pos = ProDataTable.GetPosition(dt.Columns[columnNum]);
          if ((pos == -1) || (!posVals.Add(pos)))
            fixPos = true;
        }
        if (!fixUorder)
        {
          int order = ProDataTable.GetUserOrder(dt.Columns[columnNum]);
          if ((order == -1) || ((!vals.Add(order))))
            fixUorder = true;
        }
        // All done?
        if (fixUorder && fixPos)
          break;
      }
      if (fixPos)
      {
        // Positions are reassigned in field order starting at 2, and user orders starting at 0.
        // For three fields that gives positions 2, 3, 4 and user orders 0, 1, 2.
        for (int i = 1, pos = 2; i <= meta.FieldCount; i++)
        {
          int columnNum = meta.fieldToColumn(i, 1) - 1; // -> zero based
          ProDataTable.SetPosition(dt.Columns[columnNum], pos++);
        }
      }
      if (fixUorder)
      {
        for (int i = 1, order = 0; i <= meta.FieldCount; i++)
        {
          int columnNum = meta.fieldToColumn(i, 1) - 1; // -> zero based
          ProDataTable.SetUserOrder(dt.Columns[columnNum], order++);
        }
      }
    }

    /// <summary>
    /// Builds the index description sent with the table, with entries joined by '.'. The primary
    /// key comes first as "1,col,...:name", unique indexes follow, and in the new format non-unique
    /// indexes come last. Returns null when nothing qualifies.
    /// </summary>
    private string GetMultiIxCols(DataTable dt)
    {
      string str = null;
      int n = 1;
      bool useNewIndexFormat = session.useNewIndexFormat();

      foreach(Constraint constraint in dt.Constraints)
      {
        if (constraint is UniqueConstraint)
        {
          UniqueConstraint uc = (UniqueConstraint) constraint;
          if (uc.IsPrimaryKey)
          {
            DataColumn[] uccols = uc.Columns;
            // Each primary-key entry starts with "1". An unnamed index gets "Idx" plus a running
            // counter shared with unique indexes, for example ":Idx1".
            str = "1";
            for (int i = 0; i < uccols.Length; i++)
              str = str + "," + uccols[i].ColumnName;
            if (uc.ConstraintName != null)
              str = str + ":" + uc.ConstraintName;
            else 
              str = str + ":Idx" + (n++);
          }
        }
      }

      foreach(Constraint constraint in dt.Constraints)
      {
        if (constraint is UniqueConstraint)
        {
          UniqueConstraint uc = (UniqueConstraint) constraint;
          DataColumn[] uccols = uc.Columns;
          bool addToBuf = false;

          // In the old format, only multi-column non-primary unique constraints are listed and no
          // "1," prefix is added. In the new format, every non-primary unique constraint is listed
          // with the prefix. With a key Id named PK and a unique (A,B) named U, the new format
          // gives "1,Id:PK.1,A,B:U" and the old gives "1,Id:PK.A,B:U".
          if (useNewIndexFormat == true)
          {
            if ((!uc.IsPrimaryKey) && (uccols != null))
              addToBuf = true;
          }
          else
          {
            if ((!uc.IsPrimaryKey) && (uccols != null) && (uccols.Length > 1))
              addToBuf = true;
          }

          if (addToBuf == true)
          { 
            if (str != null) 
              str = str + "."; // Separate it from the primary key entry
            if (useNewIndexFormat == true)
              str = str + "1,"; // Streamer will automatically handle the . only
            for(int i = 0; i < uccols.Length; i++)
            {
              if (i > 0) 
                str = str + ",";
              str = str + uccols[i].ColumnName;
            }
            if (uc.ConstraintName != null)
              str = str + ":" + uc.ConstraintName;
            else 
              str = str + ":Idx" + (n++);
          }
        }
      }
      if (useNewIndexFormat == true)
      {
        // The non-unique index text is taken verbatim from the table's extended properties, and
        // only in the new format.
        string nonUniqueBuf = (string)ProDataSet.getExtendedProp(dt.ExtendedProperties, "PROGRESS.nonUniqueIndexes");
        if (nonUniqueBuf != null)
        {
          if (str != null)
            str = str + "."; // Separate it from the primary key and Unique Index entry (if any so far)
          str += nonUniqueBuf;
        }
      }

      return str;
    }

    /// <summary> Stream out one DataSetMetaData object
    /// </summary>
    /// <param name="DataSetMetaData">to stream out
    /// </param>
    private void  streamOutDataSet(DataSet ds, DataSetMetaDataIndicator ind)
    {
      DataSetMetaData dsmd = (DataSetMetaData) ind.GetMetaData();
      if(ds != null)
      {
        if (ds.Namespace != null)
          dsmd.Namespace = ds.Namespace;
        if (ds.Prefix != null)
          dsmd.Prefix = ds.Prefix;

        if (ProDataSet.GetDataSourceModified(ds))
          dsmd.ProDataSourceModified = true;
        if (ProDataSet.GetRejected(ds))
          dsmd.ProRejected = true;
      }

      // Create the streams
      InputTableStreamer inputTableStreamer = new InputTableStreamer(outBuffer);

      // stream metadata version (2)
      // each triplet should include the stream version numbers
      inputTableStreamer.stream.WriteByte((byte)1);
      inputTableStreamer.stream.WriteByte((byte)1);
      inputTableStreamer.stream.WriteByte((byte)2);
      inputTableStreamer.stream.WriteByte((byte)2);
    
      // create streamer for column data
      ColumnStreamer colStreamer = new ColumnStreamer(outBuffer);
        
      colStreamer.streamColumn(dsmd.CodePage, 1);
      colStreamer.streamColumn(dsmd.DataSetName, 1);
      colStreamer.streamColumn(dsmd.ParmNum, 4);
      colStreamer.streamColumn(dsmd.InOut, 4);
      colStreamer.streamColumn(dsmd.TableCount, 4);
      colStreamer.streamColumn(dsmd.NumRelations, 4);
      colStreamer.streamColumn(dsmd.Flags, 4);
      colStreamer.streamColumn(dsmd.Namespace, 1);
      colStreamer.streamColumn(dsmd.Prefix, 1);
      colStreamer.streamColumn(dsmd.ExtendedProperties, 1);
      //-------------------------------------------------
      // now write the relation parameter metadata
      // the triplet contains 2 parts: the header, which should always
      // be in schema version 1, and the relation parameter metadata,
      // which will contain multiple infoColumns, the number of which
      // depends on the metadata schema version we're using

      // get the object which defines the relation parameter metadata
      if (dsmd.drmd != null && dsmd.drmd.Length > 0)
      {
        // write the header
        inputTableStreamer.stream.WriteByte((byte) 1);
        inputTableStreamer.stream.WriteByte((byte) 0);
        inputTableStreamer.stream.WriteByte((byte) 0);

        for(int iRel = 0; iRel < dsmd.drmd.Length; iRel ++)
        {
          // Update the nested property for relation set before the
          // describe schema of each relation triplet.
          if(ds != null)
          {
            for(int i = 0; i < ds.Relations.Count; i++)
            {
              String relName = ds.Relations[i].RelationName;
              if(relName.Equals(dsmd.drmd[iRel].Linkname))
              {
                dsmd.drmd[iRel].Nested = ds.Relations[i].Nested;
                break;
              }
            }
          }
          // write the relation parameter metadata for the current
          // schema version
          inputTableStreamer.stream.WriteByte((byte) 2);
          colStreamer.streamColumn(dsmd.drmd[iRel].ChildIx, 4);
          colStreamer.streamColumn(dsmd.drmd[iRel].ParentIx, 4);
          colStreamer.streamColumn(dsmd.drmd[iRel].Flag, 4);
          colStreamer.streamColumn(dsmd.drmd[iRel].NumPairs, 4);
          colStreamer.streamColumn(dsmd.drmd[iRel].PairsList, 1);
          colStreamer.streamColumn(dsmd.drmd[iRel].Linkname, 1);
          colStreamer.streamColumn(dsmd.drmd[iRel].ExtendedProperties, 1);
        }
      }
      
      // write dataset metadata triplet
      oStream.WriteByte((System.Byte) ((System.Byte) 82)); /* version R */

      // The dataset triplet is framed the same way as a table triplet. It must be written before
      // the table triplets, which reuse outBuffer.
      short len = (short) outBuffer.Len;
      oStream.WriteByte(Util.getHighByte(len));
      oStream.WriteByte(Util.getLowByte(len));

      oStream.Write(outBuffer.Buf, 0, outBuffer.Len);
      
      DataTable dt = null;

      // now stream the metadata for the tables
      // create the header for the first table
      for (int i = 0; i < dsmd.dtmdi.Length; i++)
      {
        outBuffer.reset();

        dt = null;
        if(ds != null)
          dt = ds.Tables[i];

        streamOutDataTable(dt, dsmd.dtmdi[i]);
      } // for
    }
    
    /// <summary> Stream the metaSchema out
    /// </summary>
    private void  streamOut0()
    {
      if (schema == null)
        return ;

      int n = 0;
      while (n < tableCount)
      {
        outBuffer.reset();

        MetaDataIndicator mdi = (MetaDataIndicator) schema[n];
        MetaDataBase mdBase = mdi.GetMetaData();
        bool isEmpty = false;

        if (mdBase != null)
        {
           if (mdBase.TypeCode == 0) // datatable
           {
             DataTableMetaData dmd = (DataTableMetaData)mdi.GetMetaData();
             if (dmd.FieldCount == 0)
               isEmpty = true;
           }
           else if (mdBase.TypeCode == 1) // dataset
           {
             DataSetMetaData dsmd = (DataSetMetaData)mdi.GetMetaData();
             if (dsmd.TableCount == 0)
               isEmpty = true;
           }
        }

        if ((mdBase == null) || isEmpty) // an TABLE-HANDLE parameter
        {
          // Stream a blank table
          byte high = 0, low = 1; // Simulate a very minimal datatable header
          streamEmptyTable(high, low);
        }
        else
        {
          if (mdBase.TypeCode == 0)
          {
            DataTableMetaDataIndicator dmdi = (DataTableMetaDataIndicator)schema[n];
            object obj = paramSet.getParameter(dmdi.ParamNum);
            // A null parameter passes the type check and is streamed from metadata only. Any
            // non-null value must be a DataTable or subclass, otherwise MetaDataException is
            // thrown.
            if (obj != null)
            {
              System.Type refType = typeof(System.Data.DataTable);
              System.Type actType = obj.GetType();
              if (refType != actType
                 && !obj.GetType().IsSubclassOf(refType))
              {
                String detail
                  = "Invalid MetaData type for parameter number " + dmdi.ParamNum;
                throw new MetaDataException(
                  JCMsg.jcMSG038, new object[] { detail });
              }
            }
            DataTable dataTable = (DataTable)obj;
            streamOutDataTable(dataTable, dmdi);
          }
          else if (mdBase.TypeCode == 1)
          {
            DataSetMetaDataIndicator dsmdi = (DataSetMetaDataIndicator)schema[n];
            object obj = paramSet.getParameter(dsmdi.ParamNum);
            if (obj != null)
            {
              System.Type refType = typeof(System.Data.DataSet);
              System.Type actType = obj.GetType();
              if (refType != actType
                 && !obj.GetType().IsSubclassOf(refType))
              {
                String detail
                  = "Invalid MetaData type for parameter number " + dsmdi.ParamNum;
                throw new MetaDataException(
                  JCMsg.jcMSG038, new object[] { detail });
              }
            }
            DataSet dataSet = (DataSet)obj;
            streamOutDataSet(dataSet, dsmdi);
          }
        }
        n++;
      } // while
    }
  }
}
