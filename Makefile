# `make test` builds the program, the stand-ins of stubs/ and the tests, and runs the tests;
# `make start` builds and starts the program. Both put the stand-ins where the program finds
# them: PopulateMSIGen.exe and the setupapi library beside the program, MakeCab.exe on the PATH.
OUT = src/bin/Debug/net48
TESTOUT = tests/bin/Debug/net48
STUBS = stubs/bin
export PATH := $(CURDIR)/stubs/MakeCab:$(PATH)

build:
	dotnet build tests
	gcc -Wall -shared -fPIC -o $(STUBS)/libsetupapi.so stubs/setupapi/setupapi.c
	cp $(STUBS)/PopulateMSIGen.exe $(STUBS)/libsetupapi.so $(OUT)/
	cp $(STUBS)/PopulateMSIGen.exe $(STUBS)/libsetupapi.so $(TESTOUT)/

test: build
	xvfb-run -a -s "-screen 0 1024x768x24" mono $(TESTOUT)/xunit.console.exe $(TESTOUT)/PopulateMSI.Tests.dll -parallel none -noshadow

start: build
	mono $(OUT)/PopulateMSI.exe

.PHONY: build test start
