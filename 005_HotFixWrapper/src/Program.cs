/*
 * Reads the command line and either opens the hotfix window or runs the hotfix tasks without a
 * window, in install mode unless told to uninstall.
 */
using System;
using System.Windows.Forms;
using System.Resources;

namespace HotFixWrapper
{
    static class Program
    {
        static void Main(string[] args)
        {
            string Operation = String.Empty;

            try
            {
                Arguments CommandLine = new Arguments(args);

                #region help

                // Names are case-insensitive, so -help, /HELP and -? all show the usage text and
                // return without doing anything else.
                if (CommandLine["help"] != null || CommandLine["?"] != null)
                {
                    MessageBox.Show("HotFixWrapper params:\r\n\n\t-mode         --> Specify s to run in silent mode;\r\n\t-type         --> Specify 'install' or 'uninstall';\r\n\t");
                    Application.Exit();
                    return;
                }

                #endregion

                bool bSilent = false;
                if (CommandLine["mode"] != null)
                {
                    // Only the value s, in any case, means silent; any other mode value, or none,
                    // opens the window.
                    if (CommandLine["mode"].ToLower() == "s")
                    {
                        bSilent = true;
                    }
                }

                bool bInstall = true;
                if (CommandLine["type"] != null)
                {
                    // Install is the default, and only the value uninstall, in any case, switches
                    // it off.
                    if (CommandLine["type"].ToLower() == "uninstall")
                    {
                        bInstall = false;
                    }
                }

                if (!bSilent)
                {
                    Application.Run(new HotFixWrapper(bInstall));
                }
                else
                {
                    HotFixTasks Tasks = new HotFixTasks();
                    Tasks.Run(bInstall, true);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from argument parsing, is written to the console, and
                // the process then exits with a failure code.
                Console.WriteLine(ex.ToString());
                Environment.ExitCode = 1;
            }
        }
    }
}
