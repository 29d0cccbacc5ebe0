// Stand-in for the AppServer agent's session, which can't be had here: what one client connection
// keeps between its requests (how it was opened, its persistent procedures), and the stand-in's
// procedures for persistent procedures, ABL conditions and the session. A RUN PERSISTENT runs the
// procedure's main block, which leaves its internal procedures and functions (closures over the
// procedure's state) under a new procedure id; an internal procedure or function runs in the
// procedure its request names; a delete request drops the procedure. A singleton or single-run
// procedure (CreatePO by procedure type) is started by the AppServer itself on the call of one of
// its internal procedures or functions.
using System;
using System.Collections.Generic;
using Progress.Open4GL;
using Proc = System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.Dictionary<string, System.Action<AppServer.Call>>>;

namespace AppServer
{
    /// <summary>The AppServer session behind one client connection.</summary>
    public class AgentSession
    {
        public string ConnectionID;
        public bool SessionFree;     // opened by XID (session-free), not CONNECT (session-managed)

        private readonly Dictionary<int, Proc> procs = new Dictionary<int, Proc>();
        private int lastProcId;

        public int ProcedureCount
        {
            get { return procs.Count; }
        }

        public void Run(Call call)
        {
            call.Session = this;
            Proc proc;
            switch (call.Mode)
            {
                case Parameter.INTERNAL:
                case Parameter.FUNCTION:
                    procs.TryGetValue(call.ProcId, out proc);
                    break;
                case Parameter.DELETE_PERSISTENT:
                    procs.Remove(call.ProcId);
                    return;
                case Parameter.SINGLE_RUN:
                case Parameter.SINGLE_RUN_FUNCTION:
                case Parameter.SINGLETON:
                case Parameter.SINGLETON_FUNCTION:
                    // "file:entry" of a procedure the AppServer starts itself, without parameters: a
                    // single-run one for each call, a singleton once a session, kept under its signature
                    string file = call.Procedure.Substring(0, call.Procedure.LastIndexOf(':'));
                    call.Procedure = call.Procedure.Substring(file.Length + 1);
                    if (call.Mode < Parameter.SINGLETON || !procs.TryGetValue(call.ProcId, out proc))
                    {
                        proc = Start(new Call { Procedure = file, Session = this });
                        if (call.Mode >= Parameter.SINGLETON)
                            procs[call.ProcId] = proc;
                    }
                    break;
                default:
                    proc = Start(call);
                    if (call.Mode == Parameter.PERSISTENT)
                        procs[call.NewProcId = ++lastProcId] = proc;
                    return;
            }
            Action<Call> entry;
            if (proc.Value == null || !proc.Value.TryGetValue(call.Procedure, out entry))
                throw new AblCondition(AblCondition.ERROR, 6456, "Procedure '" + (proc.Key ?? "#" + call.ProcId)
                    + "' has no entry point for '" + call.Procedure + "'. (6456)");
            entry(call);
        }

        // runs a procedure's main block; gives the procedure with the internal procedures and functions it leaves
        private static Proc Start(Call call)
        {
            Procedures.Run(call);
            return new Proc(call.Procedure, call.Entries ?? new Dictionary<string, Action<Call>>());
        }
    }

    public static class PersistentProcedures
    {
        private const int INTEGER = 4;

        // persist/accumulator.p: INPUT iStart (0 when started as a singleton or single-run procedure).
        // Internal procedure add (INPUT iAdd, OUTPUT iTotal) adds iAdd to the procedure's total;
        // function total RETURNS INTEGER gives it.
        public static void Accumulator(Call call)
        {
            int total = call.Params.Count > 0 ? (int)call[1] : 0;
            call.Entries = new Dictionary<string, Action<Call>>(StringComparer.OrdinalIgnoreCase)
            {
                { "add", c => { total += (int)c[1]; c[2] = total; } },
                { "total", c => c.Function = new Param { Type = INTEGER, Value = total } },
            };
        }

        // errors/raise.p: INPUT cCondition, INPUT cText. ERROR: RETURN ERROR cText (the message and
        // the RETURN-VALUE); STOP: a STOP with the message cText; QUIT: QUIT; else RETURN cText.
        public static void Raise(Call call)
        {
            string text = (string)call[2];
            call.ReturnValue = text;
            switch (((string)call[1]).ToUpperInvariant())
            {
                case "ERROR":
                    throw new AblCondition(AblCondition.ERROR, 0, text);
                case "STOP":
                    call.ReturnValue = null;
                    throw new AblCondition(AblCondition.STOP, 0, text);
                case "QUIT":
                    call.ReturnValue = null;
                    throw new AblCondition(AblCondition.QUIT, 0, null);
            }
        }

        // session/connection.p: OUTPUT cConnectionId, OUTPUT lSessionFree, OUTPUT iProcedures: the
        // connection's ID, whether it was opened session-free (XID), its persistent procedures.
        public static void Connection(Call call)
        {
            call[1] = call.Session.ConnectionID;
            call[2] = call.Session.SessionFree;
            call[3] = call.Session.ProcedureCount;
        }
    }
}
