STUB = stubs/libCLRProfiler.so
TESTS = src/Melnotix.Profiler/Melnotix.Profiler/Melnotix.Profiler.Tests

$(STUB): stubs/CLRProfiler.c
	cc -shared -fPIC -o $@ $<

test: $(STUB)
	LD_LIBRARY_PATH=$(CURDIR)/stubs dotnet test $(TESTS)

.PHONY: test
