<?xml version="1.0" encoding="utf-8"?>
<!--
  Turns <activities-query><id/><dateOffset/></activities-query> into the qbXML request for that
  activity type: 1 sales receipts and 2 estimates of this month, 3 invoices and 4 bills of any date
  (ResultTrans.xslt keeps the unpaid ones).
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" encoding="utf-8" />

  <xsl:template match="/activities-query">
    <xsl:processing-instruction name="qbxml">version="5.0"</xsl:processing-instruction>
    <QBXML>
      <QBXMLMsgsRq onError="stopOnError">
        <xsl:choose>
          <xsl:when test="normalize-space(id) = '1'">
            <SalesReceiptQueryRq>
              <TxnDateRangeFilter><DateMacro>ThisMonthToDate</DateMacro></TxnDateRangeFilter>
            </SalesReceiptQueryRq>
          </xsl:when>
          <xsl:when test="normalize-space(id) = '2'">
            <EstimateQueryRq>
              <TxnDateRangeFilter><DateMacro>ThisMonthToDate</DateMacro></TxnDateRangeFilter>
            </EstimateQueryRq>
          </xsl:when>
          <xsl:when test="normalize-space(id) = '3'">
            <InvoiceQueryRq />
          </xsl:when>
          <xsl:when test="normalize-space(id) = '4'">
            <BillQueryRq />
          </xsl:when>
        </xsl:choose>
      </QBXMLMsgsRq>
    </QBXML>
  </xsl:template>
</xsl:stylesheet>
