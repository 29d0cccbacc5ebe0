/*
 * Keeps the client-side state of one SSPI security context: a native context handle, a credential,
 * the host name the server certificate must match, and two delegates through which raw bytes are
 * written to and read from the transport. Each constructor clears every field through Init and
 * then allocates a zeroed 8-byte handle. Cipher, hash and key-exchange strengths and the server
 * certificate are fetched on first read by GetConnectionInfo and GetServerCertificate and then
 * cached in fields. Dispose deletes the security context and frees the native memory, so the
 * handle must stay allocated until then.
 */
namespace Progress.UBroker.Client.SSPI {
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Outgoing byte sink: sends cbBytes bytes of arrayOfByte starting at offset; stored through
    /// the WriteDelegate setter.
    /// </summary>
    public delegate void SktWrite(byte[] arrayOfByte, int offset, int cbBytes);

    /// <summary>
    /// Incoming byte source with an int result; stored through the ReadDelegate setter.
    /// </summary>
    public delegate int SktRead(byte[] buffer, int offset, int cbLength);

    public partial class SslSession : IDisposable {
        /// <summary>
        /// Native context handle. Both halves set to -1 mark a context already passed to
        /// DeleteSecurityContext.
        /// </summary>
        unsafe _SecHandle* m_hContext;
        Credential m_credential;
        SktWrite m_WriteDelegate;
        SktRead m_ReadDelegate;
        String m_hostName;
        byte[] m_extraData;
        bool m_manualValidation;
        bool m_disposed;
        bool m_noHostVerify;
        bool m_noSessionReuse;
        /// <summary>
        /// Native buffers that stay null until first filled; Dispose frees whichever were
        /// allocated.
        /// </summary>
        unsafe _SecPkgContext_StreamSizes* m_msgSizes;
        unsafe _SecPkgContext_ConnectionInfo* m_connInfo;
        X509Certificate m_serverCertificate;

        public unsafe SslSession(String hostName, Credential pCredential) {
            Init();
            m_hostName = String.Copy(hostName);
            m_credential = pCredential;

            // Init has just nulled m_hContext, so the handle is allocated here with both halves 0,
            // the state before any context exists.
            m_hContext = (_SecHandle*)Module.@new(8);
            m_hContext->dwLower = 0;
            m_hContext->dwUpper = 0;
        }
        public unsafe SslSession(String hostName) {
            Init();
            m_hostName = String.Copy(hostName);

            m_hContext = (_SecHandle*)Module.@new(8);
            m_hContext->dwLower = 0;
            m_hContext->dwUpper = 0;
        }
        /// <summary>
        /// Leaves host name and credential null. VerifyServerCertificate reads m_hostName.Length,
        /// so a host name is needed unless NoHostVerify is set.
        /// </summary>
        public unsafe SslSession() {
            Init();

            m_hContext = (_SecHandle*)Module.@new(8);
            m_hContext->dwLower = 0;
            m_hContext->dwUpper = 0;
        }
        /// <summary>
        /// The credential is disposed only when disposing is true. The context and native memory
        /// are released in both cases, and m_disposed makes any repeat call do nothing.
        /// </summary>
        public unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (!m_disposed) {
                if (disposing) {
                    if (m_credential != null) {
                        m_credential.Dispose();
                    }
                    m_credential = null;
                }
                // Skips deletion when both halves already hold -1; writing -1 afterwards records
                // that the context is gone.
                if ((*m_hContext).dwLower != -1
                && (*m_hContext).dwUpper != -1) {
                    Module.DeleteSecurityContext(m_hContext);
                    m_hContext->dwLower = -1;
                    m_hContext->dwUpper = -1;
                }
                Module.delete(m_hContext);
                if (m_connInfo != null) {
                    Module.delete(m_connInfo);
                }
                m_connInfo = null;
                if (m_msgSizes != null) {
                    Module.delete(m_msgSizes);
                }
                m_msgSizes = null;
                m_WriteDelegate = null;
                m_ReadDelegate = null;
                m_hostName = null;
                m_extraData = null;
                m_serverCertificate = null;
                m_disposed = true;
            }
        }
        /// <summary>
        /// Passes true so the credential is disposed too, then suppresses finalization because
        /// everything has been released.
        /// </summary>
        public virtual void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public SktWrite WriteDelegate {
            set {
                m_WriteDelegate = value;
            }
        }
        public SktRead ReadDelegate {
            set {
                m_ReadDelegate = value;
            }
        }
        /// <summary>
        /// Returns 0 when GetConnectionInfo reports a nonzero result. Otherwise the cached
        /// structure is read, and later reads skip the call.
        /// </summary>
        public unsafe uint CipherStrength {
            get {
                if (m_connInfo == null) {
                    if (GetConnectionInfo() != 0) {
                        return 0;
                    }
                }
                return (uint)(*m_connInfo).dwCipherStrength;
            }
        }
        /// <summary>
        /// Same lazy fetch as CipherStrength; 0 on failure.
        /// </summary>
        public unsafe uint HashStrength {
            get {
                if (m_connInfo == null) {
                    if (GetConnectionInfo() != 0) {
                        return 0;
                    }
                }
                return (uint)(*m_connInfo).dwHashStrength;
            }
        }
        /// <summary>
        /// Same lazy fetch as CipherStrength; 0 on failure.
        /// </summary>
        public unsafe uint KeyExchangeStrength {
            get {
                if (m_connInfo == null) {
                    if (GetConnectionInfo() != 0) {
                        return 0;
                    }
                }
                return (uint)(*m_connInfo).dwExchStrength;
            }
        }
        /// <summary>
        /// Returns null when GetServerCertificate returns nonzero; a successful fetch is cached for
        /// later reads.
        /// </summary>
        public X509Certificate ServerCertificate {
            get {
                if (m_serverCertificate == null) {
                    if (GetServerCertificate() != 0) {
                        return null;
                    }
                }
                return m_serverCertificate;
            }
        }

