using System;
using System.IO;

namespace QuickbooksConnector
{
  /// <summary>
  /// Contains utility functions generic to all modules
  /// </summary>
  internal static class Utility
  {

    #region Public Methods
    internal static string StringToHTML(string inputString)
    {
      // the "&" has to be replaced first
      string htmlOutput = inputString.Replace("&", "&amp;");
      htmlOutput = htmlOutput.Replace("<", "&lt;");
      htmlOutput = htmlOutput.Replace(">", "&gt;");
      htmlOutput = htmlOutput.Replace("\n", "<BR>");
      htmlOutput = htmlOutput.Replace("\"", "&quot;");

      return htmlOutput;
    }
    internal static string DateToHTML(DateTime date)
    {
      string htmlOutput = string.Empty;
      if (date != DateTime.MinValue)
      {
        htmlOutput = date.Date.ToString("d");
      }

      return htmlOutput;
    }

    internal static void DumpXML(string javaScript,
        string fileName, bool append)
    {
      using (StreamWriter sw = new StreamWriter(fileName, append))
      {
        sw.Write(javaScript);
      }
    }


    /// <summary>
    /// Whether or not the date is invalid for Quickbooks
    /// </summary>
    /// <param name="dateToVerify"></param>
    /// <returns></returns>
    internal static bool DateTimeInvalid(DateTime dateToVerify)
    {
      if (dateToVerify.CompareTo(DateTime.MinValue) == 0)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// This formats a C# datetime value into Quickbooks format
    /// </summary>
    /// <param name="dateTimeValue"></param>
    /// <returns></returns>
    internal static string GetQuickbooksDateTimeString(DateTime dateTimeValue)
    {
      System.Globalization.NumberFormatInfo nfi = System.Globalization.NumberFormatInfo.CurrentInfo;

      return string.Format(nfi, "{0:d4}-{1:d2}-{2:d2}T{3:d2}:{4:d2}:{5:d2}", dateTimeValue.Year, dateTimeValue.Month, dateTimeValue.Day, dateTimeValue.Hour, dateTimeValue.Minute, dateTimeValue.Second);
    }

    /// <summary>
    /// This formats a C# datetime value into Quickbooks format
    /// </summary>
    /// <param name="dateTimeValue"></param>
    /// <returns></returns>
    internal static string GetQuickbooksDateString(DateTime dateTimeValue)
    {
      System.Globalization.NumberFormatInfo nfi = System.Globalization.NumberFormatInfo.CurrentInfo;

      return string.Format(nfi, "{0:d4}-{1:d2}-{2:d2}", dateTimeValue.Year, dateTimeValue.Month, dateTimeValue.Day);
    }
    #endregion

    #region Private Methods

    private static string LogFile()
    {

      string logPath = @"C:\QBConnectorLogs";
      string fileName = string.Format("{0}-QBQueries.log",
        System.DateTime.Now.ToString("yyyy-MM-dd"));

      if (!Directory.Exists(logPath))
      {
        Directory.CreateDirectory(logPath);
      }
      return logPath + "\\" + fileName;
    }
    #endregion


    #region For logging purposes
    internal static void LogQueryCall(string id, string query, TimeSpan tsQuery)
    {
    }
    internal static void LogQueryCall(string message)
    {
    }
    #endregion
  }
}
