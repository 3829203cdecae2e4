/*
 * Stand-in for the CRM host program: the one start of the plug-ins. Like the installer it records its own
 * folder as the install path (and the sample company file in the back office's list of opened files); it
 * loads the plug-in assemblies found in its folder once, creates each plug-in and calls OnLoad, shows the
 * main window and logs the user on (the first argument, else the seeded administrator) to the database
 * file beside it, which plug-ins also reach through SQL Server: the SQL Server stand-in listens on the port of
 * the app setting SqlServerConnectionString. Closing the window logs off and shuts down; the plug-ins are
 * then unloaded.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Act.Framework;
using Act.UI;
using Microsoft.Win32;
using SqlServer;

namespace ActHost
{
    internal static class Program
    {
        private static readonly string[] PluginTypes =
        {
            "ERPAdaptor.ERPAdaptor, ERPAdaptor",
            "QuickbooksConnector.QuickbooksPlugin, QuickbooksConnector",
            "QBActivityPlugin.QBActivityPlugin, QBActivityPlugin"
        };

        private const string MessagingAssembly = "Act.Framework.BusinessLink.Messaging.dll";
        private const string SampleCompanyFile = "SampleCompany.xml";

        [DllImport("libc", SetLastError = true)]
        private static extern int symlink(string target, string linkPath);

        [STAThread]
        private static void Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            using (RegistryKey install = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ACT\Install"))
                install.SetValue("InstallPath", folder);
            // The plug-ins load the messaging assembly from InstallPath + "\" + its name; Mono's loader takes the
            // backslash literally, so that name gets a link to the assembly.
            if (Path.DirectorySeparatorChar == '/')
                symlink(MessagingAssembly, folder + "\\" + MessagingAssembly);
            if (File.Exists(Path.Combine(folder, SampleCompanyFile)))
                using (RegistryKey finder = Registry.CurrentUser.CreateSubKey(@"Software\Intuit\QuickBooksCommon\QBFinder"))
                    finder.SetValue("0", Path.Combine(folder, SampleCompanyFile));

            Application.EnableVisualStyles();
            ActApplication app = new ActApplication(new ActFramework());
            List<IPlugin> plugins = new List<IPlugin>();
            foreach (string typeName in PluginTypes)
            {
                if (!File.Exists(Path.Combine(folder, typeName.Substring(typeName.IndexOf(", ") + 2) + ".dll")))
                    continue;
                try
                {
                    plugins.Add((IPlugin)Activator.CreateInstance(Type.GetType(typeName, true)));
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Plug-in " + typeName + " not created: " + ex);
                }
            }
            foreach (IPlugin plugin in plugins)
                plugin.OnLoad(app);

            string user = args.Length > 0 ? args[0] : "Pat";
            string database = Path.Combine(folder, "ActHost.db");
            string dataSource = new SqlConnectionStringBuilder(ConfigurationManager.AppSettings["SqlServerConnectionString"]).DataSource;
            TdsListener sqlServer = new TdsListener(database);
            sqlServer.Start(int.Parse(dataSource.Substring(dataSource.IndexOf(',') + 1)));
            app.Shown += delegate
            {
                app.BeginInvoke(new MethodInvoker(delegate { app.LogOn(database, user); }));
            };
            Application.Run(app);
            sqlServer.Stop();

            foreach (IPlugin plugin in plugins)
                plugin.OnUnLoad();
        }
    }
}
