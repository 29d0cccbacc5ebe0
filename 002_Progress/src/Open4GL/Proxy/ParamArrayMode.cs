/*
 * Integer parameter-mode codes; ParamArray rewrites a passed 3 into INPUT_OUTPUT's 4.
 */
using System;

namespace Progress.Open4GL.Proxy
{

public class ParamArrayMode
{
	public ParamArrayMode()
	{
	}

	public static readonly int INPUT = 1;
	public static readonly int OUTPUT = 2;
	public static readonly int INPUT_OUTPUT = 4;
} 
}
