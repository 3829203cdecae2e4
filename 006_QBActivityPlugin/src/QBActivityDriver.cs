/*
 * Lazily creates one QuickBooks connector activity interface, a COM-backed object, and caches it
 * in a single field that the constructor and the AccountingInterface property share. XMLTypes
 * reads the accounting type list from that interface as a string. The two query-result properties
 * return empty values without using the interface.
 */
using System;
using System.Collections;
using Act.Framework;
using AccountingActivityPlugin;


namespace QBActivityPlugin
{
    /// <summary>
    /// Summary description for QBActivityDriver.
    /// </summary>
    public class QBActivityDriver
    {
        #region Private Members

        private const string CLSID_ACTIVITY = "A6779B5C-B1A2-4c57-8227-22C9DB67664D";
        private QuickbooksConnector.ActivityInterface.ActivityInterface m_iAccounting;

        #endregion

        #region Constructor

        public QBActivityDriver()
        {
            // Only create the drivers if they don't exist.
            if (m_iAccounting == null)
            {
                // Goes through the property so that creation errors are logged and swallowed
                // there; if creation fails, the field stays null and each later property read
                // tries again.
                m_iAccounting = AccountingInterface;
            }
        }
        #endregion

        #region Public Properties

        public QuickbooksConnector.ActivityInterface.ActivityInterface AccountingInterface
        {
            get
            {
                try
                {
                    // Only create the drivers if they don't exist.
                    if (m_iAccounting == null)
                    {
                        // A COMException here usually means the connector component could not be
                        // created; both catch blocks only trace the message.
                        m_iAccounting = new QuickbooksConnector.ActivityInterface.ActivityInterface();
                    }
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    if (AccountingActivityPlugin.AccountingPluginBase.OPCOTrace)
                    {
                        AccountingActivityPlugin.AccountingPluginBase.ALFTrace.WriteLine(e.Message);
                    }
                }
                catch (Exception e)
                {
                    if (AccountingActivityPlugin.AccountingPluginBase.OPCOTrace)
                    {
                        AccountingActivityPlugin.AccountingPluginBase.ALFTrace.WriteLine(e.Message);
                    }
                }
                // Returns null when construction threw, so callers must check before use, as
                // XMLTypes does.
                return m_iAccounting;
            }
        }


        public string XMLTypes
        {
            get
            {
                string sTypes = string.Empty;
                if (AccountingInterface != null)
                {
                    // sTypes starts empty, so if the ref argument comes back unchanged the
                    // property yields an empty string.
                    m_iAccounting.AccountingTypes(ref sTypes);
                }

                return sTypes;
            }
        }


        public string XMLQueryResults
        {
            get
            {
                return string.Empty;
            }
        }

        public ArrayList XMLQueryResultsList
        {
            get
            {
                // A new empty list on every read, so adding to it has no effect on later reads.
                return new ArrayList();
            }
        }


        #endregion
    }
}
