/*
 * Extends IDataTable with typed reads of one field, picked by number or by name, at an index indx.
 * The reads return bytes, text, integers, floating point, decimal, boolean, dates or a plain
 * object.
 */
namespace Progress.Open4GL;

using System;
using Progress.Open4GL.DynamicAPI;

public interface IProDataTable : IDataTable
{
    byte[] getBytes(int field, int indx);
    string getString(int field, int indx);
    Int64 getLong(int field, int indx);
    int getInt(int field, int indx);
    double getDouble(int field, int indx);
    /// <summary>
    /// getDecimal also takes a scale argument, which no other getter has.
    /// </summary>
    Decimal getDecimal(int field, int indx, int scale);
    bool getBoolean(int field, int indx);
    System.DateTime getDate(int field, int indx);
    System.Globalization.GregorianCalendar getGregorianCalendar(int field, int indx);
    object getObject(int field, int indx);

    byte[] getBytes(string field, int indx);
    string getString(string field, int indx);
    Int64 getLong(string field, int indx);
    int getInt(string field, int indx);
    double getDouble(string field, int indx);
    Decimal getDecimal(string field, int indx, int scale);
    bool getBoolean(string field, int indx);
    System.DateTime getDate(string field, int indx);
    System.Globalization.GregorianCalendar getGregorianCalendar(string field, int indx);
    object getObject(string field, int indx);

    /// <summary>
    /// These calendar overloads take only the field, with no indx argument.
    /// </summary>
    System.Globalization.GregorianCalendar getGregorianCalendar(int field);
    System.Globalization.GregorianCalendar getGregorianCalendar(string field);


}
