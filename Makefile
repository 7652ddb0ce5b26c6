# make test: builds everything, the native SDK stand-in included, and runs every test.
# make example: runs the library example. make run [TOOL=file]: starts the tool's host example.
CONFIG = Debug
NUGET = $(HOME)/.nuget/packages
XUNIT = mono $(NUGET)/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe
SDK = stubs/BrileLinSdk
NATIVE = $(SDK)/bin/BrileLinBase.dll $(SDK)/bin/BrileLin.dll
CFLAGS = -Wall -O2 -shared -fPIC -fvisibility=hidden
LIB_TESTS = tests/ObvaRixNet.Tests/bin/$(CONFIG)/net48/ObvaRixNet.Tests.dll

.PHONY: all native build test example clean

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
	dotnet build examples/ObvaRixNetExample -c $(CONFIG)

test: build
	$(XUNIT) $(LIB_TESTS) -noshadow

example: native
	dotnet build examples/ObvaRixNetExample -c $(CONFIG)
	cd examples/ObvaRixNetExample/bin/$(CONFIG)/net48 && mono ObvaRixNetExample.exe

clean:
	rm -rf $(SDK)/bin */bin */obj */*/bin */*/obj
