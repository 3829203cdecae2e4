<?xml version="1.0" encoding="utf-8"?>
<!--
  Turns the qbXML answer into <activities><activity id="TxnID"><details/><parameters><linkID/>
  <transactionDate|estimateDate|dueDate/></parameters></activity></activities>. linkID is the
  customer's (or the bill's vendor's) ListID. Sales receipts and estimates are taken as answered;
  invoices and bills only while unpaid and due on or before $compareDate (today plus the activity's
  days, yyyy-MM-dd). In details "\r\n" marks a line break.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" encoding="utf-8" omit-xml-declaration="yes" />
  <xsl:param name="compareDate" />

  <xsl:template match="/">
    <activities>
      <xsl:apply-templates select="QBXML/QBXMLMsgsRs/SalesReceiptQueryRs/SalesReceiptRet" />
      <xsl:apply-templates select="QBXML/QBXMLMsgsRs/EstimateQueryRs/EstimateRet[not(IsActive = 'false')]" />
      <xsl:apply-templates select="QBXML/QBXMLMsgsRs/InvoiceQueryRs/InvoiceRet[not(IsPaid = 'true')]
        [number(translate(DueDate, '-', '')) &lt;= number(translate($compareDate, '-', ''))]" />
      <xsl:apply-templates select="QBXML/QBXMLMsgsRs/BillQueryRs/BillRet[not(IsPaid = 'true')]
        [number(translate(DueDate, '-', '')) &lt;= number(translate($compareDate, '-', ''))]" />
    </activities>
  </xsl:template>

  <xsl:template match="SalesReceiptRet">
    <activity id="{TxnID}">
      <details>Sales receipt <xsl:value-of select="RefNumber" /> for <xsl:value-of select="CustomerRef/FullName" />\r\nDate: <xsl:value-of select="TxnDate" />\r\nTotal: <xsl:value-of select="TotalAmount" /></details>
      <parameters>
        <linkID><xsl:value-of select="CustomerRef/ListID" /></linkID>
        <transactionDate><xsl:value-of select="TxnDate" /></transactionDate>
      </parameters>
    </activity>
  </xsl:template>

  <xsl:template match="EstimateRet">
    <activity id="{TxnID}">
      <details>Estimate <xsl:value-of select="RefNumber" /> for <xsl:value-of select="CustomerRef/FullName" />\r\nDate: <xsl:value-of select="TxnDate" />\r\nTotal: <xsl:value-of select="TotalAmount" /></details>
      <parameters>
        <linkID><xsl:value-of select="CustomerRef/ListID" /></linkID>
        <estimateDate><xsl:value-of select="TxnDate" /></estimateDate>
      </parameters>
    </activity>
  </xsl:template>

  <xsl:template match="InvoiceRet">
    <activity id="{TxnID}">
      <details>Invoice <xsl:value-of select="RefNumber" /> for <xsl:value-of select="CustomerRef/FullName" /> is unpaid\r\nDue: <xsl:value-of select="DueDate" />\r\nBalance: <xsl:value-of select="BalanceRemaining" /></details>
      <parameters>
        <linkID><xsl:value-of select="CustomerRef/ListID" /></linkID>
        <dueDate><xsl:value-of select="DueDate" /></dueDate>
      </parameters>
    </activity>
  </xsl:template>

  <xsl:template match="BillRet">
    <activity id="{TxnID}">
      <details>Bill <xsl:value-of select="RefNumber" /> from <xsl:value-of select="VendorRef/FullName" /> is unpaid\r\nDue: <xsl:value-of select="DueDate" />\r\nAmount due: <xsl:value-of select="AmountDue" /></details>
      <parameters>
        <linkID><xsl:value-of select="VendorRef/ListID" /></linkID>
        <dueDate><xsl:value-of select="DueDate" /></dueDate>
      </parameters>
    </activity>
  </xsl:template>
</xsl:stylesheet>
