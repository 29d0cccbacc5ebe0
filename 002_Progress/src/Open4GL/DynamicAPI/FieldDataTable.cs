/*
 * Presents the field descriptions in a DataTableMetaData as rows, one row per field. Read and next
 * move a shared cursor, current, which getValue uses as the field index. setValue instead takes an
 * explicit field index. ProDataException raised by the metadata is wrapped in Open4GLError.
 */
using Progress.Open4GL;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.DynamicAPI
	{
	/// <summary> Wrapper for a Column data structure set returned by a getDataSetSchema
	/// call.  Simply provides access to the Column metadata in this
	/// resultset.
	/// </summary>
	public class FieldDataTable : DataTableBase
	{						
		// For internal use only.
		private DataTableMetaData metaData;
		private int numflds;
		private int current;
		private bool moreRows;

		internal FieldDataTable(DataTableMetaData r):base()
		{
			metaData = r;
			current = 0;
			moreRows = true;
			try
			{
				numflds = metaData.FieldCount;
			}
			catch (ProDataException pe)
			{
				throw new Open4GLError(pe);
			}
		}

		/// <summary> See JDBC ResultSet.next()</summary>
		public bool Read()
		{
			// The cursor is post-incremented even on failure. With numflds 2, current goes to 1
			// and 2 on the two true results, then to 3 on the false one. Field positions are
			// therefore 1-based, and current is 0 until the first Read.
			if (!(current++ < numflds))
				return false;
			return true;
		}

		override
		public bool next()
		{
			// next moves the same cursor as Read, so calling both in turn skips fields.
			if (Read())
			{
				moreRows = false;
				return true;
			}
			else
				return false;
		}
        
		public bool wasNull()	
		{
			// This reports false whatever getValue returned for the current row.
			return false;
		}
		
		override
		public System.Object getValue(int pos)
		{
			try
			{
				// pos picks the SchemaColumn property, while current picks the field. Calling this
				// before any Read asks the metadata for field 0.
				switch (pos)
				{
					case (int)SchemaColumn.Type : 
						return (System.Int32) metaData.getFieldProType(current);
					case (int)SchemaColumn.Extent : 
						return (System.Int32) metaData.getFieldExtent(current);
					case (int)SchemaColumn.Name : 
						return (System.String) metaData.getFieldName(current);
					case (int)SchemaColumn.Position :
						return (System.Int32)metaData.getPosition(current);
					case (int)SchemaColumn.UserOrder :
						return (System.Int32)metaData.getUserOrder(current);
					case (int)SchemaColumn.Flag :
						return (System.Int32)metaData.getFlag(current);
					case (int)SchemaColumn.InitialValue :
						return (System.String)metaData.getInitialValue(current);
					case (int)SchemaColumn.Caption :
						return (System.String)metaData.getCaption(current);
					case (int)SchemaColumn.XMLMapping :
						return (System.Int32)metaData.getXMLMapping(current);
					case (int)SchemaColumn.ExtendedProperties :
						return (System.String)metaData.getExtendedProps(current);
					case (int)SchemaColumn.HelpStr :
						return (System.String)metaData.getHelpStr(current);
					default:
						throw new Open4GLError();
				}
			}
			catch (ProDataException e)
			{
				throw new Open4GLError(e);
			}
		}

		/// <summary> Set value at position [schemaIndex][fieldIndex] of the metaData
		/// to value.  The data-type of value must match the schemaIndex
		/// column of the DataTable.
		/// </summary>
		public void setValue(int schemaIndex, int fieldIndex, System.Object value)
		{
			try
			{
				// Only Position, UserOrder, InitialValue, Caption and XMLMapping can be written.
				// Any other index throws Open4GLError. The value must unbox to int or cast to
				// string, and a mismatched type raises InvalidCastException, which is not caught
				// here.
				switch (schemaIndex)
				{

					case (int)SchemaColumn.Position:
						metaData.setPosition(fieldIndex, (int)value);

						break;
					case (int)SchemaColumn.UserOrder:
						metaData.setUserOrder(fieldIndex, (int)value);
						break;
					case (int)SchemaColumn.InitialValue:
						metaData.setInitialValue(fieldIndex, (string)value);
						break;
					case (int)SchemaColumn.Caption:
						metaData.setCaption(fieldIndex, (string)value);
						break;
					case (int)SchemaColumn.XMLMapping:
						metaData.setXMLMapping(fieldIndex, (int)value);
						break;
					default:
						throw new Open4GLError();
				}
			}
			catch (ProDataException e)
			{
				throw new Open4GLError(e);
			}
		}
		
		}
	}
