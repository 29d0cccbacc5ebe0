/*
 * Reads proxy ids one row at a time from a stream, which the constructor wraps in an O4GLDataTable
 * described by ProxyListMetaData. Each nextProxyID call reads the next row, stores column 1 as an
 * Int64 in ProxyID and traces it. At the end of the data it returns false, and ProxyID keeps the
 * last id read. A ProDataException is rethrown as Open4GLError 54 carrying its message.
 */
using System;
using System.IO;

using Tracer = Progress.Open4GL.DynamicAPI.Tracer;
using AppServerConnection = Progress.Open4GL.DynamicAPI.AppServerConnection;
using Session = Progress.Open4GL.DynamicAPI.Session;
using ProDataException = Progress.Open4GL.Exceptions.ProDataException;
using Open4GLError = Progress.Open4GL.Exceptions.Open4GLError;

namespace Progress.Open4GL.DynamicAPI
{
	
	/// <summary>
	/// Reads the list of proxy ids returned by the AppServer connection.
	/// </summary>
	
	internal class ProxyListReader
	{
		private void  InitBlock()
		{
			tracer = RunTimeProperties.tracer;
		}
		private System.IO.Stream stream;
		internal virtual long ProxyID
		{
			get
			{
				return proxyID;
			}
			
		}
		private O4GLDataTable proxySet;
		private long proxyID;
		private Tracer tracer;
		
		private Session session = null;
		internal ProxyListReader(System.IO.Stream stream, Session curSession)
		{
			// InitBlock runs first, so the tracer is set before nextProxyID uses it.
			InitBlock();
			session = curSession;
            proxySet = new O4GLDataTable(ProxyListMetaData.metaData, new StreamReader(stream), session);
		}
		
		internal virtual bool nextProxyID()
		{
			bool retval = false;
			
			try
			{
				retval = proxySet.Read();
				if (retval)
				{
					proxyID = proxySet.GetInt64(1);
					tracer.print("proxyListReader : server deleted proc= " + proxyID);
				}
			}
			catch (ProDataException e)
			{
				retval = false;
				throw new Open4GLError(54L, new System.Object[]{e.Message}, e);
			}
			
			return retval;
		}
		
        public O4GLDataTable getProxySet()
        {
            return proxySet;
        }
	}
}
