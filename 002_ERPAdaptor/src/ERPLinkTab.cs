/*
 * A tab page for the ACT form layout that hosts a docked WebBrowser showing the "actlink:home"
 * page. The constructor builds the page, picks its title from Branding with "Accounting Link" as
 * the fallback, and loads the browser. Add inserts the page into the current form layout through
 * the application's layout designer, reapplies the title and reloads the page. Remove takes the
 * page back out of the view's tab control. Every step writes a trace line, but only when
 * ERPAdaptor.OPCOTrace is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using Act.UI;

namespace ERPAdaptor
{
    public class ERPLinkTab : TabPage
    {
         #region constructor

            /// <summary>
            /// Initializes a new instance of the ERPLinkTab class.
            /// </summary>

            public ERPLinkTab(ERPAdaptor parent)
            {

                #region trace
                if (ERPAdaptor.OPCOTrace)
                {
                    object[] argsArray = new object[] { parent };
                    ERPAdaptor.ALFTrace.WriteLine(argsArray);
                }
                #endregion
                // Any exception during construction is written to the trace and swallowed: the
                // steps after the failing one are skipped, the title is set to "Accounting Link",
                // and the constructor still returns normally.
                try
                {
                    #region trace
                    if (ERPAdaptor.OPCOTrace)
                    {
                        ERPAdaptor.ALFTrace.WriteLine(
                            String.Format(
                            "\t getting resources and setting parent \r\n Stack Trace {0}",
                            Environment.StackTrace
                            )
                        );
                    }
                    #endregion
                    ResourceManager resources =
                     new System.Resources.ResourceManager(typeof(ERPLinkTab));
                     // parent is stored before RefreshBrowser runs at the end, because that method
                     // reads parent.ActApp to swap the cursor.
                     this.parent = parent;
                     this.webBrowser = new System.Windows.Forms.WebBrowser();
                    #region trace
                    if (ERPAdaptor.OPCOTrace)
                    {
                        ERPAdaptor.ALFTrace.WriteLine(String.Format("\t suspend layout \r\n Stack Trace {0}",
                            Environment.StackTrace
                        ));
                    }
                    #endregion
                    // Suspending layout lets the dock, size and child changes below apply without
                    // a layout pass after each one. ResumeLayout(false) later re-enables layout
                    // without forcing an immediate pass.
                    this.SuspendLayout();


                    // Fill makes the browser take the whole client area and follow every later
                    // resize of the tab.
                    this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
                    #region trace
                    if (ERPAdaptor.OPCOTrace)
                    {
                        ERPAdaptor.ALFTrace.WriteLine(
                            String.Format(
                            "\t set tab index for webBrowser \r\n Stack Trace {0}",
                            Environment.StackTrace
                            )
                        );
                    }
                    #endregion
                    this.webBrowser.TabIndex = 0;

                    // This is only an initial client size; the page is resized by whatever tab
                    // control it is placed in.
                    this.ClientSize = new System.Drawing.Size(792, 266);
                    this.Controls.Add(webBrowser);
                    this.Name = "AccountingLinkTab";

                    #region trace
                    if (ERPAdaptor.OPCOTrace)
                    {
                        ERPAdaptor.ALFTrace.WriteLine(String.Format("\t set branding \r\n Stack Trace {0}",
                             Environment.StackTrace
                         ));
                    }
                    #endregion
                    // Title rule: an empty or null DriverVendor selects "Accounting Link";
                    // otherwise BackOfficeName is used. For example, a vendor that is set but has
                    // an empty back-office name ends up with "Accounting Link" after the check
                    // below.
                    if (Branding.DriverVendor == String.Empty
                        || Branding.DriverVendor == null)
                    {
                        this.Text = "Accounting Link";
                    }
                    else
                    {
                        this.Text = Branding.BackOfficeName;
                    }

                    if (Text == String.Empty)
                    {
                        this.Text = "Accounting Link";
                    }
                    #region trace

                    if (ERPAdaptor.OPCOTrace)
                    {

                        ERPAdaptor.ALFTrace.WriteLine(
                            String.Format(
                            "\t resume layout \r\n Stack Trace {0}",
                            Environment.StackTrace
                            )
                        );
                    }
                    #endregion
                    this.ResumeLayout(false);
                    #region trace
                    if (ERPAdaptor.OPCOTrace)
                    {
                        ERPAdaptor.ALFTrace.WriteLine(
                            String.Format(
                            "\t call RefreshBrowser() \r\n Stack Trace {0}",
                            Environment.StackTrace
                            )
                        );
                    }
                    #endregion
                    // Navigates the freshly built browser to the home page so that the tab has
                    // content before Add is called.
                    RefreshBrowser();
                }
                catch (Exception e)
                {
                    this.Text = "Accounting Link";

                    #region trace
                    if (ERPAdaptor.OPCOTrace)
                    {
                        ERPAdaptor.ALFTrace.WriteException(e);
                    }
                    #endregion
                }
            }
        #endregion

        /// <summary>
        /// TabText is a plain alias for Text, so setting it renames the tab as shown in the layout.
        /// </summary>
        public string TabText
        {
            get
            {
                   return Text;
            }
            set
            {
                Text = value;
            }
        }

        internal void Add()
        {
            #region trace
            if (ERPAdaptor.OPCOTrace)
            {
                ERPAdaptor.ALFTrace.WriteLine("entering ERPLinkTab.Add()");
            }
            #endregion
            #region trace
            if (ERPAdaptor.OPCOTrace)
            {

                ERPAdaptor.ALFTrace.WriteLine(
                    String.Format(
                    "\t getting layout file \r\n Stack Trace {0}",
                    Environment.StackTrace
                    )
                );
            }
            #endregion
            // The layout returned here is not kept; AddTabToCurrentLayout then places this page in
            // whatever layout the manager treats as current.
            parent.ActApp.UILayoutDesignerManager.GetCurrentLayout(
                Act.UI.LayoutDesigner.LayoutType.Form
            );
            #region trace
            if (ERPAdaptor.OPCOTrace)
            {
                ERPAdaptor.ALFTrace.WriteLine(String.Format("\t adding tab to layout \r\n Stack Trace {0}",
                 Environment.StackTrace
             ));
            }
            #endregion
            parent.ActApp.UILayoutDesignerManager.AddTabToCurrentLayout(this);
            try
            {
                // The title rules are reapplied after the page joins the layout. In this version
                // only an empty DriverVendor selects the fallback, and an exception from Branding
                // resets the title without stopping the browser refresh that follows.
                if (Branding.DriverVendor == String.Empty)
                {
                    this.Text = "Accounting Link";
                }
                else
                {
                    this.Text = Branding.BackOfficeName;
                }

                if (Text == String.Empty)
                {
                    this.Text = "Accounting Link";
                }
            }
            catch (Exception e)
            {
                this.Text = "Accounting Link";

                #region trace
                if (ERPAdaptor.OPCOTrace)
                {
                    ERPAdaptor.ALFTrace.WriteException(e);
                }
                #endregion
            }
            #region trace
            if (ERPAdaptor.OPCOTrace)
            {
                ERPAdaptor.ALFTrace.WriteLine(
                    String.Format(
                    "\t refreshing browser \r\n Stack Trace {0}",
                    Environment.StackTrace
                    )
                );
            }
            #endregion
            RefreshBrowser();
        }

        /// <summary>
        /// Searches only two levels of the current view: its direct children for one named
        /// "PanelTabs", then that panel's direct children for a TabControl named "Tabs". If the
        /// view is not a Control, or nothing matches, the method does nothing.
        /// </summary>
        internal void Remove()
        {
            Control control = parent.ActApp.CurrentView as Control;

            if (control != null)
            {
                TabControl tabControl = null;

                foreach (Control childControl in control.Controls)
                {
                    if (childControl.Name == "PanelTabs")
                    {
                        foreach (Control cc in childControl.Controls)
                        {
                            if (cc.Name == "Tabs" && cc is TabControl)
                            {
                                tabControl = cc as TabControl;
                                break;
                            }
                        }
                        // The outer search stops at the first "PanelTabs", even when no "Tabs"
                        // control was found inside it.
                        break;
                    }
                }

                if (tabControl != null)
                {
                    // The Contains check makes removing a page that was never added, or was
                    // already removed, a no-op.
                    if (tabControl.TabPages.Contains(this))
                    {
                        tabControl.TabPages.Remove(this);
                    }
                }
            }
        }

        /// <summary>
        /// Points the browser at the home page, like RefreshBrowser, but without changing the
        /// application cursor.
        /// </summary>
        private void ERPLinkTab_Load(object sender, EventArgs e)
        {
            #region trace
            if (ERPAdaptor.OPCOTrace)
            {
                object[] argsArray = new object[] { sender, e };
                ERPAdaptor.ALFTrace.WriteLine(argsArray);
            }
            #endregion
            #region trace
            if (ERPAdaptor.OPCOTrace)
            {

                ERPAdaptor.ALFTrace.WriteLine(
                    String.Format(
                    "\t setting webBrowser URL \r\n Stack Trace {0}",
                    Environment.StackTrace
                    )
                );
            }
            #endregion
            webBrowser.Url = new Uri("actlink:home");
        }

        /// <summary>
        /// Saves the application cursor, shows the wait cursor, assigns the URL and restores the
        /// cursor. Navigation in WebBrowser is asynchronous, so the wait cursor covers only the
        /// start of navigation, not the page load.
        /// </summary>
        public void RefreshBrowser()
        {
            #region trace
            if (ERPAdaptor.OPCOTrace)
            {
                ERPAdaptor.ALFTrace.WriteLine(
                    "entering ERPLinkTab.RefreshBrowser");
            }
            #endregion
            System.Windows.Forms.Cursor oldCursor = parent.ActApp.Cursor;
            parent.ActApp.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            #region trace
            if (ERPAdaptor.OPCOTrace)
            {

                ERPAdaptor.ALFTrace.WriteLine(
                    String.Format(
                    "\t setting webBrowser URL \r\n Stack Trace {0}",
                    Environment.StackTrace
                    )
                );
            }
            #endregion
            webBrowser.Url = new Uri("actlink:home");
            parent.ActApp.Cursor = oldCursor;
        }
        /// <summary>
        /// Navigates to the home page first and then replaces the displayed document with Content.
        /// The page the user finally sees is the given markup, not the home page.
        /// </summary>
        public void RefreshBrowser(string Content)
        {
            #region trace
            if (ERPAdaptor.OPCOTrace)
            {
                ERPAdaptor.ALFTrace.WriteLine(
                    "entering ERPLinkTab.RefreshBrowser(string)");
            }
            #endregion
            Cursor oldCursor = parent.ActApp.Cursor;
            parent.ActApp.Cursor = Cursors.WaitCursor;

            webBrowser.Url = new Uri("actlink:home");
            webBrowser.DocumentText = Content;
            parent.ActApp.Cursor = oldCursor;
        }

        /// <summary>
        /// Created in the constructor and docked into this page; both RefreshBrowser overloads and
        /// ERPLinkTab_Load set its content.
        /// </summary>
        private System.Windows.Forms.WebBrowser webBrowser;
        /// <summary>
        /// The owning adaptor, used only to reach ActApp for the cursor, the current view and the
        /// layout designer.
        /// </summary>
        private ERPAdaptor parent;
    }
}
