using System;
using System.Collections;
using System.IO;
using System.Threading;
using Progress.Common.EhnLog;
using Progress.Open4GL.Broker;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.DynamicAPI
{
    /// <summary>
    /// An AppServer session of a session pool: runs requests over its
    /// connection, one at a time, and keeps the persistent procedures
    /// created on it.
    /// </summary>
    /// <remarks>
    /// A request is written as tables (see InputTableStreamer): the request
    /// row (RequestDataTable), the parameter rows (InputParameterStreamer),
    /// the bytes of the large input parameters, the procedure-id list of a
    /// delete, the schema triplets (SchemaStreamer) and the rows of the input
    /// tables (TableStreamer). The answer is read with OutputParamReader
    /// (ErrorMessageReader for an error answer), then the large output
    /// parameters, the output tables (SchemaFiller, OutputTableStreamer) and
    /// the procedure-id list (ProxyListReader): for a RUN PERSISTENT its first
    /// id is the new procedure, the other ids are procedures the AppServer deleted.
    /// </remarks>
    public class Session : AppServerConnection, IDisposable
    {
        private const int OUTPUT_BUFFER_SIZE = 8192;
        /// <summary>
        /// Static and shared by every session, and raised with Interlocked, so each id ("SE-1",
        /// "SE-2", ...) is unique within the process.
        /// </summary>
        private static int s_sessionCount = 0;

        private string m_sessionID;
        private int m_poolState;
        private int m_refCount;
        private long m_tsCreated;
        private string m_returnValue;
        private SessionLock m_lock;
        private Hashtable m_procs = new Hashtable();    // procId (long) -> PersistentProc
        /// <summary>
        /// Set before the answer is read, so endRequest can still drain it when reading throws.
        /// </summary>
        private SinkInputStream m_in;                   // the answer being read
        private O4GLDataSet m_anchor;                   // first output DataSet of the answer being read

        public Session(string url, IAppLogger log, IPoolProps props) : base(url, log, props)
        {
            m_sessionID = "SE-" + Interlocked.Increment(ref s_sessionCount);
            // A tick is 100 ns, so 10000 ticks make 1 ms, and 621355968000000000 is the tick count
            // at 1970-01-01. DateTime.Now is local time, so the count starts from midnight 1970
            // local time, not UTC.
            m_tsCreated = (DateTime.Now.Ticks - 621355968000000000) / 10000;
            m_lock = new SessionLock(this);
            m_broker.setSessionID(m_sessionID);
        }

        public string SessionID
        {
            get { return m_sessionID; }
        }

        /// <summary>State of this session in its pool (SessionPool.STATE_*).</summary>
        public int PoolState
        {
            get { return m_poolState; }
            set { m_poolState = value; }
        }

        /// <summary>RETURN-VALUE of the last procedure run.</summary>
        public string ReturnValue
        {
            get { return m_returnValue; }
        }

        internal O4GLDataSet Anchor
        {
            get { return m_anchor; }
        }

        /// <summary>Creation time, in milliseconds since 1970.</summary>
        public long tsCreated()
        {
            return m_tsCreated;
        }

        public override void connect(string requestID, string url, string userId, string password,
                                     string clientInfo, int startMode)
        {
            base.connect(requestID, url, userId, password, clientInfo, startMode);
            // Only sessions whose server has ASK enabled are registered; shutdown deregisters
            // every session either way.
            if (m_broker.ServerASKEnabled)
                ASKWatchDog.register(this);
        }

        public void addReference()
        {
            Interlocked.Increment(ref m_refCount);
        }

        /// <summary>Drops a reference; the last one disconnects the session.</summary>
        public void deleteReference()
        {
            // A session that never got addReference shuts down on its first deleteReference. Each
            // later call at or below zero calls shutdown again.
            if (Interlocked.Decrement(ref m_refCount) <= 0)
                shutdown();
        }

        /// <summary>Runs an external procedure.</summary>
        public void runProcedure(string requestID, string procName, ParameterSet parms)
        {
            runProcedure(requestID, procName, parms, null, null);
        }

        /// <summary>
        /// Runs an external procedure (procId null), or an internal procedure
        /// or function of the persistent procedure procId.
        /// </summary>
        public void runProcedure(string requestID, string procName, ParameterSet parms, object procId, MetaSchema schema)
        {
            // A procId with a function ParameterSet runs as FUNCTION. Without a procId it is
            // always NON_PERSISTENT, even for a function.
            int mode = procId == null ? Parameter.NON_PERSISTENT
                                      : (parms.isFunction() ? Parameter.FUNCTION : Parameter.INTERNAL);
            run(requestID, procName, mode, procId, parms, schema);
        }

        /// <summary>
        /// Runs an internal procedure or function (procName "file:name") of a
        /// single-run or singleton procedure, identified by procSignature.
        /// </summary>
        public void runStatelessProcedure(string requestID, string procName, ParameterSet parms,
                                          object procSignature, MetaSchema schema, int stateMode)
        {
            // This relies on each state mode's function mode being the next number after its
            // procedure mode.
            run(requestID, procName, parms.isFunction() ? stateMode + 1 : stateMode, procSignature, parms, schema);
        }

        /// <summary>RUN PERSISTENT of an external procedure.</summary>
        public PersistentProc runPersistentProcedure(string requestID, string procName, ParameterSet parms, MetaSchema schema)
        {
            // The procedure is recorded only after run returns, so a failed RUN PERSISTENT leaves
            // nothing in m_procs.
            long procId = run(requestID, procName, Parameter.PERSISTENT, null, parms, schema);
            PersistentProc proc = new PersistentProc(procName, procId, this);
            lock (m_procs)
                m_procs[procId] = proc;
            return proc;
        }

        /// <summary>A single-run or singleton procedure: the AppServer runs it on each call.</summary>
        public PersistentProc runPersistentProcedure(string procName, int stateModel)
        {
            // No request is sent and nothing is added to m_procs.
            return new PersistentProc(procName, this, stateModel);
        }

        /// <summary>Deletes persistent procedures; queued if a request is running.</summary>
        internal void deleteProcedures(PersistentProc proc, ProcListDataTable procList, DataTableMetaData metaData)
        {
            // Any result but LOCKED means the DelayedDelete was left in the queue, so it must not
            // run here as well.
            if (m_lock.lockQueue(false, "delete", new DelayedDelete(proc, procList, metaData)) != SessionLock.LOCKED)
                return;
            try
            {
                deleteProceduresNoLock(proc, procList, metaData);
            }
            finally
            {
                m_lock.unLock();
            }
        }

        /// <summary>
        /// The caller holds the session lock. The procedure leaves m_procs only if the request did
        /// not throw.
        /// </summary>
        internal void deleteProceduresNoLock(PersistentProc proc, ProcListDataTable procList, DataTableMetaData metaData)
        {
            request(null, proc.FileName, Parameter.DELETE_PERSISTENT, proc.ProcId, new ParameterSet(0), null, procList, metaData);
            lock (m_procs)
                m_procs.Remove(proc.ProcId);
        }

        private long run(string requestID, string procName, int mode, object procId, ParameterSet parms, MetaSchema schema)
        {
            // The lock is held over both the request and its answer, so requests on one session
            // never interleave.
            m_lock.aLock(false, requestID);
            try
            {
                return request(requestID, procName, mode, procId, parms, schema, null, null);
            }
            finally
            {
                m_lock.unLock();
            }
        }

        /// <summary>Sends one request and reads its answer; returns the id of a new persistent procedure.</summary>
        private long request(string requestID, string procName, int mode, object procId, ParameterSet parms,
                             MetaSchema schema, ProcListDataTable procList, DataTableMetaData procListMetaData)
        {
            m_trace.print(m_sessionID + " RUN " + procName + " mode= " + mode + " procId= " + procId, 2);
            SrcOutputStream output = null;
            try
            {
                if (schema == null)
                    schema = MetaSchema.getMetaSchema(parms);
                else
                    schema.ensureMetaData(parms);
                m_broker.allocate(requestID);
                output = new SrcOutputStream(m_broker);
                InputTableStreamer tables = new InputTableStreamer(output);
                // procId must be a boxed long. Unboxing it straight to int would throw, and the
                // value is cut to 32 bits.
                tables.streamOut(new RequestDataTable(procName, parms.NumParams, mode,
                    procId == null ? 0 : (int)(long)procId, schema == null ? 0 : schema.SchemaCount, serverMajorVersion),
                    RequestMetaData.metaData);
                InputParameterStreamer paramStreamer = new InputParameterStreamer(output);
                paramStreamer.streamOut(new ParameterDataTable(parms), ParameterMetaData.metaData);
                // These tags and the order of the tables must match what the server reads. The
                // second tag follows the optional procedure-id list.
                tables.streamTableTag();
                paramStreamer.sendLargeParams(parms, output);
                if (procList != null)
                    tables.streamOut(procList, procListMetaData);
                tables.streamTableTag();
                new SchemaStreamer(schema, parms, output, new OutputBuffer(OUTPUT_BUFFER_SIZE), this).streamOut();
                new TableStreamer(output, schema).streamOut(parms, serverMajorVersion);
                // Closing ends the request message; the answer can be read only after this.
                output.Close();
                // Assigned before readAnswer, so endRequest drains the rest of the answer if
                // reading fails.
                m_in = new SinkInputStream(m_broker);
                return readAnswer(m_in, procName, mode, parms, schema);
            }
            catch (ClientException e)
            {
                // Only these three exception types are converted. Any other propagates as is, and
                // endRequest still runs.
                throw ExceptionConverter.convertToOpen4GLException(e);
            }
            catch (BrokerException e)
            {
                throw ExceptionConverter.convertToSystemErrorException(e);
            }
            catch (IOException e)
            {
                throw new Open4GLException(e);
            }
            finally
            {
                // Runs for every outcome, so the broker is freed and the connection ready for the
                // next request.
                endRequest(output);
            }
        }

        private long readAnswer(Stream input, string procName, int mode, ParameterSet parms, MetaSchema schema)
        {
            OutputParamReader reader;
            try
            {
                // The constructor reads the answer's header. An FGLErrorException means an error
                // answer, whose rest ErrorMessageReader turns into the exception thrown.
                reader = new OutputParamReader(input, this);
            }
            catch (VersionErrorException e)
            {
                throw ExceptionConverter.convertToSystemErrorException(e);
            }
            catch (FGLErrorException)
            {
                throw new ErrorMessageReader(input, this).get4GLError();
            }
            m_returnValue = (string)parms.setScalarValues(reader, new BooleanHolder());
            reader.recvLargeParams(parms, input);
            if (schema != null && (parms.hasOutputDataTable() || parms.hasOutputDataSet()))
            {
                new SchemaFiller(input, parms, schema, this, reader.OutputSet.hasSchemaHeader(),
                                 reader.OutputSet.MarshalLevel, procName);
                OutputTableStreamer tables = new OutputTableStreamer(parms, schema, input, this);
                tables.createResults(this);
                // Parameters are 1-based. The anchor is the first output DataSet, found after
                // createResults made the result objects and before fillResults, which gets this
                // session and so can see Anchor.
                for (int i = 1; i <= parms.NumParams && m_anchor == null; i++)
                    m_anchor = parms.getValue(i) as O4GLDataSet;
                tables.fillResults(this);
            }
            // The byte read here is consumed even when it is not STREAM_TAG_TABLE.
            if (parms.ReadHdr && input.ReadByte() == Tag.STREAM_TAG_TABLE)
            {
                input.ReadByte();
                input.ReadByte();
            }
            long newProcId = 0;
            ProxyListReader procIds = new ProxyListReader(input, this);
            // newProcId stays 0 when the list is empty or the mode is not PERSISTENT. In those
            // modes every id is a procedure the server deleted.
            for (bool first = true; procIds.nextProxyID(); first = false)
            {
                if (first && mode == Parameter.PERSISTENT)
                    newProcId = procIds.ProxyID;
                else
                    markDeletedByServer(procIds.ProxyID);
            }
            return newProcId;
        }

        private void markDeletedByServer(long procId)
        {
            lock (m_procs)
            {
                PersistentProc proc = (PersistentProc)m_procs[procId];
                if (proc != null)
                    proc.deletedByServer(true);
                // Ids not in m_procs are ignored.
                m_procs.Remove(procId);
            }
        }

        /// <summary>
        /// Ends the request: closes the request stream, reads what is left of
        /// the answer and puts the connection back in the connected state.
        /// </summary>
        private void endRequest(SrcOutputStream output)
        {
            try
            {
                // A null output means the request failed before its stream was made, so there is
                // nothing to drain; m_anchor is still cleared below.
                if (output == null)
                    return;
                // Still open means writing the request failed before Close.
                if (output.isOpen())
                    output.badClose();
                // No answer stream yet, so one is opened only to be drained.
                if (m_in == null)
                    m_in = new SinkInputStream(m_broker);
                throwOutput();
                if (m_broker.isConnected())
                    m_broker.deallocate();
            }
            catch (Exception e)
            {
                // Only traced, so that a cleanup error does not replace the request's own
                // exception.
                m_trace.print(e, 1);
            }
            finally
            {
                m_anchor = null;
            }
        }

        /// <summary>Reads and drops what is left of the answer.</summary>
        internal void throwOutput()
        {
            SinkInputStream input = m_in;
            // Cleared first, so a second call does nothing.
            m_in = null;
            if (input != null)
                input.flushClose();
        }

        /// <summary>
        /// An output could not be read: the rest of the answer is dropped,
        /// so that the session can run the next request.
        /// </summary>
        internal void handleOutputErrors()
        {
            throwOutput();
        }

        /// <summary>Answers the AppServer's keep-alive ping while no request runs.</summary>
        public void manageASKPingRequest()
        {
            // False means the lock was not taken while a request holds it. The ping is skipped,
            // and unLock is not called.
            if (!m_lock.aLock(true, "ASK"))
                return;
            try
            {
                m_broker.manageASKPingRequest();
            }
            finally
            {
                m_lock.unLock();
            }
        }

        /// <summary>Sends STOP for the running request and interrupts the requests waiting for it.</summary>
        public override void setStop()
        {
            base.setStop();
            m_lock.interruptWaiters();
        }

        public void shutdown()
        {
            ASKWatchDog.deregister(this);
            disconnect();
        }

        public void Dispose()
        {
            // Shuts down regardless of m_refCount.
            shutdown();
        }

        public override string ToString()
        {
            return m_sessionID + base.ToString();
        }
    }
}
