/*
 * Builds a filtered, read-only text snapshot of a text code, and defines the tree types for
 * namespaces and their members. TextCodeReader holds reader locks while it passes each line of the
 * text code's document through one TextFilter. That filter splits lines into code, block comments,
 * line comments and documentation comments, and keeps only the kinds its mode selects.
 * LanguageEntity keeps each node's attributes and parent link, updating the parent and raising
 * ParentChanged as children are linked and unlinked. NamespaceMember adds a lock and a
 * code-completion location manager that joins its owner's manager when linked, and Namespace
 * answers code-completion queries from its members, its imports and any parsed direct text
 * content.
 */
using System;
using System.Xml;

namespace MELMEREN.SourceCode.UserData {
	#region TextCodeReader
	/// <summary>
	/// Allows read access to a text code at different modes.
	/// </summary>
	public class TextCodeReader : System.IO.TextReader {
		#region constructor

		/// <summary>
		/// Creates a new instance of the TextCodeReader class.
		/// </summary>
		/// <param name="textCode">
		/// The text code to read from.
		/// </param>
		/// <param name="mode">
		/// The reader mode.
		/// </param>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="textCode"/> is null.
		/// </exception>
		public TextCodeReader(TextCode textCode, SourceCodeReaderMode mode) {
			// The null check runs before any filter is chosen or any handler is attached, so a
			// missing text code leaves nothing subscribed.
			if (textCode == null)
				throw new System.ArgumentNullException();

			// One filter instance reads every line in order, because a block comment left open at
			// the end of one line is continued on the next.
			switch (mode) {
				case SourceCodeReaderMode.ReadAll :
					filter = new AllTextFilter();
					break;
				case SourceCodeReaderMode.ReadOnlyComment :
					filter = new CommentFilter();
					break;
				case SourceCodeReaderMode.ReadOnlyDescription :
					filter = new DescriptionFilter();
					break;
				case SourceCodeReaderMode.ReadOnlyCode :
					filter = new CodeFilter();
					break;
				case SourceCodeReaderMode.ReadDescriptionWithContent:
					filter = new DescriptionWithContentFilter();
					break;
			}
			this.textCode = textCode;
			// From here until Close, every Changed event raised by the text code reaches
			// TextCode_Changed.
			this.textCode.Changed += new ChangeEventHandler(TextCode_Changed);
			this.mode = mode;

			// The whole filtered text is built once, here; later reads only walk this snapshot and
			// never go back to the document.
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();
			MELMEREN.TextDocument.Document doc = this.textCode.Document;
			// Reader locks are taken on the document, then its text, then the line collection, and
			// all of them are held until the last line is filtered, so the count and the contents
			// cannot shift during the loop.
			using(doc.SyncLock.AcquireReader())
			using(doc.Text.SyncLock.AcquireReader()) {
				MELMEREN.TextDocument.ITextLineCollection lines = doc.Text.Lines;
				using(lines.SyncLock.AcquireReader()) {
					int i, c;
					for (i = 0, c = lines.Count; i < c; ++i) {
						// The second argument is true only for the last line, which lets a filter
						// close whatever it still has open; for three lines the values are false,
						// false, true.
						string text = filter.ReadLine(lines[i].Contents, i+1 == c);
						// A line for which the filter returns null adds nothing to the buffer.
						if (text != null)
							buffer.Append(text);
					}
				}
			}

			reader = new System.IO.StringReader(buffer.ToString());
		}

		#endregion

		/// <summary>
		/// Every reading member forwards to the StringReader over the snapshot, so it sees the
		/// filtered text rather than the live document.
		/// </summary>
		public override string ReadToEnd() {
			return reader.ReadToEnd();
		}

		public override string ReadLine() {
			return reader.ReadLine();
		}

		public override int Read() {
			return reader.Read();
		}

		public override int Read(char[] buffer, int index, int count) {
			return reader.Read(buffer, index, count);
		}

		public override int Peek() {
			return reader.Peek();
		}

		/// <summary>
		/// Close must be called to detach the Changed handler. Removing a new delegate instance
		/// works because delegates with the same target and method compare equal.
		/// </summary>
		public override void Close() {
			this.textCode.Changed -= new ChangeEventHandler(TextCode_Changed);
			reader.Close();
		}

		#region private value

		/// <summary>
		/// Until the reader is closed, any change to the text code throws InvalidOperationException here, as
		/// the buffered text would no longer match it.
		/// </summary>
		private void TextCode_Changed(object sender, ChangeEventArgs e) {
			throw new System.InvalidOperationException();
		}
		private SourceCodeReaderMode mode;
		private TextCode textCode;
		private TextFilter filter;

		#endregion

		public override int ReadBlock(char[] buffer, int index, int count) {
			return this.reader.ReadBlock(buffer, index, count);
		}

		#region internal class TextFilter
		private abstract class TextFilter {
			/// <summary>
			/// Called once, on the last line, after its pieces are flushed and before its closing
			/// newline is appended; it does nothing here.
			/// </summary>
			public virtual void FlushReaderEnd() {}

			#region protected properties

			protected bool IsComment { get { return this.isComment; } }
			protected System.Text.StringBuilder Builder { get { return this.builder; } }

			#endregion
			#region constructor

			protected TextFilter() {
				this.builder = new System.Text.StringBuilder();
			}

			#endregion
			#region private properties

			private void ClearBuffer() {
				this.builder.Length = 0;
			}

