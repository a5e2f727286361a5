/*
 * Tests the updater end to end. Each test writes Version.info and a client executable into a fresh
 * temporary folder and makes that folder the current directory. It then invokes the updater
 * assembly's entry point on UiThread and inspects the folder, the served file and the Client.log
 * the started client writes. UpdateServerFixture starts one UpdateServer process per class and
 * points http_proxy at it. Parallel runs are disabled because the tests change the process-wide
 * current directory and environment and share one UI thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using UploadData;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UploadData.Tests
{
    // 更新服务器的桩：全类共用一个，因为 Mono 只读一次 http_proxy
    public class UpdateServerFixture : IDisposable
    {
        /// <summary>
        /// A new GUID-named folder under the temp path. The server serves files from it, and
        /// Dispose deletes it recursively.
        /// </summary>
        public readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        // 服务器送出的 Client.exe 所在的目录
        public readonly string Served;
        readonly Process server;

        public UpdateServerFixture()
        {
            this.Served = Directory.CreateDirectory(Path.Combine(this.Root, "releases", "Update")).FullName;
            int port;
            this.server = UpdaterTests.StartServer(this.Root, out port);
            // This is set for the whole process before any updater runs; the port is the free one
            // StartServer picked.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port + "/");
        }

        public void Dispose()
        {
            // The server loops forever accepting connections, so it has to be killed.
            this.server.Kill();
            this.server.Dispose();
            Directory.Delete(this.Root, true);
        }
    }

    // 更新程序的三件事：按客户端写下的 Version.info，由 Program.Main 运行 frmMain
    public class UpdaterTests : IDisposable, IClassFixture<UpdateServerFixture>
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        readonly UpdateServerFixture server;
        /// <summary>
        /// Each test gets its own folder, because xUnit creates a new class instance for every
        /// test.
        /// </summary>
        readonly string work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        readonly string home = Environment.CurrentDirectory;

        public UpdaterTests(UpdateServerFixture server)
        {
            this.server = server;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = this.home;
            Directory.Delete(this.work, true);
        }

        [Fact]
        public void NewerVersionDownloadsClientOverOldOneDeletesInfoAndStartsIt()
        {
            string served = this.server.Served;
            // The served file is the real Client.exe while the installed one is three bytes, so
            // matching bytes afterwards prove the download replaced it.
            File.Copy(Path.Combine(Bin, "Client.exe"), Path.Combine(served, "Client.exe"), true);
            string client = this.WriteInfo("1.0☆1.1", new byte[] { 1, 2, 3 });
            this.RunUpdater(null);
            Assert.Equal(File.ReadAllBytes(Path.Combine(served, "Client.exe")), File.ReadAllBytes(client));
            Assert.False(File.Exists(Path.Combine(this.work, "Version.info")));
            AssertStarted(client);
        }

        // 服务器上没有新客户端（404）：报告失败，保留 Version.info 以便重试，不启动客户端
        [Fact]
        public void FailedDownloadWarnsKeepsInfoAndStartsNothing()
        {
            // The served folder is shared across tests, so any file an earlier test copied is
            // removed here to make the download return 404. File.Delete does not throw if the file
            // is missing.
            File.Delete(Path.Combine(this.server.Served, "Client.exe"));
            // The installed client here is a working executable, so a missing Client.log shows the
            // updater did not start it, rather than that it could not run.
            string client = this.WriteInfo("1.0☆1.1", File.ReadAllBytes(Path.Combine(Bin, "Client.exe")));
            string[] box = this.RunUpdaterClosingBox();
            Assert.Equal("提示", box[0]);
            Assert.StartsWith("更新失败", box[1]);
            Assert.True(File.Exists(Path.Combine(this.work, "Version.info")));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(client), "Client.log")));
        }

        [Fact]
        public void SameVersionStartsClientAndDownloadsNothing()
        {
            // 多一个字节的客户端：若被下载覆盖，字节就会变
            byte[] old = File.ReadAllBytes(Path.Combine(Bin, "Client.exe")).Concat(new byte[] { 0 }).ToArray();
            string client = this.WriteInfo("1.1☆1.1", old);
            this.RunUpdater(null);
            AssertStarted(client);
            Assert.Equal(old, File.ReadAllBytes(client));
            Assert.True(File.Exists(Path.Combine(this.work, "Version.info")));
        }

        [Fact]
        public void WithoutVersionInfoWarnsAndLeavesFolderAsItWas()
        {
            string[] box = this.RunUpdaterClosingBox();
            Assert.Equal("提示", box[0]);
            Assert.Equal("更新程序请勿单独使用！", box[1]);
            Assert.Empty(Directory.GetFileSystemEntries(this.work));
        }

        // 运行更新程序，看过模态提示框后关掉它：返回它的标题与内容
        string[] RunUpdaterClosingBox()
        {
            string[] box = new string[2];
            this.RunUpdater(() =>
            {
                // The box is modal and blocks inside the entry point. So a Windows Forms timer,
                // created on the same UI thread before the updater starts, polls every 100 ms for
                // a form captioned 提示 and closes it.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Text == "提示").ToList())
                    {
                        box[0] = f.Text;
                        // The message text is read by reflection from the box form's private
                        // msgbox_text field, so this relies on Mono's message box form having that
                        // field.
                        box[1] = (string)f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(f);
                        f.Close();
                        // ToList copies the matches first because closing a form changes
                        // OpenForms. Stopping the timer keeps it from closing any later box.
                        timer.Stop();
                    }
                };
                timer.Start();
            });
            return box;
        }

        // 客户端放在 app 下，Version.info 写在工作目录：当前☆最新☆客户端路径
        string WriteInfo(string versions, byte[] clientBytes)
        {
            string client = Path.Combine(Directory.CreateDirectory(Path.Combine(this.work, "app")).FullName, "Client.exe");
            File.WriteAllBytes(client, clientBytes);
            // For "1.0☆1.1" the file contains 1.0☆1.1☆ followed by the full path of
            // app/Client.exe.
            File.WriteAllText(Path.Combine(this.work, "Version.info"), versions + "☆" + client);
            return client;
        }

        // 在工作目录中按 Program.Main 运行更新程序，直到它退出
        void RunUpdater(Action beforeRun)
        {
            // This is set on the test thread; the current directory is process-wide, so the
            // updater running on the UI thread also sees the work folder.
            Environment.CurrentDirectory = this.work;
            UiThread.Run(() =>
            {
                if (beforeRun != null)
                {
                    beforeRun();
                }
                // Calls the updater's Main by reflection. Anything it throws arrives wrapped in
                // TargetInvocationException and is rethrown by UiThread.Run.
                typeof(frmMain).Assembly.EntryPoint.Invoke(null, null);
            });
        }

        // 桩客户端启动后在它的目录里写下 Client.log
        static void AssertStarted(string client)
        {
            string log = Path.Combine(Path.GetDirectoryName(client), "Client.log");
            // The client runs as a separate process, so the check polls up to 300 times at 100 ms,
            // about 30 seconds, before failing.
            for (int i = 0; i < 300 && !File.Exists(log); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(log), "客户端没有启动");
        }

        internal static Process StartServer(string folder, out int port)
        {
            // Binding to port 0 lets the system choose a free port; its number is read, then the
            // listener is stopped so the server can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Process server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "UpdateServer.exe") + "\" \"" + folder + "\" " + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Waits for the server's first output line, which it prints right after its listener
            // starts, so later requests find it listening.
            server.StandardOutput.ReadLine();
            return server;
        }
    }
}
