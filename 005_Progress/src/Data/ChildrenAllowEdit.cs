  /*
   * Gets and sets the AllowEdit flag of each data source after the first, found by buffer name or
   * by buffer handle. The handle at position i stands for the data source at position i.
   */
  namespace Progress.Data {
    using Progress.ClrBridge;
    using Progress.Message;

    public class ChildrenAllowEdit {
      /// <summary>
      /// Both arrays are held by reference, not copied, and element 0 of each is never searched.
      /// </summary>
      private DataSource[] _dataSrcs;
      private ProHandle[] _bufferHdls;

      internal ChildrenAllowEdit(DataSource[] dataSrcs, ProHandle[] bufferHdls) {
        _dataSrcs = dataSrcs;
        _bufferHdls = bufferHdls;
      }

      public bool this[string bufName] {
        get {
          // Returns the first match. A null bufName throws NullReferenceException.
          for (int i = 1; i < _dataSrcs.Length; i++) {
            if (bufName.Equals(_dataSrcs[i]._bufferName))
              return _dataSrcs[i].AllowEdit;
          }
          throw new System.IndexOutOfRangeException(ProMessage.GetMessage(BRMsg.brMSG051, bufName, "ChildrenAllowEdit"));
        }

        set {
          bool hasBuffer = false;

          // Every matching data source is updated, not just the first, so duplicate names change
          // together.
          for (int i = 1; i < _dataSrcs.Length; i++) {
            if (bufName.Equals(_dataSrcs[i]._bufferName)) {
              hasBuffer = true;
              _dataSrcs[i].AllowEdit = value;
            }
          }
          if (!hasBuffer) {
            throw new System.IndexOutOfRangeException(ProMessage.GetMessage(BRMsg.brMSG051, bufName, "ChildrenAllowEdit"));
          }
        }
      }

      public bool this[ProHandle bufHdl] {
        get {
          for (int i = 1; i < _bufferHdls.Length; i++) {
            // Handles match by ulong value. A match at position 2 returns _dataSrcs[2].AllowEdit,
            // so the two arrays must line up.
            if ((ulong)_bufferHdls[i] == (ulong)bufHdl) {
              return _dataSrcs[i].AllowEdit;
            }
          }
          throw new System.IndexOutOfRangeException(ProMessage.GetMessage(BRMsg.brMSG051, "", "ChildrenAllowEdit"));
        }

        set {
          bool hasBuffer = false;

          for (int i = 1; i < _bufferHdls.Length; i++) {
            if ((ulong)_bufferHdls[i] == (ulong)bufHdl) {
              hasBuffer = true;
              _dataSrcs[i].AllowEdit = value;
            }
          }
          if (!hasBuffer) {
            throw new System.IndexOutOfRangeException(ProMessage.GetMessage(BRMsg.brMSG051, "", "ChildrenAllowEdit"));
          }
        }
      }
    }
  }
