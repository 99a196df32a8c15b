/*
 * Wraps a debugger object that can go stale behind a provider that supplies the current object, a
 * status and an accuracy root. An AccuracyChecker watches that root. The constructor fetches the
 * first object and passes it to the subclass through OnNewDynamicObject, and CheckDynamicObject
 * fetches it again on the debugger's dispatcher once the root reports invalid.
 */
using System;

namespace MELMEREN.Debugging
{
    public abstract class DebugDynamicObject<T,TStatus>: DebugBaseObject where T: class {
        internal readonly Debugger debugger;
        readonly AccuracyChecker accuracyChecker;
        readonly IDynamicObjectProvider dynamicObjectProvider;

        internal static readonly IDynamicObjectProvider NullDynamicObjectProvider = new NullDynamicObjectProviderClass();

        internal abstract void OnNewDynamicObject(T newDynamicObject, TStatus status);
        
        internal DebugDynamicObject() {
            accuracyChecker = new AccuracyChecker(AccuracyRoot.Null);
        }

        /// <summary>
        /// OnNewDynamicObject runs here, before any subclass constructor body, so overrides may
        /// rely only on field initializers and the base fields set above.
        /// </summary>
        internal DebugDynamicObject(Debugger debugger, IDynamicObjectProvider dynamicObjectProvider) {
            this.debugger = debugger;
            this.dynamicObjectProvider = dynamicObjectProvider;
            accuracyChecker = new AccuracyChecker(dynamicObjectProvider.AccuracyRoot);
            TStatus status;
            T newObject = dynamicObjectProvider.GetObject(out status);
            OnNewDynamicObject(newObject, status);
        }

        internal AccuracyRoot AccuracyRoot {
            get { return accuracyChecker.Root; }
        }

        protected void CheckDynamicObject() {
            if (accuracyChecker.IsInvalid) {
                if (debugger.IsDisposed) throw new ObjectDisposedException("debugger");

                debugger.safeDispatcher.Invoke(delegate {
                    TStatus status;
                    OnNewDynamicObject(dynamicObjectProvider.GetObject(out status), status);
                });
                // Reached only if the refetch returned, so an exception inside the dispatched call
                // leaves the checker invalid and the next check tries again.
                accuracyChecker.Update();
            }
        }

        internal interface IDynamicObjectProvider {
            AccuracyRoot AccuracyRoot { get; }
            T GetObject(out TStatus status);
        }

        class NullDynamicObjectProviderClass: IDynamicObjectProvider {
            public AccuracyRoot AccuracyRoot {
                get { return AccuracyRoot.Null; }
            }

            public T GetObject(out TStatus status) {
                status = default(TStatus);
                return null;
            }
        }
    }
}
