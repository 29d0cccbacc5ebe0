/*
 * Declares two enums, procedure types and unknown types, each with three members.
 */
namespace Progress.Open4GL;

// Disable the Warning
#pragma warning disable 1591

public enum ProcedureType
{
    Persistent,
    SingleRun,
    Singleton
};

public enum UnknownType
{   
    HolderClass,
    NullableType,
    None
};
#pragma warning restore 1591
