using System;

namespace Progress.UBroker.Util
{

    /// <summary>
    /// Wrapper class to handle web request chunking state.
    /// </summary>
    public class UBWebRequest
    {
        /// No chunking in progress
        public const int UBRQ_CHUNK_NONE = 0;
        /// First chunk being handled
        public const int UBRQ_CHUNK_FIRST = 1;
        /// Chunking in progress
        public const int UBRQ_CHUNK_NEXT = 2;
        /// Last chunk in progress
        public const int UBRQ_CHUNK_LAST = 3;

        /// Create a UBWebRequest - this is a factory method so that the constructor
        /// can be private.
        public static UBWebRequest Create(System.String url)
        {
            // Create actual WebRequest and use that in instantiating
            // new UBWebRequest.
            System.Net.HttpWebRequest req =
                (System.Net.HttpWebRequest)(System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            // The cast throws InvalidCastException when the URL scheme does not produce an
            // HttpWebRequest, for example a file or ftp URL. A new wrapper always starts in
            // UBRQ_CHUNK_NONE.
            UBWebRequest webReq = new UBWebRequest(req);
            return webReq;
        }

        // Underlying C# web request we want to "hide"
        private System.Net.HttpWebRequest m_webRequest = null;

        // Will be used to indicate if the request is chunking, the state
        // in which the chunking is and what buffering still needs to be done
        private int m_rqChunkingState = UBRQ_CHUNK_NONE;

        private UBWebRequest(System.Net.HttpWebRequest httpWebRequest)
        {
            this.m_webRequest = httpWebRequest;

            // Initial state is not chunking
            this.m_rqChunkingState = UBRQ_CHUNK_NONE;
        }

        /// Get or set rqChunkingState
        public int RQCHUNKINGSTATE
        {
            get
            {
                return this.m_rqChunkingState;
            }
            set
            {
                // Any int is stored as given. Nothing checks it against the four UBRQ_CHUNK
                // constants.
                this.m_rqChunkingState = value;
            }
        }

        /// Get the underlying WebRequest
        public System.Net.HttpWebRequest WEBREQUEST
        {
            get
            {
                // This returns the wrapped instance itself, so headers or streams set through it
                // act on this request.
                return this.m_webRequest;
            }
        }
    }
}
