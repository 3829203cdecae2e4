/*
 * Tests the config updater by loading its assembly, invoking the entry point with switch
 * arguments, and then checking the XML config it rewrote and the log it wrote. Each test gets its
 * own temporary folder with a minimal config holding one runtime setting, created in the
 * constructor and deleted in Dispose. Added entries are counted by the publicKeyToken on
 * assemblyIdentity elements. The tests check that adding does not duplicate entries, that a source
 * file adds only its own entry, that remove leaves the gcServer setting, and that a missing file
 * returns -1.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Xunit;

namespace MachineConfigUpdater.Tests
{
    public class MachineConfigUpdaterTests : IDisposable
    {
        /// <summary>
        /// The token marks the entries the tool adds, and TokenEntries counts the identities that
        /// carry it.
        /// </summary>
        private const string Token = "ebf6b2ff4d0a08aa";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "mcu-" + Guid.NewGuid().ToString("N"));
        private readonly string config;
        private readonly string log;

        public MachineConfigUpdaterTests()
        {
            Directory.CreateDirectory(folder);
            config = Path.Combine(folder, "app.config");
            log = Path.Combine(folder, "update.log");
            File.WriteAllText(config, "<configuration><runtime><gcServer enabled=\"false\"/></runtime></configuration>");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static int Run(params string[] args)
        {
            // EntryPoint is the program's Main; the cast to int reads its return value as the exit
            // code.
            MethodInfo main = Assembly.Load("MachineConfigUpdater").EntryPoint;
            return (int)main.Invoke(null, new object[] { args });
        }

        private int TokenEntries()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(config);
            int count = 0;
            foreach (XmlElement identity in doc.GetElementsByTagName("assemblyIdentity"))
            {
                if (identity.GetAttribute("publicKeyToken") == Token) count++;
            }
            return count;
        }

        [Fact]
        public void AddsEmbeddedEntriesOnceAndLogsExitCode()
        {
            Assert.Equal(0, Run("/CONFIGFILE:" + config, "/LOG:" + log));
            int added = TokenEntries();
            Assert.True(added > 0);
            // A second run must not add duplicates, so the count stays at its first value.
            Assert.Equal(0, Run("/CONFIGFILE:" + config, "/LOG:" + log));
            Assert.Equal(added, TokenEntries());
            // The log's first line holds the exit code as text.
            Assert.Equal("0", File.ReadAllLines(log)[0]);
            Assert.Contains("gcServer", File.ReadAllText(config));
        }

        [Fact]
        public void AddsEntriesFromSourceFile()
        {
            string source = Path.Combine(folder, "Source.xml");
            File.WriteAllText(source, "<configuration><runtime><assemblyBinding xmlns=\"urn:schemas-microsoft-com:asm.v1\"><dependentAssembly>" +
                "<assemblyIdentity name=\"Custom\" publicKeyToken=\"" + Token + "\"/><bindingRedirect oldVersion=\"1.0.0.0\" newVersion=\"2.0.0.0\"/>" +
                "</dependentAssembly></assemblyBinding></runtime></configuration>");
            // Dash switches work as well as slash ones, and with a source file only its single
            // entry is added, not the embedded ones.
            Assert.Equal(0, Run("-SOURCE:" + source, "-CONFIGFILE:" + config));
            Assert.Equal(1, TokenEntries());
            Assert.Contains("Custom", File.ReadAllText(config));
        }

        [Fact]
        public void RemoveTakesOutOnlyTheProductEntries()
        {
            Run("/CONFIGFILE:" + config);
            Assert.Equal(0, Run("/REMOVE", "/CONFIGFILE:" + config));
            Assert.Equal(0, TokenEntries());
            Assert.Contains("gcServer", File.ReadAllText(config));
        }

        [Fact]
        public void HelpPrintsUsageAndSucceeds()
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // Help returns 0 even though the named config file does not exist, and its usage
                // text lists /REMOVE.
                Assert.Equal(0, Run("/?", "/CONFIGFILE:" + Path.Combine(folder, "none.config")));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("/REMOVE", output.ToString());
        }

        [Fact]
        public void MissingConfigFileFailsAndLogsError()
        {
            // A missing config gives exit code -1, which is written on the log's first line, with
            // the file name appearing further down.
            Assert.Equal(-1, Run("/LOG:" + log, "/CONFIGFILE:" + Path.Combine(folder, "missing.config")));
            string[] lines = File.ReadAllLines(log);
            Assert.Equal("-1", lines[0]);
            Assert.Contains("missing.config", string.Join("\n", lines));
        }
    }
}
