namespace Progress.Open4GL.DynamicAPI;

/// <summary>
/// An operation on the connection that can be stopped while it runs.
/// </summary>
internal interface Interruptable
{
    void stop();
}
