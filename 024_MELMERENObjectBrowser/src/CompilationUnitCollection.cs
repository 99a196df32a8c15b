using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.ReflectedData;
using MELMEREN.Localization;

namespace MELMEREN.ObjectBrowser
{
  /// <summary>
  /// Represents a collection of AST roots.
  ///
  /// Provides functionality such as inserting, deleting and fetching AST roots.
  /// </summary>
  public class CompilationUnitCollection : ICloneable, IEnumerable
  {
   /// <summary>
   /// Default constructor.
   /// </summary>
   public CompilationUnitCollection()
   {
    // units holds every inserted root in insertion order; save is kept as a subset of units, so
    // CountSave never exceeds Count.
    this.units = new System.Collections.ArrayList();
    this.save = new System.Collections.ArrayList();
   }

   /// <summary>
   /// Returns an array of inserted AST roots. Each root has <see cref="MELMEREN.CodeCompletion.CodeCompletionClassification.RootNamespace" /> classification.
   /// </summary>
   /// <returns>An array of <see cref="MELMEREN.CodeCompletion.NamespaceCodeCompletion" />.</returns>
   public MELMEREN.CodeCompletion.ICodeCompletionObject[] ToArray()
   {
    // ArrayList.ToArray with an element type copies the items, so a caller may change the returned
    // array without touching the collection.
    return (MELMEREN.CodeCompletion.ICodeCompletionObject[]) this.units.ToArray(typeof(MELMEREN.CodeCompletion.ICodeCompletionObject));
   }

   /// <summary>
   /// The number of inserted AST roots.
   /// </summary>
   public int Count
   {
    get
    {
     return this.units.Count;
    }
   }

   /// <summary>
   /// The number of inserted AST roots, which have to be saved on persistence layer.
   /// </summary>
   /// <remarks>
   /// Some of inserted objects can be temporary, and therefore can't be saved in common sense.
   /// </remarks>
   public int CountSave
   {
    get
    {
     return this.save.Count;
    }
   }

   /// <summary>
   /// Fetch an AST root from the collection by its index.
   /// </summary>
   /// <param name="idx">Index of AST root in the collection.</param>
   /// <returns>An AST root. The root has <see cref="MELMEREN.CodeCompletion.CodeCompletionClassification.RootNamespace" /> classification.</returns>
   public MELMEREN.CodeCompletion.ICodeCompletionObject GetAt(int idx)
   {
    // The index range is checked by ArrayList, which throws ArgumentOutOfRangeException for a
    // negative index or one at or past Count.
    return (MELMEREN.CodeCompletion.ICodeCompletionObject) this.units[idx];
   }

   /// <summary>
   /// Inserts an AST root in the collection.
   /// </summary>
   /// <param name="compilationUnit">AST root. Has to be created from <see cref="MELMEREN.CodeCompletion.NamespaceCodeCompletion" /> class only. In other words, the root has to have the <see cref="MELMEREN.CodeCompletion.CodeCompletionClassification.RootNamespace" /> classification.</param>
   /// <returns>Inserted AST root.</returns>
   public MELMEREN.CodeCompletion.ICodeCompletionObject Add(MELMEREN.CodeCompletion.ICodeCompletionObject compilationUnit)
   {
    return this.Add(compilationUnit, true);
   }

   /// <summary>
   /// Inserts an AST root in the collection from a physical file.
   /// </summary>
   /// <param name="fileName">Physical file path and name. It should represent a valid compiled dll of an .NET assembly.</param>
   /// <returns>Inserted AST root.</returns>
   public MELMEREN.CodeCompletion.ICodeCompletionObject Add(string fileName)
   {
    if (fileName == null)
    {
     throw new System.ArgumentNullException("fileName");
    }
    // The null check above is repeated in the two-argument overload; the one here only keeps the
    // parameter name in the exception for this entry point.
    return this.Add(fileName, true);
   }

