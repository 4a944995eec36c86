STUB = stubs/libCLRProfiler.so
TESTS = src/Melnotix.Profiler/Melnotix.Profiler/Melnotix.Profiler.Tests

$(STUB): stubs/CLRProfiler.c
	cc -shared -fPIC -o $@ $<

test: $(STUB)
	LD_LIBRARY_PATH=$(CURDIR)/stubs dotnet test $(TESTS)

run: $(STUB)
	dotnet build src/Melnotix.Profiler/Melnotix.Profiler/Melnotix.Profiler -o example/bin
	LD_LIBRARY_PATH=$(CURDIR)/stubs fastcgi-mono-server4 /applications=/:$(CURDIR)/example /socket=tcp:127.0.0.1:9000 & \
	trap "kill $$!" EXIT INT TERM; nginx -e stderr -p $(CURDIR)/example -c nginx.conf

.PHONY: test run