			/// <summary>
			/// Each line's result ends with FlushEnd's newline, so a line with nothing kept still
			/// gives one line break.
			/// </summary>
			private string GetBuffer() {
				this.FlushEnd();
				return this.builder.ToString();
			}

			protected virtual void FlushEnd() {
				this.builder.Append(System.Environment.NewLine);
			}

			/// <summary>
			/// Line comments go through FlushComment by default, so a filter that keeps block
			/// comments also keeps // comments unless it overrides this.
			/// </summary>
			protected virtual void FlushLineComment(string text) {
				this.FlushComment(text);
			}

			protected virtual void FlushCode(string text) {
			}

			protected virtual void FlushComment(string text) {
			}

			protected virtual void FlushDescription(string text) {
			}

			private string Substring(int start) {
				return source.Substring(start);
			}

			/// <summary>
			/// A length of zero or less gives an empty string instead of calling Substring, which
			/// covers pieces that end where they start.
			/// </summary>
			private string Substring(int start, int length) {
				if (length > 0)
					return source.Substring(start, length);
				return string.Empty;
			}

			/// <summary>
			/// Each marker position is searched lazily from the current iter and then cached. -2
			/// means not yet searched; IndexOf's -1 for not found is cached as well, so a missing
			/// marker is not searched again until the cache is reset.
			/// </summary>
			private int CmntStart {
				get {
					if (cmntStart == -2)
						cmntStart = source.IndexOf("/*", iter);
					return cmntStart;
				}
			}

			private int DescStart {
				get {
					if (descStart == -2)
						descStart = source.IndexOf("/**", iter);
					return descStart;
				}
			}

			private int CmntEnd {
				get{
					if (cmntEnd == -2)
						cmntEnd = source.IndexOf("*/", iter);
					return cmntEnd;
				}
			}

			private int CmntLine {
				get{
					if (cmntLine == -2)
						cmntLine = source.IndexOf("//", iter);
					return cmntLine;
				}
			}

			private int Descrip {
				get{
					if (descrip == -2)
						descrip = source.IndexOf("///", iter);
					return descrip;
				}
			}

			#endregion

			#region public method

			public virtual string ReadLine(string line, bool finalEnd) {
				this.ClearBuffer();

				// The position caches index into the previous line's text, so they are reset for
				// each line; the comment state is not reset.
				cmntStart = descStart = cmntEnd = cmntLine = descrip = -2;
				this.source = line;

				// start marks where the current comment's text begins and lstCdInx where the
				// pending code begins. Both begin at column 0, so a comment carried over from the
				// previous line is read from the start of the line.
				int start = 0;
				int lstCdInx = 0;
				int length = line.Length;
				this.iter = 0;
				while (iter < length) {
					if (isComment && iter == this.CmntEnd) {	//处理注释尾
						if (this.commentType == CommentType.Comment)
							this.FlushComment(this.Substring(start, iter - start));
						else
							this.FlushDescription(this.Substring(start, iter - start));

						isComment = false;
						++iter;
						lstCdInx = iter+1;

						// Positions cached before the comment closed may lie inside it, so all of
						// them are dropped and searched again from the new iter.
						cmntStart = descStart = cmntEnd = descrip = cmntLine = -2;
					}else if (!isComment) {		//处理注释头
						if (iter == this.DescStart || iter == this.CmntStart) {
							// Code between the last code start and the opener is flushed first, so
							// pieces reach the builder in line order.
							if (iter > 0)
								this.FlushCode(this.Substring(lstCdInx, iter - lstCdInx));
							if (iter == this.DescStart && !(iter + 3 < source.Length && source[iter + 3] == '/')) {
								commentType = CommentType.Description;
								++iter;
							}else {
								commentType = CommentType.Comment;
							}
							start = iter + 2;
							isComment = true;
							// Only the block-marker caches are cleared; the cached "//" and "///"
							// positions stay and go unused while inside the comment.
							cmntEnd = descStart = cmntStart = -2;
							++iter;
						}else if (iter == this.Descrip) {		//处理文档结尾
							this.FlushCode(this.Substring(lstCdInx, iter - lstCdInx));
							this.FlushDescription(this.Substring(iter + 3));
							if(finalEnd)
								this.FlushReaderEnd();
							return this.GetBuffer();
						}else if (iter == this.CmntLine) {		//处理行尾注释
							this.FlushCode(this.Substring(lstCdInx, iter - lstCdInx));
							this.FlushLineComment(this.Substring(iter + 2));
							if(finalEnd)
								this.FlushReaderEnd();
							return this.GetBuffer();
						}
					}
					++iter;
				}

				// Reaching the end of the line inside a comment flushes the partial comment text
				// and leaves isComment set for the next line.
				if (this.IsComment) {
					if (this.commentType == CommentType.Comment)
						this.FlushComment(this.Substring(start));
					else
						this.FlushDescription(this.Substring(start));
				}else {
					this.FlushCode(this.Substring(lstCdInx));
				}

				// On each of the three return paths, FlushReaderEnd runs before GetBuffer adds the
				// line's newline.
				if(finalEnd)
					this.FlushReaderEnd();
					
				return GetBuffer();
			}
			#endregion

			#region private items
			/// <summary>
			///注释类型 
			/// </summary>
			private enum CommentType {
				/// <summary>
				///普通注释 
				/// </summary>
				Comment,
				/// <summary>
				///文档注释 
				/// </summary>
				Description
			}

