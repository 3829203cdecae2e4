/*
 * Stand-in for the CRM host's activities: the activity types and priorities, and new activities saved
 * to TBL_ACTIVITY (with the scheduled-for user in TBL_ACTIVITY_ACCESSOR).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Act.Framework.Contacts;
using Mono.Data.Sqlite;

namespace Act.Framework.Activities
{
    public class ActivityType
    {
        internal ActivityType(int id, string name)
        {
            ActivityTypeId = id;
            Name = name;
        }

        public int ActivityTypeId { get; private set; }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class ActivityPriority
    {
        internal ActivityPriority(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; private set; }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class ActivityContactCollection : List<Contact>
    {
    }

    /// <summary>A new activity; Update saves it.</summary>
    public class ActivityTemplate
    {
        private readonly ActFramework framework;
        private readonly Guid scheduledFor;

        internal ActivityTemplate(ActFramework framework, ActivityType type, DateTime start, DateTime end, Guid scheduledFor)
        {
            this.framework = framework;
            this.scheduledFor = scheduledFor;
            ActivityId = Guid.NewGuid();
            Type = type;
            StartTime = start;
            EndTime = end;
            ActivityContacts = new ActivityContactCollection();
        }

        public Guid ActivityId { get; private set; }

        public ActivityType Type { get; private set; }

        public DateTime StartTime { get; private set; }

        public DateTime EndTime { get; private set; }

        public bool IsAlarmed { get; set; }

        public int LeadMinutes { get; set; }

        public string ExternalId { get; set; }

        public string Regarding { get; set; }

        public ActivityPriority Priority { get; set; }

        public string Details { get; set; }

        public Color BannerColor { get; set; }

        public bool IsTimeless { get; set; }

        public ActivityContactCollection ActivityContacts { get; set; }

        /// <summary>Saves the activity for its (first) contact, organized by the current user and scheduled for the given one.</summary>
        public void Update()
        {
            using (SqliteConnection connection = framework.Database.Open())
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                Database.Execute(connection, "INSERT INTO TBL_ACTIVITY (ACTIVITYID, ACTIVITYTYPEID, REGARDING, STARTTIME, ENDTIME, PRIORITYID, " +
                    "ISALARMED, ALARMLEADMINUTES, BANNERCOLOR, ORGANIZERID, CONTACTID, CREATEDATE, EXTERNALID, DETAILS, ISTIMELESS) VALUES " +
                    "(@ID, @TYPE, @REGARDING, @START, @END, @PRIORITY, @ALARMED, @LEAD, @COLOR, @ORGANIZER, @CONTACT, @NOW, @EXTERNAL, @DETAILS, @TIMELESS)",
                    "@ID", ActivityId, "@TYPE", Type.ActivityTypeId, "@REGARDING", Regarding, "@START", StartTime, "@END", EndTime,
                    "@PRIORITY", Priority == null ? 0 : Priority.Id, "@ALARMED", IsAlarmed, "@LEAD", LeadMinutes, "@COLOR", BannerColor.ToArgb(),
                    "@ORGANIZER", framework.CurrentUser.ID, "@CONTACT", ActivityContacts.Count > 0 ? (object)ActivityContacts[0].ID : null,
                    "@NOW", DateTime.Now, "@EXTERNAL", ExternalId, "@DETAILS", Details, "@TIMELESS", IsTimeless);
                Database.Execute(connection, "INSERT INTO TBL_ACTIVITY_ACCESSOR (ACTIVITYID, USERID) VALUES (@ID, @USER)",
                    "@ID", ActivityId, "@USER", scheduledFor);
                transaction.Commit();
            }
        }
    }

    public class ActivityManager
    {
        private static readonly ActivityType Blank = new ActivityType(-1, "");
        private static readonly ActivityType[] Types = { new ActivityType(0, "Call"), new ActivityType(1, "Meeting"), new ActivityType(2, "To-do") };
        private static readonly ActivityPriority[] Priorities =
        {
            new ActivityPriority(0, ""), new ActivityPriority(1, "Low"), new ActivityPriority(2, "Medium"), new ActivityPriority(3, "High")
        };

        private readonly ActFramework framework;

        internal ActivityManager(ActFramework framework)
        {
            this.framework = framework;
        }

        public ActivityType[] GetActivityTypes(bool addBlank)
        {
            List<ActivityType> types = new List<ActivityType>(Types);
            if (addBlank)
                types.Insert(0, Blank);
            return types.ToArray();
        }

        public ActivityType GetActivityType(int id)
        {
            return Array.Find(Types, t => t.ActivityTypeId == id);
        }

        /// <summary>The priorities; the blank one (0) first when asked for.</summary>
        public ActivityPriority[] GetActivityPriorities(bool addBlank)
        {
            return addBlank ? (ActivityPriority[])Priorities.Clone() : Array.FindAll(Priorities, p => p.Id != 0);
        }

        public ActivityPriority GetActivityPriority(int id)
        {
            return Array.Find(Priorities, p => p.Id == id);
        }

        public ActivityTemplate CreateActivity(ActivityType type, DateTime start, DateTime end, Guid scheduledFor)
        {
            return new ActivityTemplate(framework, type, start, end, scheduledFor);
        }
    }
}
