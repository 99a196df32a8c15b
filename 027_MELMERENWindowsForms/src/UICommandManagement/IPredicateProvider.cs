/*
 * Disposable lookup that returns an IPredicate for a string name through an indexer.
 */
using System;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
    public interface IPredicateProvider : IDisposable
    {
        IPredicate this[string predicateName] { get; }
    }
}
