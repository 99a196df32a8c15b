/*
 * Disposable command contract: Execute runs it, State reports ActionState flags, and StateChanged
 * signals when they change.
 */
using System;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
    public interface IAction : IDisposable
    {
        ActionState State { get; }
        void Execute();

        event EventHandler StateChanged;
    }
}
