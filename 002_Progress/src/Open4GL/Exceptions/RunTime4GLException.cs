using System;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.Exceptions
{
    public class RunTime4GLException : Open4GLException
	{
		/// <summary>Integer value specifying no UB error</summary>
 		public const int NO_CONDITION = 0;
		/// <summary>Integer value specifying a UB error</summary>
		public const int ERROR_CONDITION = 1;
		/// <summary>Integer value specifying a UB Stop</summary>
		public const int STOP_CONDITION = 2;
		/// <summary>Integer value specifying a UB Quit</summary>
		public const int QUIT_CONDITION = 3;

		private string returnString;
		private int proErrorNum;

		/// <summary>
		/// An indicator to store if a return string was created or not.
		/// </summary>
		private bool noRetString;

		private string SetProcReturnString
		{
			set
			{
				noRetString = false;
				returnString = value;
			}
		}

		public override string ProcReturnString
		{
			get
			{
				return returnString;
			}
		}

		public RunTime4GLException (long id, Object[] args, int err) : base(id, args)
		{
			// No return string until SetProcReturnString assigns one, even a null one.
			noRetString = true;
			proErrorNum = err;
		}

		/// <summary>
		/// Maps a condition to its subclass. Any other value, including NO_CONDITION, yields a
		/// plain RunTime4GLException with id 38. A null errorString is replaced by the text of
		/// message 70.
		/// </summary>
		public static RunTime4GLException createException (int condition, int errorNum, string errorString, string retStr, bool noRet)
		{
			Object[] args = new Object[1];
			if (errorString == null)
				args[0] = new Open4GLException (70L, null).Message;
			else
				args[0] = errorString;

			RunTime4GLException ex = null;
			switch (condition)
			{
				case ERROR_CONDITION:
					ex = new RunTime4GLErrorException (38L, args, errorNum);
					break;
				case STOP_CONDITION:
					ex = new RunTime4GLStopException (68L, args, errorNum);
					break;
				case QUIT_CONDITION:
					ex = new RunTime4GLQuitException (69L, null, errorNum);
					break;
				default:
					ex = new RunTime4GLException (38L, args, errorNum);
					break;
			}

			// When noRet is true, hasProcReturnString stays false and ProcReturnString stays null.
			if (!noRet)
				ex.SetProcReturnString = retStr;

			return ex;
		}

		public virtual bool hasProcReturnString ()
		{
			return !noRetString;
		}

	}
}