   /// <summary>
   /// Inserts an AST root in the collection from a physical file. Optionally sets the inserted item to be saved on persistence layer.
   /// </summary>
   /// <param name="fileName">Physical file path and name. It should represent a valid compiled dll of an .NET assembly.</param>
   /// <param name="save">Do you want the user to save the item to persistence layer automatically? Set the parameter to false if you don't need this behavior.</param>
   /// <returns>Inserted AST root.</returns>
   public MELMEREN.CodeCompletion.ICodeCompletionObject Add(string fileName, bool save)
   {
    if (fileName == null)
    {
     throw new System.ArgumentNullException("fileName");
    }

    // The lock is held for the whole load, so a slow assembly load blocks every other Add, Clone
    // or enumeration on this instance until it finishes.
    lock (this)
    {
      try
      {
       // The cache may hand back a root that is already in this collection; the inner Add then
       // skips the insert but still raises Added.
       MELMEREN.SourceCode.ReflectedData.RootNamespace rns = MELMEREN.SourceCode.ReflectedData.RootNamespaceCache.GetRootNamespace(fileName);
       if (rns != null)
       {
        // Documentation files are searched for when the cache lists none yet, so XML docs put
        // beside the assembly since it was first read are found.
        if (rns.DocumentationManager.FileNames.Length == 0)
        {
         rns.DocumentationManager.AutoLocate(true);
        }

        MELMEREN.CodeCompletion.ICodeCompletionObject root = rns.CodeCompletionRoot;
        // The inner Add re-enters the same lock, which is allowed because Monitor locks are
        // reentrant on the owning thread.
        this.Add(root, save);
        return root;
       }
      }
      catch (System.Reflection.ReflectionTypeLoadException x)
      {
       // Load failures of these listed kinds are reported through ShowHandledException and the
       // method falls through to return null. If the delegate is unset, this call throws
       // NullReferenceException.
       this.ShowHandledException(x);
      }
      catch (System.Reflection.TargetException x)
      {
       this.ShowHandledException(x);
      }
      catch (System.Security.SecurityException x)
      {
       this.ShowHandledException(x);
      }
      catch (System.ExecutionEngineException x)
      {
       this.ShowHandledException(x);
      }
      catch (System.Runtime.InteropServices.MarshalDirectiveException x)
      {
       this.ShowHandledException(x);
      }
      catch (System.IO.FileNotFoundException x)
      {
       this.ShowHandledException(x);
      }
      catch (System.IO.FileLoadException x)
      {
       this.ShowHandledException(x);
      }
      catch (System.ComponentModel.Win32Exception x)
      {
       this.ShowHandledException(x);
      }
      catch (System.BadImageFormatException x)
      {
       this.ShowHandledException(x);
      }
      catch (System.Exception)
      {
       // Any other exception propagates unchanged to the caller.
       throw;
      }
    }
    // Null means either the cache returned no root or a listed load failure was reported.
    return null;
   }

   /// <summary>
   /// Inserts an AST root in the collection. Optionally sets the inserted item to be saved on persistence layer.
   /// </summary>
   /// <param name="compilationUnit">AST root. Has to be created from <see cref="MELMEREN.CodeCompletion.NamespaceCodeCompletion" /> class only. In other words, the root has to have the <see cref="MELMEREN.CodeCompletion.CodeCompletionClassification.RootNamespace" /> classification.</param>
   /// <param name="save">Do you want the user to save the item to persistence layer automatically? Set the parameter to false if you don't need this behavior.</param>
   /// <returns>Inserted AST root.</returns>
   public MELMEREN.CodeCompletion.ICodeCompletionObject Add(MELMEREN.CodeCompletion.ICodeCompletionObject compilationUnit, bool save)
   {
    if (compilationUnit == null)
    {
     throw new System.ArgumentNullException("compilationUnit");
    }
    // The ArgumentException carries an empty message; only the parameter name identifies the
    // fault.
    if (compilationUnit.Classification != MELMEREN.CodeCompletion.CodeCompletionClassification.RootNamespace)
    {
     throw new System.ArgumentException(string.Empty, "compilationUnit");
    }

    lock (this)
    {
     // A duplicate root is not added a second time and keeps its earlier save setting, even if
     // save differs on this call.
     if (!this.units.Contains(compilationUnit))
     {
      this.units.Add(compilationUnit);

      MELMEREN.SourceCode.ReflectedData.RootNamespace rns = compilationUnit.UnderlyingObject as MELMEREN.SourceCode.ReflectedData.RootNamespace;
      if (rns != null)
      {
       // A root can be returned with a stored load exception rather than a thrown one; it is still
       // inserted and the exception is only reported.
       System.Exception le = rns.LoadException;
       if (le != null)
       {
        this.ShowHandledException(le);
       }
      }

      if (save)
      {
       this.save.Add(compilationUnit);
      }
     }
     // Added is raised for duplicates too, and inside the lock, so handlers run while this
     // instance is locked.
     this.FireAdded(compilationUnit);
    }
    return compilationUnit;
   }

