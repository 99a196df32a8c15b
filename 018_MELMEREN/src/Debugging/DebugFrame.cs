/*
 * Wraps one managed stack frame of a debugged thread and exposes its position, its generic
 * arguments, its caller and its variable values. The static helpers walk chains and frames through
 * GetCaller. They skip unmanaged chains, frames that are not IL frames and frames whose method
 * carries the Hidden debugging flag. Each DebugFrame computes its IP position, document position,
 * caller frame and generic arguments lazily and caches them, and OnNewDynamicObject clears those
 * caches. A caller frame gets its underlying frame from CallerFrameObjectProvider, which takes the
 * parent frame's current frame and applies GetCallerILFrame.
 */
using System;
using System.Collections.Generic;
using MELMEREN.CorDebugApi;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Debugging
{
	[CLSCompliant(false)]
	public class DebugFrame : DebugDynamicObject<ICorDebugILFrame,object>
	{
		/// <summary>
		/// Shared sentinel for "no frame"; its type overrides Dispose with an empty body, so
		/// disposing the shared instance does nothing.
		/// </summary>
		public static readonly DebugFrame Null = new DebugFrameNull();
		
		#region Why this frame finding is so complex
		
		/*
		 In .NET, almost all frames are ICorDebugILFrame. (Only some old, obsolete frames are not.)
		 There can be several iterations on GetCaller, because there are frames that should otherwise be in the same chain (because there is no change in stack), but are split up intentionally (e.g. due to exception handling).
		 
		 There are native frames, but they use different chains than the managed ones.
		*/
		
		internal static ICorDebugILFrame GetFirstILFrame(Debugger debugger, ICorDebugChain icdChain)
		{
			// Outer loop moves through chains toward the callers, and the inner loop moves through
			// the frames of each managed chain, starting at the active frame. Returns the first
			// visible IL frame found, or null once the chains run out.
			while (icdChain!=null)
			{
				// Unmanaged chains are skipped whole, since native frames sit in chains of their
				// own.
				if (icdChain.IsManaged())
				{
					ICorDebugFrame icdFrame = icdChain.GetActiveFrame();
					while (icdFrame!=null)
					{
						ICorDebugILFrame icdILFrame = icdFrame as ICorDebugILFrame;
						if (icdILFrame!=null)
						{
							if (IsILFrameVisible(debugger,icdILFrame)) return icdILFrame;
						}
						// Frames that are not IL frames, and hidden IL frames, are passed over by
						// moving on to their caller.
						icdFrame = icdFrame.GetCaller();
					}
				}
				icdChain = icdChain.GetCaller();
			}
			return null;
		}
		
		/// <summary>
		/// Searches the rest of the frame's own chain first, then the chains above it. Example: if
		/// caller B is hidden and B's caller C is visible, C is returned; if the chain ends first,
		/// the search continues in the calling chain.
		/// </summary>
		internal static ICorDebugILFrame GetCallerILFrame(Debugger debugger, ICorDebugILFrame icdFrame)
		{
			ICorDebugFrame icdCallerFrame = icdFrame.GetCaller();
			while (icdCallerFrame!=null)
			{
				ICorDebugILFrame icdCallerILFrame = icdCallerFrame as ICorDebugILFrame;
				if (icdCallerILFrame!=null)
				{
					if (IsILFrameVisible(debugger,icdCallerILFrame)) return icdCallerILFrame;
				}
				icdCallerFrame = icdCallerFrame.GetCaller();
			}
			
			// Starts from the chain that called this frame's chain; null here means the frame was
			// in the outermost chain.
			ICorDebugChain icdChain = icdFrame.GetChain().GetCaller();
			if (icdChain==null) return null;
			
			return GetFirstILFrame(debugger,icdChain);
		}
		
		/// <summary>
		/// A frame counts as visible when the Hidden bit is clear in the DebuggingFlags of its
		/// method.
		/// </summary>
		private static bool IsILFrameVisible(Debugger debugger, ICorDebugILFrame icdILFrame)
		{
			ICorDebugFunction icdFunction = icdILFrame.GetFunction();
			return (DebugMethod.DebuggingFlagsFromMethod(debugger,icdFunction) & DebuggingFlags.Hidden) == 0;
		}
		
		#endregion
		
		#region Constructors
		
		internal DebugFrame() // used by DebugFrameNull
		{
		}
		
		/// <summary>
		/// The thread's Debugger is handed to the base class, and the thread is kept for building
		/// caller frames and for the provider's AccuracyRoot.
		/// </summary>
		internal DebugFrame(DebugThread thread, IDynamicObjectProvider dynamicObjectProvider)
			: base(CheckForNull(thread,"thread").Debugger,dynamicObjectProvider)
		{
			this.thread = thread;
		}
		
		#endregion
		
		#region Public properties

		/// <summary>
		/// The debugger instance that this debug object belongs to.
		/// If the debugger is stopped (it has no managed process) the returned value is null,
		/// so after receiving a non-null value you can continue safely to use it WHILE the process doesn't exit.
		/// </summary>
		public Debugger Debugger
		{
			get
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				return debugger;
			}
		}

		/// <summary>
		/// The types that are given as the generic arguments for the type that is the enclosing type of the method which executes in this frame.
		/// Returns null if the debugger is stopped (<see cref="Debugger"/>==null) or if this frame is dead (<see cref="IsNull"/> or !<see cref="IsValid"/>).
		/// The returned array can have zero length if the enclosing type takes no generic parameters.
		/// </summary>
		public ITypeLiteral[] GenericTypeArguments
		{
			get
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				if (debugger==null) return null;
				// Loads both generic arrays in one pass; the result stays null when no underlying
				// frame exists.
				LoadGenericArguments();
				return genericTypeArguments;
			}
		}
		
		/// <summary>
		/// The types that are given as the generic arguments for the method that executes in this frame.
		/// Returns null if the debugger is stopped (<see cref="Debugger"/>==null) or if this frame is dead (<see cref="IsNull"/> or !<see cref="IsValid"/>).
		/// The returned array can have zero length if the method takes no generic parameters (directly).
		/// </summary>
		public ITypeLiteral[] GenericMemberArguments
		{
			get
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				if (debugger==null) return null;
				LoadGenericArguments();
				return genericMemberArguments;
			}
		}
		
		public DebugFrame CallerFrame
		{
			get
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				// Returns the Null sentinel rather than null, so callers can chain CallerFrame
				// reads.
				if (debugger==null) return Null;
				
				CheckDynamicObject();
				
				// Created once and cached. The new frame gets its underlying frame through the
				// provider rather than directly; if this frame was disposed before the delegate
				// ran, Null is cached instead.
				if (callerFrame==null) debugger.safeDispatcher.Invoke(delegate
				{
					if (IsDisposed)
					{
						callerFrame = Null;
						return;
					}
					callerFrame = new DebugFrame(thread,new CallerFrameObjectProvider(this));
				});
				return callerFrame;
			}
		}
		
		public DebugDocumentPosition DocPos
		{
			get
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				if (debugger==null) return DebugDocumentPosition.Null;
				
				CheckDynamicObject();
				
				if (docPos==null)
				{
					DebugIPPosition ipPos = IPPos;
					// Derived from IPPos and cached until OnNewDynamicObject clears it.
					docPos = ipPos!=null ? ipPos.ToDocumentPosition() : DebugDocumentPosition.Null;
				}
				return docPos;
			}
		}
		
		public DebugIPPosition IPPos
		{
			get
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				if (debugger==null) return DebugIPPosition.Null;
				
				return debugger.safeDispatcher.Invoke<DebugIPPosition>(delegate
				{
					CheckDynamicObject();
					
					if (ipPos==null)
					{
						if (IsDisposed) ipPos = DebugIPPosition.Null;
						else if (icdFrame==null) ipPos = DebugIPPosition.Null;
						else
						{
							uint ip;
							CorDebugMappingResult mappingResult;
							// ip receives the IL offset within the function; the mapping result is
							// not used.
							icdFrame.GetIP(out ip,out mappingResult);
							
							ICorDebugFunction icdFunction = icdFrame.GetFunction();
							ICorDebugModule icdModule = icdFunction.GetModule();
							DebugModule module = debugger.GetModule(icdModule);
							DebugMethod method = module.GetMethod(icdFunction);
							
							// With debug info, the sequence point index for ip is looked up;
							// without it, the index is 0.
							if (method.HasDebugInfo)
							{
								uint ipIndex = method.SequencePoints.FindIPIndex(ip);
								ipPos = new DebugIPPosition(method,ip,ipIndex);
							}
							else ipPos = new DebugIPPosition(method,ip,0);
						}
					}
					
					return ipPos;
				});
			}
		}
		
		public bool HasDebugInfo
		{
			get
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				DebugIPPosition ipPos = IPPos;
				// False when IPPos is the Null position, which covers a stopped debugger or a
				// missing frame.
				return !ipPos.IsNull && ipPos.Method.HasDebugInfo;
			}
		}

		public bool IsNull
		{
			get
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				CheckDynamicObject();
				// True when no underlying IL frame is currently held.
				return icdFrame==null;
			}
		}
		
		#endregion

		public DebugVariableValue[] GetActiveVariablesValues()
		{
			if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
			if (debugger==null) return EmptyDebugVariableValueArray;
			
			return thread.Debugger.safeDispatcher.Invoke<DebugVariableValue[]>(delegate
			{
				if (IsDisposed) return EmptyDebugVariableValueArray;

				CheckDynamicObject();
				
				// Walks from the scope returned by FromFrame through each ParentScope until null.
				// Each scope's variables are added in index order, so a scope's values come before
				// those of the scopes enclosing it.
				DebugMethodScope scope = DebugMethodScope.FromFrame(this);
				if (scope==null) return EmptyDebugVariableValueArray;
				
				List<DebugVariableValue> variablesValues = new List<DebugVariableValue>();
				while (scope!=null)
				{
					int n = scope.VariableCount;
					for (int i=0; i<n; i++)
					{
						DebugVariableLocal variable = scope.GetVariable(i);
						variablesValues.Add(variable.GetValue(this));
					}
					
					scope = scope.ParentScope;
				}
				return variablesValues.ToArray();
			});
		}
		
		public DebugVariableValue[] GetParametersValues()
		{
			return GetParametersValues(false);
		}
		/// <summary>
		/// With includeThis, the this value comes first, but only if the method has one; the
		/// parameters then follow in index order. Example: an instance method with two parameters
		/// gives three values.
		/// </summary>
		public DebugVariableValue[] GetParametersValues(bool includeThis)
		{
			if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
			if (debugger==null) return EmptyDebugVariableValueArray;

			return debugger.safeDispatcher.Invoke<DebugVariableValue[]>(delegate
			{
				if (IsDisposed) return EmptyDebugVariableValueArray;

				CheckDynamicObject();

				DebugMethod method = IPPos.Method;
				// The Null position has no method, so an empty array results.
				if (method==null) return EmptyDebugVariableValueArray;
				
				List<DebugVariableValue> parameterValues = new List<DebugVariableValue>();
				
				if (includeThis)
				{
					DebugVariableValue thisValue = GetThisValue();
					if (thisValue!=null) parameterValues.Add(thisValue);
				}
				
				int nParameters = method.ParameterCount;
				for (int i=0; i<nParameters; i++)
				{
					DebugVariableParameter parameter = method.GetParameter(i);
					parameterValues.Add(parameter.GetValue(this));
				}
				return parameterValues.ToArray();
			});
		}
		/// <summary>
		/// Returns null when the debugger is stopped, when the frame is disposed or has no method,
		/// or when the method has no this parameter.
		/// </summary>
		public DebugVariableValue GetThisValue()
		{
			if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
			if (debugger==null) return null;

			return debugger.safeDispatcher.Invoke<DebugVariableValue>(delegate
			{
				if (IsDisposed) return null;
				
				CheckDynamicObject();
				
				DebugMethod method = IPPos.Method;
				if (method==null) return null;
				
				DebugVariableParameter thisVariable = method.ParameterThis;
				if (thisVariable==null) return null;
				
				return thisVariable.GetValue(this);
			});
		}
		
		public DebugVariableValue[] GetValues(DebugVariable[] vars)
		{
			if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
			if (vars==null) throw new ArgumentNullException("vars");
			// An empty input returns the shared empty array without going through the dispatcher.
			if (debugger==null || vars.Length==0) return EmptyDebugVariableValueArray;
			
			return debugger.safeDispatcher.Invoke<DebugVariableValue[]>(delegate
			{
				if (IsDisposed) return EmptyDebugVariableValueArray;
				CheckDynamicObject();

				List<DebugVariableValue> values = new List<DebugVariableValue>();
				int length = vars.Length;
				for(int i = 0; i < length;i++)
				{
					DebugVariable var = vars[i];
					// Values keep the order of vars, one value per entry.
					values.Add(var.GetValue(this));
				}
				return values.ToArray();
			});
		}

		#region IDynamicObject Members
		
		/// <summary>
		/// Clears every cached value so the next read is computed against the new frame; status is
		/// ignored. callerFrame is kept, because its provider reads this frame's current icdFrame
		/// each time.
		/// </summary>
		internal override void OnNewDynamicObject(ICorDebugILFrame newDynamicObject, object status)
		{
			icdFrame = newDynamicObject;
			
			docPos = null;
			ipPos = null;
			
			genericTypeArguments = null;
			genericMemberArguments = null;
			genericArgumentsLoaded = false;
		}
		
		#endregion
		
		#region Internal properties
		
		internal ICorDebugILFrame ICDFrame
		{
			get
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				CheckDynamicObject();
				return icdFrame;
			}
		}
		
		#endregion
		
		/// <summary>
		/// EnumerateTypeParameters returns the class's generic arguments first and the method's
		/// after them. Example: a class with 1 parameter and a method with 2 give 3 types, split
		/// into [0] and [1..2].
		/// </summary>
		private void LoadGenericArguments()
		{
			CheckDynamicObject();
			
			if (!genericArgumentsLoaded)
			{
				debugger.safeDispatcher.Invoke(delegate
				{
					if (!IsDisposed)
					{
						// Checked again inside the delegate, because the frame may have been
						// disposed after the outer check.
						CheckDynamicObject();
						
						if (icdFrame!=null)
						{
							ICorDebugTypeEnum genericTypeEnum = ((ICorDebugILFrame2)icdFrame).EnumerateTypeParameters();
							uint genericCount = genericTypeEnum.GetCount();
							ICorDebugType[] genericTypes = new ICorDebugType[genericCount];
							// Next writes the number of types actually returned back into
							// genericCount, which sizes the method part below.
							genericTypeEnum.Next(genericCount,genericTypes,out genericCount);
							
							ICorDebugFunction icdFunction = icdFrame.GetFunction();
							DebugClass debugClass = debugger.GetClassFrom(icdFunction.GetClass());
							int genericParamCount = debugClass.GenericParameterCount;
							ITypeLiteral[] arrTypeTypeParams = new ITypeLiteral[genericParamCount];
							for (int i=0; i<genericParamCount; i++)
							{
								arrTypeTypeParams[i] = Utility.BuildTypeLiteral(debugger,genericTypes[i]);
							}
							ITypeLiteral[] arrMethodTypeParams = new ITypeLiteral[genericCount-genericParamCount];
							for (int i=genericParamCount; i<genericCount; i++)
							{
								arrMethodTypeParams[i-genericParamCount] = Utility.BuildTypeLiteral(debugger,genericTypes[i]);
							}
							
							genericTypeArguments = arrTypeTypeParams;
							genericMemberArguments = arrMethodTypeParams;
						}
					}
					// Set even when disposed or when no frame exists, so the load is not repeated;
					// both arrays then stay null.
					genericArgumentsLoaded = true;
				});
			}
		}
		
		#region Fields
		internal readonly DebugThread thread;
		/// <summary>
		/// Current underlying frame; null when none is held.
		/// </summary>
		private ICorDebugILFrame icdFrame;
		
		/// <summary>
		/// One shared empty array, returned wherever there are no values.
		/// </summary>
		private static readonly DebugVariableValue[] EmptyDebugVariableValueArray = new DebugVariableValue[0];
		
		private DebugFrame callerFrame;
		private DebugDocumentPosition docPos;
		private DebugIPPosition ipPos;
		
		/// <summary>
		/// Kept apart from the arrays because they can still be null after a load.
		/// </summary>
		private bool genericArgumentsLoaded;
		private ITypeLiteral[] genericTypeArguments;
		private ITypeLiteral[] genericMemberArguments;
		#endregion
		
		#region Null variant
		private class DebugFrameNull : DebugFrame
		{
			protected override void Dispose(bool disposing)
			{
			}
		}
		#endregion
		
		#region IDynamicObjectProvider for CallerFrame
		/// <summary>
		/// Supplies a caller frame's underlying frame on demand, from the current state of the
		/// frame that created it.
		/// </summary>
		private class CallerFrameObjectProvider : DebugDynamicObject<ICorDebugILFrame,object>.IDynamicObjectProvider
		{
			private readonly DebugFrame frame;
			
			public CallerFrameObjectProvider(DebugFrame frame)
			{
				this.frame = frame;
			}
			
			public AccuracyRoot AccuracyRoot
			{
				get
				{
					return frame.thread.accuracyRoot;
				}
			}
			
			/// <summary>
			/// Refreshes the parent frame first, then returns the first visible IL frame above the
			/// parent's frame. Returns null when the parent holds no frame.
			/// </summary>
			public ICorDebugILFrame GetObject(out object status)
			{
				status = null;
				frame.CheckDynamicObject();
				
				ICorDebugILFrame icdILFrame = frame.icdFrame;
				if (icdILFrame==null) return null;
				return DebugFrame.GetCallerILFrame(frame.debugger,icdILFrame);
			}
		}
		#endregion
	}
}
