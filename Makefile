MCS = mcs -sdk:4.8
NUNIT = /usr/lib/cli/nunit.framework-2.6.3/nunit.framework.dll
# Under Mono the registry lives in files; keep it in build/ rather than /etc/mono.
export MONO_REGISTRY_PATH = $(CURDIR)/build/registry
XVFB = $(if $(DISPLAY),,xvfb-run -a)

all: build/b4p.exe

build/HTTP.dll: stubs/HTTP/HTTP.cs
	mkdir -p build
	$(MCS) -target:library -out:$@ $<

build/Registry.dll: stubs/Registry/Registry.cs
	mkdir -p build
	$(MCS) -target:library -out:$@ $<

build/b4p.exe: src/c_/Basic4PPC/b4p.cs stubs/Basic4ppc/Dbasic.cs build/HTTP.dll build/Registry.dll
	$(MCS) -target:winexe -r:System.Windows.Forms -r:System.Drawing -r:build/HTTP.dll -r:build/Registry.dll -out:$@ src/c_/Basic4PPC/b4p.cs stubs/Basic4ppc/Dbasic.cs

# The tests come with the start.
test: all

clean:
	rm -rf build

.PHONY: all test clean
