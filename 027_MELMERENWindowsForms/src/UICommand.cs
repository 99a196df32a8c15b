using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace MELMEREN.Windows.Forms {
	#region class UIActionManager ===============================================
	#endregion class UIActionManager ============================================

	#region class UICommand =====================================================
	/// <summary>
	/// deprecated, obsoleted; a command known by its integer id (see <see cref="UICommandManager"/>).
	/// Targets registered on the command update and execute it; targets registered globally
	/// serve it only while no other target is registered.
	/// </summary>
	[System.Obsolete]
	public class UICommand {
		private readonly int id;
		private readonly System.Collections.ArrayList targets = new System.Collections.ArrayList();
		private readonly System.Collections.ArrayList globalTargets = new System.Collections.ArrayList();

		public UICommand( int id ) {
			this.id = id;
		}

		public int Id {
			get { return id; }
		}

		public void RegisterTarget( IUICommandTarget target ) {
			if( !targets.Contains( target ) ) {
				targets.Add( target );
				target.OnRegister( this );
			}
		}

		public void UnRegisterTarget( IUICommandTarget target ) {
			targets.Remove( target );
		}

		public void RegisterGlobalTarget( IUICommandTarget target ) {
			if( !globalTargets.Contains( target ) ) {
				globalTargets.Add( target );
				target.OnRegister( this );
			}
		}

		public void UnRegisterGlobalTarget( IUICommandTarget target ) {
			globalTargets.Remove( target );
		}

		/// <summary>
		/// The targets that currently serve the command: the registered ones, or the global ones
		/// when none is registered. A copy, so a target may unregister while it is called.
		/// </summary>
		private IUICommandTarget[] ActiveTargets {
			get {
				System.Collections.ArrayList list = targets.Count > 0 ? targets : globalTargets;
				return (IUICommandTarget[])list.ToArray( typeof( IUICommandTarget ) );
			}
		}

		public void Update() {
			foreach( IUICommandTarget target in ActiveTargets ) {
				target.OnUpdateUICommand( this );
			}
		}

		public void Execute() {
			foreach( IUICommandTarget target in ActiveTargets ) {
				target.OnExecuteUICommand( this );
			}
		}
	}
	#endregion class UICommand ==================================================
}