   /// <summary>
   /// Delete an AST root in the collection.
   /// </summary>
   /// <param name="compilationUnit">AST root. Has to be created from <see cref="MELMEREN.CodeCompletion.NamespaceCodeCompletion" /> class only. In other words, the root has to have the <see cref="MELMEREN.CodeCompletion.CodeCompletionClassification.RootNamespace" /> classification.</param>
   public void Remove(MELMEREN.CodeCompletion.ICodeCompletionObject compilationUnit)
   {
    if (compilationUnit == null)
    {
     throw new System.ArgumentNullException("compilationUnit");
    }
    if (compilationUnit.Classification != MELMEREN.CodeCompletion.CodeCompletionClassification.RootNamespace)
    {
     throw new System.ArgumentException(string.Empty, "compilationUnit");
    }

    // Remove takes no lock, unlike Add. Removing a root that is absent does nothing silently, yet
    // Removed is still raised.
    this.units.Remove(compilationUnit);
    if (this.save.Contains(compilationUnit))
    {
     this.save.Remove(compilationUnit);
    }
    this.FireRemoved(compilationUnit);
   }

   /// <summary>
   /// Does the collection contain specified AST root?
   /// </summary>
   /// <param name="compilationUnit">AST root. Has to be created from <see cref="MELMEREN.CodeCompletion.NamespaceCodeCompletion" /> class only. In other words, the root has to have the <see cref="MELMEREN.CodeCompletion.CodeCompletionClassification.RootNamespace" /> classification.</param>
   /// <returns>Boolean value indicating the AST root is in the collection.</returns>
   public bool Contains(MELMEREN.CodeCompletion.ICodeCompletionObject compilationUnit)
   {
    if (compilationUnit == null)
    {
     throw new System.ArgumentNullException("compilationUnit");
    }
    if (compilationUnit.Classification != MELMEREN.CodeCompletion.CodeCompletionClassification.RootNamespace)
    {
     throw new System.ArgumentException(string.Empty, "compilationUnit");
    }

    return this.units.Contains(compilationUnit);
   }

   /// <summary>
   /// Does the AST root inserted in this collection have to be saved on persistence layer?
   /// </summary>
   /// <param name="compilationUnit">AST root. Has to be created from <see cref="MELMEREN.CodeCompletion.NamespaceCodeCompletion" /> class only. In other words, the root has to have the <see cref="MELMEREN.CodeCompletion.CodeCompletionClassification.RootNamespace" /> classification.</param>
   /// <returns>Boolean value indicating the AST root is in the collection.</returns>
   public bool HaveToBeSaved(MELMEREN.CodeCompletion.ICodeCompletionObject compilationUnit)
   {
    if (compilationUnit == null)
    {
     throw new System.ArgumentNullException("compilationUnit");
    }
    if (compilationUnit.Classification != MELMEREN.CodeCompletion.CodeCompletionClassification.RootNamespace)
    {
     throw new System.ArgumentException(string.Empty, "compilationUnit");
    }

    return this.save.Contains(compilationUnit);
   }

