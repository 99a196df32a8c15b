using System;
using System.Globalization;
using System.Reflection;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Encapsulates property value animator for an <c ~Type>object property of a specified type</c>.
	/// </summary>
	public abstract class XSpritePropertyAnimator : XSpriteAnimator
	{
		internal object propertyObject;
		internal string propertyName;
		internal PropertyInfo propertyInfo;

		/// <summary>
		/// Gets value type of target property.
		/// </summary>
		public abstract Type ValueType { get; }

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		protected XSpritePropertyAnimator()
		{
		}

		/// <summary>
		/// Checks validity of property related options and moves them to cache storage.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		protected void ValidatePropertyName()
		{
			// An object or name that is not set yet is not an error here; the cache is cleared and
			// SetValue or GetValue reports it later.
			if (propertyObject != null && propertyName != null)
			{
				// get value type and class type
				Type valueType = this.ValueType;
				Type foundInType = propertyObject.GetType();

				// find valid property
				PropertyInfo pInfo = foundInType.GetProperty(propertyName, valueType);
				// The property must be writable because the animator assigns values through
				// SetValue.
				if (pInfo == null || !pInfo.CanWrite)
					throw new ArgumentException(RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpritePropertyAnimator.PropertyNameError"), "PropertyName");

				// save property
				this.propertyInfo = pInfo;
			}
			else
			{
				propertyInfo = null;
			}
		}

		/// <summary>
		/// Sets target property value.
		/// </summary>
		/// <param name="value">Value to set.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		protected void SetValue(object value)
		{
			// The property is resolved lazily on first use, so a missing or unsuitable property
			// throws here rather than silently skipping the write.
			if (this.propertyInfo == null)
			{
				this.ValidatePropertyName();
				if (propertyInfo == null) 
					throw new ArgumentException(RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpritePropertyAnimator.PropertyNameError"), "PropertyName");			
			}

			propertyInfo.SetValue(propertyObject, value, null);
		}

		/// <summary>
		/// Gets current property value.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		protected object GetValue()
		{
			if (this.propertyInfo == null)
			{
				this.ValidatePropertyName();
				if (propertyInfo == null) 
					throw new ArgumentException(RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpritePropertyAnimator.PropertyNameError"), "PropertyName");			
			}

			return propertyInfo.GetValue(propertyObject, null);
		}

		/// <summary>
		/// See <see cref="XSpriteAnimator.Attach"/>.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		protected internal override void Attach(XSprite value, bool installHandler)
		{
			lock(SyncRoot)
			{
				base.Attach (value, installHandler); 
				// The attached sprite replaces any PropertyObject set earlier, and the property is
				// looked up again on the sprite's type.
				this.propertyObject = sprite;
				this.ValidatePropertyName();
			}
		}

		/// <summary>
		/// See <see cref="XSpriteAnimator.Detach"/>.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		protected internal override void Detach()
		{
			lock(SyncRoot)
			{
				base.Detach ();
				propertyObject = null;
			}
		}

		/// <summary>
		/// Gets or sets object hosting target property.
		/// </summary>
		public object PropertyObject 
		{
			get { return propertyObject; }
			set 
			{
				// Unlike PropertyName, this setter takes no lock while it updates and revalidates.
				propertyObject = value;
				ValidatePropertyName();
			}
		}

		/// <summary>
		/// Gets or sets target property name.
		/// </summary>
		public string PropertyName
		{
			get { return propertyName; }
			set 
			{
				lock(SyncRoot)
				{
					propertyName = value;
					ValidatePropertyName();
				}
			}
		}
	}
}
