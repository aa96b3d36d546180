#!/bin/bash
# bash run.sh test：构建并跑测试；bash run.sh start：构建并跑示例
# 两者都构建 stubs/ 的 kernel32 替身，并在 14330 端口启动 SQL Server 替身，结束时停掉
set -e
cd "$(dirname "$0")"
project=tests
[ "$1" = start ] && project=example
dotnet build -nologo -v q $project
gcc -shared -fPIC -o stubs/libkernel32.so stubs/kernel32.c
python3 stubs/sqlserver.py 14330 &
trap "kill $!" EXIT
export LD_LIBRARY_PATH=$PWD/stubs
sleep 1
out=$project/bin/Debug/net48
if [ $project = tests ]; then
  mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" $out/tests.dll
else
  echo "本机公网IP：203.0.113.7" > $out/ip.html
  db="Data Source=127.0.0.1,14330;User ID=sa;Password=x"
  export DISK_SERIAL=WD-SN12345
  mono $out/example.exe file://$PWD/$out/ip.html admin 12.5 "$db"
  echo "--- 错误的输入 ---"
  mono $out/example.exe http://127.0.0.1:1/ abc 不是数字 "$db"
fi
