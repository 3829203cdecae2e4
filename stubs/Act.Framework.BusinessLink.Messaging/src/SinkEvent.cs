/*
 * Stand-in for the CRM host's business-link messaging sink. Each side creates one SinkEvent with its id:
 * the front office (the adaptor plug-in) with an empty id, each back-office connector with its plug-in
 * GUID. The sinks live in one static registry, shared with the host framework. A message posted to the
 * back office is raised, on the caller's thread, on the sinks whose id is the message's clsid; a message
 * posted to the front office on the sinks whose id is not a GUID. The handlers write their reply into the
 * message; a back office's transaction status reply is put into the status template.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

// The host framework creates its own front-office sink.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Act.Framework")]

namespace Act.Framework.BusinessLink.Messaging
{
    public delegate void BusinessMessageEventHandler(object sender, object args);

    public class SinkEvent
    {
        private static readonly List<SinkEvent> sinks = new List<SinkEvent>();
        private readonly string id;

        internal SinkEvent(string id)
        {
            this.id = id ?? string.Empty;
            lock (sinks)
            {
                sinks.Add(this);
            }
        }

        /// <summary>Raised on the front office's sink for messages posted to the front office.</summary>
        public event BusinessMessageEventHandler LinkBusinessMessageEventHandler;

        /// <summary>Raised on a back office's sink for messages posted to its id.</summary>
        public event BusinessMessageEventHandler ACTBusinessMessageEventHandler;

        public void OnPostMessageToBackOffice(SinkMessage message)
        {
            foreach (SinkEvent sink in Find(message.ClsID, true))
            {
                BusinessMessageEventHandler handler = sink.ACTBusinessMessageEventHandler;
                if (handler != null)
                    handler(this, message);
            }
            // A back office answers the status request with the acknowledgement of the changes it was sent
            // last; the front office reads the status as TRANSACTIONSTATUS_TEMPLATE, with the acknowledged
            // records still to be dealt with (added or refused: an update that went through needs nothing).
            if (message.MessageID == BusinessMessageEnum.BACK_OFFICE_TRANSACTION_STATUS_SENT.ToString() && message.Content != null &&
                message.Content.DocumentElement.Name != "TransactionStatus")
            {
                XmlDocument status = Resources.GetResourcedDoc((int)ResourceFiles.TRANSACTIONSTATUS_TEMPLATE);
                foreach (XmlNode record in message.Content.SelectNodes("*/Records/Record[not(SyncStatusCode = 'ITEM_UPDATED')]"))
                    status.DocumentElement["Records"].AppendChild(status.ImportNode(record, true));
                message.Content = status;
            }
        }

        public void OnPostMessageToFrontOffice(SinkMessage message)
        {
            foreach (SinkEvent sink in Find(null, false))
            {
                BusinessMessageEventHandler handler = sink.LinkBusinessMessageEventHandler;
                if (handler != null)
                    handler(this, message);
            }
        }

        /// <summary>The back-office sinks, keyed by their plug-in GUID.</summary>
        public static Hashtable GetRegisteredPlugins()
        {
            Hashtable plugins = new Hashtable();
            foreach (SinkEvent sink in Find(null, true))
                plugins[new Guid(sink.id)] = sink;
            return plugins;
        }

        /// <summary>Back-office sinks (with the given GUID, or all when it is null) or front-office sinks.</summary>
        private static List<SinkEvent> Find(string clsid, bool backOffice)
        {
            Guid wanted = Guid.Empty;
            if (clsid != null && !Guid.TryParse(clsid, out wanted))
                return new List<SinkEvent>();

            lock (sinks)
            {
                return sinks.FindAll(delegate(SinkEvent sink)
                {
                    Guid sinkId;
                    bool isBackOffice = Guid.TryParse(sink.id, out sinkId);
                    return isBackOffice == backOffice && (clsid == null || sinkId == wanted);
                });
            }
        }
    }
}
