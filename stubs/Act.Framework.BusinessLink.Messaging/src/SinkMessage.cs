/*
 * Stand-in for the CRM host's business-link message: what one side posts to the other through the sink.
 * MessageID is the BusinessMessageEnum name; the receiving side overwrites it with its reply's name and
 * may replace Content, MethodToCall and CallingAssembly.
 */
using System.Reflection;
using System.Xml;

namespace Act.Framework.BusinessLink.Messaging
{
    public class SinkMessage
    {
        public SinkMessage(object sender, MethodInfo methodToCall, int messageId, XmlDocument content, string clsid)
        {
            MethodToCall = methodToCall;
            MessageID = ((BusinessMessageEnum)messageId).ToString();
            Content = content;
            ClsID = clsid;
        }

        /// <summary>The connector id the message is addressed to.</summary>
        internal string ClsID { get; private set; }

        public string MessageID { get; set; }

        public XmlDocument Content { get; set; }

        public MethodInfo MethodToCall { get; set; }

        public object CallingAssembly { get; set; }
    }
}
