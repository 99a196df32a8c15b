/*
 * Wraps a runtime function and gathers, at construction, its token, symbol method, sequence
 * points, IL code facts, attributes, name and debugging flags. The declaring class, root scope and
 * parameters are loaded lazily on the debugger's safeDispatcher. Each of those delegates rechecks
 * IsDisposed, because the object may be disposed before the delegate runs. Scopes are cached in
 * scopeTable so that one symbol scope maps to one DebugMethodScope. For instance methods the
 * parameter array keeps an implicit this at index 0, which the public parameter members hide by
 * shifting indexes.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Text;


using MELMEREN.CodeCompletion;

using MELMEREN.CorDebugApi;
using MELMEREN.MetadataApi;
using MELMEREN.SymbolStoreApi;

namespace MELMEREN.Debugging {
 /// <summary>
 /// Describes a method.
 /// As a general rule invalid arguments are signaled through ArgumentException and invalid operations on the object are signaled with InvalidOperationException.
 /// </summary>
 public class DebugMethod : DebugBaseObject, IComWrapper<ICorDebugFunction> {
  internal DebugMethod(DebugModule module, ICorDebugFunction icdFunction) {
   if (module==null) throw new ArgumentNullException("module");
   if (icdFunction==null) throw new ArgumentNullException("icdFunction");
   if (module.IsDisposed) throw new ObjectDisposedException("module");

   this.module=module;
   this.icdFunction=icdFunction;
   this.scopeTable=new WeakMapTable<DebugMethodScope, ISymUnmanagedScope>();

   this.token=this.icdFunction.GetToken();

   this.isuMethod=null;
   this.seqPts=null;
   // When the module has no symbol reader, isuMethod and seqPts stay null and HasDebugInfo reports
   // false.
   if (this.module.symReader!=null) {
    try {
     this.isuMethod=this.module.symReader.GetMethod(token);
     this.seqPts=new DebugMethodSequencePoints(this);
    } catch (COMException ex) {
     unchecked {
      const int E_FAIL=(int)0x80004005;
      // Only E_FAIL from the symbol lookup is tolerated, leaving the method without symbols; any
      // other COM error propagates out of the constructor.
      if (ex.ErrorCode!=E_FAIL) throw;
     }
    }
   }
   {
    // If the IL code cannot be read, codeVersionNumber, codeSize and isILCode keep their default
    // zero and false values.
    try {
     ICorDebugCode icdCode=this.icdFunction.GetILCode();
     this.codeVersionNumber=icdCode.GetVersionNumber();
     this.codeSize=icdCode.GetSize();
     this.isILCode=icdCode.IsIL();
    } catch (COMException) {
    }
   }

   uint szName;
   IntPtr unusedNativePtr;
   uint unusedValue;
   // The first GetMethodProps call passes no buffer, so it yields only the name length in szName,
   // together with the class token and attributes. The second call repeats it with a StringBuilder
   // of that size to fetch the name.
   this.module.mdImport.GetMethodProps(token,
                                       out classToken,
                                       null, // no name
                                       0,
                                       out szName,
                                       out this.attr,
                                       out unusedNativePtr, 
                                       out unusedValue, 
                                       out unusedValue, 
                                       out unusedValue);
   if (szName>0) {
    StringBuilder sbName=new StringBuilder((int)szName);
    this.module.mdImport.GetMethodProps(token,
                                        out this.classToken,
                                        sbName,
                                        szName,
                                        out szName,
                                        out attr,
                                        out unusedNativePtr, 
                                        out unusedValue, 
                                        out unusedValue, 
                                        out unusedValue);
    this.name=sbName.ToString();
   } else this.name=String.Empty;

   this.dFlags=DebuggingFlagsFromMethod(this.module, token);
  }

  /// <summary>
  /// Overload for callers holding only the runtime function: it resolves the owning DebugModule
  /// through the debugger and delegates to the token-based overload.
  /// </summary>
  internal static DebuggingFlags DebuggingFlagsFromMethod(Debugger debugger, ICorDebugFunction icdFunction) {
   ICorDebugModule icdModule=icdFunction.GetModule();
   mdToken mdtFunction=icdFunction.GetToken();
   return DebuggingFlagsFromMethod(debugger.GetModule(icdModule), mdtFunction);
  }

  /// <summary>
  /// Each attribute is probed separately, and a non-zero value pointer marks it present, so the
  /// result may combine Hidden and StepThrough. A COMException from a probe just leaves that flag
  /// unset.
  /// </summary>
  internal static DebuggingFlags DebuggingFlagsFromMethod(DebugModule module, mdToken token) {
   DebuggingFlags res=0;

   IMetaDataImport2 mdImport=module.mdImport;
   IntPtr unusedCustomValue;
   uint unusedCustomValueSize;
   try {
    mdImport.GetCustomAttributeByName(token,
                                        "System.Diagnostics.DebuggerHiddenAttribute",
                                        out unusedCustomValue,
                                        out unusedCustomValueSize);
    if (unusedCustomValue!=IntPtr.Zero) {
     res|=DebuggingFlags.Hidden;
    }
   } catch (COMException) {
   }
   try {
    mdImport.GetCustomAttributeByName(token,
                                        "System.Diagnostics.DebuggerStepThroughAttribute",
                                        out unusedCustomValue,
                                        out unusedCustomValueSize);
    if (unusedCustomValue!=IntPtr.Zero) {
     res|=DebuggingFlags.StepThrough;
    }
   } catch (COMException) {
   }

   return res;
  }

  #region IDisposable Members
  /// <summary>
  /// COM references are released on both the disposing and the finalizer path. The scopeTable and
  /// the parameter wrappers are managed objects and are disposed only when disposing is true.
  /// </summary>
  protected override void Dispose(bool disposing) {
   if (this.icdFunction!=null) {
    Marshal.ReleaseComObject(this.icdFunction);
    this.icdFunction=null;
   }
   if (this.isuMethod!=null) {
    Marshal.ReleaseComObject(this.isuMethod);
    this.isuMethod=null;
   }


   if (disposing) {
    this.scopeTable.Dispose();
    if (this.pars!=null) {
     for (int i=0, lim=this.pars.Length; i<lim; i++) this.pars[i].Dispose();
    }
   }
   // not owned
   this.module=null;
   this.pars=null;
   this.cls=null;

   base.Dispose(disposing);
  }
  #endregion

  public object SyncRoot {
   get {return this;}
  }

  public DebugModule Module {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    return this.module;
   }
  }

  /// <summary>
  /// The outer check throws for a method that is already disposed, while the dispatched delegate
  /// returns null if disposal happened before it ran. Names are built from the method's own generic
  /// type parameters.
  /// </summary>
  public GeneralName GetName() {
   if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

   return module.Debugger.safeDispatcher.Invoke(
    delegate {
     if (IsDisposed) return null;
     return Utility.BuildMemberName(
      module.mdImport,
      token,
      Utility.BuildTypeParameters(module.mdImport, token));
    }
    );
  }

  /// <summary>
  /// Same as GetName() but substitutes the caller's type arguments for the generic parameters.
  /// </summary>
  public GeneralName GetName(ITypeLiteral[] genArgs) {
   if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

   return module.Debugger.safeDispatcher.Invoke(
    delegate {
     if (IsDisposed) return null;
     return Utility.BuildMemberName(
      module.mdImport,
      token,
      genArgs);
    }
    );
  }

  public DebugClass Class {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    // Resolved once from classToken; it stays null, and is retried on the next access, if the
    // method was disposed before the delegate ran.
    if (cls==null) {
     this.module.Debugger.safeDispatcher.Invoke(
      delegate {
       if (!IsDisposed)
        this.cls=this.module.GetClass(this.classToken);
      }
     );
    }
    return cls;
   }
  }

  public DebugMethodSequencePoints SequencePoints {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    return this.seqPts;
   }
  }

  public uint CodeSize {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    return this.codeSize;
   }
  }

  public bool IsILCode {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    return this.isILCode;
   }
  }

  public uint CodeVersionNumber {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    return this.codeVersionNumber;
   }
  }

  public MethodAttributes Attributes {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    return this.attr;
   }
  }

  public bool IsStatic {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    return (this.attr&MethodAttributes.Static)!=0;
   }
  }

  public DebugMethodScope RootScope {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    // Fetched lazily; it stays null when there are no symbols or GetRootScope fails, so each later
    // access tries again.
    if (this.rootScope==null) {
     this.module.Debugger.safeDispatcher.Invoke(
      delegate {
       if (!IsDisposed && this.isuMethod!=null) {
        ISymUnmanagedScope scope;
        try {
         scope=this.isuMethod.GetRootScope();
        } catch (COMException) {
         // Not supported
         return;
        }
        // Going through GetScope registers the scope in scopeTable, so later lookups of the same
        // symbol scope reuse this wrapper.
        this.rootScope=this.GetScope(scope);
       }
      }
    );
    }
    return this.rootScope;
   }
  }

  public int ParameterCount {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    this.LoadParameters();
    // pars holds the implicit this at index 0 for instance methods, so it is not counted: an
    // instance method with two declared parameters has pars.Length 3 and reports 2.
    if (!IsStatic) return this.pars.Length-1; // Subtract this
    return this.pars.Length;
   }
  }
  public DebugVariableParameter GetParameter(int i) {
   if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
   this.LoadParameters();
   // For instance methods index i is shifted past this, so i=0 reads pars[1]; no range check is
   // made beyond the array's own.
   if (IsStatic) return this.pars[i];
   return this.pars[i+1];
  }

  public DebugVariableParameter[] Parameters {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    this.LoadParameters();
    // A copy is returned so callers cannot alter the cached array; for instance methods the copy
    // starts after this.
    if (IsStatic) return (DebugVariableParameter[]) this.pars.Clone();
    else {
     DebugVariableParameter[] res=new DebugVariableParameter[this.pars.Length-1];
     Array.Copy(this.pars, 1, res, 0, res.Length);
     return res;
    }
   }
  }
  public DebugVariableParameter ParameterThis {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    // Static methods have no this, so null is returned without loading parameters.
    if (IsStatic) return null;
    this.LoadParameters();
    return this.pars[0];
   }
  }

  public bool HasDebugInfo {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    return !(this.isuMethod==null);
   }
  }

  public DebuggingFlags DebuggingFlags {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    return this.dFlags;
   }
  }

  internal DebugMethodScope GetScope(ISymUnmanagedScope scope) {
   if (scope==null) throw new ArgumentNullException("scope");
   if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

   // Looks the symbol scope up in scopeTable first, and creates and registers a DebugMethodScope
   // only on a miss, keeping one wrapper per scope.
   DebugMethodScope res=this.scopeTable[scope];
   if (res==null) {
    res=new DebugMethodScope(this, scope);
    this.scopeTable.Add(res);
   }
   return res;
  }

  private void LoadParameters() {
   if (this.pars==null) {
    this.module.Debugger.safeDispatcher.Invoke(
     delegate {
      if (!IsDisposed) {
       bool isStatic=(this.attr&MethodAttributes.Static)!=0;
       IMetaDataImport2 mdImport=this.module.mdImport;
       IntPtr enum1=IntPtr.Zero;
       try {
        uint pars;
        // The first EnumParams call with an empty buffer opens the enumerator, whose size
        // CountEnum then reports. The second call reuses the same enumerator to fill parsArr.
        mdImport.EnumParams(ref enum1, this.token, null, 0, out pars);
        mdImport.CountEnum(enum1, out pars);
        // A static method without parameter rows shares the static empty array instead of
        // allocating a new one.
        if (isStatic && pars==0) {
         this.pars=DebugMethod.EmptyDebugVariableParameterArray;
        } else {
         mdToken[] parsArr=new mdToken[pars];
         mdImport.EnumParams(ref enum1, this.token, parsArr, pars, out pars);
         DebugVariableParameter[] parsEntries=new DebugVariableParameter[isStatic?pars:pars+1];
         int j=0;
         if (!isStatic) {
          parsEntries[j++]=new DebugVariableParameter(this, "this", 0);
         }
         for (uint i=0; i<pars; i++) {
          mdToken parToken=parsArr[i];
          #region IMetaDataImport2.GetParamProps parameters
          mdToken mdmndToken;
          uint sequence;
          uint szName;
          uint unused;
          ParameterAttributes parAttr;
          IntPtr unusedNativePtr;
          uint unusedValue;
          #endregion
          mdImport.GetParamProps(parToken,
                                 out mdmndToken,
                                 out sequence,
                                 null, // no name
                                 0,
                                 out szName,
                                 out parAttr,
                                 out unused,
                                 out unusedNativePtr, out unusedValue);
          // A row with sequence 0 describes the return value rather than an argument, so it is
          // skipped.
          if (sequence!=0) {
           StringBuilder sbName=new StringBuilder((int)szName);
           mdImport.GetParamProps(parToken,
                                  out mdmndToken,
                                  out sequence,
                                  sbName, szName,
                                  out szName,
                                  out parAttr,
                                  out unused,
                                  out unusedNativePtr, out unusedValue);
           // Argument slots count this on instance methods, so metadata sequence 1 stays 1 there,
           // while for static methods it becomes 0. This matches the index later passed to
           // GetArgument.
           if (isStatic) --sequence;
           parsEntries[j++]=new DebugVariableParameter(this, sbName.ToString(), sequence);
          }
         }
         // Trimming to j drops slots left by skipped rows. An instance method with two parameters
         // and a return-value row allocates 4 slots, fills 3 and ends with length 3.
         Array.Resize(ref parsEntries, j);
         this.pars=parsEntries;
        }
       } finally {
        // The enumerator is closed even when a metadata call throws.
        if (enum1!=IntPtr.Zero) mdImport.CloseEnum(enum1);
       }
      }// end if (!IsDisposed)
     });
   }
  }

  private static readonly DebugVariableParameter[] EmptyDebugVariableParameterArray=new DebugVariableParameter[0];

  private DebugModule module;

  internal ICorDebugFunction icdFunction;
  private readonly WeakMapTable<DebugMethodScope, ISymUnmanagedScope> scopeTable;

  internal ISymUnmanagedMethod isuMethod;
  private readonly DebugMethodSequencePoints seqPts;

  private readonly uint codeSize;

  private readonly uint codeVersionNumber;
  private readonly MethodAttributes attr;
  private readonly mdToken token;
  private readonly mdToken classToken;
  private readonly string name;
  private readonly DebuggingFlags dFlags;
  private readonly bool isILCode;

  private DebugMethodScope rootScope;
  private DebugClass cls;
  /// <summary>
  /// Cached parameter wrappers, null until LoadParameters runs; for instance methods index 0 is
  /// this.
  /// </summary>
  private DebugVariableParameter[] pars;

  #region IComWrapper<ICorDebugFunction> Members

  ICorDebugFunction IComWrapper<ICorDebugFunction>.ComObject {
   get {return this.icdFunction;}
  }

  #endregion
 }
}
