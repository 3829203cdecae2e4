/*
 * Loads a messaging assembly by reflection from a supplied folder, creates its sink event object,
 * and subscribes this object's OnReceiveMessage to that sink's business message event. Init must
 * run after construction: it loads the sink first, then fills static tables that map the public
 * static field names of two of the assembly's types to their values. Outgoing messages go through
 * the static PostMessage overloads, which build a SinkMessage, hand it to the sink, and turn the
 * reply's message ID string into an int through the message table. Incoming messages are
 * dispatched by ID string: transactions are loaded into the framework, progress updates are raised
 * through a static event, and single record requests are answered with an XML document. The static
 * members work through the most recently constructed instance.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Act.Framework;
using Act.Framework.BusinessLink;

using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using Act.Framework.BusinessLink.LinkConnector;

namespace ERPAdaptor
{
	public class InterAppMessageHandler
	{
    private Act.Framework.ActFramework actFramework;
    private ERPAdaptor parent;

    /// <summary>
    /// Folder holding the messaging DLL; a backslash and the file name are appended to it, so it
    /// should not end in a separator.
    /// </summary>
    private string assemblyPath = string.Empty;
    public object sinkEvent;
    public System.Type sinkEventType;
    public object sinkProxy;
    public System.Reflection.Assembly sinkHelper;

    public System.Reflection.EventInfo handlerEvent;
    public System.Type handlerDelegate;
    public System.Reflection.MethodInfo localMethod;
    public System.Delegate localDelegate;
    public System.Reflection.MethodInfo addHandler;

    /// <summary>
    /// Shared by both table builders, so after Init these refer to the ResourceFiles type, not the
    /// message enum.
    /// </summary>
    public System.Type enumList;
    public object enumObject;
    /// <summary>
    /// Field name to value for the messaging assembly's message enum; CreateMessage unboxes values
    /// to int and OnReceiveMessage sends their ToString form. Null until InitializeMessageEnum
    /// runs.
    /// </summary>
    internal static System.Collections.Hashtable msgEnum;

    public object resourceEvent;
    public System.Type resourceEventType;
    public static System.Collections.Hashtable msgResourceEnum;

    public delegate void UpdateImportProgress(object sender, ImportProgressArgs args);
    private static UpdateImportProgress importProgressHandler;
    /// <summary>
    /// Set by every constructor call; the static members dereference it, so a later construction
    /// redirects all posts to the newer sink.
    /// </summary>
    private static InterAppMessageHandler instance;

    /// <summary>
    /// Synchronized accessors on a static event lock on the type, so concurrent subscribers can't
    /// lose each other's handlers.
    /// </summary>
    public static event UpdateImportProgress IncrementImportProgress
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { importProgressHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { importProgressHandler -= value; }
    }

    /// <summary>
    /// Returns the shared table itself, so callers see and can alter the same entries CreateMessage
    /// reads.
    /// </summary>
    public static Hashtable MessageIDs
    {
      get { return msgEnum; }
    }

    /// <summary>
    /// Only stores references; nothing is loaded until Init is called.
    /// </summary>
    public InterAppMessageHandler(ERPAdaptor parent, Act.Framework.ActFramework actFramework, string assemblyPath)
		{
      this.parent = parent;
      this.assemblyPath = assemblyPath;
      this.actFramework = actFramework;
      instance = this;
    }


    /// <summary>
    /// Order matters: the two table builders read types from sinkHelper, which only the first step
    /// sets. A failure in the first step propagates, while failures in the other two are logged and
    /// swallowed.
    /// </summary>
    public void Init()
    {
      if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");
      LoadActBusinessLinkSubscribeToMessages();
      InitializeMessageEnum();
      InitializeXmlResources();

    }

    public void LoadActBusinessLinkSubscribeToMessages()
    {
      if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");
      try
      {
        System.Type localType;
        if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("Assembly Path is: " + this.assemblyPath);
        string dll = this.assemblyPath + @"\Act.Framework.BusinessLink.Messaging.dll";

        this.sinkHelper = System.Reflection.Assembly.LoadFrom(dll);

        string dllClass = "Act.Framework.BusinessLink.Messaging.SinkEvent";

        this.sinkEventType = this.sinkHelper.GetType(dllClass);

        // Assembly.GetType returns null rather than throwing when the type isn't found.
        if (this.sinkEventType == null) // The assembly didn't load, can't connect to the event sink, so quit.
        {
          ERPAdaptor.ALFTrace.WriteLine("Could not load Act.Framework.BusinessLink.Messaging.dll, ALFComBridgePlugin terminating");
          throw new System.Exception("Could not load Act.Framework.BusinessLink.Messaging.dll, ALFComBridgePlugin terminating");
        }
        else
        {
          // The sink constructor takes a single string argument; an empty string is passed.
          object[] pParams = { "" };

          // NonPublic is included so a non-public constructor can still be matched.
          this.sinkEvent = Activator.CreateInstance(this.sinkEventType,
                                                    System.Reflection.BindingFlags.NonPublic
                                                    | System.Reflection.BindingFlags.Instance
                                                    | System.Reflection.BindingFlags.Public,
                                                    null, pParams, null);

          this.handlerEvent = sinkEventType.GetEvent("LinkBusinessMessageEventHandler");

          this.handlerDelegate = this.handlerEvent.EventHandlerType;

          localType = typeof(InterAppMessageHandler);

          // OnReceiveMessage must match the event's delegate signature, otherwise CreateDelegate
          // throws and the subscription is abandoned.
          this.localMethod = localType.GetMethod("OnReceiveMessage",
                                                 System.Reflection.BindingFlags.Public
                                                 | System.Reflection.BindingFlags.NonPublic
                                                 | System.Reflection.BindingFlags.Instance);

          this.localDelegate = Delegate.CreateDelegate(handlerDelegate, this, localMethod);
          this.addHandler = this.handlerEvent.GetAddMethod();

          object[] eventHandlerParameters = new object[1];

          eventHandlerParameters[0] = this.localDelegate;

          // Invoking the event's add accessor is the reflective form of +=, binding the delegate
          // to this instance.
          this.addHandler.Invoke(this.sinkEvent, eventHandlerParameters);
        }
      }
      catch (System.Exception ex)
      {
        if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex);
        // Rethrown so Init stops before building tables from an assembly that isn't loaded.
        throw;
      }
      ERPAdaptor.ALFTrace.WriteLine("Leaving LoadActBusinessLinkSubscribeToMessages");
    }

    private void InitializeMessageEnum()
    {
      if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");
      try
      {
        string message = "Act.Framework.BusinessLink.Messaging.BusinessMessageEnum";
        this.enumList = this.sinkHelper.GetType(message);
        this.enumObject = Activator.CreateInstance(this.enumList);
        // Every public static field becomes a table entry keyed by its name; if anything throws,
        // the table may be left partly filled.
        FieldInfo[] field = this.enumList.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
        msgEnum = new Hashtable();
        for (int i = 0; i < field.Length; ++i)
          msgEnum.Add(field[i].Name, field[i].GetValue(null));
      }
      catch (System.Exception ex)
      {
        if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex);
      }
    }

    public void InitializeXmlResources()
    {
      if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("");
      try
      {
        string message = "Act.Framework.BusinessLink.Messaging.Resources";
        this.resourceEventType = this.sinkHelper.GetType(message);
        // true permits a non-public parameterless constructor.
        this.resourceEvent = Activator.CreateInstance(this.resourceEventType, true);

        message = "Act.Framework.BusinessLink.Messaging.ResourceFiles";
        this.enumList = this.sinkHelper.GetType(message);
        this.enumObject = Activator.CreateInstance(this.enumList);
        FieldInfo[] field = this.enumList.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
        msgResourceEnum = new Hashtable();
        for (int i = 0; i < field.Length; ++i)
          msgResourceEnum.Add(field[i].Name, field[i].GetValue(null));
      }
      catch (System.Exception ex)
      {
        if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex);
      }
    }

    /// <summary>
    /// True when the reply's message ID, mapped through msgEnum, equals expectedReturn; args
    /// receives the SinkMessage object.
    /// </summary>
    public static bool PostMessage(ref System.Reflection.MethodInfo info, int messageID, ref System.Xml.XmlDocument doc, string clsid, ref object args, int expectedReturn)
    {
      return (CreateMessage(ref info, messageID, ref doc, clsid, ref args) == expectedReturn);
    }

    public static bool PostMessage(ref System.Reflection.MethodInfo info, int messageID, ref System.Xml.XmlDocument doc, string clsid, int expectedReturn)
    {
      object tmp = null;

      return (CreateMessage(ref info, messageID, ref doc, clsid, ref tmp) == expectedReturn);
    }

    /// <summary>
    /// Builds a SinkMessage, passes it to the sink's OnPostMessageToBackOffice, then reads the
    /// reply back out of the same object. For example, if the sink sets MessageID to "NO_RETURN",
    /// the result is msgEnum["NO_RETURN"] unboxed to int, and doc and info are replaced by the
    /// message's Content and MethodToCall.
    /// </summary>
    private static int CreateMessage(ref System.Reflection.MethodInfo info, int messageID, ref System.Xml.XmlDocument doc, string clsid, ref object args)
    {
      object message = null;

      string messageType = "RETURN_ERROR";

      try
      {
        string dllMsgClass = "Act.Framework.BusinessLink.Messaging.SinkMessage";
        System.Type dataType = instance.sinkHelper.GetType(dllMsgClass);
        object[] parameters = { instance, info, messageID, doc, clsid };

        // args is set before posting, so the caller gets the message object even if the post then
        // throws.
        args = message = Activator.CreateInstance(dataType, parameters);

        string eventMethod = "OnPostMessageToBackOffice";
        object[] eventParameters = { message };
        System.Reflection.MethodInfo eventMethodInfo = instance.sinkEventType.GetMethod(eventMethod);
        // The sink answers by changing the message's properties in place, which is why they are
        // read only after this call.
        eventMethodInfo.Invoke(instance.sinkEvent, eventParameters);

        System.Type resultType = message.GetType();
        System.Reflection.PropertyInfo property = resultType.GetProperty("MessageID");
        messageType = (string)property.GetValue(message, null);

        property = resultType.GetProperty("Content");
        doc = (System.Xml.XmlDocument)property.GetValue(message, null);

        property = resultType.GetProperty("MethodToCall");
        info = (System.Reflection.MethodInfo)property.GetValue(message, null);

      }
      catch (System.Exception ee)
      {
        string error = ee.ToString() + "\r\n";
        // Frame 1 is the caller of CreateMessage, normally a PostMessage overload; file name and
        // line are only available when debug symbols are present.
        System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame(1, true);
        System.Reflection.MethodBase mb = sf.GetMethod();
        string source = sf.GetFileName();

        if (source == null) source = "unknown";
        error += string.Format("from {0}.{1}() in {2}:line {3}",
                                              mb.DeclaringType.FullName,
                                              mb.Name,
                                              source,
                                              sf.GetFileLineNumber().ToString());
        if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(new Exception(error));
        // On any failure the caller gets the ERROR_RETURN value, which PostMessage compares
        // against expectedReturn like any other reply.
        return (int)msgEnum["ERROR_RETURN"];
      }

      return (int)msgEnum[messageType];
    }

    /// <summary>
    /// Invoked by the sink's event. Each handled case first uses the MessageID property to write a
    /// reply ID, then switches to Content to write the reply document. IDs not listed leave args
    /// unchanged, and exceptions are logged rather than passed back to the sink.
    /// </summary>
    public void OnReceiveMessage(object sender, object args)
    {
      lock (this)
      {

        try
        {
          Type msgType = args.GetType();

          System.Reflection.PropertyInfo property = msgType.GetProperty("Content");
          System.Xml.XmlDocument doc = (System.Xml.XmlDocument)property.GetValue(args, null);

          property = msgType.GetProperty("MessageID");
          string messageID = (string)property.GetValue(args, null);

          switch (messageID)
          {
            case "SEND_TRANSACTIONS_TO_FRONT_OFFICE":
              {
                // Monitor locks are re-entrant, so this inner lock on the same object doesn't
                // block the thread already holding the outer one.
                lock (this)
                {
                  // The current connector is cast to BaseConnector; doc is then written back as
                  // the reply content.
                  actFramework.BusinessLinkManager.LoadBackOfficeTransactions((BaseConnector)parent.CurrentConnector.Connector, doc);

                  property.SetValue(args, msgEnum["FRONT_OFFICE_RECEIVED_TRANSACTIONS"].ToString(), null);

                  property = msgType.GetProperty("Content");

                  property.SetValue(args, doc, null); // Write the results back to XML.
                }
              }
              break;
            case "BROADCAST_SYNC_PROGRESS_UPDATE":
              {
                // Progress updates need no answer, so the reply ID is NO_RETURN.
                property.SetValue(args, msgEnum["NO_RETURN"].ToString(), null);

                property = msgType.GetProperty("Content");

                ImportProgressArgs progArgs = new ImportProgressArgs();
                progArgs.RawStatus = doc;
                // Subscribers run synchronously on this thread while the instance lock is held.
                if (importProgressHandler != null)
                  importProgressHandler(this, progArgs);
                property.SetValue(args, doc, null); // Write the results back to XML.
                if (ERPAdaptor.OPCOTrace)
                  ERPAdaptor.ALFTrace.WriteLine(doc.InnerText);
              }
              break;
            case "GET_SINGLE_FRONT_OFFICE_RECORD":
              {
                lock (this)
                {
                  property.SetValue(args, msgEnum["RETURN_SINGLE_FRONT_OFFICE_RECORD"].ToString(), null);

                  property = msgType.GetProperty("Content");

                  // The reply is a new document built from the request and the current connector,
                  // replacing the incoming content.
                  XmlDocHelper helper = new XmlDocHelper(parent);
                  doc = helper.CreateMassLinkDocument(doc, parent.CurrentConnector);

                  property.SetValue(args, doc, null); // Write the results back to XML.
                }
              }
              break;
          }
        }
        catch (System.Exception ex)
        {
          if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteException(ex);
        }
      }
    }

    /// <summary>
    /// Asks the sink for its registered plugins through reflection; no exceptions are caught here,
    /// so failures reach the caller.
    /// </summary>
    public static Hashtable GetRegisteredPlugins()
    {
      string eventMethod = "GetRegisteredPlugins";
      object[] eventParameters = { };
      System.Reflection.MethodInfo eventMethodInfo = instance.sinkEventType.GetMethod(eventMethod);
      Hashtable links = (Hashtable)eventMethodInfo.Invoke(instance.sinkEvent, eventParameters);

      return links;
    }



  }
}