			private bool isComment;
			private System.Text.StringBuilder builder;
			private string source;
			/// <summary>
			/// The position properties search from this index, so their cached values depend on
			/// where the scan was when each one was first read.
			/// </summary>
			private int iter;
			///<summary>
			///注释类型 
			///</summary>
			private CommentType commentType;

			//以下值用于缓存
			private int cmntStart = -2, descStart = -2;
			private int cmntEnd = -2, cmntLine = -2;
			private int descrip = -2;

			#endregion
		}
		#endregion
		#region internal class CommentFilter
		private sealed class CommentFilter : TextFilter {
			protected override void FlushComment(string text) {
				this.Builder.Append(text);
			}
		}
		#endregion
		#region internal class DescriptionWithContentFilter

		/// <summary>
		/// Keeps documentation text as it is and wraps other non-blank pieces in &lt;code&gt;
		/// elements, putting comment markers back. Example "int x; /// foo" gives "&lt;code&gt;int
		/// x; ", then "&lt;/code&gt;" and a newline, then " foo", then the line's newline.
		/// </summary>
		private sealed class DescriptionWithContentFilter : TextFilter {
			/// <summary>
			/// True while a &lt;code&gt; element is open. The flag persists across lines, so
			/// consecutive code lines share one element.
			/// </summary>
			private bool xmlTagFlushed = false;
			private void FlushXmlText(string text) {
				// Whitespace-only pieces are dropped and open no element, so gaps between
				// description lines produce no empty <code></code>.
				if (text.Trim().Length == 0)
					return;

				FlushTagStart();
				Builder.Append(text);
			}

			protected override void FlushLineComment(string text) {
				FlushXmlText("//" + text);
			}

			protected override void FlushCode(string text) {
				FlushXmlText(text);
			}

			protected override void FlushComment(string text) {
				FlushXmlText("/*" + text + "*/");
			}

			protected override void FlushDescription(string text) {
				// The open element is closed before description text, so documentation never ends
				// up inside <code>.
				FlushTagEnd();

				Builder.Append(text);
			}

			private void FlushTagStart() {
				if (!xmlTagFlushed) {
					xmlTagFlushed = true;
					Builder.Append("<code>");
				}
			}

			private void FlushTagEnd() {
				if (xmlTagFlushed) {
					xmlTagFlushed = false;
					Builder.Append("</code>" + System.Environment.NewLine);
				}
			}

			/// <summary>
			/// On the last line, any element still open is closed so the output does not end inside
			/// &lt;code&gt;.
			/// </summary>
			public override void FlushReaderEnd() {
				base.FlushReaderEnd();

				FlushTagEnd();
			}
		}

		#endregion
		#region internal class DescriptionFilter

		private sealed class DescriptionFilter : TextFilter {
			protected override void FlushDescription(string text) {
				this.Builder.Append(text);
			}
		}

		#endregion
		#region internal class CodeFilter

		private sealed class CodeFilter : TextFilter {
			protected override void FlushCode(string text) {
				this.Builder.Append(text);
			}
		}

		#endregion
		#region internal class AllTextFilter

		private sealed class AllTextFilter : TextFilter {
			/// <summary>
			/// Skips parsing entirely and never touches the comment state; each line is copied with
			/// a newline appended.
			/// </summary>
			public override string ReadLine(string line, bool finalEnd) {
				return line + System.Environment.NewLine;
			}
		}

		#endregion
		#region property methods

		/// <summary>
		/// Gets the reader mode.
		/// </summary>
		public SourceCodeReaderMode Mode{
			get {return this.mode;}
		}

		/// <summary>
		/// Gets the text code to read from.
		/// </summary>
		public TextCode TextCode{
			get {return this.textCode;}
		}

		#endregion

		#region private value
		/// <summary>
		/// The only source for the read members; it is assigned at the end of the constructor.
		/// </summary>
		private System.IO.StringReader reader;
		#endregion
	}
	#endregion

	#region LanguageEntity
	/// <summary>
	/// Represents a single entity within a language document.
	/// </summary>
	[Serializable]
	[XMLCollection(50, "attributes", "Attribute", typeof(Attribute))]
	public abstract class LanguageEntity : DataObject, ICodeObject, IHasAttributes, IChangeNotifier, IHasReadOnly, IHasMemorizer  {
		#region internal members

		/// <summary>
		/// The attributes.
		/// </summary>
		internal AttributeCollection attributes;
		#endregion

		#region protected members

		/// <summary>
		/// The parent of the node, or null to indicate no parent.
		/// </summary>
		protected internal LanguageEntity parent;

		#endregion

		#region constructors

		///<summary>
		///Initialize a new instance of class LanguageEntity. 
		///</summary>
		protected LanguageEntity(XmlLoaderInfo info): base(info) {
			// Both constructors create an attribute collection owned by this entity, so Attributes
			// is set on every constructed instance.
			this.attributes = new AttributeCollection(this);
		}

		/// <summary>
		/// Initializes a new instance of the LanguageEntity class.
		/// </summary>
		///<param name="owner">
		///该对象的所有者 
		///</param>
		public LanguageEntity(DataObject owner) : base(owner) {
			this.attributes = new AttributeCollection(this);
		}

		#endregion

		#region overriden methods

		/// <summary>
		/// Appends copies of codeObject's attributes to this entity's collection. Overrides call
		/// this first and then copy their own parts.
		/// </summary>
		protected virtual void OnCreateDeepClone(ICodeObject codeObject) {
			if(codeObject == null)
				throw new ArgumentNullException("codeObject");

			// A source without an attribute collection contributes nothing.
			if(codeObject.Attributes != null)
				for(int i = 0; i < codeObject.Attributes.Count; i ++)
					this.Attributes.Add(Attribute.CreateDeepClone(codeObject.Attributes[i]));
		}
		#endregion

