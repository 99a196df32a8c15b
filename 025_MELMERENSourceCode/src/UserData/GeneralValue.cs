using System;
using System.Runtime.CompilerServices;

namespace MELMEREN.SourceCode.UserData {
	[Serializable, XMLAttribute("val", "Value")]
	public abstract class GeneralValue : DataObject, IGeneralValue {
		#region Constructors

		/// <summary>
		/// Deserialization path; the object starts with no owner.
		/// </summary>
		protected GeneralValue(XmlLoaderInfo info)
			: base(info) {
		}

		//the owner maintains the lifetime of the command, as such
		//the command is linked with it.
		public GeneralValue(DataObject owner)
			: base(owner) {
		}
		#endregion

		#region Fields
		/// <summary>
		/// Listeners are not serialized and must subscribe again after loading.
		/// </summary>
		[NonSerialized]
		ChangeEventHandler valueChanged;
		#endregion
		/// <summary>
		/// Gets the type of the actual value
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public abstract Type ValueType {get;}

		[System.ComponentModel.Browsable(false)]
		public abstract object UntypedValue {get;set;}

		#region Events
		#region Event Raisers
		/// <summary>
		/// Value subscribers are notified first, then the same args go out through Changed and up
		/// the owner chain.
		/// </summary>
		protected virtual void OnValueChanged(ChangeEventArgs e) {
			if (valueChanged != null)
				valueChanged(this, e);
			OnChanged(e);
		}
		#endregion

		#region Public Events
		public event ChangeEventHandler ValueChanged {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { valueChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { valueChanged -= value; }
		}
		#endregion
		#endregion
	}
}
