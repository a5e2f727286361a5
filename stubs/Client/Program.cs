// 桩：客户端程序的替身（真客户端不在本项目中）。
// 更新程序启动它时，它在自己所在的目录里的 Client.log 中记下一行“客户端已启动”和时间，然后退出。
using System;
using System.IO;

namespace Client
{
    static class Program
    {
        static void Main()
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Client.log");
            File.AppendAllText(log, "客户端已启动 " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine);
        }
    }
}
