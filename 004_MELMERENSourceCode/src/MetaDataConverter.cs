/*
 * A TypeConverter that lets a property grid expand an object into child rows. GetProperties picks
 * one shape per value: lists become indexed rows read live from the list, other enumerables become
 * indexed rows holding a snapshot of each non-null item, and other objects show their own
 * properties, with IGeneralValue properties unwrapped to UntypedValue and DisplayName-tagged ones
 * wrapped so their name and converter change. GetPropertiesSupported applies the same list and
 * enumerable tests to say whether expanding would show anything.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace MELMEREN.SourceCode {

	public sealed class MetaDataConverter : TypeConverter {

		public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
			// Missing context, descriptor or instance gives true; the value is read afresh through
			// the descriptor, and a null value fails both type tests below and also gives true.
			if (context != null && context.PropertyDescriptor != null && context.Instance != null) {
				object value;
				value = context.PropertyDescriptor.GetValue(context.Instance);
				// A list with three items gives true, an empty one false, so empty lists are not
				// offered for expansion.
				if (value is System.Collections.IList) {
					System.Collections.IList list;
					list = (System.Collections.IList)value;
					return (list.Count > 0);
				} else {
					System.Collections.IEnumerator enumerator;
					enumerator = value as System.Collections.IEnumerator;
					// When a value is both enumerator and enumerable, a new enumerator from
					// GetEnumerator wins; values of any other kind fall through to true.
					if (value is System.Collections.IEnumerable) {
						enumerator = ((System.Collections.IEnumerable)value).GetEnumerator();
					}
					if (enumerator != null) {
						// Reset is called before MoveNext so an enumerator already advanced by an
						// earlier call is counted from its start again; one that cannot be reset,
						// such as an iterator's, is read from where it stands.
						try {
							enumerator.Reset();
						} catch (NotSupportedException) {
						}
						return enumerator.MoveNext();
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Wraps a descriptor and forwards every member to it except Name, DisplayName and
		/// Converter, which is how labels and value text can differ from the wrapped property.
		/// </summary>
		private class LocalizedPropertyDescriptor : PropertyDescriptor {
			private PropertyDescriptor propertyDescriptorOld;
			private TypeConverter newConverter;
		
			/// <summary>
			/// A DisplayNameAttribute with text such as "Access Level" becomes the name; an empty
			/// or missing one falls back to the wrapped DisplayName.
			/// </summary>
			static string GetName(PropertyDescriptor propertyDescriptorOld, Attribute[] attributes) {
				System.ComponentModel.DisplayNameAttribute attr;
				attr = (System.ComponentModel.DisplayNameAttribute)propertyDescriptorOld.Attributes[typeof(System.ComponentModel.DisplayNameAttribute)];
				if (attr != null && attr.DisplayName != null && attr.DisplayName.Length > 0) {
					return attr.DisplayName;
				}
				return propertyDescriptorOld.DisplayName;
			}

			/// <summary>
			/// The base receives the computed name and the passed attributes, but the Attributes
			/// override below reports the wrapped descriptor's attributes instead.
			/// </summary>
			public LocalizedPropertyDescriptor(PropertyDescriptor propertyDescriptorOld, Attribute[] attributes) : base(GetName(propertyDescriptorOld, attributes), attributes) {
				this.propertyDescriptorOld = propertyDescriptorOld;
			}

			public override void AddValueChanged(object component, EventHandler handler) {
				propertyDescriptorOld.AddValueChanged(component, handler);
			}

			public override AttributeCollection Attributes {
				get {
					return propertyDescriptorOld.Attributes;
				}
			}

			public override bool CanResetValue(object component) {
				return propertyDescriptorOld.CanResetValue(component);
			}

			public override string Category {
				get {
					return propertyDescriptorOld.Category;
				}
			}

			public override Type ComponentType {
				get {
					return propertyDescriptorOld.ComponentType;
				}
			}

			/// <summary>
			/// Enum properties get a LocalizedEnumConverter built once per descriptor and cached;
			/// boolean properties get the shared LocalizedBooleanConverter; once newConverter is
			/// set it is returned on every later read, and all other properties keep their own
			/// converter.
			/// </summary>
			public override TypeConverter Converter {
				get {
					TypeConverter converter = propertyDescriptorOld.Converter;
					if (converter is EnumConverter) {
						if (newConverter == null)
							newConverter = new LocalizedEnumConverter(propertyDescriptorOld.PropertyType);
					} else if (converter is BooleanConverter) {
						newConverter = LocalizedBooleanConverter.Instance;
					}
					if (newConverter != null) {
						return newConverter;
					}
					return converter;
				}
			}

			public override string Description {
				get {
					return propertyDescriptorOld.Description;
				}
			}

			public override bool DesignTimeOnly {
				get {
					return propertyDescriptorOld.DesignTimeOnly;
				}
			}

			/// <summary>
			/// Comes from the base, so it is the name computed by GetName and matches Name.
			/// </summary>
			public override string DisplayName {
				get {
					return base.DisplayName;
				}
			}

			public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter) {
				return propertyDescriptorOld.GetChildProperties(instance, filter);
			}

			public override object GetEditor(Type editorBaseType) {
				return propertyDescriptorOld.GetEditor(editorBaseType);
			}

			public override object GetValue(object component) {
				return propertyDescriptorOld.GetValue(component);
			}

			public override bool IsBrowsable {
				get {
					return propertyDescriptorOld.IsBrowsable;
				}
			}

			public override bool IsReadOnly {
				get {
					return propertyDescriptorOld.IsReadOnly;
				}
			}

			public override bool IsLocalizable {
				get {
					return propertyDescriptorOld.IsLocalizable;
				}
			}

			public override string Name {
				get {
					return base.Name;
				}
			}

			public override Type PropertyType {
				get {
					return propertyDescriptorOld.PropertyType;
				}
			}

			public override void RemoveValueChanged(object component, EventHandler handler) {
				propertyDescriptorOld.RemoveValueChanged(component, handler);
			}

			public override void ResetValue(object component) {
				propertyDescriptorOld.ResetValue(component);
			}

			public override void SetValue(object component, object value) {
				propertyDescriptorOld.SetValue(component, value);
			}

			public override bool ShouldSerializeValue(object component) {
				return propertyDescriptorOld.ShouldSerializeValue(component);
			}

			public override string ToString() {
				return propertyDescriptorOld.ToString();
			}
		}

		/// <summary>
		/// Shows a property whose value is an IGeneralValue as the wrapped raw value, so the grid
		/// edits UntypedValue instead of the wrapper object.
		/// </summary>
		private class GeneralPropertyDescriptor : LocalizedPropertyDescriptor {
			private object value;
			private IGeneralValue generalValue;
			private PropertyDescriptor propertyDescriptorOld;

			public GeneralPropertyDescriptor(object value, Attribute[] attributes, PropertyDescriptor propertyDescriptorOld) :
				base(propertyDescriptorOld, attributes) {
				this.value = value;
				this.propertyDescriptorOld = propertyDescriptorOld;
				// The wrapper instance is captured once here; SetValue writes to this captured
				// instance.
				this.generalValue = propertyDescriptorOld.GetValue(value) as IGeneralValue;
			}

			/// <summary>
			/// The component argument is ignored; the property is read again from the component
			/// captured at construction and unwrapped on each call.
			/// </summary>
			public override object GetValue(object component) {
				return (propertyDescriptorOld.GetValue(value) as IGeneralValue).UntypedValue;
			}

			public override void SetValue(object component, object value) {
				// For wrappers whose UntypedValue setter throws, as the ReflectedData values do,
				// every edit through this descriptor raises that exception.
				this.generalValue.UntypedValue = value;
			}

			public override bool ShouldSerializeValue(object component) {
				// Returns false for every component, so the grid never marks these values as
				// changed from their defaults.
				return false;
			}

			/// <summary>
			/// Does nothing when the property has no DefaultValueAttribute; otherwise the default
			/// goes through SetValue.
			/// </summary>
			public override void ResetValue(object component) {
				System.ComponentModel.DefaultValueAttribute defaultValue;
				defaultValue = (System.ComponentModel.DefaultValueAttribute)Attributes[typeof(System.ComponentModel.DefaultValueAttribute)];
				if (defaultValue is System.ComponentModel.DefaultValueAttribute) {
					SetValue(component, defaultValue.Value);
				}
			}

			public override bool CanResetValue(object component) {
				System.ComponentModel.DefaultValueAttribute defaultValue;
				defaultValue = (System.ComponentModel.DefaultValueAttribute)Attributes[typeof(System.ComponentModel.DefaultValueAttribute)];
				if (defaultValue == null) {
					return false;
				}
				// Reset is offered only when a DefaultValueAttribute exists and the current value
				// differs from that default.
				return !object.Equals(defaultValue.Value, GetValue(component));
			}

			public override bool IsReadOnly {
				get {
					return generalValue.IsReadOnly;
				}
			}

			public override Type PropertyType {
				get {
					// Reports the runtime type of the wrapper object, not the type of its
					// UntypedValue.
					return generalValue.GetType();
				}
			}

			public override Type ComponentType {
				get {
					// The type of the component captured at construction, whatever component is
					// passed later.
					return value.GetType();
				}
			}
		}

		/// <summary>
		/// One row per list index, named "[index]", reading the list on every call rather than
		/// holding a copy.
		/// </summary>
		private class ArrayPropertyDescriptor : TypeConverter.SimplePropertyDescriptor {
			int index;

			public ArrayPropertyDescriptor(Type arrayType, Type elementType, int index) : base(arrayType, "[" + index + "]", elementType, null) {
				this.index = index;
			}

			/// <summary>
			/// An index past the current end, for example after the list shrank, gives null instead
			/// of throwing.
			/// </summary>
			public override object GetValue(object instance) {
				if (instance is IList) {
					IList list = (IList)instance;
					if (list.Count > this.index) {
						return list[this.index];
					}
				}
				return null;
			}

			public override void SetValue(object instance, object value) {
				// Entries cannot be edited through the grid; any attempt throws.
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// A row holding an item captured during enumeration, so later changes to the source do not
		/// show.
		/// </summary>
		private class EnumerationPropertyDescriptor : TypeConverter.SimplePropertyDescriptor {
			int index;
			object value;

			public EnumerationPropertyDescriptor(Type arrayType, Type elementType, object value, int index) : base(arrayType, "[" + index + "]", elementType, null) {
				this.index = index;
				this.value = value;
			}

			public override object GetValue(object instance) {
				return this.value;
			}

			public override void SetValue(object instance, object value) {
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Null gives an empty collection; lists, other enumerables and plain objects each take one
		/// of the branches below, and an exception from any property getter reaches the caller.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes) {
			try {
				if (value == null) {
					return new PropertyDescriptorCollection(new PropertyDescriptor[0]);
				}
				Type valueType = value.GetType();

				if (value is IList) {
					PropertyDescriptor[] descriptors;
					int itemCount;
					descriptors = null;
					itemCount = ((IList)value).Count;
					// An empty list gives null here rather than an empty collection.
					if (itemCount == 0) {
						return null;
					}
					descriptors = new PropertyDescriptor[itemCount];
					// GetElementType is non-null only for arrays, so a string[] gives string while
					// a List of anything gives object.
					Type elementType = valueType.GetElementType() ?? typeof(object);
					for (int i = 0; i < itemCount; i++) {
						object listValue = ((IList)value)[i];

						// The entry type is taken from each item's runtime type; a null item takes
						// the list's element type, or object when the list has none.
						descriptors[i] = new ArrayPropertyDescriptor(valueType, listValue != null ? listValue.GetType() : elementType, i);
					}
					return new PropertyDescriptorCollection(descriptors);
				}

				ArrayList basePropertyDescriptors = new ArrayList();

				// Items "a", null, "b" give rows [0] = "a" and [1] = "b", because i only advances
				// on non-null items; a string value reaches this branch as IEnumerable and is
				// listed one char per row.
				if (value is IEnumerable || value is IEnumerator) {
					IEnumerator enumerator;
					enumerator = value as IEnumerator;
					if (value is IEnumerable) {
						enumerator = ((IEnumerable)value).GetEnumerator();
					}
					if (enumerator != null) {
						try {
							enumerator.Reset();
						} catch (NotSupportedException) {
						}
						int i = 0;
						while (enumerator.MoveNext()) {
							object enumerationValue = enumerator.Current;
							if (enumerationValue != null) {
								Type enumerationType;
								enumerationType = enumerationValue.GetType();
								basePropertyDescriptors.Add(new EnumerationPropertyDescriptor(valueType, enumerationType, enumerationValue, i++));
							}
						}
					}
					return new PropertyDescriptorCollection((PropertyDescriptor[])basePropertyDescriptors.ToArray(typeof(PropertyDescriptor)));
				}

				// The attribute filter passed in by the grid is applied when the object's own
				// properties are fetched.
				PropertyDescriptorCollection descriptorCollection = TypeDescriptor.GetProperties(value, attributes);
				for (int i = 0; i < descriptorCollection.Count; i++) {
					PropertyDescriptor descriptor = descriptorCollection[i];

					// Each property is read once here just to choose its descriptor.
					if (descriptor.GetValue(value) is IGeneralValue) {
						basePropertyDescriptors.Add(new GeneralPropertyDescriptor(value, attributes, descriptor));
					} else {
						System.ComponentModel.DisplayNameAttribute attribute;
						attribute = (System.ComponentModel.DisplayNameAttribute)descriptor.Attributes[typeof(System.ComponentModel.DisplayNameAttribute)];
						// Without a DisplayNameAttribute the original descriptor is kept as it is,
						// so its converter is not replaced.
						if (attribute == null) {
							basePropertyDescriptors.Add(descriptor);
						} else {
							basePropertyDescriptors.Add(new LocalizedPropertyDescriptor(descriptor, attributes));
						}
					}
				}
				PropertyDescriptor[] propertyDescriptors = (PropertyDescriptor[])basePropertyDescriptors.ToArray(typeof(PropertyDescriptor));
				return new PropertyDescriptorCollection(propertyDescriptors);
			}
			catch (Exception) {
				throw;
			}
		}
	}
}
