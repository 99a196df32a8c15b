/*
 * Describes a class or value type by its module, its metadata token and optional generic
 * arguments. Create sends TypeSpec tokens through the signature blob parser and wraps all other
 * tokens directly. The class is resolved lazily from the module, and the code-completion name and
 * the runtime debugger type are derived from it together with the generic arguments.
 */
using System;

using MELMEREN.CorDebugApi;
using MELMEREN.MetadataApi;
using MELMEREN.Debugging.CorBlobParsers;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Debugging
{
	// Static object/value type information. Free from debugging session.
	internal sealed class DebugTypeStaticObject : DebugTypeStatic
	{
		public static IDebugType Create(
			DebugModule module,
			mdToken typeDefRef,
			IDebugType[] genArgs
			)
		{
			// A TypeSpec token carries a signature rather than a definition. Its blob is read from
			// metadata and parsed, with genArgs passed to the parser, into whatever description it
			// denotes.
			if (typeDefRef.TokenType == CorTokenType.mdtTypeSpec)
			{
				IntPtr pvSig;
				uint cbSig;
				module.mdImport.GetTypeSpecFromToken(
					typeDefRef,
					out pvSig,
					out cbSig
					);

				CorBlobParserDebugType<object, object, object, object> blobParser = new CorBlobParserDebugType<object, object, object, object>(
					new CorBlobReader(pvSig, cbSig),
					module,
					genArgs,
					null
					);

				IDebugType type;
				blobParser.ParseTypeSpecBlob(out type);
				return type;
			}
			else
			{
				return new DebugTypeStaticObject(
					module,
					typeDefRef,
					genArgs
					);
			}
		}


		private readonly DebugModule module;
		private readonly mdToken typeDefRef;
		/// <summary>
		/// Null means there are no generic arguments, which GenericArgumentCount reports as 0.
		/// </summary>
		private readonly IDebugType[] genArgs;


		private DebugTypeStaticObject(
			DebugModule module,
			mdToken typeDefRef,
			IDebugType[] genArgs
			)
			:
			base(
				module.Debugger,
				DebugTypeCategory.Object
				)
		{
			this.module = module;
			this.typeDefRef = typeDefRef;
			this.genArgs = genArgs;
		}


		public override uint GenericArgumentCount
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return (this.genArgs == null
					? 0
					: (uint)this.genArgs.Length);
			}
		}

		public override IDebugType GetGenericArgument(int index)
		{
			if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

			// With no arguments, the base throws ArgumentOutOfRangeException; with arguments, an
			// out-of-range index fails on the array access.
			return ((this.genArgs != null)
				? this.genArgs[index]
				: base.GetGenericArgument(index)
				);
		}

		public override bool IsValueType
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return this.Class.IsValueType;
			}
		}

		public override bool IsSystemObject
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return this.Class.IsSystemObject;
			}
		}

		private DebugClass cls = null;
		public override DebugClass Class
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				// Resolved once from the module through the dispatcher; a disposed instance leaves
				// it null.
				if (this.cls == null)
				{
					this.debugger.safeDispatcher.Invoke(delegate
					{
						if (!this.IsDisposed)
						{
							this.cls = this.module.GetClass(this.typeDefRef);
						}
					}
					);
				}

				return this.cls;
			}
		}

		private ITypeLiteral ccType = null;
		public override ITypeLiteral CodeCompletionType
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				if (this.ccType == null)
				{
					this.debugger.safeDispatcher.Invoke(delegate
					{
						if (!this.IsDisposed)
						{
							var cls = this.Class;

							ITypeLiteral[] genArgsName;
							// Each generic argument contributes its own code-completion literal,
							// which the class uses to render the full type name.
							if (this.genArgs == null)
							{
								genArgsName = null;
							}
							else
							{
								int cntGenArgs = this.genArgs.Length;
								genArgsName = new ITypeLiteral[cntGenArgs];
								for (int i = 0; i < cntGenArgs; i++)
								{
									genArgsName[i] = this.genArgs[i].CodeCompletionType;
								}
							}

							this.ccType = new DefaultTypeLiteralName(
								cls.GetTypeName(genArgsName)
								);
						}
					}
					);
				}

				return this.ccType;
			}
		}

		public override ICorDebugType ICDType
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				var cls = this.Class;

				// Generic arguments.
				ICorDebugType[] icdGenArgs;
				// The count comes from the class, so genArgs must hold at least that many entries
				// whenever the class is generic.
				int cntGenArgs = cls.GenericParameterCount;
				if (cntGenArgs > 0)
				{
					icdGenArgs = new ICorDebugType[cntGenArgs];
					for (int i = 0; i < cntGenArgs; i++)
					{
						icdGenArgs[i] = ((IDebugTypeInternal)this.genArgs[i]).ICDType;
					}
				}
				else
				{
					// Non-generic classes pass null with a count of 0. The element type requested
					// below is ValueType for value types and Class otherwise.
					icdGenArgs = null;
				}

				// Create a parameterized type.
				return ((ICorDebugClass2)cls.icdClass).GetParameterizedType(
					(cls.IsValueType
						? CorElementType.ValueType
						: CorElementType.Class),
					(uint)cntGenArgs,
					icdGenArgs
					);
			}
		}
	}
}
