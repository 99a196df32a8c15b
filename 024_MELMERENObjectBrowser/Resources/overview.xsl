<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:include href="common.xsl"/>
	<!-- The include above must stay the first child: InfoControl drops it and puts common.xsl's templates in its place. -->

	<!-- The overview of the selected object: name, kind, summary, remarks, parameters and the
	     assembly it comes from. -->
	<xsl:template match="/">
		<xsl:for-each select="//*[@IsMain='true']">
			<xsl:call-template name="Page">
				<xsl:with-param name="Title" select="@Name"/>
				<xsl:with-param name="Body">
					<h1>
						<xsl:apply-templates select="." mode="Icon"/>
						<xsl:value-of select="@Name"/>
						<xsl:text> </xsl:text>
						<span class="kind"><xsl:value-of select="local-name()"/></span>
					</h1>
					<xsl:if test="@FullName">
						<div class="fullname"><xsl:value-of select="@FullName"/></div>
					</xsl:if>
					<div class="summary"><xsl:apply-templates select="." mode="Summary"/></div>
					<xsl:for-each select="XmlDoc/remarks">
						<h2>Remarks</h2>
						<div class="remarks"><xsl:apply-templates/></div>
					</xsl:for-each>
					<xsl:if test="Parameter">
						<h2>Parameters</h2>
						<dl>
							<xsl:for-each select="Parameter">
								<xsl:variable name="ParamName" select="@Name"/>
								<dt><i><xsl:value-of select="@Name"/></i><xsl:text> </xsl:text><xsl:value-of select="@Type"/></dt>
								<dd><xsl:apply-templates select="../XmlDoc/param[@name=$ParamName]/node()"/></dd>
							</xsl:for-each>
						</dl>
					</xsl:if>
					<xsl:if test="*[@Cref and @Name]">
						<p><xsl:apply-templates select="." mode="Link"><xsl:with-param name="Suffix">@Members</xsl:with-param></xsl:apply-templates></p>
					</xsl:if>
					<xsl:for-each select="Requirement">
						<h2>Requirements</h2>
						<div class="requirement"><xsl:value-of select="@AssemblyName"/> (<xsl:value-of select="@ModuleFileName"/>)</div>
					</xsl:for-each>
				</xsl:with-param>
			</xsl:call-template>
		</xsl:for-each>
	</xsl:template>
</xsl:stylesheet>
