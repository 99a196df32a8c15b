/*
 * Maps code-completion objects and string names to indices in one icon strip loaded from an
 * embedded PNG, and hands out single 16×16 images cut from that strip. InitializeService must run
 * before any other member, because it creates the ImageList, the strip bitmap and the image cache
 * that the rest reads. An icon index is a base index for the element's kind, plus a visibility
 * offset and, for some members, a static offset. GetIcon computes this from classification and
 * flag bits, GetImage turns it into a cached bitmap, and the string indexer builds a lazily
 * created table using the same arithmetic.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using MELMEREN.IDE.Services;
using MELMEREN.SourceCode;
using MELMEREN.XUtility;
using MELMEREN.CodeCompletion;
using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Services
{
	internal partial class ClassBrowserIconService : AbstractXService, IClassBrowserIconService, IImageListProvider, INameToIndexTranslator
	{
		/// <summary>
		/// Serves both as the ImageList slot size and as the width of each column that GetImage
		/// cuts from the strip.
		/// </summary>
		private static readonly Size ImageSize = new Size(16, 16);

		private ImageList imageList;
		/// <summary>
		/// Per-index cache of images sliced from the strip. It is sized to the ImageList count in
		/// InitializeService and filled lazily, with null meaning not yet extracted.
		/// </summary>
		private Image[] images;
		/// <summary>
		/// The whole strip, kept so that GetImage can read pixels from it directly.
		/// </summary>
		private Bitmap image;
		/// <summary>
		/// String-to-index table, which stays null until the first lookup through the
		/// INameToIndexTranslator indexer.
		/// </summary>
		private System.Collections.Hashtable nameMap;

		#region IClassBrowserIconService Members

		/// <summary>Initializes this service.</summary>
		public override void InitializeService()
		{
			base.InitializeService();

			// create new ImageList
			imageList = new ImageList();
			imageList.ImageSize = ImageSize;
			// Matches the 32bpp ARGB format that GetImage uses when copying pixels out of the
			// strip.
			imageList.ColorDepth = ColorDepth.Depth32Bit;

			// load icon file into appropriate ImageList
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.IDE.Services.Images.CodeElementIcons.png");
			image = (Bitmap)ImageUtility.FromStreamFast(stream);
			// AddStrip splits the bitmap into 16×16 images from left to right, so the strip width
			// divided by 16 gives the image count and each image's index is its column.
			imageList.Images.AddStrip(image);

			// just to speed things up, initialize array
			images = new Image[imageList.Images.Count];
		}

		#region GetOffset
		/// <summary>
		/// These overloads turn a MemberAccess or MemberScope value into the same offsets that
		/// GetIcon adds. An unknown enum value throws instead of falling back to a default.
		/// </summary>
		private int GetOffset(MemberAccess access)
		{
			switch (access)
			{
				case MemberAccess.Internal: return InternalModifierOffset;
				case MemberAccess.Private: return PrivateModifierOffset;
				case MemberAccess.Protected: return ProtectedModifierOffset;
				case MemberAccess.ProtectedInternal: return ProtectedInternalModifierOffset;
				case MemberAccess.Public: return PublicModifierOffset;
				default: throw new InvalidOperationException("Invalid value " + access.ToString());
			}
		}

		private int GetOffset(MemberScope scope)
		{
			switch (scope)
			{
				case MemberScope.Static: return StaticOffset;
				case MemberScope.Instance: return 0;
				default: throw new InvalidOperationException("Invalid value " + scope.ToString());
			}
		}

		private int GetOffset(CodeLinkage linkage)
		{
			return 0;
		}
		#endregion

		/// <summary>Returns the image associated with the given object.</summary>
		/// <remarks>
		/// Don't hesitate to call this method, it caches and is built for high-performance.
		/// </remarks>
		public Image GetImage(IHasCodeCompletionClassification obj)
		{
			return GetImage(GetIcon(obj));
		}

		public Image GetImage(ICodeCompletionObject ccObject)
		{
			return GetImage(GetIcon(ccObject));
		}

		/// <summary>
		/// Returns null when id lies outside the ImageList. On the first request for an id, it
		/// locks a 16-pixel-wide column at x = id × 16 across the strip's full height. It then
		/// copies 16 rows of 64 bytes (16 pixels × 4 ARGB bytes) into a new bitmap and caches it in
		/// images, so later calls for that id return the same object.
		/// </summary>
		private Image GetImage(int id)
		{
			if (id < 0 || id >= imageList.Images.Count)
			{
				return null;
			}

			// do we already have extracted the image from the bitmap strip?
			if (images[id] != null)
			{
				return images[id];
			}

			// determine a (16x16) rectangle for the image
			Size size = imageList.ImageSize;

			// get locked bitmap data of strip
			BitmapData bmpSD = image.LockBits(
				new Rectangle(id * size.Width, 0, size.Width, image.Height),
				ImageLockMode.ReadOnly,
				PixelFormat.Format32bppArgb);

			// create new bitmap
			Bitmap bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);

			// store bitmap in image array
			images[id] = bitmap;

			// get locked bitmap data of new image
			BitmapData bmpTD = bitmap.LockBits(
				new Rectangle(0, 0, size.Width, size.Height),
				ImageLockMode.WriteOnly,
				PixelFormat.Format32bppArgb);

			// copy 32bpp bitmap data from strip to single image
			XMemory.StrideCopy(bmpTD.Scan0, bmpTD.Stride, bmpSD.Scan0, bmpSD.Stride, bmpSD.Width * 4, size.Height);

			// Both locks are released once the copy is done, because a GDI+ bitmap cannot be
			// locked again while a lock is still held.
			bitmap.UnlockBits(bmpTD);
			image.UnlockBits(bmpSD);

			return bitmap;
		}

		/// <summary>Gets the index of the image for this object.</summary>
		/// <remarks>This method is for performance reasons, attention is required.</remarks>
		public int GetIcon(ICodeCompletionObject ccObject)
		{
			if (ccObject == null)
			{
				throw new ArgumentNullException("ccObject");
			}

			object obj = ccObject.UnderlyingObject;

			// Root namespaces get fixed icons before any flags are looked at: a user-data root
			// uses ProjectIndex, and a reflected-data root uses AssemblyIndex.
			if (obj is MELMEREN.SourceCode.UserData.RootNamespace)
			{
				return ProjectIndex;
			}

			if (obj is MELMEREN.SourceCode.ReflectedData.RootNamespace)
			{
				return AssemblyIndex;
			}

			int offset = 0;
			CodeCompletionClassification cls = ccObject.Classification;
			CodeCompletionAdditionals additionals = ccObject.Additionals;

			// Visibility offsets apply only when Utility reports visibility for the classification
			// and it is not a namespace. Public wins over every other flag, and Internal together
			// with Protected gives ProtectedInternalModifierOffset. With none of Public, Internal
			// or Protected set, the element counts as private (offset 2).
			if (Utility.IsVisibilityProvided(cls) && !Utility.IsNamespace(cls))
			{
				if ((additionals & CodeCompletionAdditionals.Public) != 0) {
					offset += PublicModifierOffset;
				}
				else if ((additionals & CodeCompletionAdditionals.Internal) != 0)
				{
					if ((additionals & CodeCompletionAdditionals.Protected) != 0)
					{
						offset += ProtectedInternalModifierOffset;
					}
					else
					{
						offset += InternalModifierOffset;
					}
				}
				else if ((additionals & CodeCompletionAdditionals.Protected) != 0)
				{
					offset += ProtectedModifierOffset;
				}
				else
				{
					offset += PrivateModifierOffset;
				}
			}

			// constants are always treated the same way
			if ((additionals & CodeCompletionAdditionals.Constant) != 0)
			{
				// Constants return here, so they never get the static offset; for example, a
				// private constant is 60 + 2 = 62.
				return offset + ConstantIndex;
			}

			// only non-nested type members can be static
			if (Utility.IsNontypeMember(cls) && (additionals & CodeCompletionAdditionals.Nested) == 0)
			{
				// The static offset of 4 is added for any member that Utility classes as a
				// non-type member, unless the Nested flag is set. For example, a private
				// MethodData element passing both Utility checks gives 28 + 2 + 4 = 34.
				offset += StaticOffset;
			}

			// Most kinds add the accumulated offset to their base index. GenericParameterData,
			// ExternAliasData and VariantData ignore the offset and return a fixed index.
			switch (cls)
			{
				case CodeCompletionClassification.NamespaceData: return offset + NamespaceIndex;
				case CodeCompletionClassification.ClassData: return offset + ClassIndex;
				case CodeCompletionClassification.StructData: return offset + StructIndex;
				case CodeCompletionClassification.InterfaceData: return offset + InterfaceIndex;
				case CodeCompletionClassification.EnumData: return offset + EnumIndex;
				case CodeCompletionClassification.DelegateData: return offset + DelegateIndex;
				case CodeCompletionClassification.GenericParameterData: return GenericParameterIndex;
				case CodeCompletionClassification.TypedefData:
					// An alias takes the icon of whatever it resolves to. An empty resolution, or
					// one whose targets disagree in classification, yields ErrorIndex.
					MELMEREN.CodeCompletion.ICodeCompletionObjectResolution resolution = Resolver.ResolveAlias(ccObject);
					if (resolution.Count == 0 || !resolution.IsClassificationConsistent)
					{
						return ErrorIndex;
					}
					// Recurses on the representant's object and returns its result directly, so
					// the alias's own visibility offset is dropped.
					return GetIcon(resolution.Representant.Object);
				case CodeCompletionClassification.ExternAliasData: return NamespaceIndex;
				case CodeCompletionClassification.ConstructorData:
				case CodeCompletionClassification.TypeInitializerData: return offset + ConstructorIndex;
				case CodeCompletionClassification.DestructorData: return offset + DestructorIndex;
				case CodeCompletionClassification.VariableData: return offset + FieldIndex;
				case CodeCompletionClassification.EventData: return offset + EventIndex;
				case CodeCompletionClassification.MethodData: return offset + MethodIndex;
				case CodeCompletionClassification.PropertyData:
					// A property with setter AND getter
					if ((additionals & (CodeCompletionAdditionals.HasSetter | CodeCompletionAdditionals.HasGetter)) == (CodeCompletionAdditionals.HasSetter | CodeCompletionAdditionals.HasGetter))
					{
						return offset + PropertyGetSetIndex;
					}

					// A property with getter
					if ((additionals & CodeCompletionAdditionals.HasGetter) != 0)
					{
						return offset + PropertyGetIndex;
					}

					// A property with setter
					if ((additionals & CodeCompletionAdditionals.HasSetter) != 0)
					{
						return offset + PropertySetIndex;
					}

					// Reached only by a property that has neither HasGetter nor HasSetter; it
					// falls out of the switch and ends with ErrorIndex.
					break;
				case CodeCompletionClassification.IndexerData: return offset + IndexerIndex;
				case CodeCompletionClassification.OperatorData: return offset + SymbolOperatorIndex;
				case CodeCompletionClassification.ConversionData: return offset + CastOperatorIndex;
				case CodeCompletionClassification.VariantData: return EnumMemberIndex;
				// Every parameter gets the in-parameter icon here. ParameterOutIndex and
				// ParameterInOutIndex are reached only through the name map.
				case CodeCompletionClassification.ParameterData: return offset + ParameterInIndex;
				case CodeCompletionClassification.LocalVariableData: return offset + LocalVariableIndex;
			}

			return ErrorIndex;
		}
		#endregion

		#region Public properties
		/// <summary>
		/// The list built by InitializeService; it is null before that call.
		/// </summary>
		public ImageList ImageList
		{
			get
			{
				return imageList;
			}
		}

		#region Standard indices
		/// <summary>
		/// Base indices are positions in the strip. A kind that takes offsets uses base + 0 to base
		/// + 7, with visibility adding 0 to 3 and static adding 4. Some kinds share a base:
		/// FieldIndex and LocalVariableIndex are both 20, and IndexerIndex equals PropertyGetIndex
		/// at 52.
		/// </summary>
		public int NamespaceIndex
		{
			get
			{
				return 68;
			}
		}

		public int ClassIndex
		{
			get
			{
				return 0;
			}
		}

		public int StructIndex
		{
			get
			{
				return 8;
			}
		}

		public int InterfaceIndex
		{
			get
			{
				return 4;
			}
		}

		public int EnumIndex
		{
			get
			{
				return 12;
			}
		}

		public int MethodIndex
		{
			get
			{
				return 28;
			}
		}

		public int FieldIndex
		{
			get
			{
				return 20;
			}
		}

		public int PropertyGetSetIndex
		{
			get
			{
				return 36;
			}
		}

		public int PropertyGetIndex
		{
			get
			{
				return 52;
			}
		}

		public int PropertySetIndex
		{
			get
			{
				return 44;
			}
		}

		public int DelegateIndex
		{
			get
			{
				return 16;
			}
		}

		public int EventIndex
		{
			get
			{
				return 64;
			}
		}

		public int IndexerIndex
		{
			get
			{
				return 52;
			}
		}

		public int LocalVariableIndex
		{
			get
			{
				return 20;
			}
		}

		public int ImportIndex {
			get {
				return NamespaceIndex;
			}
		}

		public int AliasIndex {
			get {
				return NamespaceIndex;
			}
		}

		public int ExtendsIndex {
			get {
				return 78;
			}
		}

		public int ImplementsIndex {
			get {
				return 78;
			}
		}

		public int ParameterInIndex {
			get {
				return 90;
			}
		}

		public int ParameterInOutIndex {
			get {
				return 91;
			}
		}

		public int ParameterOutIndex {
			get {
				return 89;
			}
		}

		public int EnumMemberIndex {
			get {
				return 92;
			}
		}

		public int SymbolOperatorIndex {
			get {
				return 102;
			}
		}

		public int CastOperatorIndex {
			get {
				return 102;
			}
		}

		public int ConstructorIndex {
			get {
				return 94;
			}
		}

		public int ConstantIndex {
			get {
				return 60;
			}
		}

		public int DestructorIndex {
			get {
				return MethodIndex;
			}
		}

		#endregion

		#region Accessability offsets
		/// <summary>
		/// Protected and ProtectedInternal both map to 1, so those two visibilities share an icon;
		/// Internal, at 3, is the largest visibility offset.
		/// </summary>
		public int InternalModifierOffset {
			get {
				return 3;
			}
		}

		public int PrivateModifierOffset {
			get {
				return 2;
			}
		}

		public int PublicModifierOffset {
			get {
				return 0;
			}
		}

		public int ProtectedModifierOffset {
			get {
				return 1;
			}
		}

		public int ProtectedInternalModifierOffset {
			get {
				return 1;
			}
		}

		#endregion

		public int FolderIndex {
			get {
				return 79;
			}
		}

		public int OpenFolderIndex {
			get {
				return 80;
			}
		}

		public int ErrorIndex {
			get {
				return 81;
			}
		}

		public int EmptyIndex {
			get {
				return 93;
			}
		}

		public int ReferenceIndex {
			get {
				return 73;
			}
		}

		public int ProjectIndex {
			get {
				return 79;
			}
		}

		public int AssemblyIndex
		{
			get
			{
				return 73;
			}
		}

		public int ReferencesIndex {
			get {
				return 74;
			}
		}

		public int FileIndex {
			get {
				return 77;
			}
		}

		public int ModuleIndex {
			get {
				return 75;
			}
		}

		public int StaticOffset {
			get {
				return 4;
			}
		}

		public int GenericParameterIndex {
			get {
				return 113;
			}
		}

		#endregion

		#region Stuff for INameToIndexTranslator
		/// <summary>
		/// Returns the service itself, which exposes the explicitly implemented string indexer
		/// through the interface.
		/// </summary>
		public INameToIndexTranslator NameMap
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Adds five keys: baseName followed by .Internal, .Private, .Public, .Protected and
		/// .InternalProtected, each mapped to baseIndex plus that visibility's offset.
		/// Hashtable.Add throws on a repeated key, so each base name may be passed only once per
		/// table.
		/// </summary>
		void AddNameMap(System.Collections.Hashtable newNameMap, string baseName, int baseIndex)
		{
			newNameMap.Add(baseName + ".Internal", baseIndex + InternalModifierOffset);
			newNameMap.Add(baseName + ".Private", baseIndex + PrivateModifierOffset);
			newNameMap.Add(baseName + ".Public", baseIndex + PublicModifierOffset);
			newNameMap.Add(baseName + ".Protected", baseIndex + ProtectedModifierOffset);
			newNameMap.Add(baseName + ".InternalProtected", baseIndex + ProtectedInternalModifierOffset);
		}

		/// <summary>
		/// Looks up an icon index by name and returns -1 for unknown names. Keys are matched
		/// case-sensitively by the default Hashtable comparer; for example, "Method.Private" gives
		/// 28 + 2 = 30.
		/// </summary>
		int INameToIndexTranslator.this[string name]
		{
			get
			{
				if (name == null)
				{
					throw new ArgumentNullException("name");
				}

				// The table is built on first use and assigned to nameMap only once it is
				// complete, so a partly filled table is never stored.
				if (nameMap == null)
				{
					System.Collections.Hashtable newNameMap = new System.Collections.Hashtable();
					newNameMap.Add("Namespace", NamespaceIndex);
					AddNameMap(newNameMap, "Class", ClassIndex);
					AddNameMap(newNameMap, "Struct", StructIndex);
					AddNameMap(newNameMap, "Interface", InterfaceIndex);
					AddNameMap(newNameMap, "Enum", EnumIndex);
					AddNameMap(newNameMap, "Method", MethodIndex);
					AddNameMap(newNameMap, "Field", FieldIndex);
					AddNameMap(newNameMap, "Property", PropertyGetSetIndex);
					AddNameMap(newNameMap, "Delegate", DelegateIndex);
					AddNameMap(newNameMap, "Event", EventIndex);
					AddNameMap(newNameMap, "Indexer", IndexerIndex);
					AddNameMap(newNameMap, "LocalVariable", LocalVariableIndex);
					newNameMap.Add("Import", ImportIndex);
					newNameMap.Add("Alias", AliasIndex);
					newNameMap.Add("Extends", ExtendsIndex);
					newNameMap.Add("Implements", ImplementsIndex);
					newNameMap.Add("ParameterIn", ParameterInIndex);
					newNameMap.Add("ParameterInOut", ParameterInOutIndex);
					newNameMap.Add("ParameterOut", ParameterOutIndex);
					newNameMap.Add("EnumMember", EnumMemberIndex);
					AddNameMap(newNameMap, "SymbolOperator", SymbolOperatorIndex);
					AddNameMap(newNameMap, "CastOperator", CastOperatorIndex);
					AddNameMap(newNameMap, "Constructor", ConstructorIndex);
					AddNameMap(newNameMap, "Constant", ConstantIndex);
					AddNameMap(newNameMap, "Destructor", DestructorIndex);
					// Type initializers use the constructor base plus the static offset; for
					// example, TypeInitializer.Private is 94 + 4 + 2 = 100.
					AddNameMap(newNameMap, "TypeInitializer", ConstructorIndex + StaticOffset);
					newNameMap.Add("Folder", FolderIndex);
					newNameMap.Add("OpenFolder", OpenFolderIndex);
					newNameMap.Add("Error", ErrorIndex);
					newNameMap.Add("Empty", EmptyIndex);
					newNameMap.Add("Reference", ReferenceIndex);
					newNameMap.Add("Project", ProjectIndex);
					newNameMap.Add("Assembly", AssemblyIndex);
					newNameMap.Add("References", ReferencesIndex);
					newNameMap.Add("GenericParameter", GenericParameterIndex);

					nameMap = newNameMap;
				}

				object value = nameMap[name];
				if (value == null)
				{
					return -1;
				}

				return (int)value;
			}
		}
		#endregion
	}
}
