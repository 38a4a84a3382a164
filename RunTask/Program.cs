/*
 * Handles one command-line option: add or remove the Explorer context-menu verbs for .exe and .dll
 * files, or clean up after an update. Main acts on the first argument, and any other value or no
 * argument does nothing. If a task throws UnauthorizedAccessException, Main relaunches itself
 * through the UAC prompt with the same arguments plus -admin. That marker, or an existing
 * administrator token, makes the relaunched run show the error instead of relaunching again.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Principal;
using System.IO;
using Microsoft.Win32;

namespace RunTask
{
    static class Program
    {
        /// <summary>
        /// Verb keys under HKEY_CLASSES_ROOT for the exefile and dllfile types; AddMenuItem and
        /// RemoveMenuItem each go through both entries.
        /// </summary>
        static string[] RegistryKeys = new string[]
        {
            @"exefile\shell\Open with DotNet Resolver",
            @"dllfile\shell\Open with DotNet Resolver"
        };

        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                try
                {
                    // Lowercasing makes the match case-insensitive, so -AddToShell works like
                    // -addtoshell.
                    string option = args[0].ToLower();
                    switch (option)
                    {
                        case "-removefromshell":
                            RemoveMenuItem();
                            break;
                        case "-addtoshell":
                            AddMenuItem();
                            break;
                        case "-update":
                            DeleteTempFiles();
                            break;
                    }
                }
                catch (UnauthorizedAccessException e)
                {
                    if (Array.IndexOf(args, @"-admin") == -1 && !IsRunningAsAdmin())
                    {
                        if (!RunElevated(Application.ExecutablePath, args))
                            MessageBox.Show("Could not run as admin to complete task.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                        MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception e)
                {
                    // Other failures show the full exception text, stack trace included.
                    MessageBox.Show(e.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        static bool RunElevated(string fileName, string[] args)
        {
            ProcessStartInfo processInfo = new ProcessStartInfo();
            processInfo.Verb = "runas";

            StringBuilder sb = new StringBuilder();

            // Rebuilds the command line by joining the arguments with single spaces, then appends
            // -admin as the marker Main checks.
            for (int i = 0; i < args.Length; i++)
                sb.Append(args[i] + " ");

            sb.Append("-admin");

            processInfo.Arguments = sb.ToString();
            processInfo.FileName = fileName;

            try
            {
                Process.Start(processInfo);
                // True means only that the process started; the elevated run is not awaited, so
                // its outcome is not seen here.
                return true;
            }
            catch (Win32Exception)
            {
                //Do nothing. Probably the user canceled the UAC window
            }

            return false;
        }

        static bool IsRunningAsAdmin()
        {
            WindowsIdentity id = WindowsIdentity.GetCurrent();
            
            // Without an identity the user cannot be confirmed as an administrator, so this
            // returns false.
            if (id == null)
                return false;

            WindowsPrincipal principal = new WindowsPrincipal(id);

            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        static void AddMenuItem()
        {
            foreach (var key in RegistryKeys)
            {
                // CreateSubKey creates or opens the verb key and its command subkey together. The
                // default value becomes the command line: with startup path C:\App it is
                // "C:\App\DotNetResolver.exe" "%1", and Explorer puts the clicked file's path in
                // place of %1.
                using (RegistryKey menu = Registry.ClassesRoot.CreateSubKey(key + @"\command"))
                    menu.SetValue("", @"""" + Application.StartupPath + @"\DotNetResolver.exe"" ""%1""");
            }
            MessageBox.Show(@"Succesfully integrated with Windows Explorer", @"DotNet Resolver", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        static void RemoveMenuItem()
        {
            foreach (var key in RegistryKeys)
            {
                // The command subkey is deleted first because DeleteSubKey fails on a key that
                // still has subkeys; false lets missing keys pass without an exception.
                Registry.ClassesRoot.DeleteSubKey(key + @"\command", false);
                Registry.ClassesRoot.DeleteSubKey(key, false);
            }
            MessageBox.Show(@"Succesfully removed context menu item in Windows Explorer", @"DotNet Resolver", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        static void DeleteTempFiles()
        {
            if (File.Exists(Application.StartupPath + @"\settings.xml"))
                File.Delete(Application.StartupPath + @"\settings.xml");

            // The updater is copied out of temp, overwriting any older copy, before the temp
            // folder is deleted recursively below; reversing these steps would lose it.
            if (File.Exists(Application.StartupPath + @"\temp\ResolverUpdater.exe"))  
                File.Copy(Application.StartupPath + @"\temp\ResolverUpdater.exe", Application.StartupPath + @"\ResolverUpdater.exe", true);

            if (File.Exists(Application.StartupPath + @"\package.zip"))
                File.Delete(Application.StartupPath + @"\package.zip");

            if (Directory.Exists(Application.StartupPath + @"\temp"))
                Directory.Delete(Application.StartupPath + @"\temp", true);
        }
    }
}
