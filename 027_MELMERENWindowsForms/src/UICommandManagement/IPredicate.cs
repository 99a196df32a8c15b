/*
 * Declares a disposable boolean condition that reports changes to its value through ValueChanged.
 */
using System;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
    public interface IPredicate : IDisposable
    {
        bool Value { get;  }
        void Activate();
        void Deactivate();
        event EventHandler ValueChanged;            
    }
}
