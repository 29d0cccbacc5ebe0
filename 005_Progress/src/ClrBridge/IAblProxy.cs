/*
 * Requires implementers to expose a readable and writable ProxyHandleHolder named PHH.
 */
using System;

namespace Progress.ClrBridge {
   public interface IAblProxy {
       ProxyHandleHolder PHH {get; set;}
   }
}
