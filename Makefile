MCS = mcs -sdk:4.8
NUNIT = /usr/lib/cli/nunit.framework-2.6.3/nunit.framework.dll
RP5_PORT = 8055
# Under Mono the registry lives in files; keep it in build/ rather than /etc/mono.
export MONO_REGISTRY_PATH = $(CURDIR)/build/registry
XVFB = $(if $(DISPLAY),,xvfb-run -a)

all: build/b4p.exe build/config.txt build/rp5.exe

build:
	mkdir -p build

build/HTTP.dll: stubs/HTTP/HTTP.cs | build
	$(MCS) -target:library -out:$@ $<

build/Registry.dll: stubs/Registry/Registry.cs | build
	$(MCS) -target:library -out:$@ $<

build/b4p.exe: src/c_/Basic4PPC/b4p.cs stubs/Basic4ppc/Dbasic.cs build/HTTP.dll build/Registry.dll
	$(MCS) -target:winexe -r:System.Windows.Forms -r:System.Drawing -r:build/HTTP.dll -r:build/Registry.dll -out:$@ src/c_/Basic4PPC/b4p.cs stubs/Basic4ppc/Dbasic.cs

build/config.txt: src/c_/Basic4PPC/config.txt | build
	cp $< $@

build/rp5.exe: stubs/rp5/Server.cs | build
	$(MCS) -out:$@ $<

build/tests.dll: tests/b4pTests.cs build/b4p.exe build/rp5.exe build/config.txt
	$(MCS) -target:library -r:$(NUNIT) -r:System.Windows.Forms -r:build/b4p.exe -r:build/rp5.exe -out:$@ tests/b4pTests.cs

# One refresh against the stand-in rp5 server: the values land in build/registry/LocalMachine.
run: all
	mono build/rp5.exe $(RP5_PORT) stubs/rp5/data & server=$$!; \
	http_proxy=http://127.0.0.1:$(RP5_PORT) timeout 60 $(XVFB) mono build/b4p.exe; status=$$?; \
	kill $$server; exit $$status

test: build/tests.dll
	timeout 600 $(XVFB) nunit-console -nologo -noshadow build/tests.dll

clean:
	rm -rf build

.PHONY: all run test clean
