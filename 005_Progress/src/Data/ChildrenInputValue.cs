  /*
   * Wraps each data source after the first in an InputValue once, at construction, then returns
   * that same wrapper by buffer name or by buffer handle.
   */
  namespace Progress.Data {
    using Progress.ClrBridge;
    using Progress.Message;

    public class ChildrenInputValue {
      private ProHandle[] _bufferHdls;
      private InputValue[] _childInputValues;

      internal ChildrenInputValue(DataSource[] dataSrcs, ProHandle[] bufferHdls) {
        // There is one slot fewer than dataSrcs, and slot k wraps dataSrcs[k+1]. Three data
        // sources give two wrappers, for dataSrcs[1] and dataSrcs[2].
        _childInputValues = new InputValue[dataSrcs.Length - 1];
        for (int i = 0; i < _childInputValues.Length; i++) {
          _childInputValues[i] = new InputValue(dataSrcs[i+1]);
        }
        _bufferHdls = bufferHdls;
      }

      public InputValue this[string bufName] {
        get {
          // The first wrapper whose buffer name matches is returned.
          foreach (InputValue childInputValue in _childInputValues) {
            if (bufName.Equals(childInputValue._dataSrc._bufferName)) {
              return childInputValue;
            }
          }
          throw new System.IndexOutOfRangeException(ProMessage.GetMessage(BRMsg.brMSG051, bufName, "ChildrenInputValue"));
        }
      }

      public InputValue this[ProHandle bufHdl] {
        get {
          for (int i = 1; i < _bufferHdls.Length; i++) {
            if ((ulong)_bufferHdls[i] == (ulong)bufHdl) {
              // Handle position i maps back to wrapper i-1, so a match at position 2 returns the
              // wrapper of dataSrcs[2].
              return _childInputValues[i-1];
            }
          }
          throw new System.IndexOutOfRangeException(ProMessage.GetMessage(BRMsg.brMSG051, "", "ChildrenInputValue"));
        }
      }
    }
  }
