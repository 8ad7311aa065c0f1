<?xml version="1.0" encoding="utf-8"?>
<!-- Step 1 of the bill of materials: gives every selected option its effective BOM placement.
     An option takes its category's usage (L line item, A assembly, M material, O operation),
     assembly category (assy) and sequence (bomseq), unless its own properties override them:
     ERP_BOMGroup (a usage letter or a word starting with one), ERP_BOMAssy (the assembly category
     id) and ERP_ItemNo (the item number the BOM carries instead of the option id). The placement
     is written on the option as bomusage, bomassy, bomseq and itemno; everything else is copied. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:template match="@* | node()">
    <xsl:copy>
      <xsl:apply-templates select="@* | node()" />
    </xsl:copy>
  </xsl:template>

  <xsl:template match="category/option">
    <xsl:variable name="group" select="normalize-space(property[@id = 'ERP_BOMGroup'][not(@isnull = '1')])" />
    <xsl:variable name="assy" select="normalize-space(property[@id = 'ERP_BOMAssy'][not(@isnull = '1')])" />
    <xsl:variable name="itemNo" select="normalize-space(property[@id = 'ERP_ItemNo'][not(@isnull = '1')])" />
    <xsl:copy>
      <xsl:apply-templates select="@*" />
      <xsl:attribute name="bomusage">
        <xsl:choose>
          <xsl:when test="$group != ''">
            <xsl:value-of select="translate(substring($group, 1, 1), 'almo', 'ALMO')" />
          </xsl:when>
          <xsl:otherwise>
            <xsl:value-of select="../@usage" />
          </xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:attribute name="bomassy">
        <xsl:choose>
          <xsl:when test="$assy != ''">
            <xsl:value-of select="$assy" />
          </xsl:when>
          <xsl:when test="../@linktoparentoption = '1'" />
          <xsl:otherwise>
            <xsl:value-of select="../@assy" />
          </xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:attribute name="bomseq">
        <xsl:choose>
          <xsl:when test="string(number(../@bomseq)) != 'NaN'">
            <xsl:value-of select="../@bomseq" />
          </xsl:when>
          <xsl:otherwise>0</xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:attribute name="itemno">
        <xsl:choose>
          <xsl:when test="$itemNo != ''">
            <xsl:value-of select="$itemNo" />
          </xsl:when>
          <xsl:otherwise>
            <xsl:value-of select="@id" />
          </xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:apply-templates select="node()" />
    </xsl:copy>
  </xsl:template>
</xsl:stylesheet>
