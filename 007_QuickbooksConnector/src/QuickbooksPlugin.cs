/*
 * Hooks the connector into the host application as a plugin. OnLoad keeps the application, creates
 * and initialises a Messages handler, and subscribes to the logon and logoff events. OnUnLoad
 * removes those subscriptions, and the logoff handler tells the message handler to log off.
 * Exceptions in each of these steps are written to the tracer and not rethrown.
 */
using System;

using Act.UI;
using Act.Framework.BusinessLink.Synchronization.Logging;

using QBXMLRP2Lib;

namespace QuickbooksConnector
{
    public class QuickbooksPlugin : IPlugin
    {
        public static Guid PLUGIN_ID = new Guid("D18ECE73-93F7-446F-96EC-4F85BCC28E5C");

        ActApplication _actApp;
        Messages _messageHandler;

        #region IPlugin Members

        public void OnLoad(ActApplication actApp)
        {
            try
            {
                _actApp = actApp;
                _messageHandler = new Messages(this);
                _messageHandler.Init();
                _actApp.BeforeLogoff += new EventHandler(OnBeforeLogoff);
                _actApp.AfterLogon += new EventHandler(OnAfterLogon);
            }
            catch (Exception ex)
            {
                RotatingTracer.Instance.WriteException(string.Format("Error in On Load {0} ", ex.Message));
            }
        }

        public void OnUnLoad()
        {
            try
            {
                // A new delegate for the same instance method compares equal to the one added in
                // OnLoad, so -= removes it. If OnLoad never stored the application, the resulting
                // NullReferenceException is caught below.
                _actApp.BeforeLogoff -= new EventHandler(OnBeforeLogoff);
                _actApp.AfterLogon -= new EventHandler(OnAfterLogon);
            }
            catch (Exception ex)
            {
                RotatingTracer.Instance.WriteException(ex.Message);
            }
        }

        void OnAfterLogon(object sender, System.EventArgs e)
        {
        }

        void OnBeforeLogoff(object sender, EventArgs e)
        {
            try
            {
                _messageHandler.LogOff();
            }
            catch (Exception ex)
            {
                RotatingTracer.Instance.WriteException(ex.Message);
            }
        }

        #endregion

        #region Properties
        public ActApplication ActApplication
        {
            get { return _actApp; }
        }
        #endregion
    }
}