   /// <summary>
   /// Sets the AST root inserted in this collection to be saved on persistence layer.
   /// </summary>
   /// <param name="compilationUnit">AST root. Has to be created from <see cref="MELMEREN.CodeCompletion.NamespaceCodeCompletion" /> class only. In other words, the root has to have the <see cref="MELMEREN.CodeCompletion.CodeCompletionClassification.RootNamespace" /> classification.</param>
   /// <param name="save">Do you want the user to save the item to persistence layer automatically?</param>
   public void SetSaveForRoot(MELMEREN.CodeCompletion.ICodeCompletionObject compilationUnit, bool save)
   {
    if (compilationUnit == null)
    {
     throw new System.ArgumentNullException("compilationUnit");
    }
    if (compilationUnit.Classification != MELMEREN.CodeCompletion.CodeCompletionClassification.RootNamespace)
    {
     throw new System.ArgumentException(string.Empty, "compilationUnit");
    }

    // Both branches check membership first, so repeated calls with the same value leave save with
    // at most one entry per root.
    if (save)
    {
     if (!this.save.Contains(compilationUnit))
     {
      this.save.Add(compilationUnit);
     }
    }
    else
    {
     if (this.save.Contains(compilationUnit))
     {
      this.save.Remove(compilationUnit);
     }
    }
   }

   public System.Collections.IEnumerator GetEnumerator()
   {
    System.Collections.IEnumerator result;
    lock (this)
    {
     // The lock covers only creating the enumerator. Its traversal is unlocked, and ArrayList
     // enumerators throw InvalidOperationException if units changes during iteration.
     result = this.units.GetEnumerator();
    }
    return result;
   }

   /// <summary>
   /// Make a clone of this collection.
   /// </summary>
   /// <returns>A new collection that contains the same items.</returns>
   public object Clone()
   {
    object result;
    lock (this)
    {
     // The clone gets new lists holding the same root objects, so later Add or Remove calls on
     // either collection do not affect the other. Event subscribers are not copied.
     MELMEREN.ObjectBrowser.CompilationUnitCollection clone = new MELMEREN.ObjectBrowser.CompilationUnitCollection();
     clone.ShowHandledException = this.ShowHandledException;
     clone.units = (System.Collections.ArrayList) this.units.Clone();
     clone.save = (System.Collections.ArrayList) this.save.Clone();
     result = clone;
     
    }
    return result;
   }
   /// <summary>
   /// A delegate to an event handler method handling add/remove instances.
   /// </summary>
   /// <param name="changedCompilationUnit">Instance, which gets affected.</param>
   public delegate void CompilationUnitChangeEventHandler(MELMEREN.CodeCompletion.ICodeCompletionObject changedCompilationUnit);

   private CompilationUnitChangeEventHandler added;
   /// <summary>
   /// An event raised after an instance is inserted.
   /// </summary>
   public event CompilationUnitChangeEventHandler Added
   {
    // Synchronized accessors lock on this, the same monitor that lock (this) uses in the methods
    // above.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    add
    {
     this.added += value;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    remove
    {
     this.added -= value;
    }
   }

   private CompilationUnitChangeEventHandler removed;
   /// <summary>
   /// An event raised after an instance is deleted.
   /// </summary>
   public event CompilationUnitChangeEventHandler Removed
   {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    add
    {
     this.removed += value;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    remove
    {
     this.removed -= value;
    }
   }

   /// <summary>
   /// Fire an event raised after an instance is inserted.
   /// </summary>
   /// <param name="compilationUnit">Instance, which gets affected.</param>
   protected void FireAdded(MELMEREN.CodeCompletion.ICodeCompletionObject compilationUnit)
   {
    // Copying the delegate to a local first means an unsubscribe on another thread between the
    // null check and the call cannot cause a NullReferenceException.
    CompilationUnitChangeEventHandler a = this.added;
    if (a != null)
    {
     a(compilationUnit);
    }
   }

   /// <summary>
   /// Fire an event raised after an instance is deleted.
   /// </summary>
   /// <param name="compilationUnit">Instance, which gets affected.</param>
   protected void FireRemoved(MELMEREN.CodeCompletion.ICodeCompletionObject compilationUnit)
   {
    CompilationUnitChangeEventHandler r = this.removed;
    if (r != null)
    {
     r(compilationUnit);
    }
   }

   /// <summary>
   /// A collection, which contains the AST roots.
   /// </summary>
   protected System.Collections.ArrayList units;

   /// <summary>
   /// A collection, which contains the AST roots, which have to be saved on persistence layer.
   /// </summary>
   protected System.Collections.ArrayList save;

   /// <summary>
   /// A function, which handles exceptions being thrown during AST root loading from physical files.
   /// </summary>
   public ShowHandledExceptionDelegate ShowHandledException;
  }
}
