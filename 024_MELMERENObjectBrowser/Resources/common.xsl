<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<!-- Shared part of the object browser's pages; InfoControl puts these templates in front of
	     those of overview.xsl and members.xsl. Links use the address InfoControl.OnNavigating
	     resolves: "about:black#sgphelp://" + cref, with "@Members" for the member list. -->
	<xsl:param name="TempResourcePath"/>

	<xsl:template name="Page">
		<xsl:param name="Title"/>
		<xsl:param name="Body"/>
		<html>
			<head>
				<title><xsl:value-of select="$Title"/></title>
				<link rel="stylesheet" type="text/css" href="file:///{$TempResourcePath}/default.css"/>
			</head>
			<body>
				<div class="path">
					<xsl:for-each select="//*[@IsMain='true']/ancestor::*[@Cref and @Name]">
						<xsl:if test="position() &gt; 1"> . </xsl:if>
						<xsl:apply-templates select="." mode="Link"/>
					</xsl:for-each>
				</div>
				<xsl:copy-of select="$Body"/>
			</body>
		</html>
	</xsl:template>

	<xsl:template match="*" mode="Icon">
		<xsl:if test="@Icon">
			<img class="icon" src="file:///{$TempResourcePath}/{@Icon}.png" alt=""/>
		</xsl:if>
	</xsl:template>

	<xsl:template match="*" mode="Link">
		<xsl:param name="Suffix"/>
		<a href="about:black#sgphelp://{@Cref}{$Suffix}"><xsl:value-of select="@Name"/></a>
	</xsl:template>

	<xsl:template match="*" mode="Summary">
		<xsl:apply-templates select="XmlDoc/summary/node()"/>
	</xsl:template>

	<!-- A '#' in a cref is written as "@@@", as XmlInfoGenerator does for its Cref attributes. -->
	<xsl:template match="see[@cref]">
		<xsl:variable name="Cref">
			<xsl:choose>
				<xsl:when test="contains(@cref, '#')"><xsl:value-of select="concat(substring-before(@cref, '#'), '@@@', substring-after(@cref, '#'))"/></xsl:when>
				<xsl:otherwise><xsl:value-of select="@cref"/></xsl:otherwise>
			</xsl:choose>
		</xsl:variable>
		<a href="about:black#sgphelp://{$Cref}"><xsl:value-of select="substring-after(@cref, ':')"/></a>
	</xsl:template>

	<xsl:template match="para">
		<p><xsl:apply-templates/></p>
	</xsl:template>

	<xsl:template match="c">
		<code><xsl:apply-templates/></code>
	</xsl:template>

	<xsl:template match="paramref|typeparamref">
		<i><xsl:value-of select="@name"/></i>
	</xsl:template>
</xsl:stylesheet>
