/*
 * Runs the hotfix tasks end to end against temporary folders and machine registry values. An
 * install pass copies the payload files over the install folder, then a second instance runs an
 * uninstall pass that deletes them. The finally block restores the registry install path and the
 * working directory, and removes the temporary tree.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace HotFixWrapper.Tests
{
    public class HotFixTasksTests
    {
        /// <summary>
        /// CreateSubKey opens the key or creates it, so the value can be written even when the key
        /// is absent.
        /// </summary>
        private static void Set(string key, string name, object value)
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key)) k.SetValue(name, value);
        }

        // Run needs the install values in HKLM (root under Mono), MONO_IOMAP=all and a display.
        [Fact]
        public void InstallCopiesFilesAndUninstallDeletesThem()
        {
            // A fresh GUID-named root keeps runs apart and lets the finally block delete
            // everything in one call.
            string root = Path.Combine(Path.GetTempPath(), "hotfix-" + Guid.NewGuid().ToString("N"));
            string install = Path.Combine(root, "install"), payload = Path.Combine(root, "payload");
            Directory.CreateDirectory(install);
            Directory.CreateDirectory(payload);
            File.WriteAllText(Path.Combine(payload, "A.dll"), "new");
            File.WriteAllText(Path.Combine(install, "A.dll"), "old");
            File.WriteAllText(Path.Combine(payload, "B.dll"), "new");
            // The config lists both DLLs for copying, names A as an old assembly to delete and B
            // for Regasm; C.dll is in the locale section, but no such file is written.
            File.WriteAllText(Path.Combine(payload, "HotFixWrapper.config"), "[Application]\nFiles=A.dll,B.dll\n[LocaleSpecific]\nFiles=C.dll\n" +
                "[DeleteOldAssembly]\nAssemblies=A\n[InstallAssembly]\nAssemblies=A.dll\nVersion=11.0\n[Regasm]\nFiles=B.dll\n");

            object oldPath = Registry.LocalMachine.CreateSubKey(@"Software\ACT\Install").GetValue("InstallPath");
            // The last applied update version is taken from the class's own constant, so the test
            // and the tasks stay in step.
            Set(@"Software\ACT\Install", "InstallPath", install);
            Set(@"Software\ACT\Install", "ProductID", "ACT11Premium");
            Set(@"Software\ACT\Install", "Language", "US");
            Set(@"Software\ACT\ActUpdater", "LastAppliedUpdateVersion", HotFixTasks.ACTVERFORHOTFIX);
            string cwd = Directory.GetCurrentDirectory();
            try
            {
                // The working directory and the static CurrentDir both point at the payload
                // folder, and CurrentDir is set before HotFixTasks is constructed.
                Directory.SetCurrentDirectory(payload);
                HotFixTasks.CurrentDir = payload;
                HotFixTasks tasks = new HotFixTasks();
                tasks.Run(true, true);
                Assert.Equal("new", File.ReadAllText(Path.Combine(install, "A.dll")));
                Assert.True(File.Exists(Path.Combine(install, "B.dll")));
                Assert.Contains("Copied", File.ReadAllText(tasks.sLogFile));

                // A new instance runs the uninstall pass, and its log file name ends in
                // HotFixUninst.log.
                tasks = new HotFixTasks();
                tasks.Run(false, true);
                Assert.Empty(Directory.GetFiles(install));
                Assert.EndsWith("HotFixUninst.log", tasks.sLogFile);
                Assert.Contains("Deleted", File.ReadAllText(tasks.sLogFile));
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                if (oldPath != null) Set(@"Software\ACT\Install", "InstallPath", oldPath);
                Directory.Delete(root, true);
            }
        }
    }
}
