<?xml version="1.0" encoding="utf-8"?>
<!-- One step of the project file upgrade chain (Project.LoadProject runs 1.0to1.1 ... 4.14to4.15
     in turn). The format changes of those versions are not known here, so every step is this
     plain copy: an older file is passed on as it is and read by the current loader. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:template match="@*|node()">
		<xsl:copy>
			<xsl:apply-templates select="@*|node()"/>
		</xsl:copy>
	</xsl:template>
</xsl:stylesheet>
