/*
 * Static entry points that run native runtime initialization and termination. Each one catches any
 * managed exception, writes its message to the console and returns 0 instead.
 */
namespace Progress.UBroker.Client.SSPI {
    using System;

    public class ManagedWrapper {
        /// <summary>
        /// The private constructor stops instances from being created.
        /// </summary>
        private ManagedWrapper() {
            
        }
        private void __dtor() {
            
        }
        /// <summary>
        /// A result of 0 can come from the native call itself or from a caught exception.
        /// </summary>
        public static int minitialize() {
            int @ret;
            try {
                @ret = Module.__crt_dll_initialize();
            }
            catch (Exception e) {
                Console.WriteLine(e.Message);
                @ret = 0;
            }
            return @ret;
        }
        public static int mterminate() {
            int @ret;
            try {
                @ret = Module.__crt_dll_terminate();
            }
            catch (Exception e) {
                Console.WriteLine(e.Message);
                @ret = 0;
            }
            return @ret;
        }
    }
}
