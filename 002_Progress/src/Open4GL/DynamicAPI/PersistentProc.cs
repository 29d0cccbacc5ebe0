using System;
using System.Text;

using Progress.Open4GL;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.DynamicAPI
{
	/// <summary>
	/// A proxy for an Open4GL persistent procedure, populated by the Open4GL 
	/// TypeGenerator.
	/// </summary>
	/// <remarks>
	/// The methods of a persistent procedure are defined in its proxy 
	/// class as runProcedure(). Methods defined by this class are not considered 
	/// part of the persistent procedure signature, but exist in order to make 
	/// the proxy work as a standalone object. 
	/// </remarks>
	public class PersistentProc
	{
		private object procId;
		private Session session;
		private string fileName;
		/// <summary>
		/// Set from outside through deletedByServer(bool). When true, delete() skips the server
		/// call.
		/// </summary>
		private bool fDeletedByServer;

        // indicates persistent or stateless procedure
		private int stateMode;			// to indicate the state mode
        /// <summary>
        /// CRC of the upper-cased file name, boxed as long. It is sent instead of procId whenever
        /// stateMode is not 1.
        /// </summary>
        private object procSignature;
        private CRC32 crc;

        /// <summary>
        /// The session under which this object was created.
        /// </summary>
        public virtual Session Session
        {
            get
            {
                // Throws Open4GLException once the session is null or disconnected, so Session
                // cannot be read after delete().
                validate();
                return session;
            }
        }

        /// <summary>
        /// Whole file name with path info that is specified by the user at runtime.
        /// </summary>
        public virtual string FileName
        {
            get
            {
                return fileName;
            }
        }

        /// <summary>
        /// ProcId used from the server-side. If the proxy is stateless
        /// then returns procSignature,otherwise returns the normally
        /// assigned procId from the Appserver.
        /// </summary>
        public virtual object ProcId
        {
            get 
            {
                // Mode 1 returns the server-assigned id, which may be null. Other modes return the
                // name signature, which both constructors set.
                if (1 == this.stateMode)
                {
                    return this.procId;
                }
                return this.procSignature;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal PersistentProc(System.String name, System.Object id, Session s)
		{
			fileName = name;
			procId = id;
			session = s;
			fDeletedByServer = false;
            
            // This constructor always uses mode 1, so calls go through session.runProcedure with
            // the given id.
            this.stateMode  = 1;
            this.crc = new CRC32();
            // Needs fileName and crc assigned above. A null file name throws in ToUpper.
            genProcSignature();
		}

        /// <summary>
        /// Constructor for Persistent/stateless procedure
        /// </summary>
        internal PersistentProc(String persistProcName, Session s, int stateModel) 
        {
            // procId stays null until updateProcId supplies one. ProcId exposes it only in mode 1.
            fileName = persistProcName;
            // Initialize it with null
            procId = null;
            session = s;
            fDeletedByServer = false;
            // set the procedure type, persistent or stateless
            this.stateMode = stateModel;
            this.crc = new CRC32();
            // create a signature based on the procedure name.
            genProcSignature();
        }

        /// <summary>
        /// Override of Object.ToString().
        /// </summary>
        /// <returns>
        /// A "<" + base + "|" + session + "|" + fileName + "|" + procId + ">".
        /// </returns>
        public override String ToString() 
		{
			return "<" + base.ToString() + "|" + session + "|" + fileName + "|" + procId + ">";
		}
		
		/// <summary>
		/// Run an external procedure.
		/// </summary>
		/// <remarks>
		/// This overload is used for procedures which contain no 
		/// record-oriented parameters.
		/// </remarks>
		/// <param name="procedureName">
		/// The name of the external procedure.
		/// </param>
		/// <param name="parms">The ParameterSet describing the procedure.</param>
		public virtual void runProcedure(System.String procedureName, ParameterSet parms)
		{
			// Every public overload validates first, because runTheProcedure itself does not check
			// the session.
			validate();
            runTheProcedure(null, procedureName, parms, null);				
		}
												
		/// <summary>
		/// Run an external procedure with a request ID.
		/// </summary>
		/// <param name="requestID">
		/// An optional identifier associated with this procedure request.
		/// </param>
		/// <param name="procedureName">
		/// The name of the external procedure.
		/// </param>
		/// <param name="parms">The ParameterSet describing the procedure.</param>
		public virtual void runProcedure(System.String requestID, System.String procedureName, ParameterSet parms)
		{
			validate();
            runTheProcedure(requestID, procedureName, parms, null);					
		}
		
		/// <summary>
		/// Run an external non-verbose procedure.
		/// </summary>
		/// <remarks>
		/// This method may only be used with procedures having non-verbose 
		/// record-oriented parameters.
		/// </remarks>
		/// <param name="procedureName">
		/// The name of the external procedure.
		/// </param>
		/// <param name="parms">The ParameterSet describing the procedure.</param>
		/// <param name="schema">
		///	Defines the structure of the returned TABLE/TABLE-HANDLE parameters.
		///	Can be <code>null</code> unless the procedure returns unknown tables.
		/// </param>
		public virtual void runProcedure(System.String procedureName, ParameterSet parms, MetaSchema schema)
		{
			validate();
            runTheProcedure(null, procedureName, parms, schema);					
		}

		/// <summary> 
		/// Run an external non-verbose procedure with a request ID.
		/// </summary>
		/// <param name="requestID">
		/// An optional identifier associated with this procedure request.
		/// </param>
		/// <param name="procedureName">
		/// The name of the external procedure.
		/// </param>
		/// <param name="parms">The ParameterSet describing the procedure.</param>
		/// <param name="schema">
		///	Defines the structure of the returned TABLE/TABLE-HANDLE parameters.
		///	Can be <code>null</code> unless the procedure returns unknown tables.
		/// </param>
		public virtual void runProcedure(System.String requestID, System.String procedureName, ParameterSet parms, MetaSchema schema)
		{
			validate();
            runTheProcedure(requestID, procedureName, parms, schema);					
		}

        /// <summary>
        /// Run the procedure( either Persistent or stateless)
        /// </summary>
        protected void runTheProcedure(System.String requestID, 
                         System.String procedureName, 
                         ParameterSet parms, MetaSchema schema) 
        {
            // Mode 1 targets the server-side instance by procId. Other modes send "file:procedure"
            // plus the signature and the mode, with no server instance.
            if (1 == this.stateMode)
            {
                session.runProcedure(requestID, procedureName, 
                                       parms, procId, schema  );	
            }
            else
            {
                // Appending persistent procedure name with procedureName
                // because that is where it's hosted and procName is the function within
                this.session.runStatelessProcedure(requestID, fileName + ":" + procedureName, 
                                                 parms, procSignature, schema,
                                                 this.stateMode );
            }
        }

		/// <summary>
		/// Mark the server object as already deleted.
		/// </summary>
		/// Parameter indicates whether this procedure proxy was deleted
		/// by Appserver or not.  This method only sets this proxy object
		/// value immdiately.
		/// indicate server has deleted this object already
		/// <param name="state">true if server deleted it.</param>
		public virtual void deletedByServer(System.Boolean state)
		{
			fDeletedByServer = state;
		}

		/// <summary>
		/// Indicate whether the server object has already been deleted.
		/// </summary>
		///
		/// call this method to know if the AppServer has 
		/// deleted this object already without further
		/// contact.
		///
		/// <returns>True if server object has been deleted.</returns>
		///
		public virtual System.Boolean deletedByServer()
		{
			return fDeletedByServer;
		}

		/// <summary>
		/// Delete this procedure proxy by deleting the object on the 
		/// Appserver.
		/// </summary>
		public virtual void  delete()
		{
			// After the first delete, session is null, so repeated calls return here without
			// contacting the server.
			if (!isValid())
				return ;
			
			// Only mode 1 has a server object to delete. procId is sent as a one-row table, so it
			// must be a boxed long at this point.
			if (!fDeletedByServer && 1 == this.stateMode)
			{
				session.deleteProcedures(this, new ProcListDataTable(procId), ProcListMetaData.metaData);
			}
			// Clearing session makes isValid false, so later runs and reads of Session throw.
			session = null;
		}

        /// <summary>
		/// This method determines if the object is still valid or not.
		/// 
		/// Call this method to validate the state of this object.
		/// if this method is not valid, an Open4GLException
		/// for an invalid procedure in the session is thrown.
		/// </summary> 
		/// 
		private void validate()
		{
			if ( !isValid() )
				throw new Open4GLException(51L, (object[]) null);
		}
		
		/// <summary>
		/// Determine if this procedure is valid.
		/// </summary>
		/// <returns>true if valid.</returns>
		public virtual System.Boolean isValid()
		{
			// False both after delete() and when the session has dropped its connection.
			if (session != null && session.isConnected())
				return true;
			else
				return false;
		}

		/// <summary>
		/// Finalizer.
		/// </summary>
		~PersistentProc()
		{
		}

		/// <summary>
		/// Updates the internal procId object with the new procId object.
		/// </summary>
		/// <returns>
		/// The previous procId.
		/// </returns>
		/// <param name="newProcId">The new procId object.</param>
		public System.Int64 updateProcId(System.Int64 newProcId)
		{
			// procId must be null or a boxed long, or the unboxing cast throws. Returns 0 when no
			// id was set.
			Int64 temp = (procId == null) ? 0L : (long) procId;
			procId = newProcId;
			return temp;
		}

        // This method is used to generate a unique signature for each
        // persistent procedure name supplied by the user. The procedure
        // name is converted to uppercase , encoded into ascii byte 
        // values and then a crc32 value is computed (used as its
        // signature) and returned.
        public void genProcSignature()
        {
            byte[] procName;
            ASCIIEncoding ascii = new ASCIIEncoding(); 

            // Upper-casing makes the signature case-insensitive, so "orders.p" and "ORDERS.P"
            // match. ASCIIEncoding turns non-ASCII characters into '?', so names that differ only
            // there give the same value.
            procName = ascii.GetBytes(this.fileName.ToUpper());
            // Reset is required here because Update continues from whatever value the shared crc
            // holds.
            crc.Reset();
            // The uint result is widened to long, so the stored signature is always 0..4294967295
            // and never negative.
            crc.Update(procName);
            // convert it to a signed long and save it.
            procSignature = (long) crc.GetValue();
        }// END of genProcSignature method
	}// END of PersistentProc class
}
