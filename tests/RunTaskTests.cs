/*
 * Each test copies RunTask.exe into a fresh temporary folder, runs it under mono with one option,
 * then checks the registry or the folder's files. Launch starts the process without waiting,
 * CloseBox presses Return on the window titled with a caption, and Wait bounds the run and returns
 * its exit code. Run chains them so that a box is closed before the exit is awaited.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    // Starts RunTask.exe as its users do, under Mono, and closes its message boxes by caption.
    public class RunTaskTests
    {
        /// <summary>
        /// Verb key that adding to the shell creates under HKEY_CLASSES_ROOT; the dllfile key is
        /// derived by swapping its first segment.
        /// </summary>
        const string Key = @"exefile\shell\Open with DotNet Resolver";

        static RunTaskTests()
        {
            // Set before the first registry read, so this process and RunTask share a fresh registry.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewFolder());
            // Child processes inherit these variables, so RunTask also maps Windows-style paths,
            // with backslashes and any letter case, onto the file system.
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
        }

        static string NewFolder()
        {
            // The N format gives 32 hex digits with no dashes, so each call makes a new folder.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static string CopyRunTask()
        {
            string dir = NewFolder();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RunTask.exe"), Path.Combine(dir, "RunTask.exe"));
            return dir;
        }

        static int Wait(Process p)
        {
            // The one-minute limit fails the test instead of hanging when RunTask stays blocked,
            // such as on a box nobody closed; ExitCode is read only after exit.
            Assert.True(p.WaitForExit(60000), p.StartInfo.Arguments + " did not end");
            return p.ExitCode;
        }

        static Process Launch(string dir, string option, bool unprivileged = false)
        {
            string args = Path.Combine(dir, "RunTask.exe") + " " + option;
            // As root Mono counts as admin, so an unprivileged run drops to nobody.
            if (unprivileged && Environment.UserName == "root")
                return Process.Start(new ProcessStartInfo("setpriv", "--reuid=nobody --regid=nogroup --clear-groups mono " + args) { UseShellExecute = false });
            return Process.Start(new ProcessStartInfo("mono", args) { UseShellExecute = false });
        }

        static void CloseBox(string caption)
        {
            // xdotool waits for a window with the caption and sends Return, while timeout stops it
            // after 50 seconds with a nonzero exit that fails the assertion. Callers quote
            // captions that contain spaces.
            Assert.Equal(0, Wait(Process.Start(new ProcessStartInfo("timeout", "50 xdotool search --sync --name " + caption + " key Return") { UseShellExecute = false })));
        }

        static int Run(string dir, string option, string caption = null)
        {
            Process p = Launch(dir, option);
            if (caption != null)
                CloseBox(caption);
            return Wait(p);
        }

        [Fact]
        public void AddToShellThenRemove()
        {
            string dir = CopyRunTask();
            Assert.Equal(0, Run(dir, "-AddToShell", "\"DotNet Resolver\""));
            Assert.Equal(0, Run(dir, "-addtoshell", "\"DotNet Resolver\""));
            foreach (string key in new[] { Key, Key.Replace("exefile", "dllfile") })
                using (RegistryKey command = Registry.ClassesRoot.OpenSubKey(key + @"\command"))
                    Assert.Equal("\"" + dir + "\\DotNetResolver.exe\" \"%1\"", command.GetValue(""));
            // One verb under exefile\shell shows that the second, lowercase add reused the key
            // instead of adding another.
            using (RegistryKey shell = Registry.ClassesRoot.OpenSubKey(@"exefile\shell"))
                Assert.Single(shell.GetSubKeyNames());

            Assert.Equal(0, Run(dir, "-removefromshell", "\"DotNet Resolver\""));
            Assert.Null(Registry.ClassesRoot.OpenSubKey(Key));
            Assert.Null(Registry.ClassesRoot.OpenSubKey(Key.Replace("exefile", "dllfile")));
            // Removing when the keys are already gone must still show the box and exit with 0.
            Assert.Equal(0, Run(dir, "-removefromshell", "\"DotNet Resolver\""));
        }

        [Fact]
        public void UpdateInstallsNewUpdaterAndCleansUp()
        {
            string dir = CopyRunTask();
            Directory.CreateDirectory(Path.Combine(dir, "temp"));
            foreach (string file in new[] { "settings.xml", "package.zip", "ResolverUpdater.exe" })
                File.WriteAllText(Path.Combine(dir, file), "old");
            File.WriteAllText(Path.Combine(dir, "temp", "ResolverUpdater.exe"), "new");

            Assert.Equal(0, Run(dir, "-update"));
            // Two entries, RunTask.exe and the replaced updater, mean settings.xml, package.zip
            // and the temp folder were all removed.
            Assert.Equal(2, Directory.GetFileSystemEntries(dir).Length);
            Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "ResolverUpdater.exe")));
        }

        [Fact]
        public void ErrorsShowBoxAndAccessDeniedRelaunchesOnce()
        {
            string dir = CopyRunTask();
            File.WriteAllText(Path.Combine(dir, "settings.xml"), "kept");
            // Mono reports a registry it may not write as SecurityException: shown at once, with no relaunch.
            Process p = Launch(dir, "-addtoshell", true);
            CloseBox("Error");
            Assert.Equal(0, Wait(p));

            // The first process ends once it has started the relaunch, which shows the error.
            Assert.Equal(0, Wait(Launch(dir, "-update", true)));
            CloseBox("Error");
            Assert.True(File.Exists(Path.Combine(dir, "settings.xml")));
        }

        [Fact]
        public void UnknownOptionDoesNothing()
        {
            string dir = CopyRunTask();
            File.WriteAllText(Path.Combine(dir, "settings.xml"), "kept");
            Assert.Equal(0, Run(dir, "-nothing"));
            // Only RunTask.exe and settings.xml may remain, so nothing was created or deleted.
            Assert.Equal(2, Directory.GetFileSystemEntries(dir).Length);
        }
    }
}
