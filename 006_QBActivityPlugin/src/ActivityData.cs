namespace QBActivityPlugin 
{
	using System;
	using System.Data;
	using System.Data.SqlClient;

	/// <summary>
	/// Helper class to pull the Activity Structure out of DB
	/// </summary> 
    public class ActivityData
	{
		int activityTypeID;
		int driverActivityType;
		string regarding;
		int activityPriority;
		bool isAlarmed;
		int alarmLeadMinutes;
		int lagDays;
		int bannerColor;
		Guid organizeUserId;
		Guid scheduledForId;
		Guid recordID;

		/// <summary>
		/// Constructor for the ActivityData which is helper class for 
		/// helping the driver (ALF) "push" the data into ABL.
		/// </summary>
		/// <param name="reader"></param>
		public ActivityData(SqlDataReader reader)
		{
			try 
			{
				recordID = reader.GetGuid(reader.GetOrdinal("Abl_Activityid"));
				activityTypeID = reader.GetInt16(reader.GetOrdinal("ActivityTypeId"));
				driverActivityType = reader.GetInt32(reader.GetOrdinal("DriverActivityType"));
				regarding = reader.IsDBNull(reader.GetOrdinal("Regarding")) ? string.Empty : reader.GetString(reader.GetOrdinal("Regarding"));
				activityPriority = reader.GetByte(reader.GetOrdinal("ActivityPriorityId"));
				isAlarmed = reader.GetBoolean(reader.GetOrdinal("IsAlarmed"));
				alarmLeadMinutes = reader.GetInt32(reader.GetOrdinal("AlarmLeadMinutes"));
				lagDays = reader.GetInt32(reader.GetOrdinal("LagDays"));
				bannerColor = reader.GetInt32(reader.GetOrdinal("BannerColor"));
				organizeUserId = reader.GetGuid(reader.GetOrdinal("OrganizeUserId"));
				scheduledForId = reader.GetGuid(reader.GetOrdinal("ScheduledForId"));
			}
			catch (SqlException e) 
			{
				throw e;
			}
		}

		#region Public Properties
		/// <summary>
		/// Gets the activity type that has been configured.
		/// </summary>
		public int ActivityTypeID 
		{
			get {return activityTypeID;}
		}

		/// <summary>
		/// Gets the driver activity type that is configured.
		/// </summary>
		public int DriverActivityType
		{
			get {return driverActivityType;}
		}

		/// <summary>
		/// Gets the Regarding Text that should be used
		/// </summary>
		public string Regarding 
		{
			get {return regarding;}
		}

		/// <summary>
		/// Gets the priority of the Activity
		/// </summary>
		public int ActivityPriority
		{
			get {return activityPriority;}
		}

		/// <summary>
		/// Gets value if we are going to trigger an alarm
		/// </summary>
		public bool IsAlarmed
		{
			get {return isAlarmed;}
		}

		/// <summary>
		/// Gets the time to activate an alarm
		/// </summary>
		public int AlarmLeadMinutes 
		{
			get {return alarmLeadMinutes;}
		}

		/// <summary>
		/// Gets the number of days to look back for tranasctions.
		/// </summary>
		public int LagDays 
		{
			get {return lagDays;}
		}

		/// <summary>
		/// Gets the Banner color to use.
		/// </summary>
		public int BannerColor 
		{
			get {return bannerColor;}
		}

		/// <summary>
		/// Gets the guid for organizer userid
		/// </summary>
		public string OrganizeUserId
		{
			get {return organizeUserId.ToString();}
		}

		/// <summary>
		/// Gets the guid for scheduled For UserID
		/// </summary>
		public string ScheduledForId
		{
			get {return scheduledForId.ToString();}
		}

		/// <summary>
		/// Gets the activityGUID of this activity
		/// </summary>
		public Guid ABLActivityID
		{
			get {return recordID;}
		}
		#endregion

	}
}
