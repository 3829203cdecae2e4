/*
 * Manages one HTML log file per instance. CreateLog resolves the path, replaces any existing file,
 * writes the page head and title, and keeps the writer in a protected field that subclasses use to
 * add rows. CloseLog ends the page and closes the writer. ViewLog displays the file in a browser
 * control on a separate thread. CreateLog has to run first, because CloseLog needs its writer and
 * ViewLog its stored name.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using Act.UI;
using Act.Framework;

namespace ERPAdaptor
{
/// <summary>
/// Summary description for TransactionLog.
/// </summary>
public class TransactionLog
{
    /// <summary>
    /// Shared with subclasses that write rows; it stays null until CreateLog runs.
    /// </summary>
    protected TextWriter transactionLogWriter;
	private Act.UI.ActApplication actApp;
	private System.Windows.Forms.WebBrowser webBrowser;
    private String sLogName;

    public TransactionLog(ERPAdaptor ERPAdaptor)
    {
        this.actApp = ERPAdaptor.ActApp;
    }

    public TransactionLog(Act.UI.ActApplication actApp)
    {
        this.actApp = actApp;
    }

    public TextWriter CreateLog(string sTitle, string sLogName)
    {
        try
        {
            this.sLogName = sLogName;
            string sWorkgroupPath = this.actApp.ActFramework.SupplementalFileManager.Workgroup.Path;
            // By default the file sits in the workgroup folder, named after the current database,
            // a dash and sLogName.
            string logFileName = string.Format(@"{0}\{1}-{2}", sWorkgroupPath, this.actApp.ActFramework.CurrentDatabase, sLogName);
            // A name that is a full path on C: ending in ".htm", in any letter case, is used as
            // given instead.
            if (sLogName.ToLower().StartsWith(@"c:\") && sLogName.ToLower().EndsWith(@".htm"))
            {
                logFileName = sLogName;
            }
            // Any earlier file is removed so that each run starts a fresh log.
            if (File.Exists(logFileName))
            {
                File.Delete(logFileName);
            }

            transactionLogWriter = File.CreateText(logFileName);
            string sHeading = @"<div align='center'>" + sTitle + "</div>";
            this.transactionLogWriter.WriteLine("<html><head><meta HTTP-EQUIV=\"content-type\"CONTENT=\"text/html; charset=UTF-8\"></head>" +
                                        "<body>" +
                                        "<h2>" + sHeading + "</h2>");
                        this.transactionLogWriter.WriteLine("<p>");
        }
        catch (Exception ex)
        {
            throw ex;
        }

        return transactionLogWriter;
    }

    public void CloseLog()
    {
        this.transactionLogWriter.WriteLine("</body></html>");
		this.transactionLogWriter.Flush();
		this.transactionLogWriter.Close();
    }

    public void ViewLog()
    {
        string sWorkgroupPath = this.actApp.ActFramework.SupplementalFileManager.Workgroup.Path;
        // Rebuilds the same path CreateLog used, from the name it stored.
        string logFileName = string.Format(@"{0}\{1}-{2}", sWorkgroupPath, this.actApp.ActFramework.CurrentDatabase, this.sLogName);
        if (this.sLogName.ToLower().StartsWith(@"c:\") && this.sLogName.ToLower().EndsWith(@".htm"))
        {
            logFileName = this.sLogName;
        }

        if (File.Exists(logFileName))
        {
            // The WebBrowser control requires an STA thread. Join blocks the caller until ShowLog
            // returns.
            ParameterizedThreadStart ts = new ParameterizedThreadStart(ShowLog);
            Thread thread = new Thread(ts);
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start((object)logFileName);
            thread.Join();
        }
    }

    /// <summary>
    /// Navigate with true asks for the page in a new window. Errors are shown in a message box, and
    /// the control is disposed in every case.
    /// </summary>
    private void ShowLog(object fname)
    {
        try
        {
            webBrowser = new System.Windows.Forms.WebBrowser();
            webBrowser.ScrollBarsEnabled = true;
            Uri uri = new Uri(string.Format("file://{0}",(string)fname));
            webBrowser.Navigate(uri, true);
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
        finally
        {
            if (webBrowser != null)
            {
                webBrowser.Dispose();
            }
        }
    }
}
}
