/*
 * Builds a qbXML request document step by step, keeping a cursor (_parent) on the node that new
 * children are appended to. Callers open a request, a message set, messages and nested aggregates,
 * add leaf elements, close each level in reverse order, then call EndRequest to capture the text
 * and RequestXML to get it with an XML declaration in front. Each Begin call moves the cursor down
 * to the node it created and each End call moves it back up, so unbalanced calls leave elements
 * under the wrong parent.
 */
using System;
using System.Xml;

namespace QuickbooksConnector
{
  internal class RequestBuilder
  {

    #region Private/Internal Members
    /// <summary>
    /// Filled only by EndRequest; RequestXML returns it with the XML declaration prepended.
    /// </summary>
    string _requestXML;
    XmlDocument _dom;
    XmlNode _root;
    XmlNode _parent;
    #endregion

    #region Constructors
    /// <summary>
    /// The only constructor is private, so instances can be created only from inside this class.
    /// </summary>
    private RequestBuilder() { }
    #endregion

    #region BeginRequest

    /// <summary>
    /// Picks the version from Session.IsCanadian: "CA4.0" for Canadian sessions, "4.0" otherwise.
    /// </summary>
    internal void BeginRequest()
    {
      if (Session.IsCanadian)
      {
        BeginRequest("CA4.0");
      }
      else
      {
        BeginRequest("4.0");
      }
    }

    /// <summary>
    /// Must come after all levels are closed; it captures the whole document, including the qbxml
    /// processing instruction, and drops the DOM, so calls that create nodes need a new
    /// BeginRequest first.
    /// </summary>
    internal void EndRequest()
    {
      _root = null;
      _parent = null;
      _requestXML = _dom.InnerXml;
      _dom = null;
    }

    internal void BeginRequest(string version)
    {
      _dom = new XmlDocument();
      XmlProcessingInstruction instruction;
      XmlElement qbXml;
      XmlNode qbxml;
      string instructionAttributeList;

      instructionAttributeList = string.Format(
          "version=\"{0}\"", version);

      instruction = _dom.CreateProcessingInstruction(
          "qbxml", instructionAttributeList);

      qbxml = _dom.AppendChild(instruction);

      // Writes the instruction's text to a file named xmlProc, replacing any earlier content of
      // that file.
      Utility.DumpXML(qbxml.InnerText, "xmlProc", false);

      qbXml = _dom.CreateElement("QBXML");

      _root = _dom.AppendChild(qbXml);

      _parent = _root;
    }

    internal void BeginRequest(float version)
    {
      // Formats with one decimal place in the invariant culture, so 4f becomes "4.0" with a period
      // whatever the machine's locale.
      BeginRequest(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F1}", version));
    }
    #endregion

    #region BeginRqMesgSet

    internal void BeginRqMesgSet()
    {
      BeginRqMesgSet("stopOnError");
    }

    internal void BeginRqMesgSet(string errHandling)
    {
      XmlElement qbXmsgsRq = _dom.CreateElement("QBXMLMsgsRq");

      // The parameterless overload passes "stopOnError" as the onError value.
      qbXmsgsRq.SetAttribute("onError", errHandling);

      XmlNode xmsgsRq = _root.AppendChild(qbXmsgsRq);

      _parent = xmsgsRq;
    }
    #endregion

    #region BeginRqMessage

    /// <summary>
    /// BeginRqMessage standard message signature
    /// </summary>
    /// <param name="requestMesssage">type of request being made</param>
    /// <param name="requestId">the string id of this message</param>
    /// <param name="metaDataOnly">should we return metadata only</param>
    internal void BeginRqMessage(string requestMesssage, string requestId,
      bool metaDataOnly)
    {
      XmlElement rqMessage = _dom.CreateElement(requestMesssage);

      rqMessage.SetAttribute("requestID", requestId);

      if (metaDataOnly == true)
      {
        rqMessage.SetAttribute("metaData", "MetaDataOnly");
      }

      XmlNode qbRqMessage = _parent.AppendChild(rqMessage);

      _parent = qbRqMessage;
    }

    /// <summary>
    /// BeginRqMessage 
    /// </summary>
    internal void BeginRqMessage(string requestMessage, string requestId)
    {
      BeginRqMessage(requestMessage, requestId, false);
    }

    /// <summary>
    /// BeginRqMessage with enumerated request id
    /// </summary>
    internal void BeginRqMessage(string requestMessage, long requestId)
    {
      BeginRqMessage(requestMessage, requestId, false);
    }

    /// <summary>
    /// BeginRqMessage Secondary with enumerated request id
    /// </summary>
    internal void BeginRqMessage(string requestMessage, long requestId, bool metaDataOnly)
    {
      // The D format writes the number as plain digits, so 7 becomes requestID "7".
      BeginRqMessage(requestMessage, string.Format("{0:D}", requestId),
          metaDataOnly);
    }
    #endregion

    #region Begin Aggregate

    internal void BeginAggregate(string aggregate)
    {
      XmlElement request = _dom.CreateElement(aggregate);

      XmlNode aggregateName = _parent.AppendChild(request);

      _parent = aggregateName;
    }

    #endregion

    #region AddElement

    internal void AddElement(string name, string value)
    {
      XmlElement element = _dom.CreateElement(name);
      value.Replace("&", "$amp;");
      element.InnerText = value;

      _parent.AppendChild(element);

    }

    #endregion

    #region EndAggregate

    internal void EndAggregate()
    {
      // Moves the cursor back to the enclosing node; each call must pair with one BeginAggregate.
      XmlNode pnode = _parent.ParentNode;
      _parent = pnode;
    }
    #endregion

    #region End RqMessage

    internal void EndRqMessage()
    {
      XmlNode pnode = _parent.ParentNode;
      _parent = pnode;
    }
    #endregion

    #region End RqMesgSet

    internal void EndRqMesgSet()
    {
      // Jumps straight back to the QBXML root whatever the current depth.
      _parent = _root;
    }

    #endregion

    #region Request XML

    internal string RequestXML()
    {
      return @"<?xml version=""1.0"" encoding=""iso-8859-1""?>" + _requestXML;
    }

    #endregion

  }
}
