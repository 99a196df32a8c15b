namespace MELMEREN.SourceCode.XmlDoc
{
	/// <summary>
	/// A see-also reference in XML documentation.
	/// </summary>
	internal class XmlSeeAlso : XmlReferable
	{
		/// <summary>
		/// The label of this item.
		/// </summary>
		protected IXmlValue _label;

		/// <summary>
		/// The label of this item.
		/// </summary>
		public IXmlValue Label
		{
			get {
				return _label;
			}
		}

		/// <summary>
		/// Initializes an instance of XmlSeeAlso.
		/// </summary>
		public XmlSeeAlso(IXmlCref crefID) : this(crefID, new XmlValue(string.Empty))
		{
		}

		/// <summary>
		/// Initializes an instance of XmlSeeAlso.
		/// </summary>
		public XmlSeeAlso(IXmlCref crefID, IXmlValue label) : base (crefID)
		{
			// The label can be null; the one-argument constructor uses an empty value instead.
			this._label= label;
		}
	}
}
