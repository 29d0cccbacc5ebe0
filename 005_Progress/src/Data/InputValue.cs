  /*
   * A read-only view that passes field lookups, by name or by index, to its data source's
   * InputValue indexer.
   */
  namespace Progress.Data {

    public class InputValue {
      internal DataSource _dataSrc;

      internal InputValue(DataSource dataSrc) {
        _dataSrc = dataSrc;
      }

      public object this[string fldName] { get { return _dataSrc.InputValue[fldName]; } }
      public object this[int fldIdx] { get { return _dataSrc.InputValue[fldIdx]; } }
    }
  }
