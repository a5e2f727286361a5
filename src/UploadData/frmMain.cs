/*
 * Reads the current version, the latest version and a program path from Version.info. If the two
 * versions differ, it downloads the client to that path and shows the progress in the title. If
 * they match, it starts the program right away. When there is no usable version, it shows a
 * warning and exits. Every path ends in Application.Exit.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;
using QQSkinLib;

namespace UploadData
{
    public partial class frmMain : QQSkinLib.SkinMain
    {
        public frmMain()
        {
            InitializeComponent();
        }

        public string StartPath { get;set;}

        private void frmMain_Load(object sender, EventArgs e)
        {
            if(File.Exists("Version.info"))
            { 
                StreamReader sr= new StreamReader("Version.info");
                // The fields are split on '☆' as current, latest, path; fewer than three fields
                // makes info[2] throw.
                string[] info=sr.ReadToEnd().Split('☆');
                StartPath = info[2];
                LatestVersion = info[1];
                Version = info[0];
                sr.Close();
            }

            // Version is still empty when Version.info is missing or its first field is empty.
            if (Version != string.Empty)
            {
                if (LatestVersion != Version)
                {
                    NVersion.Text = "当前版本:" + Version;
                    label1.Text = "最新版本:" + LatestVersion;
                    WebClient wc = new WebClient();
                    wc.DownloadFileAsync(new Uri("http://dl.updates.example/releases/Update/Client.exe"), StartPath);

                    wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
                    wc.DownloadFileCompleted += new AsyncCompletedEventHandler(wc_DownloadFileCompleted);
                }
                else
                {
                    System.Diagnostics.Process.Start(StartPath);
                    Application.Exit();
                }
            }
            else
            {
                MessageBox.Show("更新程序请勿单独使用！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Application.Exit();
            }
        }

        void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            //下载失败：保留 Version.info 以便重试，不启动缺失或不完整的客户端
            if (e.Error != null)
            {
                MessageBox.Show("更新失败：" + e.Error.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Application.Exit();
                return;
            }
            // Version.info is deleted only after a successful download, so the next run finds
            // nothing to update.
            File.Delete("Version.info");
            System.Diagnostics.Process.Start(StartPath);
            Application.Exit();
        }

        void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            NVersion.Text = "当前版本:" + Version;
            label1.Text = "最新版本:" + LatestVersion;
            // The title shows the download progress, for example "更新进度 - [42%]".
            this.Text = "更新进度 - [" + e.ProgressPercentage + "%]";
        }

        private void progressBar1_Click(object sender, EventArgs e)
        {

        }
    }
}
