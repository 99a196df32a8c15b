/*
 * Looks up UI commands by name. UICommandContainer keeps them in a Hashtable that is created on
 * the first Add and owns the commands it holds.
 */
namespace MELMEREN.Windows.Forms.UICommandManagement
{
	using System ;
	using System.Collections ;

	public abstract class AbstractUICommandProvider : DisposableObject,
		IUICommandProvider
	{
		public abstract IUICommand this[ string uiCommandName ] { get ;  }

		protected AbstractUICommandProvider() {}
	}

	public sealed class UICommandContainer : AbstractUICommandProvider
	{
		private Hashtable uiCommands ;

		/// <summary>
		/// Detaches the table before disposing each command, so indexer lookups made later return
		/// null.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				Hashtable uiCommands = this.uiCommands ;
				if ( uiCommands != null )
				{
					this.uiCommands = null ;

					foreach ( IUICommand uiCommand in uiCommands.Values )
					{
						uiCommand.Dispose() ;
					}
				}
			}
			base.Dispose( disposing ) ;
		}

		public override IUICommand this[ string uiCommandName ]
		{
			get
			{
				if ( uiCommandName == null ) throw new ArgumentNullException(
					"uiCommandName" ) ;
				Hashtable uiCommands = this.uiCommands ;
				// Before any Add, or after disposal, every lookup returns null.
				if ( uiCommands == null ) return null ;
				return (IUICommand)uiCommands[ uiCommandName ] ;
			}
		}

		/// <summary>
		/// A duplicate name throws instead of replacing the existing command.
		/// </summary>
		public void Add( string uiCommandName, IUICommand uiCommand )
		{
			if ( uiCommandName == null ) throw new ArgumentNullException(
				"uiCommandName" ) ;
			if ( uiCommand == null ) throw new ArgumentNullException(
				"uiCommand" ) ;
			Hashtable uiCommands = this.uiCommands ;
			if ( uiCommands != null )
			{
				if ( uiCommands.ContainsKey( uiCommandName ) ) 
					throw new ArgumentException(
						"UICommand name already occupied.", "uiCommandName" ) ;
			}
			else
			{
				this.uiCommands = uiCommands = new Hashtable() ;
			}
			uiCommands.Add( uiCommandName, uiCommand ) ;
		}

		/// <summary>
		/// An unknown name is ignored, and the removed command is not disposed.
		/// </summary>
		public void Remove( string uiCommandName )
		{
			if ( uiCommandName == null ) throw new ArgumentNullException(
				"uiCommandName" ) ;
			Hashtable uiCommands = this.uiCommands ;
			if ( uiCommands != null && uiCommands.ContainsKey( uiCommandName ) )
			{
				uiCommands.Remove( uiCommandName ) ;
			}
		}

		/// <summary>
		/// Drops all entries without disposing them, and the empty table is kept for later Adds.
		/// </summary>
		public void Clear()
		{
			Hashtable uiCommands = this.uiCommands ;
			if ( uiCommands != null )
			{
				int count = uiCommands.Count ;
				if ( count > 0 ) uiCommands.Clear() ;
			}
		}
	}
}
