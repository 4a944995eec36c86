/*
 * Holds fourteen request strings that Agent fills and passes by reference to native profiler
 * calls, so field order matters.
 */
namespace Melnotix.ProfilerAgent
{
    public struct HttpInfo
    {
        public string host;              // HTTP_HOST
        /// <summary>
        /// Agent fills this from request.PhysicalPath.
        /// </summary>
        public string aspx_file;     // PATH_TRANSLATED
        public string url;                // URL
        /// <summary>
        /// The raw query string, followed by form post data and then capped at 4096 characters when
        /// post data exists.
        /// </summary>
        public string queryString;
        public string method;         // REQUEST_METHOD
        public string remote_ip;          // REMOTE_ADDR
        public string ua;                 // HTTP_USER_AGENT
        public string referer;            // HTTP_REFERER
        public string cookie;             // HTTP_COOKIE
        public string x_forwarded;       // HTTP_X_FORWARDED_FOR
        public string content_type;      // HTTP_CONTENT_TYPE
        /// <summary>
        /// Agent never assigns the reserve fields, so they stay empty.
        /// </summary>
        public string reserve1;
        public string reserve2;
        public string reserve3;

        /// <summary>
        /// n is unused.
        /// </summary>
        public HttpInfo(int n)
        {
            host = aspx_file = url = queryString = method = remote_ip = ua = referer = cookie = x_forwarded = content_type = reserve1 = reserve2 = reserve3 = string.Empty;
        }
    }
}