		#region properties

		/// <summary>
		/// Gets the parent of the language entity.
		/// </summary>
		ICodeObject ICodeObject.Parent { get { return this.parent; } }

		/// <summary>
		/// Gets the parent of the language entity.
		/// </summary>
		public LanguageEntity Parent { get { return this.parent; } }

		/// <summary>
		/// Gets a value indicating whether the language entity contains any attributes.
		/// </summary>
		public bool HasAttributes { get { return this.attributes.Count > 0; } }

		IAttributeCollection IHasAttributes.Attributes { get { return this.Attributes; } }

		/// <summary>
		/// Gets the attribute collection.
		/// </summary>
		public AttributeCollection Attributes { get { return this.attributes; } }

		#endregion

		#region events

		/// <summary>
		/// Occurs when the language entity's parent is changed.
		/// </summary>
		public event ChangeEventHandler ParentChanged;

		#endregion

		#region event triggers

		/// <summary>
		/// Invoked when the language entity's parent is changed.
		/// </summary>
		/// <param name="e">
		/// A ChangeEventArgs that contains the event data.
		/// </param>
		protected internal virtual void OnParentChanged(ChangeEventArgs e) {
			// Listeners on this entity hear first, and the event then goes to the current parent's
			// OnChanged. After an unlink, parent is already null, so no parent is told.
			if(ParentChanged != null)
				ParentChanged(this, e);

			if(parent != null)
				parent.OnChanged(e);
		}

		#endregion

		#region protected implements

		/// <summary>
		/// Informs this node that a child node has been added.
		/// </summary>
		/// <param name="value">The value of the child.</param>
		protected internal override void LinkChildObject(DataObject value) {
			// The base link runs first; then the child's parent is set to this entity.
			base.LinkChildObject(value);
			LinkParentObject(value);
		}
		/// <summary>
		/// Internal linking procedure for child nodes and parenting.
		/// </summary>
		/// <param name="value">The node to link parent.</param>
		protected virtual void LinkParentObject(DataObject value) {
			LanguageEntity le = value as LanguageEntity;
			// Linking a child that already has this parent changes nothing and raises no event.
			if (le != null && le.parent != this) {
				le.parent = this;
				le.OnParentChanged(new ChangeEventArgs(value));
			}
		}

		/// <summary>
		/// Internal unlinking procedure for child nodes.
		/// </summary>
		/// <param name="value">The node to unlink.</param>
		protected virtual void UnlinkParentObject(DataObject value) {
			LanguageEntity le = value as LanguageEntity;
			// Only a child that actually has a parent is cleared and notified.
			if (le != null && le.parent != null) {
				le.parent = null;
				le.OnParentChanged(new ChangeEventArgs(value));
			}
		}

		/// <summary>
		/// Informs this node that a child node has been removed.
		/// </summary>
		/// <param name="value">The value of the child.</param>
		protected override void UnlinkChildObject(DataObject value) {
			// The parent link is cleared before the base unlink, the reverse of the order used
			// when linking.
			this.UnlinkParentObject(value);
			base.UnlinkChildObject(value);
		}

		#endregion

		#region protected override methods

		/// <summary>
		/// An entity moving to a new owner is first removed from its old parent, which clears
		/// parent and raises ParentChanged, and only then is linked.
		/// </summary>
		protected override void OnLinked(DataObject owner) {
			if (this.parent != null)
				this.parent.UnlinkChildObject(this);
			base.OnLinked(owner);
		}

		#endregion

		/// <summary>
		/// A collection of language entities.
		/// </summary>
		[Serializable]
		public abstract class LanguageEntityCollection : DataObject.DataObjectCollection {
			///<summary>
			///Initializes a new instance of the LanguageEntity.LanguageEntityCollection class. 
			///</summary>
			public LanguageEntityCollection(LanguageEntity owner) : base(owner) {
			}

			/// <summary>
			/// Anything that is not a LanguageEntity is rejected with ArgumentOutOfRangeException
			/// before the base validation runs.
			/// </summary>
			protected override void OnValidate(object value) { 
				if (!(value is LanguageEntity))
					throw new ArgumentOutOfRangeException("value", "LanguageEntity expected.");
				base.OnValidate (value);
			}
		}
	}
	#endregion

	#region NamespaceMember
	/// <summary>
	/// Represents a member of a namespace.
	/// </summary>
	[Serializable]
	public abstract class NamespaceMember : LanguageEntity, INamespaceMember {
		#region static methods

		///<summary>
		///创建当前对象的副本对象 
		///</summary>
		public static NamespaceMember CreateDeepClone(INamespaceMember member) {
			NamespaceMember result = null;
			// The first matching kind decides; a member of none of them gives null.
			if(member is IClass)
				result = Class.CreateDeepClone((IClass)member);
			else if(member is INestedNamespace)
				result = NestedNamespace.CreateDeepClone((INestedNamespace)member);
			else if(member is IDelegate)
				result = Delegate.CreateDeepClone((IDelegate)member);
			else if(member is IEnumeration)
				result = Enumeration.CreateDeepClone((IEnumeration)member);
			else if(member is DirectNamespaceContent)
				result = DirectNamespaceContent.CreateDeepClone((DirectNamespaceContent)member);

			return result;
		}

		#endregion

		#region private fields

