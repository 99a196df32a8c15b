/*
 * Pairs a cref reference, held by the XmlReferable base, with a description value; when none is
 * given, the one-argument constructor creates a default XmlValue.
 */
namespace MELMEREN.SourceCode.XmlDoc
{
  internal class XmlPermissionInfo : XmlReferable
  {
    protected IXmlValue _description;

    public IXmlValue Description
    {
      get { return _description; }
    }

    public XmlPermissionInfo( IXmlCref crefID )
      : this( crefID , new XmlValue( string.Empty ) )
    {
    }

    public XmlPermissionInfo( IXmlCref crefID , IXmlValue description )
      : base( crefID )
    {
      this._description = description;
    }
  }
}
