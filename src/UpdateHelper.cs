/*
 * Applies a staged update when started with exactly one argument equal to a fixed token. It waits
 * until no running process name contains "Gizmo", copies the Update folder's files over the
 * executable's own folder, then deletes Update and starts Gizmo.exe.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;

namespace UpdateHelper
{
    internal class UpdateHelper
    {
        [DllImport("user32", EntryPoint = "MessageBox", CharSet = CharSet.Ansi)]
        public static extern Int32 MessageBox(Int32 hwnd, String lpText, String lpCaption, Int32 wType);
        public static void Main(String[] args)
        {
            // Any other argument count or value shows a message box and exits without touching
            // files.
            if (args.Length != 1 || args[0] != "Cf6Vh6f0gQrRaElU4AvmONLQWfoU6rzdWLU7k3YONzI5X2adycVEBJwoJfy2IBupQDuEkej1cXPO5FsU5AVTLlSDPfn55V5B5TfJ7MtKsUbeuXj4mUx7fRTelho4qew6")
            {
                MessageBox(0, "请于程序中启动升级中心!", "游戏启动器 Full Edition", 0);
                return;
            }
            String path = AppDomain.CurrentDomain.BaseDirectory + "Update";
            // Without an Update folder holding Gizmo.exe there is nothing to apply, so the program
            // exits silently.
            if (!Directory.Exists(path))
            {
                return;
            }
            if (!File.Exists(path + "\\Gizmo.exe"))
            {
                return;
            }
            // Polls once a second with no time limit.
            while (!CanContinue())
            {
                Thread.Sleep(1000);
            }
            try
            {
                // GetFiles lists top-level files only, so subfolders are not copied, yet the
                // recursive delete below removes them.
                String[] files = Directory.GetFiles(path);
                foreach (String file in files)
                {
                    File.Copy(file, AppDomain.CurrentDomain.BaseDirectory + Path.GetFileName(file), true);
                }
                // If the delete or start below throws, the failure message follows this success
                // message.
                MessageBox(0, "更新成功!", "游戏启动器 Full Edition", 0);
                Directory.Delete(path, true);
                Process.Start(AppDomain.CurrentDomain.BaseDirectory + "Gizmo.exe");
            }
            catch
            {
                MessageBox(0, "更新失败!\r\n", "游戏启动器 Full Edition", 0);
            }
        }
        private static Boolean CanContinue()
        {
            Process[] processes = Process.GetProcesses();
            try
            {
                foreach (Process process in processes)
                {
                    // This is a substring match, so a process named "GizmoTool" also blocks the
                    // update.
                    if (process.ProcessName.Contains("Gizmo"))
                    {
                        return false;
                    }
                }
            }
            finally
            {
                // Every process object is released, also those after a match.
                foreach (Process process in processes)
                {
                    process.Dispose();
                }
            }
            return true;
        }
    }
}
