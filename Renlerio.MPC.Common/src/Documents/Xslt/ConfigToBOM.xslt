<?xml version="1.0" encoding="utf-8"?>
<!-- Step 2 of the bill of materials: turns a line item whose options carry their BOM placement
     (see PreBomOverrides.xslt) into an mpcbom document. Each line-item option (bomusage L) becomes
     a top-level assembly, matched back to its option by rid. Under an assembly come, in bomseq
     order, the options placed under its category: sub-assemblies (A, recursively), materials (M)
     and operations (O); components with no assembly category go under the line-item option. The
     line items of child configurations become sub-assemblies of the option that holds them.
     Every element carries the option's properties as prop id/val children. A material or
     operation whose quantity is zero or negative is left out unless its category allows that
     (urn:BomViewXmlUtil AllowZeroNegQty). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:bom="urn:BomViewXmlUtil" exclude-result-prefixes="bom">
  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:key name="components" match="category/option[@bomusage = 'A' or @bomusage = 'M' or @bomusage = 'O']"
           use="concat(generate-id(ancestor::lineitem[1]), '|', @bomassy)" />

  <xsl:template match="/">
    <xsl:variable name="li" select="/descendant::lineitem[1]" />
    <mpcbom seriesid="{$li/@seriesid}" modelid="{$li/@modelid}" configid="{$li/@id}">
      <xsl:apply-templates select="$li/category/option[@bomusage = 'L']" mode="assembly" />
    </mpcbom>
  </xsl:template>

  <xsl:template match="option" mode="assembly">
    <xsl:variable name="li" select="ancestor::lineitem[1]" />
    <xsl:variable name="lid" select="generate-id($li)" />
    <xsl:variable name="cat" select="string(../@id)" />
    <assembly id="{@itemno}" seriesid="{$li/@seriesid}" cat="{$cat}">
      <xsl:call-template name="itemAttributes" />
      <xsl:if test="@bomusage = 'L' and $li/@haserrors = '1'">
        <xsl:attribute name="error">The configuration has errors.</xsl:attribute>
      </xsl:if>
      <xsl:apply-templates select="property" mode="prop" />
      <xsl:choose>
        <xsl:when test="@bomusage = 'L'">
          <xsl:apply-templates select="key('components', concat($lid, '|', $cat)) | key('components', concat($lid, '|'))" mode="component">
            <xsl:sort select="@bomseq" data-type="number" />
          </xsl:apply-templates>
        </xsl:when>
        <xsl:otherwise>
          <xsl:apply-templates select="key('components', concat($lid, '|', $cat))[../@id != $cat]" mode="component">
            <xsl:sort select="@bomseq" data-type="number" />
          </xsl:apply-templates>
        </xsl:otherwise>
      </xsl:choose>
      <xsl:apply-templates select="$li/childconfigs/lineitem[@id = current()/@childconfigid]/category/option[@bomusage = 'L']" mode="assembly" />
    </assembly>
  </xsl:template>

  <xsl:template match="option" mode="component">
    <xsl:variable name="qty">
      <xsl:call-template name="quantity" />
    </xsl:variable>
    <xsl:choose>
      <xsl:when test="@bomusage = 'A'">
        <xsl:apply-templates select="." mode="assembly" />
      </xsl:when>
      <xsl:when test="number($qty) &gt; 0 or bom:AllowZeroNegQty(string(../@id), string(ancestor::lineitem[1]/@seriesid))">
        <xsl:element name="{substring('material', 1, 8 * (@bomusage = 'M'))}{substring('operation', 1, 9 * (@bomusage = 'O'))}">
          <xsl:attribute name="id">
            <xsl:value-of select="@itemno" />
          </xsl:attribute>
          <xsl:attribute name="cat">
            <xsl:value-of select="../@id" />
          </xsl:attribute>
          <xsl:call-template name="itemAttributes" />
          <xsl:apply-templates select="property" mode="prop" />
        </xsl:element>
      </xsl:when>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="itemAttributes">
    <xsl:attribute name="name">
      <xsl:choose>
        <xsl:when test="normalize-space(description) != ''">
          <xsl:value-of select="description" />
        </xsl:when>
        <xsl:otherwise>
          <xsl:value-of select="@itemno" />
        </xsl:otherwise>
      </xsl:choose>
    </xsl:attribute>
    <xsl:attribute name="qty">
      <xsl:call-template name="quantity" />
    </xsl:attribute>
    <xsl:if test="@rid">
      <xsl:attribute name="rid">
        <xsl:value-of select="@rid" />
      </xsl:attribute>
    </xsl:if>
  </xsl:template>

  <!-- The option's quantity element; 1 when it is missing or null. -->
  <xsl:template name="quantity">
    <xsl:choose>
      <xsl:when test="normalize-space(quantity) != '' and not(quantity/@isnull = '1')">
        <xsl:value-of select="normalize-space(quantity)" />
      </xsl:when>
      <xsl:otherwise>1</xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="property" mode="prop">
    <prop id="{@id}">
      <xsl:if test="not(@isnull = '1')">
        <xsl:attribute name="val">
          <xsl:value-of select="." />
        </xsl:attribute>
      </xsl:if>
    </prop>
  </xsl:template>
</xsl:stylesheet>
