/*
 * Declares IDE services that hand out actions, UI commands and predicates. The provider service
 * exposes them read-only through provider interfaces. The container service adds the concrete
 * containers, plus a way to set and reset an override action provider.
 */
using System;
using MELMEREN.Windows.Forms.UICommandManagement;
using MELMEREN.Collections.Generic;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services {
    public interface IUICommandContainerService : IUICommandProviderService, IXService, IDisposable {
        ActionContainer DefaultActions { get; }
        UICommandContainer UICommands { get; }
        PredicateContainer Predicates { get; }

        void SetOverrideActionProvider( IActionProvider overrideProvider );
        void ResetOverrideActionProvider();
    }
    public interface IUICommandProviderService : IXService, IDisposable {
        IActionProvider Actions { get; }
        IUICommandProvider UICommands { get; }
        IPredicateProvider Predicates { get; }
    }
}
