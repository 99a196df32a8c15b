<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:include href="common.xsl"/>
	<!-- The include above must stay the first child: InfoControl drops it and puts common.xsl's templates in its place. -->

	<!-- The members of the selected object: one row a member, with its icon, link and summary. -->
	<xsl:template match="/">
		<xsl:for-each select="//*[@IsMain='true']">
			<xsl:call-template name="Page">
				<xsl:with-param name="Title" select="@Name"/>
				<xsl:with-param name="Body">
					<h1>
						<xsl:apply-templates select="." mode="Icon"/>
						<xsl:apply-templates select="." mode="Link"/>
						<xsl:text> </xsl:text>
						<span class="kind"><xsl:value-of select="local-name()"/></span>
					</h1>
					<table class="members">
						<xsl:for-each select="*[@Cref and @Name]">
							<tr>
								<td class="member">
									<xsl:apply-templates select="." mode="Icon"/>
									<xsl:apply-templates select="." mode="Link"/>
								</td>
								<td><xsl:apply-templates select="." mode="Summary"/></td>
							</tr>
						</xsl:for-each>
					</table>
				</xsl:with-param>
			</xsl:call-template>
		</xsl:for-each>
	</xsl:template>
</xsl:stylesheet>
