using System.Collections.Generic;

namespace MELMEREN.SourceCode.XmlDoc
{
  #region XmlReferable
  /// <summary>
  /// Base for documentation items that can be referenced; the cref ID is fixed at construction and
  /// has no setter.
  /// </summary>
  internal abstract class XmlReferable: IXmlReferable
  {
    #region Fields
    protected IXmlCref _crefID;
    #endregion
    //-----------------
    #region Properties
          /// <summary>
      /// Gets the cref ID.
      /// </summary>
      /// <value>The cref ID.</value>
      public IXmlCref CrefID
      {
        get
        {
          return _crefID;
        }
      }
    #endregion
    //-----------------
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="XmlReferable"/> class.
    /// </summary>
    /// <param name="crefID">The cref ID.</param>
    public XmlReferable(IXmlCref crefID)
    {
      _crefID = crefID;
    }
    #endregion
    //-----------------
  }
  #endregion

	#region XmlDocInfo
	internal class XmlDocInfo: XmlReferable, IXmlDocInfo
	{
		protected IXmlValue _summary;
		protected IXmlValue _value;
		protected IXmlValue _returns;
		protected IXmlParameterInfo[] _parameters;

		#region Properties
		/// <summary>
		/// Значимая информация содержащаяся в документации. Интерпритируется как 
		/// опиание объекта.
		/// </summary>
		/// <value>The summary.</value>
		public IXmlValue Summary
		{
			get { return _summary; }
			set { _summary = value; }
		}

		/// <summary>
		/// Значимая информация содержащаяся в документации. Кратко или полно 
		/// описывает объект.
		/// </summary>
		/// <value>The value.</value>
		public IXmlValue Value
		{
			get { return _value; }
			set { _value = value; }
		}

		/// <summary>
		/// Значимая информация содержащаяся в документации. Описывает возвращаемое 
		/// значение функции.
		/// </summary>
		/// <value>The returns.</value>
		public IXmlValue Returns
		{
			get { return _returns; }
			set { _returns = value; }
		}

		/// <summary>
		/// Описание параметров функции.
		/// </summary>
		/// <value>The parameters.</value>
		public IXmlParameterInfo[] Parameters
		{
			get { return _parameters; }
			set { _parameters = value; }
		}
		#endregion
		//-----------------
		/// <summary>
		/// Initializes a new instance of the <see cref="XmlDocInfo"/> class.
		/// </summary>
		/// <param name="crefID">The cref ID.</param>
		public XmlDocInfo(IXmlCref crefID):base(crefID)
		{
		  // Every value starts as an empty XmlValue rather than null, so readers can use them
		  // without null checks.
		  _summary = new XmlValue(string.Empty);
		  _value = new XmlValue(string.Empty);
		  _returns = new XmlValue(string.Empty);
      // Empty array instead of null; the property setter does not keep this rule, so assigning
      // null makes Parameters null.
      _parameters = new IXmlParameterInfo[0];
		}
		//-----------------
		#region Implementation of IXmlDocInfo
    System.Collections.IEnumerable IXmlDocInfo.Parameters
    {
      // Exposes the typed array as a non-generic IEnumerable for the interface; it is the same
      // array, not a copy.
      get { return this.Parameters; }
    }
		#endregion
	}
	#endregion
	//-----------------------	
	#region XmlDocFullInfo
	internal class XmlDocFullInfo: XmlDocInfo, IXmlDocFullInfo
	{
		protected IXmlValue _remarks;
		protected IXmlValue _example;
		protected IXmlPermissionInfo[] _permissions;
		protected IXmlExceptionInfo[] _exceptions;
		protected IXmlSeeAlso[] _seeAlsoes;
			
    #region Properties
		/// <summary>
		/// Детали.
		/// </summary>
		/// <value>The remarks.</value>
		public IXmlValue Remarks
		{
			get { return _remarks; }
			set { _remarks = value; }
		}

		/// <summary>
		/// Описывает пример иллюстрирующий работу объекта. 
		/// </summary>
		/// <value>The example.</value>
		public IXmlValue Example
		{
			get { return _example; }
			set { _example = value; }
		}

		/// <summary>
		/// Информация о разрешениях по доступу к объекту.
		/// </summary>
		/// <value>The permissions.</value>
		public IXmlPermissionInfo[] Permissions
		{
			get { return _permissions; }
			set { _permissions = value; }
		}

		/// <summary>
		/// Информация об исключениях которые могут быть вызваны объектом.
		/// </summary>
		/// <value>The exceptions.</value>
		public IXmlExceptionInfo[] Exceptions
		{
			get { return _exceptions; }
			set { _exceptions = value; }
		}

		/// <summary>
		/// Раздел, озаглавленный «См. также» (See also). 
		/// </summary>
		/// <value>The see alsoes.</value>
		public IXmlSeeAlso[] SeeAlsoes
		{
			get { return _seeAlsoes; }
			set { _seeAlsoes = value; }
		}
		#endregion
		//-----------------
		/// <summary>
		/// Initializes a new instance of the <see cref="XmlDocFullInfo"/> class.
		/// </summary>
		/// <param name="crefID">The cref ID.</param>
		public XmlDocFullInfo(IXmlCref crefID) : base(crefID)
    {
      // As in the base constructor, values start empty and arrays start with zero length so a
      // fresh instance has no null members.
      _remarks = new XmlValue(string.Empty);
		  _example = new XmlValue(string.Empty);
      _seeAlsoes = new IXmlSeeAlso[0];
      _exceptions = new IXmlExceptionInfo[0];
      _permissions = new IXmlPermissionInfo[0];
    }
		//-----------------
		#region Implementation of IXmlDocFullInfo
    System.Collections.IEnumerable IXmlDocFullInfo.Permissions
    {
      // These explicit implementations return the typed arrays themselves, so a null set through a
      // property reaches interface callers as null.
      get { return this.Permissions; }
    }

    System.Collections.IEnumerable IXmlDocFullInfo.Exceptions
    {
      get { return this.Exceptions; }
    }

    System.Collections.IEnumerable IXmlDocFullInfo.SeeAlsoes
    {
      get { return this.SeeAlsoes; }
    }
		#endregion
		//-----------------
	}
	#endregion
	//-----------------------

}
