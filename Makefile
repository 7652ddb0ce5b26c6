# make test: builds everything, the native SDK stand-in included, and runs every test.
# make example: runs the library example. make run [TOOL=file]: starts the tool's host example
# (it needs a display: xvfb-run -a make run where there is none).
CONFIG = Debug
NUGET = $(HOME)/.nuget/packages
XUNIT = mono $(NUGET)/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe
SDK = stubs/BrileLinSdk
NATIVE = $(SDK)/bin/BrileLinBase.dll $(SDK)/bin/BrileLin.dll
CFLAGS = -Wall -O2 -shared -fPIC -fvisibility=hidden
LIB_TESTS = tests/ObvaRixNet.Tests/bin/$(CONFIG)/net48/ObvaRixNet.Tests.dll
TOOL_TESTS = tests/BrileLinAcqTool.Tests/bin/$(CONFIG)/net48/BrileLinAcqTool.Tests.dll
HOST = examples/AcqToolHost/bin/$(CONFIG)/net48/AcqToolHost.exe
# Each test assembly runs in its own process, beside its own copy of the SDK stand-in.
# WinForms needs a display: the tool's tests get one from Xvfb.
XVFB = xvfb-run -a

.PHONY: all native build test example run clean

all: build

native: $(NATIVE)

$(SDK)/bin/BrileLinBase.dll: $(SDK)/brilelin_base.c $(SDK)/brilelin_stub.h
	mkdir -p $(SDK)/bin
	gcc $(CFLAGS) -Wl,-soname,BrileLinBase.dll -o $@ $< -lpthread -lm

# BrileLin.dll uses the devices of BrileLinBase.dll, found beside it.
$(SDK)/bin/BrileLin.dll: $(SDK)/brilelin.c $(SDK)/brilelin_stub.h $(SDK)/bin/BrileLinBase.dll
	gcc $(CFLAGS) -o $@ $< -L$(SDK)/bin -l:BrileLinBase.dll -Wl,-rpath,'$$ORIGIN' -lpthread

build: native
	dotnet build tests/ObvaRixNet.Tests -c $(CONFIG)
	dotnet build tests/BrileLinAcqTool.Tests -c $(CONFIG)
	dotnet build examples/ObvaRixNetExample -c $(CONFIG)
	dotnet build examples/AcqToolHost -c $(CONFIG)

test: build
	$(XUNIT) $(LIB_TESTS) -noshadow
	$(XVFB) $(XUNIT) $(TOOL_TESTS) -noshadow

example: native
	dotnet build examples/ObvaRixNetExample -c $(CONFIG)
	cd examples/ObvaRixNetExample/bin/$(CONFIG)/net48 && mono ObvaRixNetExample.exe

run: native
	dotnet build examples/AcqToolHost -c $(CONFIG)
	mono $(HOST) $(TOOL)

clean:
	rm -rf $(SDK)/bin */bin */obj */*/bin */*/obj
