/*
 * A Windows Forms base class that gives derived forms four navigation events (cancel, next, back,
 * closing), two resource managers for UI strings and error text, and a Yes/No prompt. The dirty
 * flags, field lists, IDs and auto-update flag are static, so every instance reads and writes the
 * same values through its instance properties. Edits made through one form are therefore seen by
 * any other form of this type or a subclass. The events are declared here but not raised in this
 * class.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

using Act.Framework.BusinessLink.LinkConnector.Content;

namespace ERPAdaptor
{
    public class BaseEventInterface : System.Windows.Forms.Form
    {
        public delegate void OnCancelHandler(object sender, EventArgs e);
        public delegate void OnNextHandler(object sender, EventArgs e);
        public delegate void OnBackHandler(object sender, EventArgs e);
        public delegate void OnClosingHandler(object sender, FormClosingEventArgs e);

        public event OnCancelHandler OnCancel;
        public event OnNextHandler OnNext;
        public event OnBackHandler OnBack;
        public event OnClosingHandler OnClosing;

        /// <summary>
        /// Per-instance, unlike the static flags below.
        /// </summary>
        protected bool bCentered;

        /// <summary>
        /// Static, so one form marking the driver dirty marks it for all forms sharing this base.
        /// </summary>
        protected static bool bDriverDirty;
        protected static bool bBehaviorDirty;
        protected static bool bMappingDirty;
        /// <summary>
        /// The starting list and the edited list are held separately, so the two can be compared.
        /// </summary>
        protected static ConnectorFieldList origBackOfficeFieldList;
        protected static ConnectorFieldList editedBackOfficeFieldList;
        
        protected ResourceManager rm;
        protected ResourceManager rmErrors;

        /// <summary>
        /// Reachable only through BackOfficeID and EntityID, which share one value across
        /// instances.
        /// </summary>
        private static System.Guid backOfficeID;
        private static System.Guid entityID;

        protected static bool bStartAutoUpdate;


        public ConnectorFieldList StartingFieldList
        {
            get { return origBackOfficeFieldList; }
            set { origBackOfficeFieldList = value; }
        }

        public ConnectorFieldList EditedFieldList
        {
            get { return editedBackOfficeFieldList; }
            set { editedBackOfficeFieldList = value; }
        }

        public bool IsDriverDirty
        {
            get { return bDriverDirty; }
            set { bDriverDirty = value; }
        }
        public bool IsBehaviorDirty
        {
            get { return bBehaviorDirty; }
            set { bBehaviorDirty = value; }
        }

        public bool IsMappingDirty
        {
            get { return bMappingDirty; }
            set { bMappingDirty = value; }
        }

        public System.Guid BackOfficeID
        {
            get { return backOfficeID; }
            set { backOfficeID = value; }
        }

        public System.Guid EntityID
        {
            get { return entityID; }
            set { entityID = value; }
        }

        public ResourceManager RM
        {
            get { return rm; }
        }

        public ResourceManager RMErrors
        {
            get { return rmErrors; }
        }

        public bool StartAutoUpdate
        {
            get { return bStartAutoUpdate; }
            set 
            { 
                bStartAutoUpdate = value; 
            }
        }
        
        /// <summary>
        /// Both managers look up resources by base name in this assembly, so a missing key only
        /// shows up later, when GetString is called.
        /// </summary>
        public BaseEventInterface() : base()
        {
            this.rm = new ResourceManager("ERPAdaptor.ERPStrings",
                System.Reflection.Assembly.GetExecutingAssembly());

            this.rmErrors = new ResourceManager("ERPAdaptor.ERPErrorMessages",
                System.Reflection.Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Button2 is the default, so pressing Enter answers No. The caption comes from the
        /// "Caption" string resource.
        /// </summary>
        public DialogResult ChangeCheckMessage(Form parent, string text, MessageBoxIcon icon)
        {
            string caption = this.rm.GetString("Caption");
            return MessageBox.Show(parent, text, caption, MessageBoxButtons.YesNo, icon, MessageBoxDefaultButton.Button2);
        }

    }
}
