/*
 * Exposes one field of the value held by the parent property in a type descriptor context as a
 * separate editable property. Values are read and written through the parent descriptor and
 * context.Instance, not through the component argument. Reset and serialization checks are
 * forwarded to the parent property.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace MELMEREN.XSpace.Design
{
	#region FieldPropertyDescriptor class
	internal class FieldPropertyDescriptor : PropertyDescriptor
	{
		private readonly ITypeDescriptorContext context;
		private readonly FieldInfo field;

		public FieldPropertyDescriptor(ITypeDescriptorContext context, FieldInfo field) : base(field.Name, null)
		{
			this.context = context;
			this.field = field;
		}

		public override bool CanResetValue(object component)
		{
			return context.PropertyDescriptor.CanResetValue(context.Instance);
		}

		public override void ResetValue(object component)
		{
			context.PropertyDescriptor.ResetValue(context.Instance);
		}

		public override bool ShouldSerializeValue(object component)
		{
			return context.PropertyDescriptor.CanResetValue(context.Instance);
		}

		public override object GetValue(object component)
		{
			// Fetches the parent value first, then reads the field from it.
			return field.GetValue(context.PropertyDescriptor.GetValue(context.Instance));
		}

		public override void SetValue(object component, object value)
		{
			object typedData = context.PropertyDescriptor.GetValue(context.Instance);
			field.SetValue(typedData, value);
		}

		public override Type PropertyType
		{
			get
			{
				// Always reported as float, whatever the field's declared type.
				return typeof(float);
			}
		}

		public override bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public override Type ComponentType
		{
			get
			{
				return field.DeclaringType;
			}
		}
	}
	#endregion FieldPropertyDescriptor class
}
