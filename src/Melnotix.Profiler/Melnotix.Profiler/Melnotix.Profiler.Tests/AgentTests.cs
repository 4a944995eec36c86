/*
 * Tests that the profiler Agent reads request data from the current HttpContext and writes
 * tab-separated lines to CLRProfiler.log. Each test starts with the log deleted and
 * HttpContext.Current bound to a fake form POST. Dispose clears that context again. Every expected
 * log line is the logged name and values followed by the same request fields the GetHttpInfo test
 * checks.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace Melnotix.ProfilerAgent.Tests
{
    public class AgentTests : IDisposable
    {
        /// <summary>
        /// The fourteen HttpInfo fields joined by tabs. The path is MapPath's "/srv" plus
        /// "/p.aspx", and the query string "id=7" is joined to the form body "a=1". The last three
        /// reserve fields are empty, which leaves the trailing tabs.
        /// </summary>
        private const string RequestFields = "h\t/srv/p.aspx\t/p.aspx\tid=7&a=1\tGET\t127.0.0.1\tua\tr\tc=1\tx\tapplication/x-www-form-urlencoded\t\t\t";

        /// <summary>
        /// Fake worker request serving fixed headers and a preloaded url-encoded body, so a form
        /// request can be built without a web server.
        /// </summary>
        private class FormRequest : SimpleWorkerRequest
        {
            private readonly byte[] body;

            public FormRequest(string form)
                : base("/", "/srv/", "p.aspx", "id=7", TextWriter.Null)
            {
                body = Encoding.ASCII.GetBytes(form);
            }

            public override string MapPath(string path)
            {
                return "/srv" + path;
            }

            public override string GetKnownRequestHeader(int index)
            {
                switch (index)
                {
                    case HeaderHost: return "h";
                    case HeaderUserAgent: return "ua";
                    case HeaderReferer: return "r";
                    case HeaderCookie: return "c=1";
                    case HeaderContentType: return "application/x-www-form-urlencoded";
                    // The length must match the body so the form reader takes all of it.
                    case HeaderContentLength: return body.Length.ToString();
                    default: return null;
                }
            }

            public override string[][] GetUnknownRequestHeaders()
            {
                return new[] { new[] { "X-Forwarded-For", "x" } };
            }

            public override byte[] GetPreloadedEntityBody()
            {
                return body;
            }

            public override bool IsEntireEntityBodyIsPreloaded()
            {
                return true;
            }
        }

        public AgentTests()
        {
            // Each test reads the whole file, so a log left by an earlier test would add extra
            // lines.
            File.Delete("CLRProfiler.log");
            HttpContext.Current = new HttpContext(new FormRequest("a=1"));
        }

        public void Dispose()
        {
            HttpContext.Current = null;
        }

        [Fact]
        public void GetHttpInfoReadsTheRequest()
        {
            HttpInfo i = Agent.GetHttpInfo();

            Assert.Equal(RequestFields, string.Join("\t", i.host, i.aspx_file, i.url, i.queryString, i.method, i.remote_ip, i.ua, i.referer, i.cookie, i.x_forwarded, i.content_type, i.reserve1, i.reserve2, i.reserve3));
        }

        [Fact]
        public void GetHttpInfoCutsTheQueryStringAt4096()
        {
            HttpContext.Current = new HttpContext(new FormRequest("a=" + new string('x', 4090)));

            // Untruncated, "id=7&a=" plus 4090 x's would be 4097 characters. The expected value
            // keeps 4089 x's, which is 4096 characters.
            Assert.Equal("id=7&a=" + new string('x', 4089), Agent.GetHttpInfo().queryString);
        }

        [Fact]
        public void GetHttpInfoOutsideARequestIsEmpty()
        {
            HttpContext.Current = null;

            Assert.Equal(new HttpInfo(0), Agent.GetHttpInfo());
        }

        [Fact]
        public void Log1LogsTheValue()
        {
            Agent.Log1("m", 42);

            Assert.Equal(new[] { "m\t42\t" + RequestFields }, File.ReadAllLines("CLRProfiler.log"));
        }

        [Fact]
        public void Log2LogsBothValues()
        {
            Agent.Log2("m", "ls", "-l");

            Assert.Equal(new[] { "m\tls\t-l\t" + RequestFields }, File.ReadAllLines("CLRProfiler.log"));
        }

        [Fact]
        public void Log1AndLog2SkipNullValues()
        {
            Agent.Log1("m", null);
            Agent.Log2("m", null, "b");
            Agent.Log2("m", "a", null);

            // If any value is null, nothing is written, not even the file.
            Assert.False(File.Exists("CLRProfiler.log"));
        }

        [Fact]
        public void FileStreamCtorLogLogsThePathAndMode()
        {
            Agent.FileStreamCtorLog("m", "/f", 3);

            Assert.Equal(new[] { "m\t/f\t3\t" + RequestFields }, File.ReadAllLines("CLRProfiler.log"));
        }
    }
}
