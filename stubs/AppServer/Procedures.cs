// Stand-in for the ABL procedures of the Progress AppServer, which can't be had here: each one
// computes its outputs from its inputs. A procedure the stand-in doesn't hold gets the error the
// AppServer gives for a procedure it can't find.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AppServer
{
    /// <summary>A parameter as the client streams it: ABL type, mode (1 INPUT, 2 OUTPUT, 4 INPUT-OUTPUT), value.</summary>
    public class Param
    {
        public int Type;
        public int Mode;
        public object Value;
    }

    /// <summary>One run of a procedure: its name, its parameters and the RETURN-VALUE it leaves (null: none).</summary>
    public class Call
    {
        public string Procedure;
        public List<Param> Params = new List<Param>();
        public string ReturnValue;
        // persistency mode (1 RUN PERSISTENT, 2 internal procedure, 3 plain run, 4 delete, 7 function) and
        // the persistent procedure the request runs in; see AgentSession
        public int Mode;
        public int ProcId;
        public AgentSession Session;
        public Dictionary<string, Action<Call>> Entries;    // left by a persistent procedure's main block
        public int NewProcId;                               // given to a RUN PERSISTENT's new procedure
        public Param Function;                              // a function's type and value

        public object this[int position]
        {
            get { return Params[position - 1].Value; }
            set { Params[position - 1].Value = value; }
        }
    }

    /// <summary>An ABL condition raised by a procedure: ERROR (1), STOP (2) or QUIT (3), with its message.</summary>
    public class AblCondition : Exception
    {
        public const int ERROR = 1;
        public const int STOP = 2;
        public const int QUIT = 3;

        public readonly int Condition;
        public readonly int Number;

        public AblCondition(int condition, int number, string message) : base(message)
        {
            Condition = condition;
            Number = number;
        }
    }

    public static class Procedures
    {
        // The procedures the stand-in holds, by the name a client runs them under.
        private static readonly Dictionary<string, Action<Call>> procedures =
            new Dictionary<string, Action<Call>>(StringComparer.OrdinalIgnoreCase)
            {
                { "pat/p-getcaritapatient.p", GetCaritaPatient },
                { "data/echo-scalars.p", DataProcedures.EchoScalars },
                { "data/sum-lines.p", DataProcedures.SumLines },
                { "data/order-totals.p", DataProcedures.OrderTotals },
                { "persist/accumulator.p", PersistentProcedures.Accumulator },
                { "errors/raise.p", PersistentProcedures.Raise },
                { "session/connection.p", PersistentProcedures.Connection },
            };

        public static void Run(Call call)
        {
            Action<Call> procedure;
            if (!procedures.TryGetValue(call.Procedure, out procedure))
                throw new AblCondition(AblCondition.ERROR, 293, "** \"" + call.Procedure + "\" was not found. (293)");
            procedure(call);
        }

        // pat/p-getcaritapatient.p: INPUT cOprPIdP, cPassWordP, cPersNrP; OUTPUT first name, last name,
        // address, zip, city, phone, mobile, e-mail and cErrTxtP, looked up in patients.csv by cPersNrP.
        private static void GetCaritaPatient(Call call)
        {
            string persNr = (string)call[3];
            string[] patient = File.ReadLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "patients.csv"))
                .Skip(1)
                .Select(line => line.Split(';'))
                .FirstOrDefault(fields => fields[0] == persNr);
            for (int i = 1; i <= 8; i++)
                call[3 + i] = patient == null ? "" : patient[i];
            call[12] = patient == null ? "Patient " + persNr + " not found." : "";
        }
    }
}