		/// <summary>
		/// One lock per member; the XML-loading constructor exposes it to children through
		/// PrivateXmlLoaderSuperiorValues.
		/// </summary>
		private readonly MELMEREN.Threading.IReaderWriterLock	syncLock = new MELMEREN.Threading.ReaderWriterLock();
		#endregion

		#region overriden methods

		protected override void BeforeConstructionInitialization() {
			base.BeforeConstructionInitialization();

			// Created through the overridable factory so a subclass can supply a different
			// manager, and OnLinked finds one ready.
			this.ccLocationManager = this.CreateLocationManagerInstance();
		}
		#endregion

		#region properties

		/// <summary>
		/// Gets the synchronized lock.
		/// </summary>
		public MELMEREN.Threading.IReaderWriterLock SyncLock { get { return this.syncLock; } }
		#endregion

		#region virtual methods

		internal virtual CodeCompletionLocationManager CreateLocationManagerInstance() {
			// The default manager; subclasses override the method to return another kind.
			return new CodeCompletionChildLocationManager();
		}
		#endregion

		#region protected implements

		///<summary>
		///该类所对应的对象连接到树结构中去时被调用 
		///</summary>
		protected override void OnLinked(DataObject owner) {
			base.OnLinked(owner);

			// A RootNamespace never joins a parent location manager. Every other member adds its
			// manager to its owner's, so the owner must implement
			// IHasCodeCompletionLocationManager.
			if (!(this is RootNamespace)) {
				IHasCodeCompletionLocationManager info
					= owner as IHasCodeCompletionLocationManager;

				this.ccLocationManager.AddTo(info.LocationManager);
			}
		}
		
		///<summary>
		///该类所对应的对象离开树结构树时被调用 
		///</summary>
		protected override void OnUnlinked(DataObject owner) {
			base.OnUnlinked(owner);

			// Release mirrors the AddTo in OnLinked, with the same RootNamespace exception.
			if (!(this is RootNamespace))
				this.ccLocationManager.Release();
		}
		
		#endregion


		/// <summary>
		/// Initializes a new instance of the NamespaceMember class.
		/// </summary>
		protected NamespaceMember(XmlLoaderInfo info) : base(info) {
			// Children loaded from XML under this member get a value chain in which "SyncLock" is
			// this member's lock; any other name falls through to the values the loader already
			// had.
			info.ChildrenValues = new PrivateXmlLoaderSuperiorValues(info.SuperiorValues, this.syncLock);
		}

		/// <summary>
		/// Initializes a new instance of the NamespaceMember class.
		/// </summary>
		public NamespaceMember(DataObject owner) : base(owner) {
		}

		#region private class XmlLoaderSuperiorValues

		private class PrivateXmlLoaderSuperiorValues : XmlLoaderSuperiorValues {
			public PrivateXmlLoaderSuperiorValues(IXmlLoaderSuperiorValues superiorValues, MELMEREN.Threading.IReaderWriterLock syncLock) : base(superiorValues) {
				if(syncLock == null)
					throw new ArgumentNullException("syncLock");

				this.syncLock = syncLock;
			}

			/// <summary>
			/// Only "SyncLock" is answered here; any other name goes to the base, which asks the
			/// parent chain.
			/// </summary>
			protected override object GetValue(string valueName) {
				switch(valueName) {
					case "SyncLock": return this.syncLock;
				}
				return base.GetValue (valueName);
			}

			private readonly MELMEREN.Threading.IReaderWriterLock	syncLock;
		}
		#endregion
		#region internal members

		/// <summary>
		/// Gets the location manager object.
		/// </summary>
		internal CodeCompletionLocationManager LocationManager { get { return this.ccLocationManager; } }
		#endregion

		#region private fields

		private CodeCompletionLocationManager ccLocationManager;

		#endregion
	}
	#endregion

	#region XmlLoaderSuperiorValues

	/// <summary>
	/// Represents a container of information for the current xml loader superior.
	/// </summary>
	public class XmlLoaderSuperiorValues : IXmlLoaderSuperiorValues {
		///<summary>
		///初始化一个 XmlLoaderSuperiorValues 的新实例。 
		///</summary>
		public XmlLoaderSuperiorValues() : this(null)  {
		}

		///<summary>
		///初始化一个 XmlLoaderSuperiorValues 的新实例。 
		///</summary>
		public XmlLoaderSuperiorValues(IXmlLoaderSuperiorValues parentValues) {
			// A null parentValues ends the lookup chain.
			this.parentValues = parentValues;
		}

		#region IXmlLoaderSuperiorValues 成员
		/// <summary>
		/// 获取指定名称的属性的值
		/// </summary>
		public object this[string valueName] {
			get {
				// A null name throws ArgumentNullException here, so GetValue never receives null.
				if(valueName == null)
					throw new ArgumentNullException("valueName");

				return GetValue (valueName);
			}
		}
		#endregion
		#region protected methods

		protected virtual object GetValue(string valueName) {
			// With no parent the lookup gives null, so a name unknown along the whole chain yields
			// null rather than an error.
			return this.parentValues == null ? null : this.parentValues[valueName];
		}

		#endregion
		#region constants

		/// <summary>
		///用于没有任何属性的 XmlLoaderSuperiorValues 
		///</summary>
		public static readonly XmlLoaderSuperiorValues Null = new XmlLoaderSuperiorValues();
		#endregion
		#region private fields

		private readonly IXmlLoaderSuperiorValues parentValues;
		#endregion
	}
	#endregion

	#region Namespace

