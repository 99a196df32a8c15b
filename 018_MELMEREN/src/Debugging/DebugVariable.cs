/*
 * Defines named variables that yield a value relative to a stack frame, with method parameters as
 * the concrete case. A parameter's value is not read when GetValue is called. Instead it is
 * wrapped in a dynamic value whose provider first checks that the frame is executing the
 * parameter's method. The provider then asks the frame's IL frame for the argument at the stored
 * index and turns COM failures into status codes.
 */
using System;
using System.Runtime.InteropServices;


using MELMEREN.CorDebugApi;

namespace MELMEREN.Debugging {
 /// <summary>
 /// Describes a variable.
 /// </summary>
 public abstract class DebugVariable : DebugBaseObject {
  /// <summary>
  /// The parameterless form gives the variable an empty name; null names are rejected.
  /// </summary>
  internal DebugVariable(): this(String.Empty) {
  }
  internal DebugVariable(string name) {
   if (name==null) throw new ArgumentNullException("name");
   this.name=name;
  }

  public string Name {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    return this.name;
   }
  }

  public abstract DebugValueStatus HasValue(DebugFrame frame);
  public abstract DebugVariableValue GetValue(DebugFrame frame);

  internal readonly string name;
 }

 /// <summary>
 /// Describes a method parameter.
 /// </summary>
 [CLSCompliant(false)]
 public sealed class DebugVariableParameter : DebugVariable {
  internal readonly DebugMethod method;
  /// <summary>
  /// Argument slot in the IL frame: on instance methods 0 is this and declared parameters start at
  /// 1, while on static methods they start at 0.
  /// </summary>
  internal readonly uint index;

  internal DebugVariableParameter(DebugMethod method, string name, uint index): base(name) {
   if (method==null) throw new ArgumentNullException("method");
   this.method=method;
   this.index=index;
  }

  public DebugMethod Method {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    return this.method;
   }
  }
  public uint Index {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    return this.index;
   }
  }
  
  public override DebugValueStatus HasValue(DebugFrame frame) {
   if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
   if (frame==null) throw new ArgumentNullException("frame");
   if (frame.IsDisposed) throw new ObjectDisposedException("frame");

   // A parameter has a value only in a frame whose current instruction position lies in this
   // parameter's method.
   if (frame.IPPos.Method==this.method) return DebugValueStatus.OK;
   return DebugValueStatus.NotApplicable;
  }

  public override DebugVariableValue GetValue(DebugFrame frame) {
   if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
   if (frame==null) throw new ArgumentNullException("frame");
   if (frame.IsDisposed) throw new ObjectDisposedException("frame");

   // Wraps a provider rather than a value already read, so the argument is fetched through the
   // provider when the dynamic value asks for it.
   return frame.debugger.safeDispatcher.Invoke(
    delegate {
     return new DebugVariableValue(this,
                                   new DebugValueResult(
                                    new DebugValueDynamic(frame.debugger,
                                                          new ValueObjectProvider(this, frame))));
    }
   );
  }

  private class ValueObjectProvider : DebugDynamicObject<ICorDebugValue,DebugValueStatus>.IDynamicObjectProvider {
   public ValueObjectProvider(DebugVariableParameter parameter, DebugFrame frame) {
    this.parameter=parameter;
    this.frame=frame;
   }

   public AccuracyRoot AccuracyRoot {
    get {
     return this.frame.thread.accuracyRoot;
    }
   }

   public ICorDebugValue GetObject(out DebugValueStatus status) {
    status=this.parameter.HasValue(this.frame);
    if (status==DebugValueStatus.OK) {
     try {
      ICorDebugILFrame icdILFrame=this.frame.ICDFrame;
      // A frame without an IL frame cannot supply arguments, so the status becomes Error.
      if (icdILFrame==null) {
       status=DebugValueStatus.Error;
       return null;
      }
      return icdILFrame.GetArgument(this.parameter.index);
     } catch (COMException ex) {
      unchecked {
       const int CORDBG_E_IL_VAR_NOT_AVAILABLE=(int) 0x80131304;
       // The unavailable-IL-variable code gets its own status so it can be told apart from other
       // failures, which all map to Error.
       switch (ex.ErrorCode) {
        case CORDBG_E_IL_VAR_NOT_AVAILABLE:
         status=DebugValueStatus.ErrorILVarNotAvail;
         break;
        default:
         status=DebugValueStatus.Error;
         break;
       }
      }
      return null;
     }
    }
    return null;
   }

   private readonly DebugVariableParameter parameter;
   private readonly DebugFrame frame;
  }
 }
}