        /// <summary>
        /// When true, VerifyServerCertificate returns 0 at once, skipping both the
        /// missing-certificate exception and the CN comparison.
        /// </summary>
        public bool NoHostVerify {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return m_noHostVerify;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                m_noHostVerify = value;
            }
        }

        public bool NoSessionReuse {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return m_noSessionReuse;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                m_noSessionReuse = value;
            }
        }

        /// <summary>
        /// Resets every field to null or false. m_hContext ends up null here, so each constructor
        /// must allocate the handle after calling this.
        /// </summary>
        unsafe private void Init() {
            m_hContext = null;
            m_credential = null;
            m_ReadDelegate = null;
            m_WriteDelegate = null;
            m_hostName = null;
            m_serverCertificate = null;
            m_extraData = null;
            m_connInfo = null;
            m_msgSizes = null;
            m_manualValidation = false;
            m_disposed = false;
            m_noHostVerify = false;
            m_noSessionReuse = false;
        }
        /// <summary>
        /// Returns 0 on a match or when verification is off, and -2146893022 when the subject has
        /// no CN= or the name differs. It throws when no certificate has been stored.
        /// </summary>
        private int VerifyServerCertificate() {
            int hresult = 0;
            if (m_noHostVerify == true)
                return 0;

            if (m_serverCertificate == null)
                throw new SslProcessingException("No Server Certificate", 0);

            int nStart;
            int nSize;
            String sCNName;

            // See if the name fed to us matches the CN= in certificate
            sCNName = m_serverCertificate.GetName();
            // Takes the first CN= in the subject string returned by GetName.
            nStart = sCNName.IndexOf("CN=");
            if (nStart < 0)
                return -2146893022;    // SEC_E_WRONG_PRINCIPAL
            nStart += 3;
            // The CN value ends at the next comma or at the end of the string. For "CN=srv,
            // O=Org", nStart is 0+3=3 and the comma is at 6, so nSize is 3 ("srv"). For "O=Org,
            // CN=srv" there is no later comma, so nSize is Length minus nStart.
            nSize = sCNName.IndexOf(',', nStart);
            if (nSize > nStart)
                nSize = nSize - nStart;
            else
                nSize = sCNName.Length - nStart;
            // The length test rejects a host name that matches only a prefix of the CN. The
            // comparison ignores case, so "SRV" matches "srv".
            if (nSize != m_hostName.Length
            || String.Compare(m_hostName, 0, sCNName, nStart, nSize, true) != 0)
                hresult = -2146893022;    // SEC_E_WRONG_PRINCIPAL
            return hresult;
        }
        /// <summary>
        /// Maps a negotiated protocol flag to a readable label. Any value outside the three listed
        /// gives "Unexpected protocol value" followed by the number in decimal.
        /// </summary>
        private String GetProtocolString(uint dwProtocol) {
            String @ret;
            switch (dwProtocol) {
                case 8:     // SP_PROT_SSL2_CLIENT
                    @ret = "Secure Sockets Layer 2.0 client-side";
                    break;
                case 32:    // SP_PROT_SSL3_CLIENT
                    @ret = "Secure Sockets Layer 3.0 client-side";
                    break;
                case 128:   // SP_PROT_TLS1_CLIENT
                    @ret = "Transport Layer Security 1.0 client-side";
                    break;
                default:
                    @ret = String.Format("Unexpected protocol value {0:D}", dwProtocol);
                    break;
            }
            return @ret;
        }
        /// <summary>
        /// Maps an algorithm identifier to a description. Any unlisted value gives "Unexpected
        /// cipher value" followed by the number in decimal.
        /// </summary>
        private String GetAlgoString(uint aiCipher) {
            String @ret;

            switch (aiCipher) {
                // from wincrypt.h
                case 26114:     // CALG_RC2
                    @ret = "RC2 block encryption algorithm";
                    break;
                case 26625:     // CALG_RC4
                    @ret = "RC4 stream encryption algorithm";
                    break;
                case 26626:     // CALG_SEAL
                    @ret = "SEAL encryption algorithm";
                    break;
                case 26113:     // CALG_DES
                    @ret = "DES encryption algorithm";
                    break;
                case 26121:     // CALG_3DES_112
                    @ret = "Triple DES encryption algorithm using two 112 bit keys";
                    break;
                case 26115:     // CALG_3DES
                    @ret = "Triple DES encryption algorithm";
                    break;
                case 26122:     // CALG_SKIPJACK
                    @ret = "Skipjack block encryption algorithm (FORTEZZA)";
                    break;
                case 26123:     // CALG_TEK
                    @ret = "TEK (FORTEZZA)";
                    break;

                case 32769:     // CALG_MD2
                    @ret = "MD2 hashing algorithm";
                    break;
                case 32770:     // CALG_MD4
                    @ret = "MD4 hashing algorithm";
                    break;
                case 32771:     // CALG_MD5
                    @ret = "MD5 hashing algorithm";
                    break;
                case 32772:     // CALG_SHA
                    @ret = "SHA hashing algorithm";
                    break;
                case 32773:     // CALG_MAC
                    @ret = "MAC keyed hash algorithm";
                    break;
                case 32776:     // CALG_SSL3_SHAMD5
                    @ret = "SSL3 client authentication";
                    break;
                case 32777:     // CALG_HMAC
                    @ret = "HMAC keyed hash algorithm";
                    break;

                case 41984:     // CALG_RSA_KEYX
                    @ret = "RSA public-key key exchange algorithm";
                    break;
                case 8704:      // CALG_DSS_SIGN
                    @ret = "DSA public-key signature algorithm";
                    break;
                case 9216:      // CALG_RSA_SIGN
                    @ret = "RSA public-key signature algorithm";
                    break;
                case 43522:     // CALG_DH_EPHEM
                    @ret = "Diffie-Hellman ephemeral key exchange algorithm";
                    break;

                case 43521:     // CALG_DH_SF
                    @ret = "Diffie-Hellman store and forward key exchange algorithm";
                    break;
                case 43523:     // CALG_AGREEDKEY_ANY
                    @ret = "Temporary algorithm identifier for handles of Diffie-Hellman–agreed keys";
                    break;

                case 43524:     // CALG_KEA_KEYX
                    @ret = "KEA key exchange algorithm (FORTEZZA)";
                    break;
                default:
                    @ret = String.Format("Unexpected cipher value {0:D}", aiCipher);
                    break;
            }

            return @ret;
        }
        /// <summary>
        /// Suppresses finalization before calling Finalize directly, so the garbage collector will
        /// not run it a second time for this object.
        /// </summary>
        public void __dtor() {
            GC.SuppressFinalize(this);
            Finalize();
        }
    }
}
