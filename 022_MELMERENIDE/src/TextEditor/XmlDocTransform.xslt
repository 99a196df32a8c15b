<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the XML documentation of one member (<member name="..."> with summary, param, returns
     and remarks) into the markup text of the code completion windows (\nl\, \style:Bold\ ...).
     CodeCompletionUIFormatting passes the part to write in "selector": summary, remarks, param or
     methodDoc. -->
<xsl:stylesheet version="1.0"
  xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
  xmlns:ext="urn:ExternalMethods"
  exclude-result-prefixes="ext">

  <xsl:output method="text" />

  <xsl:param name="selector" select="'summary'" />
  <xsl:param name="addNewLine" select="'false'" />
  <!-- "*" for every parameter, else the names separated by commas. -->
  <xsl:param name="parameterNames" select="'*'" />
  <xsl:param name="parameterExtraLineCount" select="0" />
  <xsl:param name="summaryText" />
  <xsl:param name="remarksText" />
  <xsl:param name="returnsText" />

  <xsl:template match="/">
    <xsl:variable name="member" select="/*" />
    <xsl:choose>
      <xsl:when test="$selector = 'summary'">
        <xsl:apply-templates select="$member/summary[1]" mode="section" />
      </xsl:when>
      <xsl:when test="$selector = 'remarks'">
        <xsl:apply-templates select="$member/remarks[1]" mode="section" />
      </xsl:when>
      <xsl:when test="$selector = 'param'">
        <xsl:call-template name="params">
          <xsl:with-param name="member" select="$member" />
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="$selector = 'methodDoc'">
        <xsl:apply-templates select="$member/summary[1]" mode="section">
          <xsl:with-param name="heading" select="$summaryText" />
        </xsl:apply-templates>
        <xsl:call-template name="params">
          <xsl:with-param name="member" select="$member" />
        </xsl:call-template>
        <xsl:apply-templates select="$member/returns[1]" mode="section">
          <xsl:with-param name="heading" select="$returnsText" />
        </xsl:apply-templates>
        <xsl:apply-templates select="$member/remarks[1]" mode="section">
          <xsl:with-param name="heading" select="$remarksText" />
        </xsl:apply-templates>
      </xsl:when>
    </xsl:choose>
  </xsl:template>

  <!-- A section with text: a new line first when asked, the bold heading if any, then the text. -->
  <xsl:template match="*" mode="section">
    <xsl:param name="heading" />
    <xsl:if test="normalize-space(.) != ''">
      <xsl:if test="$addNewLine = 'true'">\nl\</xsl:if>
      <xsl:if test="$heading">
        <xsl:text>\style:Bold\</xsl:text>
        <xsl:call-template name="escape">
          <xsl:with-param name="text" select="$heading" />
        </xsl:call-template>
        <xsl:text>:\style:Regular\ </xsl:text>
      </xsl:if>
      <xsl:apply-templates />
    </xsl:if>
  </xsl:template>

  <!-- The documented parameters the caller named, each on its own line: bold name, then text. -->
  <xsl:template name="params">
    <xsl:param name="member" />
    <xsl:variable name="selected"
      select="$member/param[$parameterNames = '*' or contains(concat(',', $parameterNames, ','), concat(',', @name, ','))][normalize-space(.) != '']" />
    <xsl:if test="$selected">
      <xsl:call-template name="newLines">
        <xsl:with-param name="count" select="$parameterExtraLineCount" />
      </xsl:call-template>
    </xsl:if>
    <xsl:for-each select="$selected">
      <xsl:if test="$addNewLine = 'true' or position() &gt; 1">\nl\</xsl:if>
      <xsl:text>\style:Bold\</xsl:text>
      <xsl:call-template name="escape">
        <xsl:with-param name="text" select="ext:GetLocalizedParameterName(string(@name))" />
      </xsl:call-template>
      <xsl:text>:\style:Regular\ </xsl:text>
      <xsl:apply-templates />
    </xsl:for-each>
  </xsl:template>

  <xsl:template name="newLines">
    <xsl:param name="count" />
    <xsl:if test="$count &gt; 0">
      <xsl:text>\nl\</xsl:text>
      <xsl:call-template name="newLines">
        <xsl:with-param name="count" select="$count - 1" />
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

  <!-- Running text: white space folded to single spaces, backslashes doubled for the markup. -->
  <xsl:template match="text()">
    <xsl:variable name="folded" select="normalize-space(.)" />
    <xsl:if test="$folded != '' and starts-with(translate(., '&#9;&#10;&#13;', '   '), ' ') and preceding-sibling::node()"><xsl:text> </xsl:text></xsl:if>
    <xsl:call-template name="escape">
      <xsl:with-param name="text" select="$folded" />
    </xsl:call-template>
    <xsl:if test="$folded != '' and substring(translate(., '&#9;&#10;&#13;', '   '), string-length(.)) = ' ' and following-sibling::node()"><xsl:text> </xsl:text></xsl:if>
  </xsl:template>

  <!-- <see cref="T:A.B"/> and <seealso/> show the name without its kind prefix; <paramref/> and
       <typeparamref/> the (localized) parameter name; <para> starts a new line. -->
  <xsl:template match="see | seealso">
    <xsl:choose>
      <xsl:when test="normalize-space(.) != ''">
        <xsl:apply-templates />
      </xsl:when>
      <xsl:when test="contains(@cref, ':')">
        <xsl:call-template name="escape">
          <xsl:with-param name="text" select="substring-after(@cref, ':')" />
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:call-template name="escape">
          <xsl:with-param name="text" select="concat(@cref, @langword)" />
        </xsl:call-template>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="paramref">
    <xsl:call-template name="escape">
      <xsl:with-param name="text" select="ext:GetLocalizedParameterName(string(@name))" />
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="typeparamref">
    <xsl:call-template name="escape">
      <xsl:with-param name="text" select="@name" />
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="para">
    <xsl:if test="preceding-sibling::node()">\nl\</xsl:if>
    <xsl:apply-templates />
  </xsl:template>

  <xsl:template name="escape">
    <xsl:param name="text" />
    <xsl:choose>
      <xsl:when test="contains($text, '\')">
        <xsl:value-of select="substring-before($text, '\')" />
        <xsl:text>\\</xsl:text>
        <xsl:call-template name="escape">
          <xsl:with-param name="text" select="substring-after($text, '\')" />
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$text" />
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

</xsl:stylesheet>
