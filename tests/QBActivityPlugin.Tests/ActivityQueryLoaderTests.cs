using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace QBActivityPlugin.Tests
{
    /// <summary>The query store as 006 loads it, and what the loader does with a bad or a repeated command.</summary>
    public class ActivityQueryLoaderTests
    {
        private const string Valid = "<ActCommand Name='{0}' Type='Text'><Text>SELECT 1</Text><Description/><ActParameters/></ActCommand>";

        private static void Parse(ActivityQueryLoader loader, string command)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(command);
            typeof(ActivityQueryLoader).GetMethod("ParseCommand", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(loader, new object[] { doc.DocumentElement });
        }

        /// <summary>Parses the command on another thread, which the box that it must show holds, and closes the box.</summary>
        private static void ParseShowingBox(ActivityQueryLoader loader, string command)
        {
            Thread parse = new Thread(() => Parse(loader, command)) { IsBackground = true };
            parse.Start();
            Form box = null;
            for (int i = 0; i < 600 && box == null; i++, Thread.Sleep(100))
                box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
            Assert.NotNull(box);
            Thread.Sleep(1000);
            box.Invoke((MethodInvoker)box.Close);
            Assert.True(parse.Join(20000));
        }

        [Fact]
        public void TheStoreHoldsTheCommandsAndABadCommandIsDropped()
        {
            ActivityQueryLoader loader = new ActivityQueryLoader();
            Assert.Equal(new[] { "DeleteScheduledForUser", "DoesActivityExist", "DoesContactExist", "InsertActivity", "InsertIDLink",
                "InsertReminder", "InsertScheduledForUser", "ReminderSettingExists", "RemoveConfig", "SelectActiveActivities",
                "SelectActivitiesForUser", "SelectActivityID", "SelectActivityUsers", "SelectAllDataForActivityType",
                "SelectDistinctScheduledFor", "SelectReminderTime", "SetOrganizerAccessor", "UpdateActivity", "UpdateScheduledFor",
                "UpdateStatusForActivity" }, loader.Commands.Keys.Cast<string>().OrderBy(k => k, System.StringComparer.Ordinal));
            // each is reported ("Command Aborted")
            ParseShowingBox(loader, "<ActCommand Name='NoDescription' Type='Text'><Text>SELECT 1</Text><ActParameters/></ActCommand>");
            ParseShowingBox(loader, string.Format(Valid, "BadParameter").Replace("<ActParameters/>",
                "<ActParameters><ActParameter Name='A' Type='Uuid' IsNullable='false'/></ActParameters>"));
            Assert.Equal(20, loader.Commands.Count);
        }

        [Fact]
        public void ARepeatedNameIsRefusedAndTheFirstKept()
        {
            ActivityQueryLoader loader = new ActivityQueryLoader();
            string text = ((Command)loader.Commands["DoesActivityExist"]).Text;
            ParseShowingBox(loader, string.Format(Valid, "DoesActivityExist")); // "Duplicate"
            Assert.Equal(text, ((Command)loader.Commands["DoesActivityExist"]).Text);
        }
    }
}
