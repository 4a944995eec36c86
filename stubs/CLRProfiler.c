/* Stand-in for CLRProfiler.dll, the native profiler: appends each call to CLRProfiler.log,
   tab-separated: the method name, its arguments, then the HttpInfo fields in their order. */
#include <stdarg.h>
#include <stdio.h>

typedef struct
{
    const char *fields[14];
} HttpInfo;

static const char *text(const char *s)
{
    return s ? s : "";
}

static void log_call(const HttpInfo *httpinfo, const char *format, ...)
{
    FILE *log = fopen("CLRProfiler.log", "a");
    va_list args;
    int i;

    if (log == NULL)
        return;
    va_start(args, format);
    vfprintf(log, format, args);
    va_end(args);
    for (i = 0; i < 14; i++)
        fprintf(log, "\t%s", text(httpinfo->fields[i]));
    fputc('\n', log);
    fclose(log);
}

void CallProfiler1(HttpInfo *httpinfo, const char *methodName, const char *p1)
{
    log_call(httpinfo, "%s\t%s", text(methodName), text(p1));
}

void CallProfiler2(HttpInfo *httpinfo, const char *methodName, const char *p1, const char *p2)
{
    log_call(httpinfo, "%s\t%s\t%s", text(methodName), text(p1), text(p2));
}

void CallProfilerFileStream(HttpInfo *httpinfo, const char *methodName, const char *path, unsigned int mode)
{
    log_call(httpinfo, "%s\t%s\t%u", text(methodName), text(path), mode);
}
