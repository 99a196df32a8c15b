/*
 * Wraps a symbol-store document for a loaded module. Its URL is read once at construction, and
 * position queries are answered through the module's symbol reader. COM work runs on the
 * debugger's safeDispatcher, and disposal is rechecked inside each delegate. Symbol failures come
 * back as null or UInt32.MaxValue instead of being thrown.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

using MELMEREN.CorDebugApi;
using MELMEREN.MetadataApi;
using MELMEREN.SymbolStoreApi;

namespace MELMEREN.Debugging {
 /// <summary>
 /// Describes a document.
 /// </summary>
 public sealed class DebugDocument : DebugBaseObject, IComWrapper<ISymUnmanagedDocument> {
  /// <summary>
  /// Uses the two-call buffer pattern: the first GetURL call passes a zero-length buffer and only
  /// reports the needed length, which then sizes the StringBuilder for the second call that fills
  /// it.
  /// </summary>
  internal static string GetUrl(ISymUnmanagedDocument doc) {
   uint len;
   doc.GetURL(0, out len, null);
   StringBuilder sbUrl=new StringBuilder((int) len);
   doc.GetURL(len, out len, sbUrl);
   return sbUrl.ToString();
  }

  internal DebugDocument(DebugModule module, ISymUnmanagedDocument isuDoc) {
   if (module==null) throw new ArgumentNullException("module");
   if (isuDoc==null) throw new ArgumentNullException("isuDoc");
   if (module.IsDisposed) throw new ObjectDisposedException("module");

   this.module=module;
   this.isuDoc=isuDoc;
   // The URL is cached here, so URL and HasSameURL need no further COM call.
   this.url=DebugDocument.GetUrl(this.isuDoc);
  }

  #region IDisposable Members
  protected override void Dispose(bool disposing) {
   if (this.isuDoc!=null) {
    Marshal.ReleaseComObject(this.isuDoc);
    this.isuDoc=null;
   }

   // not owned
   this.module=null;

   base.Dispose(disposing);
  }
  #endregion

  public DebugModule Module {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    return this.module;
   }
  }
  public string URL {
   get {
    if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    return this.url;
   }
  }

  public bool HasSameURL(DebugDocument doc) {
   if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
   if (doc==null) throw new ArgumentNullException("doc");
   if (doc.IsDisposed) throw new ObjectDisposedException("doc");

   // URLs count as equal when String.CompareTo on the two cached strings returns 0.
   return this.url.CompareTo(doc.url)==0;
  }

  public DebugMethod GetMethodFromDocumentPosition(uint line, uint column) {
   // Without a symbol reader no position can be mapped, so null is returned before anything is
   // dispatched.
   if (module.symReader==null) return null;

   return module.Debugger.safeDispatcher.Invoke(
    delegate {
     if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);
     if (module.IsDisposed) throw new ObjectDisposedException("module");

     ISymUnmanagedMethod isuMethod;
     try {
      isuMethod=this.module.symReader.GetMethodFromDocumentPosition(this.isuDoc, line, column);
     } catch (COMException) {
      return null;
     }
     if (isuMethod==null) return null;

     // The symbol method's token links symbols to the runtime: the module turns it into an
     // ICorDebugFunction, and GetMethod yields the matching DebugMethod wrapper.
     mdToken mdMethod=isuMethod.GetToken();
     ICorDebugFunction icdFunction;
     try {
      icdFunction=this.module.icdModule.GetFunctionFromToken(mdMethod);
     } catch (COMException) {
      // Cannot determine method
      return null;
     }
     if (icdFunction==null) return null;

     return this.module.GetMethod(icdFunction);
    }
   );
  }

  public uint FindClosestSPLine(uint line) {
   return module.Debugger.safeDispatcher.Invoke(
    () => {
     if (IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

     while (true) {
      uint line2;
      try {
       line2=this.isuDoc.FindClosestLine(line);
      } catch (COMException) {
       return UInt32.MaxValue;
      }
      switch (line2) {
       case 0xFEEFED:
       case 0xFEEFEE:
        // marked as hidden
        line++;
        break;
       default:
        return line2;
      }
     }
    }
   );
  }

  internal ISymUnmanagedDocument isuDoc;
  private DebugModule module;

  private readonly string url;
  private readonly bool hasEmbeddedSource;

  #region IComWrapper<ISymUnmanagedDocument> Members

  ISymUnmanagedDocument IComWrapper<ISymUnmanagedDocument>.ComObject {
   get {return this.isuDoc;}
  }

  #endregion

 }
}
