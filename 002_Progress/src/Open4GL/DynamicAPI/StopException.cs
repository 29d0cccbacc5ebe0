using System;

namespace Progress.Open4GL.DynamicAPI
{
/// <summary>  Thrown to indicate that requested wait was cut short.
/// </summary>
public class StopException : ClientException
{

    /// <summary>
    /// Default constructor relies on the default constructor of ClientException
    /// </summary>
    public StopException():base()
    {
    } //constructor

}//StopException   
}
