/*
 * Answers accounting activity requests by turning an incoming XML query into a request for a
 * shared Session through one embedded XSLT, then turning the reply back through a second embedded
 * XSLT. The constructor compiles both stylesheets once, and AccountingQuery reuses them on every
 * call. The static Session is shared by all instances and must be assigned before any query runs.
 * AccountingTypes returns the text of a separate embedded XML resource.
 */
using System;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;
using System.Resources;
using System.IO;
using System.Xml.Xsl;

namespace QuickbooksConnector.ActivityInterface
{
    public class ActivityInterface : IAccountingActivityInterface
    {
        private XslCompiledTransform queryTransform;
        private XslCompiledTransform responseTransform;
        /// <summary>
        /// Static, so one Session assignment serves every instance; it has only a setter and is
        /// read only by AccountingQuery.
        /// </summary>
        private static Session session;

        internal static Session Session
        {
            set { session = value; }
        }
        

        public ActivityInterface()
        {
            InitializeXSL();
        }
        /// <summary>
        /// Loads the embedded activity types document and hands its markup back through the ref
        /// parameter.
        /// </summary>
        public void AccountingTypes(ref string TypeXML)
        {
            // Get a reference to the current executing assembly
            Assembly currentAssembly = Assembly.GetExecutingAssembly();

            Stream inStream = null;
            try
            {
                // Get a list of the resources in the assembly
                currentAssembly.GetManifestResourceNames();

                // try to load the resource
                inStream = currentAssembly.GetManifestResourceStream("QuickbooksConnector.ActivitiesTypes.xml");
            }
            catch (Exception x)
            {
                throw x;
            }
            finally
            {
                // make sure we have some sort of stream
                if (inStream == null)
                {
                    throw new System.ArgumentException("Failed to locate resource");
                }
            }

            try
            {
                XmlDocument resDocument = new XmlDocument();

                XmlTextReader resReader = null;
                try
                {
                    resReader = new XmlTextReader(inStream);
                    resDocument.Load(resReader);
                    TypeXML = resDocument.InnerXml;
                }
                finally
                {
                    if (resReader != null)
                    {
                        resReader.Close();
                    }
                }

            }
            catch (Exception x)
            {
                throw x;
            }
            finally
            {
                // Runs on both success and failure; inStream is known to be non-null here because
                // the earlier finally block throws otherwise.
                inStream.Close();
            }
        }

        public void InitializeXSL()
        {
            queryTransform = LoadStyleSheet("QuickbooksConnector.QueryTrans.xslt");
            responseTransform = LoadStyleSheet("QuickbooksConnector.ResultTrans.xslt");
        }

        /// <summary>
        /// Compiles the named embedded stylesheet; an unknown name ends in an ArgumentException
        /// rather than a transform that cannot run.
        /// </summary>
        private XslCompiledTransform LoadStyleSheet(string xsltName)
        {
            Stream inStream = null;
            XslCompiledTransform returnTransform = new XslCompiledTransform();
            //
            // Load our embedded XSLT file
            //
            // Get a reference to the current executing assembly
            Assembly currentAssembly = Assembly.GetExecutingAssembly();


            try
            {
                // Get a list of the resources in the assembly
                currentAssembly.GetManifestResourceNames();

                // try to load the stylesheet
                inStream = currentAssembly.GetManifestResourceStream(xsltName);
            }
            catch (Exception x)
            {
                throw x;
            }
            finally
            {
                // make sure we have some sort of stream
                if (inStream == null)
                {
                    throw new System.ArgumentException("Failed to locate resource");
                }
            }

            try
            {
                XmlTextReader xsltReader = null;
                try
                {
                    xsltReader = new XmlTextReader(inStream);
                    returnTransform.Load(xsltReader);
                }
                finally
                {
                    if (xsltReader != null)
                    {
                        xsltReader.Close();
                    }
                }

            }
            catch (Exception x)
            {
                throw x;
            }
            finally
            {
                inStream.Close();
            }
            return returnTransform;
        }

        public void AccountingQuery(string incomingQuery, ref string outgoingResponse)
        {
            try
            {
                XmlDocument inDoc = new XmlDocument();
                // The query must be well-formed XML, or parsing throws before any request is made.
                inDoc.InnerXml = incomingQuery;

                //Calculate compare date
                string compareDate = BuildCompareDate(inDoc);

                // Transform incoming query
                MemoryStream outStream = new MemoryStream();;
                queryTransform.Transform(inDoc, null, outStream);
                // The transform leaves the stream positioned at its end, so it is rewound; without
                // this, ReadToEnd would return an empty string and an empty request would be sent.
                outStream.Position = 0;
                StreamReader sr = new StreamReader(outStream);
                string query = sr.ReadToEnd();

                // Make Quickbooks Request
                string quickbooksResponse = session.ProcessRequest(query);
                
                // Transform Quickbooks response into desired format
                inDoc = new XmlDocument();
                // The Session reply must itself be well-formed XML for the response stylesheet to
                // run.
                inDoc.InnerXml = quickbooksResponse;

                XsltArgumentList arguments = new XsltArgumentList();
                // The parameter name and empty namespace must match the parameter declared in the
                // response stylesheet, or it keeps its default value.
                arguments.AddParam("compareDate", string.Empty, compareDate);

                outStream = new MemoryStream();
                responseTransform.Transform(inDoc, arguments, outStream);
                outStream.Position = 0;
                sr = new StreamReader(outStream);
                outgoingResponse = sr.ReadToEnd();
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.StackTrace);
                // Rethrows with the original stack after logging it to the console.
                throw;
            }
        }

        /// <summary>
        /// The path is evaluated from the document node, so the root element must be
        /// activities-query; a missing dateOffset node causes a NullReferenceException, and
        /// non-integer text causes a FormatException.
        /// </summary>
        private string BuildCompareDate(XmlDocument doc)
        {
            XmlNode dateOffsetNode = doc.SelectSingleNode("activities-query/dateOffset");
            string offsetText = dateOffsetNode.InnerText;
            int offset = Convert.ToInt32(offsetText);
            DateTime today = DateTime.Now;
            // Uses local time; an offset of -7 gives the date one week before today and 0 gives
            // today, both as yyyy-MM-dd with the time of day dropped.
            DateTime compareDate = today.AddDays(offset);
            return compareDate.ToString("yyyy-MM-dd");

        }
    }
}