	/// <summary>
	/// Represents a namespace.
	/// </summary>
	[XMLCollection(300, "imports", "Import", typeof(ImportedNamespace))]
	[XMLCollection(100, "members", ExtensionIdentifier = "NamespaceMembers")]
	public abstract class Namespace : NamespaceMember, INamespace, MELMEREN.CodeCompletion.ICodeCompletionContainer, IHasCodeCompletionLocationManager, MELMEREN.CodeCompletion.ICodeCompletionObject {
		#region internal fields

		/// <summary>
		/// The imported namespaces.
		/// </summary>
		internal ImportedNamespaceCollection imports;

		/// <summary>
		/// The namespace members.
		/// </summary>
		[XMLNameOverride(typeof(NestedNamespace), "Namespace")]
		[XMLNameOverride(typeof(Enumeration), "Enumeration")]
		[XMLNameOverride(typeof(Class), "Class")]
		[XMLNameOverride(typeof(Delegate), "Delegate")]
		[XMLNameOverride(typeof(DirectNamespaceContent), "DirectNamespaceContent")]
		internal NamespaceMemberCollection members;
		#endregion
		#region private fields

		readonly MELMEREN.Threading.IReaderWriterLock	syncLock = new MELMEREN.Threading.ReaderWriterLock();
		#endregion

		#region constructors

		///<summary>
		///初始化一个 Namespace 的实例 
		///</summary>
		protected Namespace(XmlLoaderInfo info) : base(info) {
			// Both constructors create the member and import collections, owned by this namespace.
			this.InitializeCollections();
		}

		///<summary>
		///初始化一个 Namespace 的实例 
		///</summary>
		public Namespace(DataObject owner) : base(owner) {
			this.InitializeCollections();
		}

		///<summary>
		///Initial collections.
		///</summary>
		private void InitializeCollections() {
			this.members = new NamespaceMemberCollection(this);
			this.imports = new ImportedNamespaceCollection(this);
		}

		#endregion

		#region overriden methods

		/// <summary>
		/// After the base copies attributes, each member and import of the source is deep-cloned
		/// and appended to this namespace.
		/// </summary>
		protected override void OnCreateDeepClone(ICodeObject codeObject) {
			base.OnCreateDeepClone(codeObject);
			INamespace clone = codeObject as INamespace;
			// A source that is not an INamespace throws ArgumentNullException here even when it is
			// not null.
			if(clone == null)
				throw new ArgumentNullException("codeObject");

			if(clone.Members != null)
				for(int i = 0; i < clone.Members.Count; i ++)
					this.members.Add(NamespaceMember.CreateDeepClone(clone.Members[i]));

			if(clone.Members != null)
				for(int i = 0; i < clone.Imports.Count; i ++)
					this.imports.Add(ImportedNamespace.CreateDeepClone(clone.Imports[i]));
		}
		#endregion

		INamespaceMemberCollection INamespace.Members { get { return this.members; } }
		IImportedNamespaceCollection INamespace.Imports { get { return this.imports; } }

		#region properties

		/// <summary>
		/// Gets a collection of namespace members.
		/// </summary>
		public NamespaceMemberCollection Members { get { return this.members; } }

		/// <summary>
		/// Gets a collection of imported namespaces.
		/// </summary>
		public ImportedNamespaceCollection Imports { get { return this.imports; } }
		#endregion
		#region code completion implement

