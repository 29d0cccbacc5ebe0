/*
 * Splits a string on any of a set of delimiter characters, which default to a single space, and
 * hands back the pieces one at a time. The split runs on the first countTokens or nextToken call
 * and the result is cached, so later calls share one token array and one read position.
 */
namespace Progress.Common.Util{
   /****************************************************************************
    *  It supports only the following method 
    *  1. nextToken()
    *  2. countTokens() 
    *****************************************************************************/
    using System;
    public class StringTokenizer
    {
       private String origstr = null;
       private String delmstr;
       private char[] delmtrs;
       private String[] tokens =  null;
       private int NumTokens = 0;
       private int curidx = 0;

       /// <summary>
       /// Each character of delm is a separate delimiter, so ",;" splits on either comma or
       /// semicolon.
       /// </summary>
       public StringTokenizer (String str, String delm)
       {
          origstr = str;
          delmstr = delm;
          delmtrs = delmstr.ToCharArray();
       }

       public StringTokenizer (String str)
       {
          origstr = str;
          delmstr = " ";
          delmtrs = delmstr.ToCharArray();
       }

       public int countTokens()
       {
          System.Console.WriteLine("origstr={0}",origstr);
          if (tokens == null && origstr!=null)
             {
             // RemoveEmptyEntries drops the empty pieces between adjacent delimiters, so "a,,b"
             // with "," gives two tokens.
             tokens = origstr.Split(delmtrs, StringSplitOptions.RemoveEmptyEntries);
             NumTokens = tokens.Length;
             }
          // Counts the tokens not yet taken: "a,,b" gives 2 at first and 1 after one nextToken
          // call, and a null source string gives 0.
          return NumTokens - curidx;
       }

       public String nextToken()
       {
          // A null source leaves tokens null, so every call returns null rather than splitting.
          if (tokens == null)
          {
             if (origstr!=null)
             {
                tokens = origstr.Split(delmtrs, StringSplitOptions.RemoveEmptyEntries);
                NumTokens = tokens.Length;
             }
             else
                return null;
          }
          // Returns null once every token has been taken, and does not wrap around.
          if (NumTokens>0 && curidx < NumTokens)
          {
             return tokens[curidx++];
          }
          else
              return null;
       }
    }
}
