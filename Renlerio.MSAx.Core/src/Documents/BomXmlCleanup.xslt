<?xml version="1.0" encoding="utf-8"?>
<!-- Normalizes a configured assembly (with its materials, operations and sub-assemblies) for the
     BOM/route hash: the row ids that differ from one saved configuration to the next and the
     whitespace between elements are dropped, everything else is kept as it is. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />
  <xsl:strip-space elements="*" />

  <xsl:template match="@rid" />

  <xsl:template match="@* | node()">
    <xsl:copy>
      <xsl:apply-templates select="@* | node()" />
    </xsl:copy>
  </xsl:template>
</xsl:stylesheet>
