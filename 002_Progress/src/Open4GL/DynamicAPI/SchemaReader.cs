/* SchemaReader
 * You pass this a string, and you get back a MetaSchema object.
 */

using System;
using System.IO;
using System.Text;

namespace Progress.Open4GL.DynamicAPI
{
	using ConnectException		   = Progress.Open4GL.Exceptions.ConnectException;
	using SystemErrorException	   = Progress.Open4GL.Exceptions.SystemErrorException;
	using ProDataException		   = Progress.Open4GL.Exceptions.ProDataException;
	using JCMsg					   = Progress.Message.JCMsg;
	
	/// <summary> This gets the next schema from the stream based on the constructor passed
	/// in:
	///  
	/// </summary>
	/// <seealso cref="Progress.Open4GL.DynamicAPI.Tag">
	/// </seealso>
	internal class SchemaReader
	{
		private Stream stream;
		private Session session;
		
		internal SchemaReader(Stream s, Session curSession)
		{
			stream = s;
			session = curSession;
		}
		
		/// <summary> Reads off the meta schema information beginning with the MDATA tag
		/// to the end of the meta schema information for this table
		/// </summary>
		internal virtual DataTableMetaDataIndicator next()
		{
			// Returns null both for a missing stream and when the stream holds no further table
			// row, so callers can loop until null.
			if (stream == null)
				return null;
			try
			{
				// First read the flags and field count fields
				// Will return false if an EOS is issued
				O4GLDataTable metadt = 
				  new O4GLDataTable(TableParamMetaSchema.metaData, new StreamReader(stream), session);
				bool next = metadt.Read();
				if (!next)
					return null;
				
				// In this layout column 2 is the parameter number and column 3 the mode.
				int ext_flag		= metadt.GetInt32(1);
				int parm_number	= metadt.GetInt32(2);
				int l_mode		= metadt.GetInt32(3);
				int l_numFields	= metadt.GetInt32(4);
				try {
					metadt.GetInt32(8);
				} catch (Exception) {
					// ignore exceptions
				}
				
				DataTableMetaData metaData = new DataTableMetaData((int) ext_flag, (int) l_numFields, null);
				
				DataTableMetaDataIndicator ind = new DataTableMetaDataIndicator(metaData, (int) parm_number, (int) l_mode, metaData.StrongTypeName);
				// Exactly one table row per schema; a second one raises ClientException.
				next = metadt.Read();
				if (next) // Should have only read 1 metadt
					throw new ClientException(2, JCMsg.jcMSG017, null);
				
				O4GLDataTable fielddt = 
					new O4GLDataTable(FieldParamMetaSchema.metaData, new StreamReader(stream), session);
				
				// Field rows are read until Read returns false, and columns are numbered from 1 in
				// arrival order.
				int curCol = 1;
				for (; fielddt.Read(); ) {
					
					int ext_field_flag	= fielddt.GetInt32(1);
					int l_field_type	= fielddt.GetInt32(2);
					String col_name		= fielddt.GetString(3);
					
					metaData.setFieldDesc(curCol++, col_name, (int) l_field_type, (int) ext_field_flag);
				}
				
				return (DataTableMetaDataIndicator)ind;
			}
			catch (ProDataException e)
			{
				throw ExceptionConverter.convertFromProDataException(e);
			}
		}
	}
}
