// Stand-in for ABL procedures of the Progress AppServer that take and give every kind of
// parameter (scalars, extents, LONGCHAR, MEMPTR, temp-tables, ProDataSets), which can't be had
// here: each computes its outputs from its inputs.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Progress.Open4GL;

namespace AppServer
{
    public static class DataProcedures
    {
        // data/echo-scalars.p: an INPUT-OUTPUT parameter becomes f(itself), an OUTPUT parameter f(the
        // last INPUT of its type before it), element by element for an extent; the RETURN-VALUE lists
        // the parameters' types and modes ("type:mode,...").
        public static void EchoScalars(Call call)
        {
            Dictionary<int, object> inputs = new Dictionary<int, object>();
            foreach (Param p in call.Params)
            {
                if (p.Mode == 1)
                    inputs[p.Type] = p.Value;
                else
                {
                    object value = p.Mode == 4 ? p.Value : inputs.ContainsKey(p.Type) ? inputs[p.Type] : null;
                    p.Value = value is object[] ? ((object[])value).Select(v => Next(p.Type, v)).ToArray() : Next(p.Type, value);
                }
            }
            call.ReturnValue = string.Join(",", call.Params.Select(p => p.Type + ":" + p.Mode));
        }

        // f: the "next" value of each ABL type
        private static object Next(int type, object value)
        {
            if (value == null)
                return null;
            switch (type)
            {
                case 1: return ((string)value).ToUpperInvariant();              // CHARACTER
                case 39: return new string(((string)value).Reverse().ToArray()); // LONGCHAR
                case 2: return ((DateTime)value).AddDays(1);                    // DATE
                case 34:                                                        // DATETIME
                case 40: return ((DateTime)value).AddHours(1);                  // DATETIME-TZ
                case 3: return !(bool)value;                                    // LOGICAL
                case 4: return (int)value + 1;                                  // INTEGER
                case 7:                                                         // RECID
                case 41: return (long)value + 1;                                // INT64
                case 5: return (decimal)value * 2;                              // DECIMAL
                case 8: return ((byte[])value).Reverse().ToArray();             // RAW
                case 13: return new Rowid(((Rowid)value).Bytes.Reverse().ToArray());  // ROWID
                case 11: return new Memptr(((Memptr)value).Bytes.Reverse().ToArray()); // MEMPTR
                case 10: return new Handle(((Handle)value).Long + 1);           // HANDLE
                case 14: return new COMHandle(((COMHandle)value).Long + 1);     // COM-HANDLE
                default: return value;
            }
        }

        // data/sum-lines.p: INPUT TABLE ttLine (item, qty, price), OUTPUT TABLE ttTotal (item, qty,
        // amount): one row per item of the lines with a positive qty, qty summed and amount =
        // sum(qty * price); RETURN-VALUE the number of lines read.
        public static void SumLines(Call call)
        {
            DataTable lines = (DataTable)call[1];
            DataTable totals = new DataTable("ttTotal");
            totals.Columns.Add("item", typeof(string));
            totals.Columns.Add("qty", typeof(int));
            totals.Columns.Add("amount", typeof(decimal));
            foreach (var item in lines.Rows.Cast<DataRow>().Where(r => (int)r["qty"] > 0).GroupBy(r => (string)r["item"]))
                totals.Rows.Add(item.Key, item.Sum(r => (int)r["qty"]), item.Sum(r => (int)r["qty"] * (decimal)r["price"]));
            call[2] = totals;
            call.ReturnValue = lines.Rows.Count.ToString();
        }

        // data/order-totals.p: INPUT DATASET dsOrder (ttOrder, ttLine and the relation between them),
        // OUTPUT DATASET-HANDLE: the same dataset, its lines with a zero qty left out and each order's
        // total set to the sum of its lines' qty * price; RETURN-VALUE the number of orders.
        public static void OrderTotals(Call call)
        {
            DataSet orders = ((DataSet)call[1]).Copy();
            DataRelation relation = orders.Relations[0];
            foreach (DataRow line in relation.ChildTable.Rows.Cast<DataRow>().Where(r => (int)r["qty"] == 0).ToList())
                line.Delete();
            foreach (DataRow order in relation.ParentTable.Rows)
                order["total"] = order.GetChildRows(relation).Sum(r => (int)r["qty"] * (decimal)r["price"]);
            orders.AcceptChanges();
            call[2] = orders;
            call.ReturnValue = relation.ParentTable.Rows.Count.ToString();
        }
    }
}
