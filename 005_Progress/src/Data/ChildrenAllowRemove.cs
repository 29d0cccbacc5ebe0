  /*
   * Gets and sets the AllowRemove flag of the data sources after the first. A data source is found
   * by its buffer name or by a buffer handle, whose position in the handle array picks the data
   * source at that same position.
   */
  namespace Progress.Data {
    using Progress.ClrBridge;
    using Progress.Message;

    public class ChildrenAllowRemove {
      private DataSource[] _dataSrcs;
      /// <summary>
      /// Position 0 is skipped by all four lookups; _bufferHdls[i] pairs with _dataSrcs[i].
      /// </summary>
      private ProHandle[] _bufferHdls;
      
      internal ChildrenAllowRemove(DataSource[] dataSrcs, ProHandle[] bufferHdls) {
        _dataSrcs = dataSrcs;
        _bufferHdls = bufferHdls;
      }

      public bool this[string bufName] {
        get {
          // The first data source with this buffer name gives the answer, and later duplicates are
          // not read.
          for (int i = 1; i < _dataSrcs.Length; i++) {
            if (bufName.Equals(_dataSrcs[i]._bufferName))
              return _dataSrcs[i].AllowRemove;
          }
          throw new System.IndexOutOfRangeException(ProMessage.GetMessage(BRMsg.brMSG051, bufName, "ChildrenAllowRemove"));
        }

        set {
          bool hasBuffer = false;

          // The loop does not stop at a match, so duplicate names all receive the value.
          for (int i = 1; i < _dataSrcs.Length; i++) {
            if (bufName.Equals(_dataSrcs[i]._bufferName)) {
              hasBuffer = true;
              _dataSrcs[i].AllowRemove = value;
            }
          }
          if (!hasBuffer) {
            throw new System.IndexOutOfRangeException(ProMessage.GetMessage(BRMsg.brMSG051, bufName, "ChildrenAllowRemove"));
          }
        }
      }

      public bool this[ProHandle bufHdl] {
        get {
          // Handles compare as ulong values. A handle at position 3 reads
          // _dataSrcs[3].AllowRemove.
          for (int i = 1; i < _bufferHdls.Length; i++) {
            if ((ulong)_bufferHdls[i] == (ulong)bufHdl) {
              return _dataSrcs[i].AllowRemove;
            }
          }
          throw new System.IndexOutOfRangeException(ProMessage.GetMessage(BRMsg.brMSG051, "", "ChildrenAllowRemove"));
        }

        set {
          bool hasBuffer = false;

          for (int i = 1; i < _bufferHdls.Length; i++) {
            if ((ulong)_bufferHdls[i] == (ulong)bufHdl) {
              hasBuffer = true;
              _dataSrcs[i].AllowRemove = value;
            }
          }
          if (!hasBuffer) {
            // The message gets an empty name because the lookup was by handle.
            throw new System.IndexOutOfRangeException(ProMessage.GetMessage(BRMsg.brMSG051, "", "ChildrenAllowRemove"));
          }
        }
      }
    }
  }
