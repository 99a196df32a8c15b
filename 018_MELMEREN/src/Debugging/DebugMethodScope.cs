/*
 * Wraps one lexical scope of a method's symbol information, covering a range of IL offsets, and
 * exposes its local variables and its enclosing scope. FromFrame and FromIPPosition find the
 * innermost scope for an instruction position, searching the scope tree by hand when the symbol
 * reader has no direct lookup. The variables and the parent are loaded on first access through the
 * debugger's safeDispatcher and then kept. Dispose releases the COM scope and disposes the wrapped
 * variables.
 */
using System;
using System.Runtime.InteropServices;


using MELMEREN.CorDebugApi;
using MELMEREN.SymbolStoreApi;

namespace MELMEREN.Debugging
{
	[CLSCompliant(false)]
	public sealed class DebugMethodScope : DebugBaseObject, IComWrapper<ISymUnmanagedScope>
	{
		private DebugMethod method;
		private ISymUnmanagedScope isuScope;
		private readonly uint startOfs;
		private readonly uint endOfs;
		private static readonly DebugVariableLocal[] EmptyDebugVariableLocalArray = new DebugVariableLocal[0];
		private DebugVariableLocal[] variables;
		private DebugMethodScope parent;
		private bool parentLoaded;


		public static DebugMethodScope FromFrame(
			DebugFrame frame
			)
		{
			if (frame == null) throw new ArgumentNullException("frame");
			if (frame.IsDisposed) throw new ObjectDisposedException("frame");

			return DebugMethodScope.FromIPPosition(frame.IPPos);
		}

		public static DebugMethodScope FromIPPosition(
			DebugIPPosition pos
			)
		{
			if (pos == null) throw new ArgumentNullException("pos");

			// Returns null when the method has no debug info or when the offset lookup fails with
			// a COM error.
			return pos.Method.Module.Debugger.safeDispatcher.Invoke<DebugMethodScope>(delegate
			{
				DebugMethod method = pos.Method;
				if ((method != null) && (method.HasDebugInfo))
				{
					ISymUnmanagedScope isuScope;
					try
					{
						isuScope = method.isuMethod.GetScopeFromOffset(pos.Offset);
					}
					catch (COMException)
					{
						return null;
					}
					catch (NotImplementedException)
					{
						// When the reader does not implement offset lookup, the scope tree is
						// searched from the method's root scope instead.
						isuScope = DebugMethodScope.GetLowestScope(method.RootScope.isuScope, pos.Offset);
						return (isuScope == null
							? null
							: method.GetScope(isuScope));
					}
					return method.GetScope(isuScope);
				}

				return null;
			}
			);
		}

		/// <summary>
		/// Finds the deepest scope containing ofs, depth first, with both bounds inclusive; the
		/// first child that contains the offset wins. Example: for a root 0–40 with children 0–10
		/// and 11–40, ofs 15 yields the 11–40 child or its own matching descendant, and ofs 50
		/// yields null.
		/// </summary>
		private static ISymUnmanagedScope GetLowestScope(
			ISymUnmanagedScope scope,
			uint ofs
			)
		{
			uint startOffset = scope.GetStartOffset();
			uint endOffset = scope.GetEndOffset();

			if ((startOffset <= ofs) && (ofs <= endOffset))
			{
				uint childrenCount;
				// The first call, with zero capacity, only reports the child count; the second
				// call fills the array.
				scope.GetChildren(0, out childrenCount, null);
				if (childrenCount > 0)
				{
					ISymUnmanagedScope[] children = new ISymUnmanagedScope[childrenCount];
					scope.GetChildren(childrenCount, out childrenCount, children);
					for (int i = 0; i < childrenCount; i++)
					{
						ISymUnmanagedScope isuScope = DebugMethodScope.GetLowestScope(children[i], ofs);
						if (isuScope != null) return isuScope;
					}
				}

				return scope;
			}

			return null;
		}


