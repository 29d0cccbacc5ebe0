/*
 * An exception whose default message says the ABL/.NET bridge has not been initialized; a
 * caller-supplied message can replace it.
 */
using System;

namespace Progress.ClrBridge {

   public class UninitializedException : Exception 
   {

      public UninitializedException()
	 : base("The ABL/.NET bridge has not been initialized")
      {

      }

      public UninitializedException(string message)
	 : base(message)
      {

      }
   }
}
