/*
 * Holds one native SSPI credential handle for its whole lifetime, and CredentialHandle passes the
 * raw pointer on to native calls. The constructor allocates the handle with both halves zeroed.
 * Dispose frees it through FreeCredentialsHandle, stamps both halves with -1 and releases the
 * memory. GetProtocolNames turns a protocol bitmask into readable names.
 */
namespace Progress.UBroker.Client.SSPI {
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;

    public partial class Credential : IDisposable {
        /// <summary>
        /// Both halves set to -1 is the marker Dispose uses for a handle already passed to
        /// FreeCredentialsHandle.
        /// </summary>
        unsafe _SecHandle* m_hCredential;
        String[] m_algoNames;
        String[] m_protoNames;
        uint m_minCipherStrength;
        uint m_maxCipherStrength;
        bool m_disposed;

        /// <summary>
        /// The 8-byte handle starts with both halves at zero, so it never carries the -1 marker
        /// before it has been freed.
        /// </summary>
        public unsafe Credential() {
            m_algoNames = null;
            m_protoNames = null;
            m_maxCipherStrength = 0;
            m_minCipherStrength = 0;
            m_disposed = false;
            m_hCredential = (_SecHandle*)Module.@new(8);
            m_hCredential->dwLower = 0;
            m_hCredential->dwUpper = 0;
        }
        /// <summary>
        /// The m_disposed flag makes repeat calls do nothing, so the native handle is freed and
        /// deleted at most once.
        /// </summary>
        public unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (!m_disposed) {
                if ((*m_hCredential).dwLower != -1
                && (*m_hCredential).dwUpper != -1) {
                    Module.FreeCredentialsHandle(m_hCredential);
                    m_hCredential->dwLower = -1;
                    m_hCredential->dwUpper = -1;
                }
                Module.delete(m_hCredential);
                m_algoNames = null;
                m_protoNames = null;
                m_disposed = true;
            }
        }
        /// <summary>
        /// The native memory is released by the time finalization is suppressed, so a finalizer
        /// would have no work left to do.
        /// </summary>
        public virtual void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Dispose deletes this memory, so the pointer is owned by this object and must not be used
        /// after disposal.
        /// </summary>
        public unsafe _SecHandle* CredentialHandle {
            get {
                return m_hCredential;
            }
        }
        /// <summary>
        /// Six bits are tested from 0x80 down to 0x04, and names are added in that order. For
        /// example, 0xA0 yields TLS 1.0 client-side and then SSL 3.0 client-side. A mask with none
        /// of these bits set yields an empty array.
        /// </summary>
        private String[] GetProtocolNames(uint supportedProtocols) {
            ArrayList protocols = new ArrayList(8);
            if ((supportedProtocols & 0x80u) != 0) {
                protocols.Add("Transport Layer Security 1.0 client-side");
            }
            if ((supportedProtocols & 0x40u) != 0) {
                protocols.Add("Transport Layer Security 1.0 server-side");
            }
            if ((supportedProtocols & 0x20u) != 0) {
                protocols.Add("Secure Sockets Layer 3.0 client-side");
            }
            if ((supportedProtocols & 0x10u) != 0) {
                protocols.Add("Secure Sockets Layer 3.0 server-side");
            }
            if ((supportedProtocols & 0x08u) != 0) {
                protocols.Add("Secure Sockets Layer 2.0 client-side");
            }
            if ((supportedProtocols & 0x04u) != 0) {
                protocols.Add("Secure Sockets Layer 2.0 server-side");
            }
            return (String[])protocols.ToArray(typeof(String));
        }
        /// <summary>
        /// Suppresses finalization first and then calls Finalize directly.
        /// </summary>
        public void __dtor() {
            GC.SuppressFinalize(this);
            Finalize();
        }
    }
}
