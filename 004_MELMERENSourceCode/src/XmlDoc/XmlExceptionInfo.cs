namespace MELMEREN.SourceCode.XmlDoc
{
	/// <summary>
	/// An exception entry in XML documentation.
	/// </summary>
	internal class XmlExceptionInfo : XmlReferable
	{
		/// <summary>
		/// The description of this exception info.
		/// </summary>
		protected IXmlValue _description;

		/// <summary>
		/// Gets the description of this exception info.
		/// </summary>
		public IXmlValue Description
		{
			get {
				return _description;
			}
		}
		
		/// <summary>
		/// Inits an instance of XmlExceptionInfo.
		/// </summary>
		public XmlExceptionInfo(IXmlCref crefID) : this(crefID, new XmlValue(string.Empty))
		{
		}

		/// <summary>
		/// Inits an instance of XmlExceptionInfo.
		/// </summary>
		public XmlExceptionInfo(IXmlCref crefID, IXmlValue description) : base (crefID)
		{
			// The description can be null; the one-argument constructor uses an empty value
			// instead.
			this._description= description;
		}
	}
}
