<%-- Does the profiler's part: calls the agent as CLRProfiler.dll's injected code would. --%>
<%@ WebHandler Language="C#" Class="Profiled" %>
using System.Web;
using Melnotix.ProfilerAgent;

public class Profiled : IHttpHandler
{
    public bool IsReusable
    {
        get { return true; }
    }

    public void ProcessRequest(HttpContext context)
    {
        HttpRequest request = context.Request;

        Agent.Log1("System.Data.SqlClient.SqlCommand..ctor", "SELECT * FROM t WHERE id=" + request["id"]);
        Agent.Log2("System.Diagnostics.Process.Start", request["cmd"], request["args"]);
        Agent.FileStreamCtorLog("System.IO.FileStream..ctor", request.PhysicalPath, 3);
        context.Response.Write("profiled\n");
    }
}
