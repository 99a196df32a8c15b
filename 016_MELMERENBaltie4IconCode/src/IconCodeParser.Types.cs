/*
 * Holds shared, read-only data and private helper types for the icon code parser. The static
 * fields build code-completion type expressions for fully qualified type names and look up grammar
 * symbols once, when the class is initialized. The nested types carry state while code is
 * generated: linked rank specifier chains for array declarations, context records that pair a code
 * node with a parse location, a tree of array initializers, a builder that mixes plain text with
 * object fragments in a GenerationText, and a template processor. That processor expands argument
 * placeholders, and its subclasses either write the result or only check it.
 */
namespace MELMEREN.Baltie4.IconCode
{
	public partial class IconCodeParser : IconCodeParserBase{
		#region Temporary code

		/// <summary>
		/// Each type expression below is built the same way: a GeneralName whose first SimpleName
		/// is the root namespace, followed by a chain of nested QualName nodes, one per further
		/// segment, ending with the type name. The chain is wrapped in DefaultTypeLiteralName and
		/// then in ImmediateTypeExpression with false as its second argument. This one resolves
		/// MELMEREN.Baltie2D.FieldPoint.
		/// </summary>
		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionMELMERENBaltie2DFieldPoint =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("MELMEREN"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Baltie2D"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("FieldPoint"))
					)
				)),
				false
			);

		/// <summary>
		/// Three segments, MELMEREN.Baltie.Vector3Int, so the GeneralName holds one nested QualName
		/// inside another.
		/// </summary>
		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionMELMERENBaltieVector3Int =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("MELMEREN"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Baltie"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("Vector3Int"))
					)
				)),
				false
			);

		/// <summary>
		/// Although the field name starts with SGP, the name built is
		/// MELMEREN.XSpace.XAudioController; the field name and the expression disagree on the root
		/// segment.
		/// </summary>
		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSGPXSpaceXAudioController =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("MELMEREN"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("XSpace"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("XAudioController"))
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSGPXSpaceXVideoController =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("MELMEREN"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("XSpace"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("XVideoController"))
					)
				)),
				false
			);

		/// <summary>
		/// Same three-segment shape as the other fields, with Microsoft as the root:
		/// Microsoft.DirectX.Vector3.
		/// </summary>
		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionMicrosoftDirectXVector3 =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("Microsoft"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("DirectX"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("Vector3"))
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSGPXSpaceXAxisAlignedBox =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("MELMEREN"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("XSpace"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("XAxisAlignedBox"))
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSystemDrawingStringFormat =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("System"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Drawing"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("StringFormat"))
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSystemDrawingRectangle =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("System"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Drawing"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("Rectangle"))
					)
				)),
				false
			);

		/// <summary>
		/// Four segments, Microsoft.DirectX.Direct3D.DrawTextFormat, so the QualName chain is one
		/// level deeper than in the three-segment fields.
		/// </summary>
		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionMicrosoftDirectXDirect3DDrawTextFormat =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("Microsoft"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("DirectX"), new CodeCompletion.QualName(
							new CodeCompletion.SimpleName("Direct3D"),
							new CodeCompletion.QualName(new CodeCompletion.SimpleName("DrawTextFormat"))
						)
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSGPXSpaceXSpriteAnimator =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("MELMEREN"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("XSpace"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("XSpriteAnimator"))
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSGPXSpaceXBillboardSpriteAnimator =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("MELMEREN"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("XSpace"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("XBillboardSpriteAnimator"))
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSGPXSpaceXText2D =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("MELMEREN"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("XSpace"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("XText2D"))
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSGPXSpaceXSprite =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("MELMEREN"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("XSpace"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("XSprite"))
					)
				)),
				false
			);

		/// <summary>
		/// Takes the same MELMEREN.XSpace.XSprite name as the field above and wraps the name
		/// literal in DefaultTypeLiteralArray with argument 1 before it goes into the
		/// ImmediateTypeExpression.
		/// </summary>
		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSGPXSpaceXSpriteArray =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralArray(1, new CodeCompletion.DefaultTypeLiteralName(
					new CodeCompletion.GeneralName(
						new CodeCompletion.SimpleName("MELMEREN"), new CodeCompletion.QualName(
							new CodeCompletion.SimpleName("XSpace"),
							new CodeCompletion.QualName(new CodeCompletion.SimpleName("XSprite"))
						)
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionMELMERENBaltieBaltieMessage =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("MELMEREN"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Baltie"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("BaltieMessage"))
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionMELMERENBaltie2DBaltie2DMessage =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("MELMEREN"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Baltie2D"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("Baltie2DMessage"))
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionMELMERENBaltie2DTransparencySettings =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("MELMEREN"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Baltie2D"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("TransparencySettings"))
					)
				)),
				false
			);

		/// <summary>
		/// Only two segments, System.DateTime, so the GeneralName holds a single QualName instead
		/// of a nested pair.
		/// </summary>
		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSystemDateTime =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("System"),
					new CodeCompletion.QualName(new CodeCompletion.SimpleName("DateTime"))
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSystemDrawingImage =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("System"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Drawing"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("Image"))
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSystemDrawingBitmap =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("System"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Drawing"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("Bitmap"))
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSystemDrawingColor =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("System"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Drawing"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("Color"))
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSystemDrawingSolidBrush =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("System"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Drawing"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("SolidBrush"))
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSystemDrawingPen =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("System"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Drawing"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("Pen"))
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSystemDrawingFont =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("System"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Drawing"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("Font"))
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSystemDrawingPoint =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("System"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Drawing"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("Point"))
					)
				)),
				false
			);

		/// <summary>
		/// Four segments, System.Windows.Forms.Keys, built with the deeper QualName nesting of the
		/// DrawTextFormat field.
		/// </summary>
		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSystemWindowsFormsKeys =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("System"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Windows"), new CodeCompletion.QualName(
							new CodeCompletion.SimpleName("Forms"),
							new CodeCompletion.QualName(new CodeCompletion.SimpleName("Keys"))
						)
					)
				)),
				false
			);

		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSystemWindowsFormsMouseButtons =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralName(new CodeCompletion.GeneralName(
					new CodeCompletion.SimpleName("System"), new CodeCompletion.QualName(
						new CodeCompletion.SimpleName("Windows"), new CodeCompletion.QualName(
							new CodeCompletion.SimpleName("Forms"),
							new CodeCompletion.QualName(new CodeCompletion.SimpleName("MouseButtons"))
						)
					)
				)),
				false
			);

		/// <summary>
		/// Array form of System.String, built with the same DefaultTypeLiteralArray wrapping,
		/// argument 1, as the XSprite array field.
		/// </summary>
		public static readonly CodeCompletion.ImmediateTypeExpression TypeExpressionSystemStringArray =
			new CodeCompletion.ImmediateTypeExpression(
				new CodeCompletion.DefaultTypeLiteralArray(1, new CodeCompletion.DefaultTypeLiteralName(
					new CodeCompletion.GeneralName(
						new CodeCompletion.SimpleName("System"),
						new CodeCompletion.QualName(new CodeCompletion.SimpleName("String"))
					)
				)),
				false
			);

		#endregion

		/// <summary>
		/// These grammar symbols are looked up once, at type initialization, through GetSymbol with
		/// SymbolConstants keys, so the same Symbol instances can be compared during every parse
		/// run.
		/// </summary>
		public static readonly Parser.Symbol ArrayInitializerNonterminal = GetSymbol(SymbolConstants.ARRAY_INITIALIZER);
		public static readonly Parser.Symbol CountedCycleIterationVariableFiniteNonterminal
			= GetSymbol(SymbolConstants.COUNTED_CYCLE_ITERATION_VARIABLE_FINITE);
		public static readonly Parser.Symbol CountedCycleIterationVariableInfiniteNonterminal
			= GetSymbol(SymbolConstants.COUNTED_CYCLE_ITERATION_VARIABLE_INFINITE);

		#region Utility inner types

		/// <summary>
		/// This class represents a rank specifier, that is, <c>[,,...,]</c> and rank's dimension sizes
		/// probably defined in initializer parentheses. It is built only to first dimension specifier if it
		/// doesn't contain dimension sizes. This is because if any subsequent dimensions sizes appear, array
		/// initializer must use new[][][...][...] syntax. Subsequent dimension sizes are not stored (but still
		/// influence type name generation).
		/// </summary>
		private class RankSpecifierAST
		{
			/// <summary>
			/// A new specifier starts at one dimension; a larger count is stored here in place of a
			/// separate node, and the next bracket group hangs off Next, which makes the specifiers
			/// a singly linked list from the first bracket group onward.
			/// </summary>
			public int Dimensions = 1;
			public IconCodeParser.RankSpecifierAST Next;

			/// <summary>
			/// Untyped ArrayList; nothing here limits what is added to it or how many entries it
			/// holds, so the code that fills it sets the element kinds and count.
			/// </summary>
			public readonly System.Collections.ArrayList DimensionSizeSymbols
				= new System.Collections.ArrayList();

			public readonly System.Collections.ArrayList DimensionDimSepSymbols
				= new System.Collections.ArrayList();

			/// <summary>
			/// next may be null, and then this node ends the chain.
			/// </summary>
			public RankSpecifierAST(IconCodeParser.RankSpecifierAST next)
			{
				Next = next;
			}
		}

		/// <summary>
		/// <see cref="ContextRecord"/> is used to record important information about
		/// the context (<see cref="MELMEREN.CodeCompletion.CodeNode"/> of current
		/// block is one of them), it also provides a means for bits of that class to be used in the same
		/// fashion as regular context records.
		/// </summary>
		private class ContextRecord
		{
			/// <summary>
			/// Set to ParseLocation(0, 0) by the single-argument constructor; the copying
			/// constructors take it from the record passed in.
			/// </summary>
			public MELMEREN.Parser.ParseLocation Location;
			/// <summary>
			/// The code node that class member declaration statements are extending.
			/// </summary>
			public CodeCompletion.CodeNode CodeNode;
			/// <summary>
			/// Copied from the record passed in or set to 0; each constructor that copies another
			/// record still takes this value from its caller, so a derived record can raise or
			/// lower it.
			/// </summary>
			public int VisibleToNodesTop;

			private System.Collections.Generic.List<CodeCompletion.CodeNode> additionalCodeNodes;

			/// <summary>
			/// Chains to the three-argument constructor with location (0, 0) and top 0, for records
			/// that have no parse position yet.
			/// </summary>
			public ContextRecord(CodeCompletion.CodeNode codeNode)
				: this(codeNode, new MELMEREN.Parser.ParseLocation(0, 0), 0)
			{
			}

			/// <summary>
			/// Keeps the code node and location of rec and only replaces the visible-nodes top with
			/// localVarTop.
			/// </summary>
			public ContextRecord(IconCodeParser.ContextRecord rec, int localVarTop)
				: this(rec.CodeNode, rec.Location, localVarTop)
			{
			}

			/// <summary>
			/// Keeps only the location of rec; both the code node and the top come from the
			/// arguments.
			/// </summary>
			public ContextRecord(
				IconCodeParser.ContextRecord rec, CodeCompletion.CodeNode codeNode,
				int localVarTop
			)
				: this(codeNode, rec.Location, localVarTop)
			{
			}

			public ContextRecord(
				CodeCompletion.CodeNode codeNode, MELMEREN.Parser.ParseLocation location,
				int visibleToNodesTop
			)
			{
				CodeNode = codeNode;
				Location = location;
				VisibleToNodesTop = visibleToNodesTop;
			}

			/// <summary>
			/// The list is created on the first call, so a record that never receives an additional
			/// node holds no list at all.
			/// </summary>
			public void AddAdditionalCodeNode(CodeCompletion.CodeNode additionalCodeNode)
			{
				if (this.additionalCodeNodes == null)
				{
					this.additionalCodeNodes = new System.Collections.Generic.List<CodeCompletion.CodeNode>();
				}
				this.additionalCodeNodes.Add(additionalCodeNode);
			}

			/// <summary>
			/// Returns the stored list itself, which stays null until AddAdditionalCodeNode has
			/// been called once; callers enumerating it must check for null first.
			/// </summary>
			public System.Collections.Generic.IEnumerable<CodeCompletion.CodeNode> AdditionalCodeNodes
			{
				get
				{
					return this.additionalCodeNodes;
				}
			}   
		}

		/// <summary>
		/// This parent object provider is the same as given one, but if this provider's parent
		/// object is not a type declaration, that parent type's parent is recursively returned
		/// instead.
		/// </summary>
		private class NearestTypeDeclarationParentObjectProvider : CodeCompletion.IParentObjectProvider
		{
			private readonly CodeCompletion.IParentObjectProvider provider;

			public NearestTypeDeclarationParentObjectProvider(CodeCompletion.IParentObjectProvider provider)
			{
				this.provider = provider;
			}

			public CodeCompletion.ICodeCompletionObject ParentObject
			{
				get
				{
					// Re-read on every get, so a change in the wrapped provider's parent shows up
					// on the next access.
					CodeCompletion.ICodeCompletionObject result = this.provider.ParentObject;
					// Walks up Parent links until it reaches an object whose Classification counts
					// as a type declaration. For example, a method inside a class inside a
					// namespace yields the class.
					while (result != null
						&& !CodeCompletion.Utility.IsTypeDeclaration(result.Classification))
					{
						result = result.Parent;
					}
					// Reaching null means no ancestor was a type declaration, including the case
					// where the wrapped provider had no parent at all; that is reported as an
					// exception rather than as a null result.
					if (result == null)
					{
						throw new System.InvalidOperationException(
							"Parallel block method is not connected to root CC database."
						);
					}
					return result;
				}
			}
		}

		private class ThreadConnectionCodeNode : CodeCompletion.ExternalParentCodeNode
		{
			public ThreadConnectionCodeNode(CodeCompletion.IParentObjectProvider parentObjectProvider)
				: base(parentObjectProvider)
			{
			}

			/// <summary>
			/// Always true for this node type; the base class decides what a true value changes
			/// during lookup.
			/// </summary>
			protected override bool FindExcludesRegionEnd
			{
				get
				{
					return true;
				}
			}
		}

		private class GenRankSpecifierAST : IconCodeParser.RankSpecifierAST
		{
			/// <summary>
			/// All three texts start empty with a null responsible object and are filled while the
			/// declaration is generated. They separate the type form, the constructor form and the
			/// raw form of the rank specifier.
			/// </summary>
			public SourceCode.GenerationText TypeGenText = new SourceCode.GenerationText(null);
			public SourceCode.GenerationText ConstrGenText = new SourceCode.GenerationText(null);
			public SourceCode.GenerationText RawGenText = new SourceCode.GenerationText(null);
			/// <summary>
			/// Null until assigned; nothing in this class sizes it or keeps it in step with
			/// Dimensions.
			/// </summary>
			public int[] MaxInitializers;

			/// <summary>
			/// Typed counterpart of DimensionSizeSymbols; nothing here keeps the two lists the same
			/// length.
			/// </summary>
			public readonly System.Collections.Generic.List<SourceCode.GenerationText> DimensionSizeGenTexts
				= new System.Collections.Generic.List<SourceCode.GenerationText>();

			public GenRankSpecifierAST(IconCodeParser.RankSpecifierAST next)
				: base(next)
			{
			}
		}

		private class GenArrayInitializerAST
		{
			public MELMEREN.Parser.ParseSymbol InitializerSymbol;
			public MELMEREN.SourceCode.GenerationText GenText;
			/// <summary>
			/// Child initializers for nested braces, created on the first insert so that leaf
			/// initializers hold no list.
			/// </summary>
			private System.Collections.Generic.List<IconCodeParser.GenArrayInitializerAST> subInitializers;

			public GenArrayInitializerAST(
				MELMEREN.Parser.ParseSymbol initializerSymbol, MELMEREN.SourceCode.GenerationText genText
			)
			{
				InitializerSymbol = initializerSymbol;
				GenText = genText;
			}

			/// <summary>
			/// Reports 0 while the list has not been created, so a leaf and a node whose children
			/// were all supplied empty cannot be told apart by this count alone.
			/// </summary>
			public int SubInitializerCount
			{
				get
				{
					if (this.subInitializers == null)
					{
						return 0;
					}
					return this.subInitializers.Count;
				}
			}

			public IconCodeParser.GenArrayInitializerAST GetSubInitializer(int index)
			{
				// Any index throws while the list is missing, because a missing list is treated as
				// a list with no entries.
				if (this.subInitializers == null || index < 0 || index >= this.subInitializers.Count)
				{
					throw new System.ArgumentOutOfRangeException("index");
				}
				return this.subInitializers[index];
			}

			public void InsertSubInitializer(int index, IconCodeParser.GenArrayInitializerAST subInitializer)
			{
				// index may equal the current count, which appends; with no list yet, 0 is the
				// only valid index. The index is checked before the null argument, so a bad index
				// with a null argument throws ArgumentOutOfRangeException.
				if (index < 0 || index > (this.subInitializers != null ? this.subInitializers.Count : 0))
				{
					throw new System.ArgumentOutOfRangeException("index");
				}
				if (subInitializer == null)
				{
					throw new System.ArgumentNullException("subInitializer");
				}
				if (this.subInitializers == null)
				{
					this.subInitializers = new System.Collections.Generic.List<
						IconCodeParser.GenArrayInitializerAST
					>();
				}
				this.subInitializers.Insert(index, subInitializer);
			}

			/// <summary>
			/// Inserts at the current count, so children keep the order in which they were added.
			/// </summary>
			public void AddSubInitializer(IconCodeParser.GenArrayInitializerAST subInitializer)
			{
				this.InsertSubInitializer(this.SubInitializerCount, subInitializer);
			}
		}

		/// <summary>
		/// Immutable bundle of everything needed to emit an array variable: the element type name,
		/// the head of the rank specifier chain and the three generated texts for the variable.
		/// </summary>
		private class ArrayVariableDeclData
		{
			public readonly string ElementType;
			public readonly IconCodeParser.GenRankSpecifierAST RankSpecifiers;
			public readonly SourceCode.GenerationText VariableRawGenText;
			public readonly SourceCode.GenerationText VariableTypeGenText;
			public readonly SourceCode.GenerationText VariableConstrGenText;

			public ArrayVariableDeclData(
				string elementType, IconCodeParser.GenRankSpecifierAST rankSpecifiers,
				SourceCode.GenerationText varRawGenText, SourceCode.GenerationText varTypeGenText,
				SourceCode.GenerationText varConstrGenText
			)
			{
				ElementType = elementType;
				RankSpecifiers = rankSpecifiers;
				VariableRawGenText = varRawGenText;
				VariableTypeGenText = varTypeGenText;
				VariableConstrGenText = varConstrGenText;
			}
		}

		private class ComplexPhraseBuilder
		{
			/// <summary>
			/// Both start as the same object: bottom is the innermost GenerationText that receives
			/// content, and top is the outermost wrapper that is finally returned.
			/// </summary>
			private SourceCode.GenerationText topGenText, bottomGenText;
			/// <summary>
			/// Pending plain text is collected here and flushed into bottomGenText as one string,
			/// so runs of adjacent string pieces become a single entry.
			/// </summary>
			private System.Text.StringBuilder sb;

			public ComplexPhraseBuilder(object initialResponsibleObject, string initial)
			{
				this.topGenText = this.bottomGenText = new SourceCode.GenerationText(initialResponsibleObject);
				this.sb = new System.Text.StringBuilder(initial);
			}

			/// <summary>
			/// The initial value goes straight into the first GenerationText as an object, so the
			/// buffer starts empty.
			/// </summary>
			public ComplexPhraseBuilder(object initialResponsibleObject, object initial)
			{
				this.topGenText = this.bottomGenText = new SourceCode.GenerationText(
					initialResponsibleObject, initial
				);
				this.sb = new System.Text.StringBuilder();
			}

			/// <summary>
			/// Wraps the current top in a new GenerationText for the given responsible object, so
			/// each call adds one layer while bottomGenText keeps receiving content. After
			/// constructing with a, then Add(b) and Add(c), the layers are c around b around a.
			/// </summary>
			public void Add(object initialResponsibleObject)
			{
				this.topGenText = new SourceCode.GenerationText(initialResponsibleObject, this.topGenText);
			}

			public void Add(object initialResponsibleObject, string text)
			{
				Add(initialResponsibleObject);
				this.sb.Append(text);
			}

			/// <summary>
			/// Pending strings are flushed before the object is added so the output order matches
			/// the call order. Example: built with "x", then Add(r, "y") and Add(r2, obj) give
			/// bottom entries "xy" then obj.
			/// </summary>
			public void Add(object initialResponsibleObject, object text)
			{
				Add(initialResponsibleObject);
				if (this.sb.Length > 0)
				{
					this.bottomGenText.Add(this.sb.ToString());
					this.sb.Length = 0;
				}
				this.bottomGenText.Add(text);
			}

			/// <summary>
			/// The final flush is needed because trailing strings since the last object call exist
			/// only in the buffer. Calling this twice adds nothing new the second time and returns
			/// the same top.
			/// </summary>
			public SourceCode.GenerationText ToGenerationText()
			{
				if (this.sb.Length > 0)
				{
					this.bottomGenText.Add(this.sb.ToString());
					this.sb.Length = 0;
				}
				return this.topGenText;
			}
		}

		private class ExpressionData
		{
			public IconCodeParser.ExpressionDataType Type;
			public SourceCode.GenerationText GenText;

			public ExpressionData(IconCodeParser.ExpressionDataType type, SourceCode.GenerationText gt)
			{
				this.Set(type, gt);
			}

			public void Set(IconCodeParser.ExpressionDataType type, SourceCode.GenerationText gt)
			{
				this.Type = type;
				this.GenText = gt;
			}
		}

		/// <summary>
		/// Holds the first and last symbols of a symbol sequence; both fields start as null.
		/// </summary>
		private class ParseSymbolHeadTail
		{
			public Parser.ParseSymbol Head;
			public Parser.ParseSymbol Tail;
		}

		private abstract class FunctionalArgumentsProcessor
		{
			/// <summary>
			/// Number of arguments a template may refer to; placeholders at or above it produce no
			/// argument output.
			/// </summary>
			private readonly int count;

			public FunctionalArgumentsProcessor(int count)
			{
				this.count = count;
			}

			protected abstract void OutputString(string str);
			protected abstract void OutputArgument(int argNo);
			protected abstract void OutputError(string message);

			/// <summary>
			/// Expands the template, streaming pieces through the three abstract outputs. For args
			/// x, y, z the template "f({0}, {1,})" gives "f(", x, ", ", y, ",", z, ")".
			/// </summary>
			public void Process(string callTemplate)
			{
				if (callTemplate == null)
				{
					throw new System.ArgumentNullException("callTemplate");
				}
				int pos = 0;
				int delim;
				// Each pass emits the literal text before the next opening brace, handles one
				// placeholder, then moves pos past it.
				while ((delim = callTemplate.IndexOf('{', pos)) >= 0)
				{
					// A lone '{' as the last character is dropped: only the text before it is
					// emitted and processing stops.
					if (delim + 1 >= callTemplate.Length)
					{
						OutputString(callTemplate.Substring(pos, delim - pos));
						return;
					}
					++delim;
					// "{{" is an escape for one literal brace: the emitted substring ends just
					// after the first '{', and scanning resumes after the second.
					if (callTemplate[delim] == '{')
					{
						OutputString(callTemplate.Substring(pos, delim - pos));
						pos =  delim + 1;
					}
					else
					{
						// Text before the placeholder is emitted without its '{'.
						OutputString(callTemplate.Substring(pos, delim - pos - 1));
						int end = callTemplate.IndexOf('}', delim);
						// An unclosed placeholder ends processing, so everything from that '{'
						// onward is dropped.
						if (end < 0)
						{
							return;
						}
						pos = end + 1;
						// An empty placeholder "{}" emits nothing and is simply skipped.
						if (delim < end)
						{
							// "{,n}" emits every argument from n to the end, each preceded by a
							// comma. For three arguments "{,1}" gives ",y,z". An empty or
							// unparsable n counts as 0, and nothing is emitted when n is not below
							// the count.
							if (callTemplate[delim] == ',')
							{
								string remainArgNo = callTemplate.Substring(delim + 1, end - delim - 1);
								int i = 0;
								if (remainArgNo.Length <= 0 || !int.TryParse(
									remainArgNo, System.Globalization.NumberStyles.Integer,
									IconCommand.NumberFormatInfo, out i
								))
								{
									i = 0;
								}
								while (i < count)
								{
									OutputString(",");
									OutputArgument(i);
									++i;
								}
							}
							else
							{
								// A trailing comma, as in "{1,}", means the given argument
								// followed by all later ones joined by commas: "y,z" for three
								// arguments.
								bool argOnly = callTemplate[end - 1] == ',';
								string argNoStr
									= callTemplate.Substring(delim, argOnly ? end - delim - 1 : end - delim);
								int argNo = 0;
								// An empty or unparsable number becomes 0, so "{,}" is not reached
								// here but "{x}" selects the first argument.
								if (argNoStr.Length > 0 && !int.TryParse(
									argNoStr, System.Globalization.NumberStyles.Integer,
									IconCommand.NumberFormatInfo, out argNo
								))
								{
									argNo = 0;
								}
								// A missing argument is an error only for the single form; with a
								// trailing comma, as in "{5,}", it silently emits nothing.
								if (argNo < count)
								{
									OutputArgument(argNo);
									if (argOnly)
									{
										++argNo;
										while (argNo < count)
										{
											OutputString(",");
											OutputArgument(argNo);
											++argNo;
										}
									}
								}
								else if (!argOnly)
								{
									OutputError(IconCodeParserBase.ArgumentExpectedText);
								}
							}
						}
					}
				}
				// Emits the literal text after the last placeholder, or the whole template when it
				// holds no braces.
				OutputString(callTemplate.Substring(pos));
			}
		}

		/// <summary>
		/// Concrete processor that writes the expanded template into a GenerationText. Arguments
		/// are added as the objects stored in the list, so they can be strings or nested generation
		/// texts.
		/// </summary>
		private class FunctionalArgumentsFormatter : FunctionalArgumentsProcessor
		{
			private readonly SourceCode.GenerationText destGt;
			private readonly System.Collections.ArrayList args;

			/// <summary>
			/// The base constructor runs before the null checks below, so it has to guard args
			/// itself; a null argument still ends in ArgumentNullException.
			/// </summary>
			public FunctionalArgumentsFormatter(SourceCode.GenerationText destGt, System.Collections.ArrayList args)
				: base(args != null ? args.Count : 0)
			{
				if (destGt == null)
				{
					throw new System.ArgumentNullException("destGt");
				}
				if (args == null)
				{
					throw new System.ArgumentNullException("args");
				}
				this.destGt = destGt;
				this.args = args;
			}

			protected override void OutputString(string str)
			{
				this.destGt.Add(str);
			}

			protected override void OutputArgument(int argNo)
			{
				this.destGt.Add(this.args[argNo]);
			}

			/// <summary>
			/// An error is written inline into the output as text, formatted with ErrorText in the
			/// current UI culture, so the generated code carries the message in place of the
			/// missing argument.
			/// </summary>
			protected override void OutputError(string message)
			{
				this.destGt.Add(
					string.Format(
						Localization.LocalizationManager.CurrentUICulture, IconCodeParserBase.ErrorText, message
					)
				);
			}
		}

		private partial class FunctionalArgumentsChecker : FunctionalArgumentsProcessor
		{
			private readonly IconCodeParser parser;
			private readonly MELMEREN.Parser.Parser.ParseRun run;
			/// <summary>
			/// region and its bounds are stored without checks, unlike parser and run.
			/// </summary>
			private readonly MELMEREN.Parser.ParseRegion region;
			private readonly int regionStart, regionEnd;

			public FunctionalArgumentsChecker(
				IconCodeParser parser, MELMEREN.Parser.Parser.ParseRun run, int argCount,
				Parser.ParseRegion region, int regionStart, int regionEnd
			)
				: base(argCount)
			{
				if (parser == null)
				{
					throw new System.ArgumentNullException("parser");
				}
				if (run == null)
				{
					throw new System.ArgumentNullException("run");
				}
				this.parser = parser;
				this.run = run;
				this.region = region;
				this.regionStart = regionStart;
				this.regionEnd = regionEnd;
			}

			/// <summary>
			/// Discarded on purpose: checking needs only the walk and its error reports.
			/// </summary>
			protected override void OutputString(string str)
			{
				// Do nothing.
			}

			protected override void OutputArgument(int argNo)
			{
				// Do nothing.
			}
		}
		#endregion

		/// <summary>
		/// Single-segment type literal for IXThread, with no namespace qualification.
		/// </summary>
		private static readonly CodeCompletion.ITypeLiteral IXThreadType
			= new CodeCompletion.DefaultTypeLiteralName(
				new CodeCompletion.GeneralName(new CodeCompletion.SimpleName("IXThread"))
			);

		/// <summary>
		/// One shared zero-length array, usable wherever no extension code nodes exist, without
		/// allocating a new empty array each time.
		/// </summary>
		private static readonly CodeCompletion.ExtensionCodeNode[] EmptyConnectionCodeNodes
			= new CodeCompletion.ExtensionCodeNode[0];
	}
}
