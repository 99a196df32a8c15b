namespace MELMEREN.Windows.Forms.UICommandManagement
{
	using System ;
	using System.Collections ;

	/// <summary>
	/// Name and action pair; ordering by name lets two providers' lists be merged in one pass.
	/// </summary>
	public struct ActionProviderPair : IComparable
	{
		/// <summary>
		/// Set only through the constructor, which rejects null; the merge and sort code compares
		/// pairs by this name alone.
		/// </summary>
		public readonly string ActionName ;
		/// <summary>
		/// May be null, because the constructor checks only the name.
		/// </summary>
		public readonly IAction Action ;

		/// <summary>
		/// Builds one pair per table entry, in the table's enumeration order, which is unspecified;
		/// callers that merge must sort the result first, as GetSortedPairs does.
		/// </summary>
		public static ActionProviderPair[] FromHashtable( Hashtable actions )
		{
			if ( actions != null && actions.Count > 0 )
			{
				ActionProviderPair[] result
					= new ActionProviderPair[ actions.Count ] ;
				int pos = 0 ;
				foreach ( DictionaryEntry entry in actions )
				{
					result[ pos++ ] = new ActionProviderPair(
						(string)( entry.Key ), (IAction)( entry.Value ) ) ;
				}
				return result ;
			}
			// The shared empty array is returned for null or empty tables, so callers must not
			// write into the result.
			return ActionProviderPair.EmptyArray ;
		}

		/// <summary>
		/// Only the name is validated, so a pair with a null action can be built.
		/// </summary>
		public ActionProviderPair( string actionName, IAction action )
		{
			if ( actionName == null ) throw new ArgumentNullException(
				"actionName" ) ;
			this.ActionName = actionName ;
			this.Action = action ;
		}

		public int CompareTo( object obj )
		{
			if ( obj is ActionProviderPair )
			{
				return CompareTo( (ActionProviderPair)obj ) ;
			}
			// Throws for anything that is not a pair, including null.
			throw new ArgumentException() ;
		}
		public int CompareTo( ActionProviderPair pair )
		{
			// Culture-sensitive ordinal-free compare; both merge inputs must be sorted with this
			// same comparison.
			return this.ActionName.CompareTo( pair.ActionName ) ;
		}

		/// <summary>
		/// Zero-length and shared; Array.Sort leaves it unchanged, so GetSortedPairs can pass it
		/// through safely.
		/// </summary>
		public static readonly ActionProviderPair[] EmptyArray
			= new ActionProviderPair[ 0 ] ;
	}

	/// <summary>
	/// Carries one name and the action it now resolves to; a null Action means the name no longer
	/// resolves.
	/// </summary>
	public class ActionProviderChangeEventArgs : EventArgs
	{
		private readonly string actionName ;
		private readonly IAction action ;

		public ActionProviderChangeEventArgs( string actionName, IAction action )
		{
			if ( actionName == null ) throw new ArgumentNullException(
				"actionName" ) ;
			this.actionName = actionName ;
			this.action = action ;
		}

		public string ActionName { get { return this.actionName ; } }
		public IAction Action { get { return this.action ; } }
	}

	public abstract class AbstractActionProvider : DisposableObject,
		IActionProvider
	{
		/// <summary>
		/// ActionContainer, ActionProviderCascade, ActionProviderBridge and NullActionProvider
		/// return null for a name they lack; ProxyActionProvider creates a proxy instead.
		/// </summary>
		public abstract IAction this[ string actionName ] { get ;  }
		public abstract ActionProviderPair[] GetProvidedActions() ;
		public abstract event ActionProviderChangeEventHandler Changed ;

		/// <summary>
		/// A null provider yields the shared empty array, so callers can pass the result straight
		/// to AbstractMergePairs without a null check.
		/// </summary>
		protected static ActionProviderPair[] GetSortedPairs(
			IActionProvider provider )
		{
			if ( provider != null )
			{
				ActionProviderPair[] result = provider.GetProvidedActions() ;
				// Sorts the array the provider returned in place.
				Array.Sort( result ) ;
				return result ;
			}
			return ActionProviderPair.EmptyArray ;
		}

		protected AbstractActionProvider() {}

		/// <summary>
		/// Walks two name-sorted pair arrays like a merge step, reporting names only in the first,
		/// only in the second, or in both. E.g. {a,c} and {b,c} call HandlePair1(a),
		/// HandlePair2(b), HandlePairs(c,c).
		/// </summary>
		protected abstract class AbstractMergePairs
		{
			/// <summary>
			/// Treated as the "old" or "primary" side by the subclasses; HandlePair1 receives names
			/// found only here.
			/// </summary>
			private readonly ActionProviderPair[] pairs1 ;
			private readonly ActionProviderPair[] pairs2 ;

			protected abstract void HandlePair1( ActionProviderPair pair ) ;
			protected abstract void HandlePair2( ActionProviderPair pair ) ;
			protected abstract void HandlePairs( ActionProviderPair pair1,
				ActionProviderPair pair2 ) ;

			public AbstractMergePairs( ActionProviderPair[] sortedPairs1,
				ActionProviderPair[] sortedPairs2 )
			{
				if ( sortedPairs1 == null ) throw new ArgumentNullException(
					"sortedPairs1" ) ;
				if ( sortedPairs2 == null ) throw new ArgumentNullException(
					"sortedPairs2" ) ;
				this.pairs1 = sortedPairs1 ;
				this.pairs2 = sortedPairs2 ;
			}

			public void Process()
			{
				int n1 = this.pairs1.Length ;
				int n2 = this.pairs2.Length ;
				int i1 = 0 ;
				int i2 = 0 ;
				// Correct only if both arrays are sorted and hold each name once.
				while ( i1 < n1 && i2 < n2 )
				{
					ActionProviderPair pair1 = this.pairs1[ i1 ] ;
					ActionProviderPair pair2 = this.pairs2[ i2 ] ;
					// Compares names only; two pairs with the same name but different actions
					// count as a match and go to HandlePairs.
					int cmp = pair1.CompareTo( pair2 ) ;
					if ( cmp < 0 )
					{
						HandlePair1( pair1 ) ;
						i1++ ;
					}
					else if ( cmp > 0 )
					{
						HandlePair2( pair2 ) ;
						i2++ ;
					}
					else
					{
						HandlePairs( pair1, pair2 ) ;
						i1++ ;
						i2++ ;
					}
				}
				// Once one array is used up, the rest of the other is one-sided; e.g. {a,b,c}
				// against {b} handles a, then (b,b), then c here.
				while ( i1 < n1 )
				{
					HandlePair1( this.pairs1[ i1++ ] ) ;
				}
				while ( i2 < n2 )
				{
					HandlePair2( this.pairs2[ i2++ ] ) ;
				}
			}
		}
	}

	/// <summary>
	/// Hands out stable proxy actions by name and retargets them whenever the underlying provider
	/// changes, so holders of a proxy never need to fetch it again.
	/// </summary>
	public sealed class ProxyActionProvider : AbstractActionProvider
	{
		/// <summary>
		/// Created on first lookup and set back to null by Dispose; only the indexer adds to it,
		/// and always a ProxyAction, which the casts below rely on.
		/// </summary>
		private ActionContainer proxyContainer ;
		/// <summary>
		/// The provider the proxies are currently pointed at; null leaves every proxy untargeted.
		/// </summary>
		private IActionProvider underlyingActionProvider ; 

		private class ProxyAction : AbstractAction
		{
			/// <summary>
			/// The real action that calls are forwarded to; null makes the proxy report
			/// ActionState.None and ignore Execute.
			/// </summary>
			private IAction action ;

			public IAction Action
			{
				get { return this.action ; }
				set
				{
					if ( value != this.action )
					{
						// State is compared before and after retargeting so StateChanged fires
						// only when the visible state really changes.
						ActionState oldState = State ;
						if ( action != null )
						{
							// Unhooking the old target first stops its later state changes from
							// reaching this proxy after retargeting.
							action.StateChanged -= action_StateChanged ;
						}
						this.action = value ;
						if ( action != null )
						{
							action.StateChanged += action_StateChanged ;
						}
						if ( State != oldState )
						{
							FireStateChanged( EventArgs.Empty ) ;
						}
					}
				}
			}

			/// <summary>
			/// Reports None while untargeted, so retargeting from null to an action in any other
			/// state raises StateChanged.
			/// </summary>
			public override ActionState State
			{
				get
				{
					IAction action = this.action ;
					if ( action == null )
						return ActionState.None ;
					else
						return action.State ;
				}
				set
				{
					// The proxy's state always mirrors its target.
					throw new InvalidOperationException(
						"Proxy action's State is read-only property." ) ;
				}
			}

			/// <summary>
			/// The field is read once into a local so a retarget during the call cannot swap
			/// targets halfway through.
			/// </summary>
			public override void Execute()
			{
				IAction action = this.action ;
				if ( action != null ) action.Execute() ;
			}

			/// <summary>
			/// FireStateChanged raises the event with this proxy as sender, so listeners see the
			/// proxy rather than the target.
			/// </summary>
			private void action_StateChanged( object sender, EventArgs e )
			{
				FireStateChanged( e ) ;
			}
		}

		public override IAction this[ string actionName ]
		{
			get
			{
				if ( actionName == null ) throw new ArgumentNullException(
					"actionName" ) ;
				ActionContainer proxyContainer = this.proxyContainer ;
				if ( proxyContainer == null )
				{
					// Asking for any name creates a proxy, so this indexer never returns null.
					this.proxyContainer = proxyContainer = new ActionContainer() ;
				}
				// ActionContainer returns null for an unknown name, which is what marks a name not
				// asked for yet.
				IAction action = proxyContainer[ actionName ] ;
				if ( action == null )
				{
					// A new proxy starts on the underlying provider's action of that name, and follows
					// it when UnderlyingActionProvider is set or reports a change.
					action = new ProxyAction() ;
					((ProxyAction)action).Action = underlyingActionProvider != null ? underlyingActionProvider[ actionName ] : null ;
					// The name was just found missing, so Add's duplicate-name check cannot throw
					// here.
					proxyContainer.Add( actionName, action ) ;
				}
				return action ;
			}
		}

		/// <summary>
		/// Lists only the proxies created so far, not every name the underlying provider has, in no
		/// particular order.
		/// </summary>
		public override ActionProviderPair[] GetProvidedActions()
		{
			ActionContainer container = this.proxyContainer ;
			if ( container == null )
			{
				return ActionProviderPair.EmptyArray ;
			}
			return container.GetProvidedActions() ;
		}

		public override event ActionProviderChangeEventHandler Changed
		{
			// Proxy additions are not reported to subscribers.
			add { /*no-op*/ }
			remove { /*no-op*/ }
		}

		/// <summary>
		/// Moves the Changed subscription to the new provider and points every existing proxy at
		/// the new provider's action of the same name. E.g. a proxy "Copy" made while no provider
		/// was set reports None; setting a provider that has "Copy" retargets it and raises its
		/// StateChanged if the state differs.
		/// </summary>
		public IActionProvider UnderlyingActionProvider
		{
			get	{ return this.underlyingActionProvider ; }
			set
			{
				if ( value != this.underlyingActionProvider )
				{
					IActionProvider oldAP = this.underlyingActionProvider ;
					if ( oldAP != null )
					{
						oldAP.Changed
							-= new ActionProviderChangeEventHandler(
							underlyingActionProvider_Changed ) ;
					}
					this.underlyingActionProvider = value ;
					if ( underlyingActionProvider != null )
					{
						underlyingActionProvider.Changed
							+= new ActionProviderChangeEventHandler(
							underlyingActionProvider_Changed ) ;
					}
					ActionContainer container = this.proxyContainer ;
					if ( container != null )
					{
						ActionProviderPair[] pairs
							= container.GetProvidedActions() ;
						for ( int i = 0, n = pairs.Length ; i < n ; i++ )
						{
							ActionProviderPair pair = pairs[ i ] ;
							((ProxyAction)( pair.Action ) ).Action = underlyingActionProvider != null ?
								underlyingActionProvider[ pair.ActionName ] : null ;
						}
					}
				}
			}
		}

		/// <summary>
		/// Disposing the container also disposes each proxy it holds; the field is cleared first so
		/// a later lookup builds a fresh container.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				ActionContainer proxyContainer = this.proxyContainer ;
				if ( proxyContainer != null )
				{
					this.proxyContainer = null ;
					proxyContainer.Dispose() ;
				}
			}
			base.Dispose( disposing ) ;
		}

		/// <summary>
		/// Names without a proxy are ignored: a proxy created later reads the underlying action at
		/// that time.
		/// </summary>
		private void underlyingActionProvider_Changed( object sender,
			ActionProviderChangeEventArgs e )
		{
			ActionContainer proxyContainer = this.proxyContainer ;
			if ( proxyContainer != null )
			{
				ProxyAction action = (ProxyAction)(
					proxyContainer[ e.ActionName ] ) ;
				if ( action != null )
				{
					// A removal arrives with a null action, which leaves the proxy untargeted.
					action.Action = e.Action ;
				}
			}
		}
	}

	/// <summary>
	/// Owns its actions and disposes them with itself; raises Changed with the new action on Add
	/// and with null on Remove or Clear.
	/// </summary>
	public sealed class ActionContainer : AbstractActionProvider
	{
		/// <summary>
		/// Created on the first Add and cleared by Dispose; while it is null lookups return null
		/// and the provided list is empty.
		/// </summary>
		private Hashtable actions ;

		/// <summary>
		/// The field is cleared before the actions are disposed, so lookups made while disposing
		/// find nothing.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				Hashtable actions = this.actions ;
				if ( actions != null )
				{
					this.actions = null ;

					foreach ( IAction action in actions.Values )
					{
						action.Dispose() ;
					}
				}
			}
			base.Dispose( disposing ) ;
		}

		public override IAction this[ string actionName ]
		{
			get
			{
				if ( actionName == null ) throw new ArgumentNullException(
					"actionName" ) ;
				Hashtable actions = this.actions ;
				if ( actions == null ) return null ;
				return (IAction)actions[ actionName ] ;
			}
		}

		public override ActionProviderPair[] GetProvidedActions()
		{
			// FromHashtable turns a null table into the shared empty array, so this works before
			// the first Add and after Dispose.
			return ActionProviderPair.FromHashtable( actions ) ;
		}

		public override event ActionProviderChangeEventHandler Changed ;

		/// <summary>
		/// A null action is refused, so a Changed carrying null from this container always means
		/// the name was removed.
		/// </summary>
		public void Add( string actionName, IAction action )
		{
			if ( actionName == null ) throw new ArgumentNullException(
				"actionName" ) ;
			if ( action == null ) throw new ArgumentNullException(
				"action" ) ;
			Hashtable actions = this.actions ;
			if ( actions != null )
			{
				if ( actions.ContainsKey( actionName ) ) 
					throw new ArgumentException(
						"Action name already occupied.", "actionName" ) ;
			}
			else
			{
				this.actions = actions = new Hashtable() ;
			}
			actions.Add( actionName, action ) ;
			// Raised after insertion, so a handler looking up the name already gets the new
			// action.
			FireChanged( actionName, action ) ;
		}

		/// <summary>
		/// An unknown name is ignored and raises no event.
		/// </summary>
		public void Remove( string actionName )
		{
			if ( actionName == null ) throw new ArgumentNullException(
				"actionName" ) ;
			Hashtable actions = this.actions ;
			if ( actions != null && actions.ContainsKey( actionName ) )
			{
				// The removed action is not disposed.
				actions.Remove( actionName ) ;
				FireChanged( actionName, null ) ;
			}
		}

		/// <summary>
		/// Raises one Changed with null per name that was present and none for an empty container;
		/// the actions themselves are not disposed.
		/// </summary>
		public void Clear()
		{
			Hashtable actions = this.actions ;
			if ( actions != null )
			{
				int count = actions.Count ;
				if ( count > 0 ) 
				{
					string[] actionNames = new string[ count ] ;
					// Names are copied first because the table is cleared before any handler runs,
					// so handlers already see the emptied container.
					actions.Keys.CopyTo( actionNames, 0 ) ;
					actions.Clear() ;
					for ( int i = 0 ; i < count ; i++ )
					{
						FireChanged( actionNames[ i ], null ) ;
					}
				}
			}
		}

		private void FireChanged( string actionName, IAction action )
		{
			if ( actionName == null ) throw new ArgumentNullException(
				"actionName" ) ;
			// Copying the delegate to a local means handlers added or removed while it is being
			// invoked do not affect this call.
			ActionProviderChangeEventHandler Changed = this.Changed ;
			if ( Changed != null )
			{
				Changed( this,
					new ActionProviderChangeEventArgs( actionName, action ) ) ;
			}
		}
	}

	/// <summary>
	/// Looks names up in Primary first and falls back to Secondary; Changed reports the action that
	/// a lookup would now return.
	/// </summary>
	public sealed class ActionProviderCascade : AbstractActionProvider
	{
		private IActionProvider primary ;
		private IActionProvider secondary ;

		/// <summary>
		/// A null from the primary counts as missing. E.g. primary lacks "Undo" and secondary has
		/// it: the secondary's action is returned; if neither has it, null.
		/// </summary>
		public override IAction this[ string actionName ]
		{
			get
			{
				if ( actionName == null ) throw new ArgumentNullException(
					"actionName" ) ;
				IAction result = this.primary == null ? null :
					this.primary[ actionName ] ;
				return result == null ? ( this.secondary == null ? null :
					this.secondary[ actionName ] ) : result ;
			}
		}

		public override ActionProviderPair[] GetProvidedActions()
		{
			ActionProviderPair[] primary
				= GetSortedPairs( this.primary ) ;
			ActionProviderPair[] secondary
				= GetSortedPairs( this.secondary ) ;
			int n1 = primary.Length ;
			int n2 = secondary.Length ;
			// Both empty returns the shared empty array instead of building a merger.
			if ( n1 + n2 > 0 )
			{
				PriorityPairsMerger merger
					= new PriorityPairsMerger( primary, secondary ) ;
				merger.Process() ;
				// A name in both providers appears once, with the primary's action.
				return merger.Result ;
			}
			return ActionProviderPair.EmptyArray ;
		}

		public override event ActionProviderChangeEventHandler Changed ;

		/// <summary>
		/// The order is: list old names, move the subscription, swap, list new names, notify.
		/// Taking the new list after the swap and notifying last means each handler sees the
		/// cascade already in its new state.
		/// </summary>
		public IActionProvider Primary 
		{
			get	{ return this.primary ; }
			set
			{
				if ( value != this.primary )
				{
					// The old set is taken before swapping so the notifier can report every name
					// whose effective action may differ.
					ActionProviderPair[] oldProvided
						= GetSortedPairs( this.primary ) ;
					IActionProvider old = this.primary ;
					if ( old != null )
					{
						old.Changed -= primary_Changed ;
					}
					this.primary = value ;
					if ( this.primary != null )
					{
						this.primary.Changed += primary_Changed ;
					}
					ActionProviderPair[] newProvided
						= GetSortedPairs( this.primary ) ;
					new PrimaryChangeNotifier( this, oldProvided, newProvided )
						.Process() ;
				}
			}
		}

		/// <summary>
		/// Same sequence as Primary; the notifier then drops every name the current primary still
		/// covers, since those lookups do not change.
		/// </summary>
		public IActionProvider Secondary 
		{
			get	{ return this.secondary ; }
			set
			{
				if ( value != this.secondary )
				{
					ActionProviderPair[] oldProvided
						= GetSortedPairs( this.secondary ) ;
					IActionProvider old = this.secondary ;
					if ( old != null )
					{
						old.Changed -= secondary_Changed ;
					}
					this.secondary = value ;
					if ( this.secondary != null )
					{
						this.secondary.Changed += secondary_Changed ;
					}
					ActionProviderPair[] newProvided
						= GetSortedPairs( this.secondary ) ;
					new SecondaryChangeNotifier( this, oldProvided, newProvided )
						.Process() ;
				}
			}
		}

		/// <summary>
		/// Only the subscriptions are removed; the primary and secondary providers themselves are
		/// not disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				IActionProvider p = this.primary ;
				this.primary = null ;
				if ( p != null ) p.Changed -= primary_Changed ;
				p = this.secondary ;
				this.secondary = null ;
				if ( p != null ) p.Changed -= secondary_Changed ;
			}
			base.Dispose( disposing ) ;
		}

		private void FireChanged( string actionName, IAction action )
		{
			if ( actionName == null ) throw new ArgumentNullException(
				"actionName" ) ;
			ActionProviderChangeEventHandler Changed = this.Changed ;
			if ( Changed != null )
			{
				Changed( this,
					new ActionProviderChangeEventArgs( actionName, action ) ) ;
			}
		}

		/// <summary>
		/// A non-null action from the primary always wins, so it is passed on unchanged.
		/// </summary>
		private void primary_Changed( object sender,
			ActionProviderChangeEventArgs e )
		{
			if ( e.Action != null )
			{
				FireChanged( e.ActionName, e.Action ) ;
			}
			else
			{
				IActionProvider secondary = this.secondary ;
				// When the primary drops a name the secondary's action, or null, becomes visible.
				FireChanged( e.ActionName, secondary != null ? secondary[ e.ActionName ] : null ) ;
			}
		}

		private void secondary_Changed( object sender,
			ActionProviderChangeEventArgs e )
		{
			IActionProvider primary = this.primary ;
			// Secondary changes are hidden wherever the primary still supplies the name.
			if ( primary == null || primary[ e.ActionName ] == null )
			{
				FireChanged( e.ActionName, e.Action ) ;
			}
		}

		/// <summary>
		/// Builds the union for GetProvidedActions in name order, because both inputs are sorted
		/// and each branch appends in step with the walk.
		/// </summary>
		private sealed class PriorityPairsMerger : AbstractMergePairs
		{
			private readonly System.Collections.Generic.List<ActionProviderPair> result ;

			public PriorityPairsMerger( ActionProviderPair[] sortedPairs1,
				ActionProviderPair[] sortedPairs2 )
				: base( sortedPairs1, sortedPairs2 )
			{
				// Capacity is the sum of both lengths, the most the union can hold when no name is
				// shared.
				this.result = new System.Collections.Generic.List<ActionProviderPair>(
					sortedPairs1.Length + sortedPairs2.Length ) ;
			}

			public ActionProviderPair[] Result
			{
				get { return this.result.ToArray() ; }
			}
			protected override void HandlePair1( ActionProviderPair pair )
			{
				this.result.Add( pair ) ;
			}
			protected override void HandlePair2( ActionProviderPair pair )
			{
				this.result.Add( pair ) ;
			}
			protected override void HandlePairs( ActionProviderPair pair1,
				ActionProviderPair pair2 )
			{
				this.result.Add( pair1 ) ;
			}
		}

		/// <summary>
		/// Its first array is the old primary's pairs and its second the new primary's.
		/// </summary>
		private sealed class PrimaryChangeNotifier : AbstractMergePairs
		{
			private readonly ActionProviderCascade owner ;

			public PrimaryChangeNotifier( ActionProviderCascade owner,
				ActionProviderPair[] oldPrimary, ActionProviderPair[] newPrimary )
				: base( oldPrimary, newPrimary )
			{
				if ( owner == null ) throw new ArgumentNullException( "owner" ) ;
				this.owner = owner ;
			}
			
			protected override void HandlePair1( ActionProviderPair pair )
			{
				IActionProvider secondary = this.owner.secondary ;
				// Name left the primary, so the fallback from the secondary, or null, is reported.
				this.owner.FireChanged( pair.ActionName, secondary != null
					? secondary[ pair.ActionName ] : null ) ;
			}

			/// <summary>
			/// A name new to the primary overrides the secondary, so its action is what lookups now
			/// return.
			/// </summary>
			protected override void HandlePair2( ActionProviderPair pair )
			{
				this.owner.FireChanged( pair.ActionName, pair.Action ) ;
			}

			protected override void HandlePairs( ActionProviderPair pair1,
				ActionProviderPair pair2 )
			{
				// Present before and after; reported even when the action is unchanged.
				this.owner.FireChanged( pair2.ActionName, pair2.Action ) ;
			}
		}

		/// <summary>
		/// Its first array is the old secondary's pairs and its second the new secondary's; every
		/// branch checks the current primary before reporting.
		/// </summary>
		private sealed class SecondaryChangeNotifier : AbstractMergePairs
		{
			private readonly ActionProviderCascade owner ;

			public SecondaryChangeNotifier( ActionProviderCascade owner,
				ActionProviderPair[] oldSecondary,
				ActionProviderPair[] newSecondary )
				: base( oldSecondary, newSecondary )
			{
				if ( owner == null ) throw new ArgumentNullException( "owner" ) ;
				this.owner = owner ;
			}

			protected override void HandlePair1( ActionProviderPair pair )
			{
				IActionProvider primary = this.owner.primary ;
				// Reported as gone only when the primary does not cover the name.
				if ( primary == null || primary[ pair.ActionName ] == null )
				{
					this.owner.FireChanged( pair.ActionName, null ) ;
				}
			}

			/// <summary>
			/// New in the secondary: reported only where the primary has nothing for that name.
			/// </summary>
			protected override void HandlePair2( ActionProviderPair pair )
			{
				IActionProvider primary = this.owner.primary ;
				if ( primary == null || primary[ pair.ActionName ] == null )
				{
					this.owner.FireChanged( pair.ActionName, pair.Action ) ;
				}
			}

			/// <summary>
			/// Present in both old and new secondary; the new action is reported even if it is the
			/// same object.
			/// </summary>
			protected override void HandlePairs( ActionProviderPair pair1,
				ActionProviderPair pair2 )
			{
				IActionProvider primary = this.owner.primary ;
				if ( primary == null || primary[ pair1.ActionName ] == null )
				{
					this.owner.FireChanged( pair2.ActionName, pair2.Action ) ;
				}
			}
		}
	}

	/// <summary>
	/// Forwards one replaceable provider and reports the differences when it is swapped.
	/// </summary>
	public sealed class ActionProviderBridge : AbstractActionProvider
	{
		/// <summary>
		/// The single provider forwarded; null makes the bridge empty.
		/// </summary>
		private IActionProvider provider ;

		public override IAction this[ string actionName ]
		{
			get
			{
				if ( actionName == null ) throw new ArgumentNullException(
					"actionName" ) ;
				IActionProvider provider = this.provider ;
				return provider == null ? null : provider[ actionName ] ;
			}
		}

		/// <summary>
		/// Returns the inner provider's own array, so GetSortedPairs on a bridge sorts that array
		/// in place.
		/// </summary>
		public override ActionProviderPair[] GetProvidedActions()
		{
			IActionProvider provider = this.provider ;
			return provider == null ? ActionProviderPair.EmptyArray
				: provider.GetProvidedActions() ;
		}

		public override event ActionProviderChangeEventHandler Changed ;

		/// <summary>
		/// Same sequence as the cascade setters: names only in the old provider report null, others
		/// report the new provider's action.
		/// </summary>
		public IActionProvider Provider
		{
			get { return this.provider ; }
			set
			{
				if ( value != this.provider )
				{
					ActionProviderPair[] oldProvided
						= GetSortedPairs( this.provider ) ;
					IActionProvider old = this.provider ;
					if ( old != null )
					{
						old.Changed -= provider_Changed ;
					}
					this.provider = value ;
					if ( this.provider != null )
					{
						this.provider.Changed += provider_Changed ;
					}
					ActionProviderPair[] newProvided
						= GetSortedPairs( this.provider ) ;
					new ProviderChangeNotifier( this, oldProvided, newProvided )
						.Process() ;
				}
			}
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				IActionProvider p = this.provider ;
				this.provider = null ;
				if ( p != null ) p.Changed -= provider_Changed ;
			}
			base.Dispose( disposing ) ;
		}

		private void FireChanged( string actionName, IAction action )
		{
			if ( actionName == null ) throw new ArgumentNullException(
				"actionName" ) ;
			ActionProviderChangeEventHandler Changed = this.Changed ;
			if ( Changed != null )
			{
				Changed( this,
					new ActionProviderChangeEventArgs( actionName, action ) ) ;
			}
		}

		/// <summary>
		/// Inner changes pass straight through, since the bridge has no other source that could
		/// hide them.
		/// </summary>
		private void provider_Changed( object sender,
			ActionProviderChangeEventArgs e )
		{
			FireChanged( e.ActionName, e.Action ) ;
		}

		private sealed class ProviderChangeNotifier : AbstractMergePairs
		{
			private readonly ActionProviderBridge owner ;

			public ProviderChangeNotifier( ActionProviderBridge owner,
				ActionProviderPair[] oldProvided,
				ActionProviderPair[] newProvided )
				: base( oldProvided, newProvided )
			{
				if ( owner == null ) throw new ArgumentNullException( "owner" ) ;
				this.owner = owner ;
			}

			/// <summary>
			/// Reported as removed because the new provider has no such name.
			/// </summary>
			protected override void HandlePair1( ActionProviderPair pair )
			{
				// Only in the old provider: reported as removed.
				this.owner.FireChanged( pair.ActionName, null ) ;
			}

			protected override void HandlePair2( ActionProviderPair pair )
			{
				this.owner.FireChanged( pair.ActionName, pair.Action ) ;
			}

			protected override void HandlePairs( ActionProviderPair pair1,
				ActionProviderPair pair2 )
			{
				this.owner.FireChanged( pair2.ActionName, pair2.Action ) ;
			}
		}
	}

	/// <summary>
	/// Provides nothing and never raises Changed; use Instance.
	/// </summary>
	public sealed class NullActionProvider : AbstractActionProvider
	{
		/// <summary>
		/// Private, so Instance is the only object of this type.
		/// </summary>
		private NullActionProvider() { }

		public override IAction this[ string actionName ]
		{
			get { return null ; }
		}

		public override ActionProviderPair[] GetProvidedActions()
		{
			return ActionProviderPair.EmptyArray ;
		}

		public override event ActionProviderChangeEventHandler Changed
		{
			add { /* no-op */ }
			remove { /* no-op */ }
		}

		/// <summary>
		/// A provider that is never null and never changes, with no subscriptions to manage.
		/// </summary>
		public static readonly NullActionProvider Instance
			= new NullActionProvider() ;
	}
}
