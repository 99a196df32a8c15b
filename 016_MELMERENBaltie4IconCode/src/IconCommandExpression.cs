/*
 * Models a contiguous run of icon commands and the argument expressions built from such runs.
 * IconCommandRegion walks the FollowingCommand chain from its start to its end command. On demand
 * it parses that run into a type expression and resolves it against the code-completion object
 * nearest the start command. It caches the resulting type and context until Invalidate is called,
 * and IsRegionTypeSubclassOfType compares that cached type with a declared type by climbing base
 * types. IconCommandExpression pairs one region with a lazily created collection of child
 * expressions, such as the arguments of a call.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using MELMEREN.SourceCode;

using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.IconCode
{
	public class IconCommandRegion
	{
		IconCommand start;
		IconCommand end;
		IconCommand leading;

		/// <summary>
		/// Set once GetRegionType has filled result, ccType and ccContext; cleared by Invalidate so
		/// the next call recomputes them.
		/// </summary>
		bool resolved;
		TypeExpression result;
		ITypeLiteral ccType;
		ResolutionContext ccContext;

		public bool HasCommands
		{
			get
			{
				// Both ends must be set; a start alone, as left by an argument list that never
				// closes, still counts as empty.
				return start != null && end != null;
			}
		}

		public IconCommand LeadingCommand
		{
			get
			{
				return leading;
			}
			set
			{
				leading = value;
			}
		}

		public IconCommand StartCommand
		{
			get
			{
				return start;
			}
			set
			{
				start = value;
			}
		}

		public IconCommand EndCommand
		{
			get
			{
				return end;
			}
			set
			{
				end = value;
			}
		}

		public IconCommandRegion()
		{

		}

		public IconCommandRegion(IconCommand start, IconCommand end)
		{
			this.start = start;
			this.end = end;
		}

		/// <summary>
		/// Shared zero-length array returned for every empty region, so none is allocated per call.
		/// </summary>
		static readonly IconCommand[] cmdsArrayEmpty = new IconCommand[0];

		public IconCommand[] Commands
		{
			get
			{
				if (!HasCommands)
					return cmdsArrayEmpty;

				List<IconCommand> cmds = new List<IconCommand>();
				IconCommand cmd = null;
				// Both ends are included: for start A with A→B→C and end C the result is [A, B,
				// C]; if the chain runs out before end, the commands found so far are returned.
				do
				{
					if (cmd == null)
						cmd = start;
					else
						cmd = cmd.FollowingCommand;

					if (cmd == null)
						break;

					cmds.Add(cmd);

				}
				while (cmd != end && cmd != null);

				return cmds.ToArray();
			}
		}
		
		public void Invalidate()
		{
			resolved = false;
		}
		public ITypeLiteral GetRegionType(out ResolutionContext context)
		{
			if (!HasCommands)
			{
				context = null;
				return null;
			}

			// Locking on the region makes concurrent callers wait while one of them computes the
			// cache.
			lock (this)
			{
				if (!resolved)
				{
					// The flag is raised before the work, so a pass that finds no type still
					// caches null until Invalidate.
					resolved = true;

					IconCode icons = StartCommand.IconCode;
					// Positions in the whole icon list set the tokenizer window: start at 4 and
					// end at 6 give length 6 - 4 + 1 = 3 icons.
					int startCommandRelativeIndex = icons.Icons.IndexOf(StartCommand);
					int endCommandRelativeIndex = icons.Icons.IndexOf(EndCommand);

					IconCodeParser parser = new IconCodeParser();
					IconCodeTypeExpressionRun run =
						 new IconCodeTypeExpressionRun(
								icons,
								parser,
								false,
								new BaltieTokenizer(
									 IconCodeParserBase.IconCodeGrammar,
									 icons.Icons,
									 StartCommand.CurrentTemplate,
									 startCommandRelativeIndex,
									 endCommandRelativeIndex - startCommandRelativeIndex + 1
								),
								false,
								IconCodeParserBase.ArgumentInitConf
							);
					run.Start();
					result = run.ResultTypeExpression;

					// Cleared first, so every path below that finds no type leaves both null.
					ccType = null;
					ccContext = null;

					if (result != null)
					{
						TextCoordinates textCoordinates;
						// Falls back to the origin when the start command's text position cannot
						// be found.
						if (!BaltieTokenizer.GetCoordinatesOf(icons.Icons, StartCommand, out textCoordinates))
							textCoordinates = TextCoordinates.Zero;
						CodeNode cc = StartCommand.IconCode.GetUpdaterCodeNode(textCoordinates);

						ICodeCompletionObject cco = cc != null ? cc.NearestCCObject : null;
						if (cco != null)
							cco = cco.GetResolutionObject();

						if (cco != null)
						{
							ICodeCompletionNameResolution namesRes = result.Resolve(new ResolutionContext(cco, new FixedTextLocation(icons.ParentTextLocation, textCoordinates)));

							if (namesRes != null && namesRes.Count > 0)
							{
								// With one matching name its representant is used, otherwise the
								// first match.
								ICodeCompletionObjectResolution res = namesRes.Count == 1 ? namesRes.Representant : namesRes[0];
								if (res.Count > 0 && res.IsClassificationConsistent)
								{
									ICodeCompletionObject ccObj = res.Representant.Object;
									CodeCompletionClassification classification = ccObj.Classification;

									// A local variable reference takes the declaration its parent
									// yields, if that is a type; a type declaration is used
									// directly with its resolution attached; an object that
									// provides a type gives that type; any other classification
									// leaves the type null.
									if (classification == CodeCompletionClassification.DeclarationLocalVariableReference)
									{
										TypeSubstitutionMap substitutionMapOfType;
										ICodeCompletionObject type = ccObj.Parent.GetNamespaceOrTypeDeclaration(res.Representant.SubstitutionMap, out substitutionMapOfType);
										if (type.Classification.IsTypeDeclaration())
										{
											ccType = new DefaultTypeLiteralName(type.BuildTypeName(substitutionMapOfType, true, true));
											ccContext = new ResolutionContext(type.GetCompilationUnit());
										}
									}
									else if (classification.IsTypeDeclaration())
									{
										ccType = new DefaultTypeLiteralNamePreresolved(ccObj.BuildTypeName(res.Representant.SubstitutionMap, true, true), res);
										ccContext = new ResolutionContext(ccObj.GetCompilationUnit());
									}
									else if (classification.IsTypeProvided())
									{
										ccType = ccObj.Type;
										ccContext = new ResolutionContext(ccObj.GetResolutionObject());
									}
								}
							}
						}
					}
				}
			}

			context = ccContext;
			return ccType;
		}

		/// <summary>
		/// True when the region's type equals declareType or derives from it; if either is null,
		/// true only when both are.
		/// </summary>
		public bool IsRegionTypeSubclassOfType(ITypeLiteral declareType, ResolutionContext declareContext)
		{
            ResolutionContext context;
			ITypeLiteral ccType = GetRegionType(out context);
			return CanConvertTo(declareType, declareContext, ccType, context);
		}

		private bool CanConvertTo(ITypeLiteral declareType, ResolutionContext declareContext, ITypeLiteral expressionType, ResolutionContext expressionContext)
		{
			if (declareType == null || expressionType == null)
				return declareType == expressionType;

			if (declareType.Category == TypeLiteralCategory.Type)
			{
				ICodeCompletionObjectResolution declareTypeObject = new Resolver(declareContext).ResolveTypeLiteral(declareType);

				// Walks up the expression type's base types, resolving each in the context it came
				// from: for C deriving from B and declareType B, C fails and then B matches. Ends
				// with false at a type with no base type.
				while (true)
				{
					ICodeCompletionObjectResolution expressiontypeObject = new Resolver(expressionContext).ResolveTypeLiteral(expressionType);

					if (declareTypeObject.TypeEquals(expressiontypeObject))
						return true;


					ICodeCompletionObject tmpContext;
					ICodeCompletionBaseTypes baseTypes = expressiontypeObject.GetBaseTypes(out tmpContext);
					if (baseTypes == null)
						return false;
					expressionType = baseTypes.BaseType;
					if (expressionType == null)
						return false;

					expressionContext = new ResolutionContext(tmpContext);
				}
			}
            // Categories other than Type get only this direct comparison with empty substitution
            // maps, with no base type walk.
            return Utility.TypeEquals(declareType, TypeSubstitutionMap.EmptyMap, declareContext, expressionType, TypeSubstitutionMap.EmptyMap, expressionContext);
		}

	} // IconCommandRegion



	public class IconCommandExpression
	{
		IconCommandExpressionCollection expressions;
		IconCommandRegion region;
		
		public IconCommandExpressionCollection Expressions
		{
			get
			{
				lock (this)
				{
					// Created lazily under the lock so concurrent first reads get the same
					// instance.
					if (expressions == null)
						expressions = new IconCommandExpressionCollection();

					return expressions;
				}
			}
		}

		public IconCommandRegion Region
		{
			get
			{
				return region;
			}
		}

		public IconCommandExpression()
		{
			region = new IconCommandRegion();
		}

		public class IconCommandExpressionCollection : CollectionBase
		{
			public IconCommandExpression this[int i]
			{
				get
				{
					return (IconCommandExpression)this.List[i];
				}
				set
				{
					this.List[i] = value;
				}
			}

			public int Add(IconCommandExpression point)
			{
				return this.List.Add(point);
			}

			public void Insert(int index, IconCommandExpression value)
			{
				this.List.Insert(index, value);
			}

			/// <summary>
			/// CollectionBase calls this on Add, Insert and indexer set, which keeps every item an
			/// IconCommandExpression.
			/// </summary>
			protected override void OnValidate(Object value)
			{
				if (!(value is IconCommandExpression))
				{
					throw new ArgumentException("value");
				}
			}

		} // IconCommandExpressionCollection

	} // IconCommandExpression
}
