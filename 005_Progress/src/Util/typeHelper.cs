using System;
using Progress.ClrBridge;

namespace Progress.Util {

  /// <summary>
  /// Resolves type names through AssemblyStore rather than Type.GetType.
  /// </summary>
  public sealed class TypeHelper {

    public static Type GetType(String name) {
      return AssemblyStore.Instance.GetType(name);
    }

    public static Type GetType(String name, Boolean throwOnError) {
      return AssemblyStore.Instance.GetType(name, throwOnError);
    }

  }  // end of TypeHelper class
}  // end of Progress.Util namespace