		MELMEREN.CodeCompletion.ICompilationUnitSegmentRegion
			MELMEREN.CodeCompletion.ICodeCompletionObject.Location { get { return this.LocationManager; } }
		MELMEREN.CodeCompletion.ICodeCompletionObject
			MELMEREN.CodeCompletion.ICodeCompletionObject.Parent {
			get {
				// The parent is cast directly: a null parent gives null, and a parent that does
				// not implement ICodeCompletionObject throws InvalidCastException.
				ICodeObject parent = this.Parent;
				return (MELMEREN.CodeCompletion.ICodeCompletionObject)parent;
			}
		}
		MELMEREN.CodeCompletion.CodeCompletionClassification
			MELMEREN.CodeCompletion.IHasCodeCompletionClassification.Classification {
			get { return MELMEREN.CodeCompletion.CodeCompletionClassification.Namespace; }
		}
		/// <summary>
		/// A plain namespace reports an empty name; NestedNamespace reimplements this to return its
		/// own name.
		/// </summary>
		string
			MELMEREN.CodeCompletion.ICodeCompletionObject.Name { get { return ""; } }
		MELMEREN.CodeCompletion.ICodeCompletionParameters
			MELMEREN.CodeCompletion.ICodeCompletionObject.TypeParameters { get { return MELMEREN.CodeCompletion.AbstractCodeCompletionParameters.EmptyParameters; } }
		/// <summary>
		/// Members that do not apply to a namespace throw InvalidOperationException naming this
		/// object.
		/// </summary>
		MELMEREN.CodeCompletion.GeneralName
			MELMEREN.CodeCompletion.ICodeCompletionObject.ExplicitlyImplementedInterface { get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); } }
		MELMEREN.CodeCompletion.ICodeCompletionBaseTypes
			MELMEREN.CodeCompletion.ICodeCompletionObject.BaseTypes { get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); } }
		MELMEREN.CodeCompletion.ICodeCompletionContainer
			MELMEREN.CodeCompletion.ICodeCompletionObject.Container { get { return this; } }
		MELMEREN.CodeCompletion.GeneralName
			MELMEREN.CodeCompletion.ICodeCompletionObject.NamespaceOrTypeName { get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); } }
		MELMEREN.CodeCompletion.ITypeLiteral
			MELMEREN.CodeCompletion.ICodeCompletionObject.Type { get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); } }
		MELMEREN.CodeCompletion.ICodeCompletionParameters
			MELMEREN.CodeCompletion.ICodeCompletionObject.FormalParameters { get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); } }
		MELMEREN.CodeCompletion.ICodeCompletionConstraints
			MELMEREN.CodeCompletion.ICodeCompletionObject.Constraints { get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); } }
		MELMEREN.CodeCompletion.CodeCompletionAdditionals
			MELMEREN.CodeCompletion.ICodeCompletionObject.Additionals { get { return MELMEREN.CodeCompletion.CodeCompletionAdditionals.PartialMethod; } }
		MELMEREN.CodeCompletion.ICodeCompletionBoundary
			MELMEREN.CodeCompletion.ICodeCompletionObject.VisibleTo { get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); } }
		MELMEREN.CodeCompletion.ICodeCompletionAttributeSet
			MELMEREN.CodeCompletion.ICodeCompletionObject.Attributes { get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); } }
		MELMEREN.CodeCompletion.ICountedEnumerable<MELMEREN.CodeCompletion.ICodeCompletionReference>
			MELMEREN.CodeCompletion.ICodeCompletionObject.References { get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); } }
		System.Xml.XmlReader
			MELMEREN.CodeCompletion.ICodeCompletionObject.XmlDocumentation { get { return CodeCompletionUtilities.GetXmlDocumentation(this); } }
		object
			MELMEREN.CodeCompletion.ICodeCompletionObject.UnderlyingObject { get { return this; } }


		/// <summary>
		/// Lists only the imports classified as ImportedNamespace, leaving aliases out. Each
		/// DirectNamespaceContent that holds a TextCode then adds whatever its parsed code node
		/// lists, if that node exists.
		/// </summary>
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListUsingNamespaces(MELMEREN.CodeCompletion.ICodeCompletionResult result) {
			foreach(ImportedNamespace import in this.imports)
				if(((MELMEREN.CodeCompletion.ICodeCompletionObject)import).Classification == MELMEREN.CodeCompletion.CodeCompletionClassification.ImportedNamespace)
					result.Add(import);

			foreach(INamespaceMember member in members)
				if (member is DirectNamespaceContent) {
					DirectNamespaceContent i = (DirectNamespaceContent) member;
					if (i.DirectCodeValue.Value is TextCode) {
						TextCode tc = (TextCode) i.DirectCodeValue.Value;
						MELMEREN.CodeCompletion.ExtensionCodeNode extNode = tc.Updater.CodeNode;
						if(extNode != null)
							extNode.ListUsingNamespaces(result);
					}
				}
		}

		/// <summary>
		/// Aliases must match the filter exactly; a null filter lists every alias. Parsed direct
		/// content is asked with the same filter.
		/// </summary>
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListAliases(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
			foreach(ImportedNamespace import in this.imports)
				switch (((MELMEREN.CodeCompletion.ICodeCompletionObject)import).Classification) {
					case MELMEREN.CodeCompletion.CodeCompletionClassification.UsingAlias:
						if (nameFilter == null || nameFilter == ((MELMEREN.CodeCompletion.ICodeCompletionObject)import).Name)
							result.Add(import);
						break;
				}

			foreach(INamespaceMember member in members)
				if (member is DirectNamespaceContent) {
					DirectNamespaceContent i = (DirectNamespaceContent) member;
					if (i.DirectCodeValue.Value is TextCode) {
						TextCode tc = (TextCode) i.DirectCodeValue.Value;
						MELMEREN.CodeCompletion.ExtensionCodeNode extNode = tc.Updater.CodeNode;
						if(extNode != null)
							extNode.ListAliases(nameFilter, result);
					}
				}
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListTypeParameters(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
			//Namespace has no parameters
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListNamespaces(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
			this.CodeCompletionListNamespaces(nameFilter, result);
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListTypes(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		    this.CodeCompletionListTypes(nameFilter, result);
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListNontypeMembers(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
			//Namespace do not have any nontype child
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListVariables(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
			//Namespace do not have any variables child
		}


		/// <summary>
		/// Nested namespaces match on their exact name, and a null filter matches them all. Parsed
		/// direct content is searched with the same filter.
		/// </summary>
		protected virtual void CodeCompletionListNamespaces(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
			foreach(INamespaceMember member in members) {
				NestedNamespace ns = member as NestedNamespace;
				if (ns != null)
					if (nameFilter == null || nameFilter == ns.Name.Value)
						result.Add(ns);

				if (member is DirectNamespaceContent) {
					DirectNamespaceContent i = (DirectNamespaceContent) member;
					if (i.DirectCodeValue.Value is TextCode) {
						TextCode tc = (TextCode) i.DirectCodeValue.Value;
						MELMEREN.CodeCompletion.ExtensionCodeNode extNode = tc.Updater.CodeNode;
						if(extNode != null)
							extNode.ListNamespaces(nameFilter, result);
					}
				}
			}
		}

		/// <summary>
		/// Same pattern as for namespaces, applied to TypeDeclaration members.
		/// </summary>
		protected virtual void CodeCompletionListTypes(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
			foreach(INamespaceMember member in members) {
				TypeDeclaration type = member as TypeDeclaration;

				if (type != null)
					if (nameFilter == null || nameFilter == type.Name.Value)
						result.Add(type);

				if (member is DirectNamespaceContent) {
					DirectNamespaceContent i = (DirectNamespaceContent) member;
					if (i.DirectCodeValue.Value is TextCode) {
						TextCode tc = (TextCode) i.DirectCodeValue.Value;
						MELMEREN.CodeCompletion.ExtensionCodeNode extNode = tc.Updater.CodeNode;
						if(extNode != null)
							extNode.ListTypes(nameFilter, result);
					}
				}
			}
		}


		CodeCompletionLocationManager IHasCodeCompletionLocationManager.LocationManager {
			get { return this.LocationManager; }
		}

		#endregion
	}
	#endregion

	#region NamespaceMemberCollection
	/// <summary>
	/// Represents a collection of namespace members.
	/// </summary>
	public class NamespaceMemberCollection : LanguageEntity.LanguageEntityCollection, INamespaceMemberCollection {
		///<summary>
		///Initialize a new instance of class NamespaceMemberCollection. 
		///</summary>
		public NamespaceMemberCollection(Namespace owner) : base(owner) {
		}

		/// <summary>
		/// These interface members forward to the same underlying List as the public typed members.
		/// </summary>
		INamespaceMember INamespaceMemberCollection.this[int index] { get { return (INamespaceMember)this.GetAt(index); } }
		void INamespaceMemberCollection.CopyTo(INamespaceMember[] array, int index) { this.List.CopyTo(array, index); }
		int INamespaceMemberCollection.Add(INamespaceMember value) { return this.List.Add(value); }
		void INamespaceMemberCollection.Remove(INamespaceMember value) { this.List.Remove(value); }
		bool INamespaceMemberCollection.Contains(INamespaceMember value) { return this.List.Contains(value); }

		public void CopyTo(NamespaceMember[] array, int index) { this.List.CopyTo(array, index); }
		public int Add(NamespaceMember value) { return this.List.Add(value); }
		public bool Contains(NamespaceMember value) { return this.List.Contains(value); }
		public int IndexOf(NamespaceMember value) { return this.List.IndexOf(value); }
		public void Insert(int index, NamespaceMember value) { this.List.Insert(index, value); }
		public void Remove(NamespaceMember value) { this.List.Remove(value); }
		public new NamespaceMember this[int index] { get { return (NamespaceMember)this.GetAt(index); } }

		#region overriden method

		/// <summary>
		/// Narrows validation to NamespaceMember; the base then applies its LanguageEntity check as
		/// well.
		/// </summary>
		protected override void OnValidate(object value) { 
			if (!(value is NamespaceMember))
				throw new ArgumentOutOfRangeException("value", "NamespaceMember expected.");
			base.OnValidate (value);
		}
		#endregion
	}
	#endregion
	#region NestedNamespace

	/// <summary>
	/// Represents a namespace defined with another namespace.
	/// </summary>
	[XMLAttribute("name", "Name", Default = "")]
	public class NestedNamespace : Namespace, INestedNamespace, MELMEREN.CodeCompletion.ICodeCompletionObject {
		#region constructors

		///<summary>
		///Initialize a new instance of class NestedNamespace. 
		///</summary>
		protected NestedNamespace(XmlLoaderInfo info) : base(info) {
		}

		///<summary>
		///Create an instance of class NestedNamespace with the parent object and the name.
		///</summary>
		public NestedNamespace(DataObject owner, string name) : base(owner) {
			// The name value is created here and owned by this namespace.
			this.name = new StringValue(this, name);
		}
		#endregion

		#region overriden methods

		protected override void OnCreateDeepClone(ICodeObject codeObject) {
			base.OnCreateDeepClone(codeObject);
			INestedNamespace clone = codeObject as INestedNamespace;
			if(clone == null)
				throw new ArgumentNullException("codeObject");

			// Copies only the name's text into the existing StringValue; members, imports and
			// attributes come from the base call.
			name.Value = clone.Name.Value;
		}
		#endregion

		#region static methods

		///<summary>
		///Create NestedNamespace according the parent object 
		///</summary>
		public static NestedNamespace CreateNestedNamespace(DataObject parent) {
			// Without a parent the default name is used as it is; with one, NameCreation derives
			// the name from it for that parent.
			string name = "NewNamespace";
			if (parent != null)
				name = NameCreation.CreateName(parent, name);
			return new NestedNamespace(parent, name);
		}

		///<summary>
		///Creates an unowned copy of the namespace with copies of its members and imports.
		///</summary>
		public static NestedNamespace CreateDeepClone(INestedNamespace nestedNamespace) {
			if(nestedNamespace == null)
				throw new ArgumentNullException("nestedNamespace");
			// The clone has no owner and an empty name until OnCreateDeepClone fills it in.
			NestedNamespace clone = new NestedNamespace(null, string.Empty);
			clone.OnCreateDeepClone(nestedNamespace);
			return clone;
		}
		#endregion

		IStringValue IHasName.Name { get { return this.name; } }

		#region properties

		/// <summary>
		/// Gets the name of the namespace.
		/// </summary>
		public StringValue Name { get { return this.name; } }


		#endregion

		#region internal fields

		/// <summary>
		/// The namespace name.
		/// </summary>
		internal StringValue name;
		#endregion

		#region code completion members

		/// <summary>
		/// Replaces Namespace's empty code-completion name with the stored name value.
		/// </summary>
		string MELMEREN.CodeCompletion.ICodeCompletionObject.Name { get { return this.name.Value; } }

		#endregion

	}
	#endregion
}
