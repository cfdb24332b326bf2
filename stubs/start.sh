#!/bin/bash
# 启动脚本：构建程序和设备替身，用 socat 建一对伪终端，一端接设备替身，再启动程序（没有显示时在 Xvfb 下）。
set -e
cd "$(dirname "$0")/.."
trap 'kill $(jobs -p) 2>/dev/null' EXIT
out=bin/Debug/net48
dotnet build -nologo -v q
gcc -shared -fPIC -o bin/pty_ioctl.so stubs/device/pty_ioctl.c -ldl
mcs -nologo -out:$out/device.exe -r:$out/便携固件升级工具.exe stubs/device/device.cs
dev=${1:-/tmp/gas_detector}
socat pty,raw,echo=0,link=$dev.dev pty,raw,echo=0,link=$dev.app &
sleep 1
export LD_PRELOAD=$PWD/bin/pty_ioctl.so
mono $out/device.exe $dev.dev &
echo "端口 / port: $dev.app"
if [ -z "$DISPLAY" ]; then run="xvfb-run -a"; fi
$run mono $out/便携固件升级工具.exe
