/*
 * Keeps every connector facade in a Hashtable keyed by a GUID, with a parallel BindingList for
 * data binding. InitializeFacade fills both from the ERP connectors that the business link's
 * factory finds among the registered plugins. The lookup methods scan the table, and
 * CreateConnectorFacade builds and stores a new connector based on an existing facade.
 */
using System;
using System.Collections;
using System.ComponentModel;

using Act.Framework.BusinessLink;
using Act.Framework.BusinessLink.LinkConnector;
using Act.Framework.BusinessLink.LinkConnector.Connectors;

using ERPAdaptor;
using System.Diagnostics;

namespace ERPAdaptor
{
    public class ConnectorFacadeList : Hashtable
    {
        /// <summary>
        /// Supplies the BusinessLink manager that InitializeFacade uses for plugins and the
        /// connector factory.
        /// </summary>
        private ERPAdaptor erpAdaptor = null;

        // Binding list driver BindingList
        private BindingList<ConnectorFacade> bList = new BindingList<ConnectorFacade>();


        public ConnectorFacadeList(ERPAdaptor erpAdaptor)
        {
            this.erpAdaptor = erpAdaptor;
        }

        /// <summary>
        /// Acces driver binding list.
        /// </summary>
        public BindingList<ConnectorFacade> DriverBindingList
        {
            get { return bList; }
        }


        /// <summary>
        /// Returns the first facade whose credentials are flagged active, or null if none is.
        /// Hashtable enumeration order is unspecified, so when several are active, which one comes
        /// back is not fixed.
        /// </summary>
        public ConnectorFacade ActiveConnector()
        {
            ConnectorFacade returnValue = null;
            foreach (DictionaryEntry de in this)
            {
                if (((ConnectorFacade)de.Value).IsActiveDriver())
                {
                    returnValue = (ConnectorFacade)de.Value;
                    break;
                }

            }

            return returnValue;
        }


        /// <summary>
        /// Compares each facade's live connector EntityID and returns null when nothing matches.
        /// </summary>
        public ConnectorFacade FindByEntityID(Guid entityID)
        {
            ConnectorFacade returnValue = null;
            foreach (DictionaryEntry de in this)
            {
                if (((ConnectorFacade)de.Value).EntityID == entityID)
                {
                    returnValue = (ConnectorFacade)de.Value;
                    break;
                }

            }

            return returnValue;
        }


        /// <summary>
        /// Clears Connector.Active on the first other facade whose Credentials.IsActive is set,
        /// then sets Connector.Active on the given one. The test reads the credentials flag, while
        /// the writes go to the connector's Active property.
        /// </summary>
        public void MakeSelectedConnectorActive(ConnectorFacade connector)
        {
            ConnectorFacade tmpConnector = null;
            foreach (DictionaryEntry de in this)
            {
                if (((ConnectorFacade)de.Value).IsActiveDriver() && (ConnectorFacade)de.Value != connector)
                {
                    tmpConnector = (ConnectorFacade)de.Value;
                    tmpConnector.Connector.Active = false;
                    break;
                }
            }

            connector.Connector.Active = true;
        }

        /// <summary>
        /// Each connector found becomes a facade stored under its own Key in both collections. A
        /// second call adds another full set, because every new facade gets a fresh Key.
        /// </summary>
        public void InitializeFacade()
        {

            BusinessLinkManager alf = erpAdaptor.BusinessLink;
            XMLUtilities xmlService = alf.XMLUtilities;

            try
            {
                ConnectorFactory factory = alf.ConnectFactory;
                Hashtable pluginList = alf.GetRegisteredPlugins();

                // BEGIN TRACE:
                if (ERPAdaptor.OPCOTrace)
                {
                    if (pluginList == null)
                        ((TraceListener)ERPAdaptor.ALFTrace).WriteLine("no plugins found");
                    else
                        ((TraceListener)ERPAdaptor.ALFTrace).WriteLine(string.Format("found {0} plugins", pluginList.Count));
                }
                // END TRACE

                ERPConnectorList connectorList = (ERPConnectorList)factory.GetConnectorList(ConnectorType.Erp, pluginList);

                // BEGIN TRACE:
                if (ERPAdaptor.OPCOTrace)
                {
                    if (connectorList == null)
                        ((TraceListener)ERPAdaptor.ALFTrace).WriteLine("no connectors found");
                    else
                        ((TraceListener)ERPAdaptor.ALFTrace).WriteLine(string.Format("found {0} connectors", ((ArrayList)connectorList).Count));
                }
                // END TRACE


                foreach (ERPConnector obj in (ArrayList)connectorList)
                {
                    // Create the driver objects out of the returnded connectors and cache both the
                    // connector and driver object - both used.
                    ConnectorFacade connector = new ConnectorFacade(obj);
                    this.Add(connector.Key, connector);
                    this.bList.Add(connector);
                }
            }
            catch (Exception ex)
            {
                if (ERPAdaptor.OPCOTrace)
                    ERPAdaptor.ALFTrace.WriteException(ex);

                // Facades added before the failure stay in both collections. The exception is
                // traced when tracing is on and then rethrown.
                throw(ex);
            }
  
        }


        /// <summary>
        /// Asks the factory for a new ERP connector seeded with the given facade's ConnectorID,
        /// then runs InitializeCredentials. That call posts a message and throws on failure before
        /// anything is stored.
        /// </summary>
        public ConnectorFacade CreateConnectorFacade(ConnectorFacade connector, ConnectorFactory _connectorFactory)
        {
            ConnectorFactory connFactory = _connectorFactory;

            ERPConnector newConnector = (ERPConnector)connFactory.CreateNewConnector(ConnectorType.Erp, (object)connector.ConnectorID);
            ConnectorFacade newConnectorFacade = new ConnectorFacade(newConnector);

            // Set the default values
            newConnectorFacade.InitializeCredentials();
            // Stored under a fresh GUID instead of the facade's Key, and not added to
            // DriverBindingList.
            this.Add(Guid.NewGuid(), newConnectorFacade);

            return newConnectorFacade;
        }
    }
}
