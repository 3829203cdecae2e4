using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;

namespace MachineConfigUpdater
{
    /// <summary>
    /// This class is used to update the machine.config file for .Net CLR installations.
    /// </summary>
    /// <remarks>
    /// This will modify the machine.config file by inserting entries
    /// to use the binding redirect.  This is needed to support our signed
    /// file feature and patching.
    /// </remarks>
    class ConfigFileUpdater
    {
        #region Constant Values

        private const string CONFIGURATION_ELEMENT_NAME = "configuration";
        private const string ASSEMBLYBINDING_ELEMENT_NAME = "assemblyBinding";
        private const string RUNTIME_ELEMENT_NAME = "runtime";
        private const string ASSEMBLYIDENTITY_ELEMENT_NAME = "assemblyIdentity";
        private const string PUBLIC_KEY_TOKEN_ELEMENT_NAME = "publicKeyToken";
        private const string PUBLIC_KEY_TOKEN = "ebf6b2ff4d0a08aa";

        #endregion

        #region Instance Data

        private string configFileName = null;
        private string sourceXmlFileName = null;
        private XmlDocument machineConfig = null;

        #endregion


        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="configFileName">required config file name to update.</param>
        internal ConfigFileUpdater(string configFileName)
            : this(configFileName, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="configFileName">required config file name to update.</param>
        /// <param name="sourceXmlFileName">optional source XML file to use for data to be added to the config file.  If not specified, the default source comes from the compiled xml embedded in this exe.</param>
        internal ConfigFileUpdater(string configFileName, string sourceXmlFileName)
        {
            //sanity check
            if (null == configFileName)
            {
                throw new ArgumentNullException("configFileName");
            }

            this.configFileName = configFileName;
            this.sourceXmlFileName = sourceXmlFileName;
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// This method is used to remove the entries that have our public key token
        /// from the config file.  Note that the config file will be saved after
        /// performing these changes.
        /// </summary>
        internal void RemoveExistingEntries()
        {
            this.RemoveExistingEntries(true);
        }


        /// <summary>
        /// This method is used to remove the entries that have our public key token
        /// from the config file.  
        /// </summary>
        /// <param name="save">indicates whether to save the config file after the entries are removed.</param>
        internal void RemoveExistingEntries(bool save)
        {
            //load the machine.config into a xml document
            this.machineConfig = new XmlDocument();
            this.machineConfig.XmlResolver = null;
            this.machineConfig.Load(this.configFileName);

            //find the node named "runtime".
            XmlNodeList nlRuntime = this.machineConfig.GetElementsByTagName(RUNTIME_ELEMENT_NAME);
            if (nlRuntime.Count > 0)
            {
                //create a list of xml nodes that we want to delete.
                List<XmlNode> nodesToDelete = new List<XmlNode>();

                //get all assemblyIdentity nodes
                XmlNodeList assemblyIdentities = this.machineConfig.GetElementsByTagName(ASSEMBLYIDENTITY_ELEMENT_NAME);

                //cycle through the node list looking for our publicKeyToken in the attributes
                //of each element.
                for (int i = 0; i < assemblyIdentities.Count; i++)
                {
                    XmlNode node = assemblyIdentities[i];
                    XmlAttribute tokenAttribute = node.Attributes[PUBLIC_KEY_TOKEN_ELEMENT_NAME];
                                        
                    //see if this assemblyIdentity node has the public key token we are looking for
                    if (tokenAttribute != null && tokenAttribute.Value == PUBLIC_KEY_TOKEN)
                    {
                        //this assemblyIdentity node has the public key token we are looking for
                        //moving up, the current node's parent node is "dependentAssembly",
                        //we want to remove the parent of that node, which is "assemblyBinding".
                        if (!nodesToDelete.Contains(node.ParentNode.ParentNode))
                        {
                            nodesToDelete.Add(node.ParentNode.ParentNode);
                        }
                    }
                }

                //see if there is anything to delete
                if (nodesToDelete.Count > 0)
                {
                    //remove the nodes
                    for (int i = 0; i < nodesToDelete.Count; i++)
                    {
                        nlRuntime[0].RemoveChild(nodesToDelete[i]);
                    }

                    //zero out the list
                    nodesToDelete.Clear();

                    //save the config file?
                    if (save)
                    {
                        //save the machine.config file
                        this.machineConfig.Save(this.configFileName);
                    }
                }
            }
        }


        /// <summary>
        /// This method is used to update the machine.config file.
        /// </summary>
        internal void UpdateConfigFile()
        {
            //create an Xml document that contains the data we want to
            //add to the machine.config.
            XmlDocument xmlData = new XmlDocument();
            xmlData.XmlResolver = null;

            //if the source file name is null, then we will use the embedded binding redirect data
            if (this.sourceXmlFileName == null)
            {
                //use the binding redirect data embedded in this assembly
                Stream xmlDataStream = typeof(ConfigFileUpdater).Module.Assembly.GetManifestResourceStream("MachineConfigUpdater.ACT_MachineConfig_Data.xml");
                xmlData.Load(xmlDataStream);
            }
            else
            {
                //use the custom file for source data
                xmlData.Load(this.sourceXmlFileName);
            }

            //get the nodes named assemblyBinding
            XmlNodeList assemblyBindingNodes = xmlData.GetElementsByTagName(ASSEMBLYBINDING_ELEMENT_NAME);
            if (assemblyBindingNodes.Count > 0)
            {
                //load the machine.config if it hasn't been loaded yet
                if (null == this.machineConfig)
                {
                    this.machineConfig = new XmlDocument();
                    this.machineConfig.XmlResolver = null;
                    this.machineConfig.Load(this.configFileName);
                }

                //find the node named "runtime".  Note that there can be at most one runtime node.
                XmlNodeList nlRuntime = this.machineConfig.GetElementsByTagName(RUNTIME_ELEMENT_NAME);

                //declare an xml node to hold where we are going to insert the data
                XmlNode insertAfterHere = null;

                //did we find the runtime node?
                if (nlRuntime.Count > 0)
                {
                    //the runtime node is in our list, so insert here
                    insertAfterHere = nlRuntime[0];
                }
                else
                {
                    //the runtime node was not found
                    //create the runtime node, as we are going to put our assemblyBinding inside of it.
                    XmlElement insertedNode = this.machineConfig.CreateElement(
                        RUNTIME_ELEMENT_NAME);

                    //find the configuration node to append to
                    XmlNodeList nlConfiguration = this.machineConfig.GetElementsByTagName(CONFIGURATION_ELEMENT_NAME);

                    //insert the new node and set it as the insertAfterHere value.
                    insertAfterHere = nlConfiguration[0].AppendChild(insertedNode);
                }

                // iterate over nodes from xmlData file and insert into machine.config
                for (int i = 0; i < assemblyBindingNodes.Count; i++)
                {
                    //import the node into the machine.config file                    
                    XmlNode node = this.machineConfig.ImportNode(assemblyBindingNodes[i], true);
                    insertAfterHere.AppendChild(node);
                }

                //save the machine.config file
                this.machineConfig.Save(this.configFileName);
            }
        }

        #endregion
    }
}
