/*
 * Event argument classes for a data browser: creating a row, cancelling a row creation, running
 * off the end of the rows, and a sort request. Only code in this assembly can construct them,
 * because every constructor is internal, and the values passed in cannot be changed afterwards.
 * Handlers read those values, and three classes let a handler return a result through a settable
 * property: Created, RowsAdded or Sorted.
 */
namespace Progress.Data 
{
    using System;

    /// <summary>
    /// Names the buffer three ways: an internal index, a public name and a handle. It also gives
    /// the band index and a writable Created flag.
    /// </summary>
    public class CreateRowEventArgs : System.EventArgs
    {
        private int _bufferIx;
        private string _bufferName;
        private Progress.ClrBridge.ProHandle _bufferHdl;
        private bool _created;
        private int _bandIx;

        /// <summary>
        /// Created is set to true here, so a handler that never assigns it leaves the flag true.
        /// </summary>
        internal CreateRowEventArgs(int bufIx, string bufName, Progress.ClrBridge.ProHandle bufHdl, int bandIx)
        {
            _bufferIx = bufIx;
            _bufferName = bufName;
            _bufferHdl = bufHdl;
            _bandIx = bandIx;
            _created = true;
        }

        /// <summary>
        /// Internal, so code outside this assembly can only identify the buffer through BufferName
        /// or BufferHdl.
        /// </summary>
        internal int BufferIndex
        {
            get
            {
                return _bufferIx;
            }
        }

        public string BufferName
        {
            get
            {
                return _bufferName;
            }
        }

        public Progress.ClrBridge.ProHandle BufferHdl 
        {
            get
            {
                return _bufferHdl;
            }
        }

        public int BandIndex
        {
            get
            {
                return _bandIx;
            }
        }

        /// <summary>
        /// The only writable member of this class, so it is the single way a handler can pass a
        /// result back.
        /// </summary>
        public bool Created
        {
            get
            {
                return _created;
            }
            set
            {
                _created = value;
            }
        }


    }

    /// <summary>
    /// Carries the same buffer and band data as CreateRowEventArgs but has no settable property, so
    /// handlers can only read it.
    /// </summary>
    public class CancelCreateRowEventArgs : System.EventArgs
    {
        private int _bufferIx;
        private string _bufferName;
        private Progress.ClrBridge.ProHandle _bufferHdl;
        private int _bandIx;

        internal CancelCreateRowEventArgs(int bufIx, string bufName, Progress.ClrBridge.ProHandle bufHdl, int bandIx)
        {
            _bufferIx = bufIx;
            _bandIx = bandIx;
            _bufferName = bufName;
            _bufferHdl = bufHdl;
        }

        internal int BufferIndex
        {
            get
            {
                return _bufferIx;
            }
        }

        public string BufferName
        {
            get
            {
                return _bufferName;
            }
        }

        public Progress.ClrBridge.ProHandle BufferHdl 
        {
            get
            {
                return _bufferHdl;
            }
        }

        public int BandIndex
        {
            get
            {
                return _bandIx;
            }
        }

    }

    public class OffEndEventArgs : System.EventArgs
    {
        /// <summary>
        /// Never assigned in the constructor, so it starts at zero until a handler sets RowsAdded.
        /// </summary>
        private int _rowsAdded;

        internal OffEndEventArgs()
        {
        }

        public int RowsAdded
        {
            get
            {
                return _rowsAdded;
            }
            set
            {
                _rowsAdded = value;
            }
        }
    }

    public class SortRequestEventArgs : System.EventArgs
    {
        private int _fldIx;
        private string _fldName;
        private bool _ascending;
        private bool _sorted;
        private int _arrayIx;

        /// <summary>
        /// The argument order is field index, field name, array index, then direction, so callers
        /// must pass arrayIx third and ascending last.
        /// </summary>
        internal SortRequestEventArgs(int fldIx, string fldName, int arrayIx, bool ascending)
        {
            _fldIx = fldIx;
            _fldName = fldName;
            _ascending = ascending;
            _arrayIx = arrayIx;
            // Sorted starts true, so it stays true unless a handler sets it to false.
            _sorted = true;
        }


        public int FieldIndex
        {
            get
            {
                return _fldIx;
            }
        }

        public int ArrayIndex
        {
            get
            {
                return _arrayIx;
            }
        }

        public string FieldName
        {
            get
            {
                return _fldName;
            }
        }

        public bool Ascending
        {
            get
            {
                return _ascending;
            }
        }

        public bool Sorted
        {
            get {
                return _sorted;
            }
            set {
                _sorted = value;
            }
        }
    }

}
