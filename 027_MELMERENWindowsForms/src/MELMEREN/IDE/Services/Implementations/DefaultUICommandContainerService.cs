/*
 * Hosts an IDE service that owns the action, command and predicate containers. Callers reach
 * actions through a proxy whose underlying provider is a cascade. The cascade's Secondary slot
 * holds the default action container. Its Primary slot holds an optional override.
 * SetOverrideActionProvider and ResetOverrideActionProvider change only that Primary slot, so the
 * proxy and the default actions stay in place for the service's lifetime.
 */
namespace MELMEREN.IDE.Services.Implementations {
	using System;
	using MELMEREN.XUtility;


	using ActionProviderCascade = MELMEREN.Windows.Forms.UICommandManagement.ActionProviderCascade;
	using ActionContainer = MELMEREN.Windows.Forms.UICommandManagement.ActionContainer;
	using UICommandContainer = MELMEREN.Windows.Forms.UICommandManagement.UICommandContainer;
	using ProxyActionProvider = MELMEREN.Windows.Forms.UICommandManagement.ProxyActionProvider;
	using IActionProvider = MELMEREN.Windows.Forms.UICommandManagement.IActionProvider;
	using IUICommandProvider = MELMEREN.Windows.Forms.UICommandManagement.IUICommandProvider;
	using PredicateContainer = MELMEREN.Windows.Forms.UICommandManagement.PredicateContainer;
	using IPredicateProvider = MELMEREN.Windows.Forms.UICommandManagement.IPredicateProvider;

	public class DefaultUICommandContainerService : AbstractXService, IUICommandContainerService, IUICommandProviderService {
		private readonly ActionContainer defaultActions;
		private readonly ActionProviderCascade cascadeActionProvider;
		private readonly ProxyActionProvider actions;
		private readonly UICommandContainer uiCommands;
		private readonly PredicateContainer predicates;

		public DefaultUICommandContainerService() {
			this.defaultActions = new ActionContainer();
			this.cascadeActionProvider = new ActionProviderCascade();
			// Secondary is set once here to the default actions and is never changed later.
			this.cascadeActionProvider.Secondary = this.defaultActions;
			this.actions = new ProxyActionProvider();
			// Actions hands out this proxy rather than the cascade, so the object callers hold
			// stays the same whenever the override is set or reset.
			this.actions.UnderlyingActionProvider = cascadeActionProvider;
			this.uiCommands = new UICommandContainer();
			this.predicates = new PredicateContainer();
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Disposes the proxy before the cascade, and the cascade before the default
				// container it points to; base disposal runs last.
				uiCommands.Dispose();
				actions.Dispose();
				cascadeActionProvider.Dispose();
				defaultActions.Dispose();
				predicates.Dispose();
			}
			base.Dispose(disposing);
		}

		public ActionContainer DefaultActions {
			get { return this.defaultActions; }
		}

		public IActionProvider Actions {
			get { return this.actions; }
		}

		public UICommandContainer UICommands {
			get { return this.uiCommands; }
		}

		/// <summary>
		/// Explicit implementations return the same containers typed as the narrower provider
		/// interfaces.
		/// </summary>
		IUICommandProvider IUICommandProviderService.UICommands {
			get { return this.uiCommands; }
		}

		public PredicateContainer Predicates {
			get { return this.predicates; }
		}

		IPredicateProvider IUICommandProviderService.Predicates {
			get { return this.predicates; }
		}

		public void SetOverrideActionProvider(IActionProvider overrideProvider) {
			// Null is rejected here; clearing the override is done by ResetOverrideActionProvider
			// instead.
			if (overrideProvider == null) throw new ArgumentNullException("overrideProvider");
			this.cascadeActionProvider.Primary = overrideProvider;
		}

		public void ResetOverrideActionProvider() {
			this.cascadeActionProvider.Primary = null;
		}
	} // DefaultUICommandContainerService
} // MELMEREN.IDE.Services.Implementations
