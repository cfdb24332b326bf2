#!/bin/bash
# 运行测试：为串口测试建一对 socat 伪终端，载入 pty_ioctl.so（见 stubs/device），在 Xvfb 下运行 dotnet test。
set -e
cd "$(dirname "$0")/.."
mkdir -p bin
gcc -shared -fPIC -o bin/pty_ioctl.so stubs/device/pty_ioctl.c -ldl
socat pty,raw,echo=0,link=/tmp/gas_test.dev pty,raw,echo=0,link=/tmp/gas_test.app &
trap "kill $!" EXIT
sleep 1
export TEST_PORT_DEV=/tmp/gas_test.dev TEST_PORT_APP=/tmp/gas_test.app LD_PRELOAD=$PWD/bin/pty_ioctl.so
xvfb-run -a dotnet test tests "$@"
