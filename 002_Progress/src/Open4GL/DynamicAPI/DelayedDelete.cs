/*
 * Holds a persistent procedure, its procedure list table and that table's schema, so a deletion
 * can be sent later through the session.
 */
namespace Progress.Open4GL.DynamicAPI
{
    
    internal class DelayedDelete : DelayedRequest
    {
        private PersistentProc procedure;
        
        private ProcListDataTable pSet;
        
        private DataTableMetaData pMeta;
        
        internal DelayedDelete(PersistentProc p, ProcListDataTable s, DataTableMetaData m)
        {
            procedure = p;
            pSet = s;
            pMeta = m;
        }
        
        /// <summary>
        /// Any exception from deleteProceduresNoLock is caught and dropped, so the caller never
        /// learns that a deletion failed.
        /// </summary>
        public virtual void sendRequest(Session session)
        {
            try
            {
                session.deleteProceduresNoLock(procedure, pSet, pMeta);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
