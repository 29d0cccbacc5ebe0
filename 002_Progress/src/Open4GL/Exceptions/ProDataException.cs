/*
 * DataException that carries an OutputSetException and a state code string. Wrapping an
 * OutputSetException reuses its message and keeps it as the inner exception. The other
 * constructors store state_S1000 and leave the wrapped exception null until ProException is read.
 */
using System;
using System.Data;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.Exceptions
{
    public class ProDataException : DataException
    {
		public virtual OutputSetException ProException
		{
			get
			{
				// Lazily creates and caches a default OutputSetException, so the getter never
				// returns null.
				if (proException == null)
				{
					proException = new OutputSetException();
				}
				return proException;
			}
		}

        private OutputSetException proException;

        // Save the state of the caller befor passing to DataException.
        private string m_state;

        public const string state_S1010 = "S1010";

        public const string state_S1008 = "S1008";

        public const string state_S1002 = "S1002";

        public const string state_S1000 = "S1000";

        public const string state_S1C00 = "S1C00";

        public const string state_S1T00 = "S1T00";

       public const string state_08S01 = "08S01";

        /// <summary>
        /// Private, so the state code set by the constructors is only readable inside this class.
        /// </summary>
        private string State
        {
            get
            {
                return m_state;
            }
        }

        /// <summary>
        /// Both the message and the inner exception come from open4glException, so it must not be
        /// null.
        /// </summary>
        public ProDataException(OutputSetException open4glException, String state)
            : base(open4glException.Message, open4glException)
        {
            m_state = state;
            proException = open4glException;
        }

        public ProDataException()
            : base("ERROR")
        {
            m_state = state_S1000;
        }

        public ProDataException(String errorString)
            : base(errorString)
        {
            m_state = state_S1000;
        }

        public ProDataException(String errorString, Exception innerException)
            : base(errorString, innerException)
        {
            m_state = state_S1000;
        }
    }
}