		internal DebugMethodScope(
			DebugMethod method,
			ISymUnmanagedScope isuScope
			)
		{
			if (method == null) throw new ArgumentNullException("method");
			if (isuScope == null) throw new ArgumentNullException("isuScope");
			if (method.IsDisposed) throw new ObjectDisposedException("method");

			this.method = method;
			this.isuScope = isuScope;

			// The offsets are read once here, so the StartOffset and EndOffset getters make no COM
			// call.
			this.startOfs = this.isuScope.GetStartOffset();
			this.endOfs = this.isuScope.GetEndOffset();
		}


		protected override void Dispose(
			bool disposing
			)
		{
			// The COM scope is released on both the disposing and the finalizing paths, but the
			// wrapped variables are disposed only when disposing is true.
			if (this.isuScope != null)
			{
				Marshal.ReleaseComObject(this.isuScope);
				this.isuScope = null;
			}

			this.method = null;

			if (disposing)
			{
				if (this.variables != null)
				{
					for (int i = 0, ic = this.variables.Length; i < ic; i++) this.variables[i].Dispose();
				}
			}
			this.variables = null;

			base.Dispose(disposing);
		}


		public DebugMethod Method
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return this.method;
			}
		}

		public int VariableCount
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
				this.LoadVariables();
				return this.variables.Length;
			}
		}

		public DebugVariableLocal GetVariable(
			int i
			)
		{
			if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
			this.LoadVariables();
			return this.variables[i];
		}

		public DebugVariableLocal[] Variables
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
				this.LoadVariables();
				// Returns a copy so that callers cannot replace entries in the cached array.
				return (DebugVariableLocal[])this.variables.Clone();
			}
		}

		public DebugMethodScope ParentScope
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				// parentLoaded records that a lookup already ran, so an outermost scope, a failed
				// COM call or a disposed instance is not queried again and keeps a null parent.
				if ((this.parent == null) && (!this.parentLoaded))
				{
					this.method.Module.Debugger.safeDispatcher.Invoke(delegate
					{
						if (!this.IsDisposed)
						{
							try
							{
								ISymUnmanagedScope isuScope = this.isuScope.GetParent();
								if (isuScope != null)
								{
									this.parent = this.method.GetScope(isuScope);
								}
							}
							catch (COMException)
							{
							}
						}
						this.parentLoaded = true;
					}
					);
				}

				return this.parent;
			}
		}

		public uint StartOffset
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return this.startOfs;
			}
		}

		public uint EndOffset
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return this.endOfs;
			}
		}


		/// <summary>
		/// Builds the variable list once; a scope with no locals shares one static empty array.
		/// </summary>
		private void LoadVariables()
		{
			if (this.variables == null)
			{
				this.method.Module.Debugger.safeDispatcher.Invoke(delegate
				{
					if (!this.IsDisposed)
					{
						uint count = this.isuScope.GetLocalCount();
						if (count == 0)
						{
							this.variables = EmptyDebugVariableLocalArray;
						}
						else
						{
							ISymUnmanagedVariable[] isuVars = new ISymUnmanagedVariable[count];
							// The reader rewrites count with the number it actually returned, and
							// that number sizes the result array.
							this.isuScope.GetLocals(count, out count, isuVars);

							DebugVariableLocal[] variables = new DebugVariableLocal[count];
							int iVars = 0;
							for (uint i = 0; i < count; i++)
							{
								ISymUnmanagedVariable isuVar = isuVars[i];

								try
								{
									// Compiler-generated locals are skipped; a variable whose
									// attributes cannot be read is kept.
									if (isuVar.GetAttributes() == CorSymVarFlag.VAR_IS_COMP_GEN) continue;
								}
								catch (COMException) {}

								variables[iVars++] = new DebugVariableLocal(
									this,
									isuVar
									);
							}
							// Trims the array to the locals that were kept. Example: five locals,
							// two of them compiler-generated, leave an array of three.
							Array.Resize(ref variables, iVars);

							this.variables = variables;
						}
					}
				}
				);
			}
		}


		#region IComWrapper<ISymUnmanagedScope> メンバ

		ISymUnmanagedScope IComWrapper<ISymUnmanagedScope>.ComObject
		{
			get { return this.isuScope; }
		}

		#endregion

	}
}
