/*
 * Collects details of the current ASP.NET request into an HttpInfo and passes them, with a method
 * name and argument strings, to native entry points in CLRProfiler.dll. Log1, Log2 and
 * FileStreamCtorLog each build a fresh HttpInfo through GetHttpInfo right before the native call,
 * so outside a request the native side receives empty strings. GetHttpInfo swallows any exception
 * and returns whatever fields it had filled.
 */
using System.Runtime.InteropServices;
using System.Web;

namespace Melnotix.ProfilerAgent
{
    public class Agent
    {
        /// <summary>
        /// HttpInfo goes by ref, so the struct is marshalled by pointer and its field order is the
        /// layout the native side reads.
        /// </summary>
        [DllImport("CLRProfiler.dll", EntryPoint = "CallProfiler1")]
        public static extern void CallProfiler1(ref HttpInfo httpinfo, string methodName, string p1);

        [DllImport("CLRProfiler.dll", EntryPoint = "CallProfiler2")]
        public static extern void CallProfiler2(ref HttpInfo httpinfo, string methodName, string p1, string p2);

        [DllImport("CLRProfiler.dll", EntryPoint = "CallProfilerFileStream")]
        public static extern void CallProfilerFileStream(ref HttpInfo httpinfo, string methodName, string path, uint mode);

        public static HttpInfo GetHttpInfo()
        {
            // Every field starts as an empty string, so the early return below yields no null
            // fields.
            HttpInfo httpInfo = new HttpInfo(0);

            try
            {
                HttpContext context = HttpContext.Current;

                if (context == null || context.Request == null)
                {
                    return httpInfo;
                }

                HttpRequest request = context.Request;

                httpInfo.aspx_file = request.PhysicalPath;
                httpInfo.host = request.ServerVariables["HTTP_HOST"];
                httpInfo.url = request.ServerVariables["URL"];
                httpInfo.queryString = request.ServerVariables["QUERY_STRING"];

                // get post parameters
                string postValue = string.Empty;
                // Joins form fields as key=value pairs separated by "&" without URL-encoding; for
                // example, fields a=1 and b=2 give "a=1&b=2".
                for (int j = 0; j < request.Form.Count; j++)
                {
                    if (j != 0)
                        postValue += "&";
                    postValue += request.Form.GetKey(j);
                    postValue += "=";
                    postValue += request.Form[j];
                }
                // With query "x=5" and post data "a=1" the result is "x=5&a=1"; an empty query
                // still gets a leading "&", and the 4096-character cap applies only when post data
                // was appended.
                if (!string.IsNullOrEmpty(postValue))
                {
                    httpInfo.queryString += "&";
                    httpInfo.queryString += postValue;

                    if (httpInfo.queryString.Length > 4096)
                    {
                        httpInfo.queryString = httpInfo.queryString.Substring(0, 4096);
                    }
                }

                httpInfo.method = request.ServerVariables["REQUEST_METHOD"];
                httpInfo.remote_ip = request.ServerVariables["REMOTE_ADDR"];
                httpInfo.ua = request.ServerVariables["HTTP_USER_AGENT"];
                httpInfo.referer = request.ServerVariables["HTTP_REFERER"];
                httpInfo.cookie = request.ServerVariables["HTTP_COOKIE"];
                httpInfo.x_forwarded = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                httpInfo.content_type = request.ServerVariables["HTTP_CONTENT_TYPE"];

                return httpInfo;
            }
            catch
            {
            }

            // Reached only after an exception, and keeps the fields set before it.
            return httpInfo;
        }

        public static void Log1(string method, object p1)
        {
            // A null argument skips logging entirely, which also keeps ToString from throwing.
            if (p1 != null)
            {
                HttpInfo httpInfo = Agent.GetHttpInfo();

                Agent.CallProfiler1(ref httpInfo, method, p1.ToString());
            }
        }

        public static void Log2(string method, object p1, object p2)
        {
            // Logs only when both arguments are non-null.
            if (p1 != null && p2 != null)
            {
                HttpInfo httpInfo = Agent.GetHttpInfo();

                Agent.CallProfiler2(ref httpInfo, method, p1.ToString(), p2.ToString());
            }
        }

        /// <summary>
        /// Has no null check, unlike Log1 and Log2, and passes path and mode unchanged.
        /// </summary>
        public static void FileStreamCtorLog(string method, string path, uint mode)
        {
            HttpInfo httpInfo = Agent.GetHttpInfo();

            Agent.CallProfilerFileStream(ref httpInfo, method, path, mode);
        }
    }
}
