/*
 * Converts simple values to and from their XML string form. Built-in branches handle string,
 * numbers and bool through XmlConvert, plus a set of code-model enums written by member name. Any
 * other type goes to the registered IXmlCustomTypeConverter instances, where the first one that
 * accepts it wins, and an XMLException follows if none does. The converter list is static and
 * shared by all callers, so converters must be added before the values they handle are written or
 * read.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Resources;

using MELMEREN.CodeCompletion;
using MELMEREN.Parser;

using MELMEREN;
using MELMEREN.TextDocument;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.SourceCode.UserData {
	public sealed class XMLSimpleTypeConverter {
		/// <summary>
		/// Registered converters, changed only through AddCustomTypeConverter and
		/// RemoveCustomTypeConverter.
		/// </summary>
		private static FastArray<IXmlCustomTypeConverter> customTypeConverters;
		/// <summary>
		/// Runs before any static member is used, so the list exists for the first conversion.
		/// </summary>
		static XMLSimpleTypeConverter() {
			customTypeConverters = new FastArray<IXmlCustomTypeConverter>(16);
		}
		private XMLSimpleTypeConverter() {}
		
		/// <summary>
		/// The runtime type of value picks the branch, and typeIfNull is used only when value is
		/// null; for example XMLStringFor(typeof(object), 3) takes the int branch and returns "3".
		/// </summary>
		public static string XMLStringFor(Type typeIfNull, object value) {
			Type type = (value != null) ? value.GetType() : typeIfNull;
			
			if (type.Equals(typeof(string))) {
				return (string)value;
			} else if (type.Equals(typeof(double))) {
				// XmlConvert writes culture-independent text, so 1.5 becomes "1.5" whatever the
				// thread culture, which lets FromXMLString read it back.
				return XmlConvert.ToString((double)value);
			} else if (type.Equals(typeof(float))) {
				return XmlConvert.ToString((float)value);
			} else if (type.Equals(typeof(ushort))) {
				return XmlConvert.ToString((ushort)value);
			} else if (type.Equals(typeof(uint))) {
				return XmlConvert.ToString((uint)value);
			} else if (type.Equals(typeof(ulong))) {
				return XmlConvert.ToString((ulong)value);
			} else if (type.Equals(typeof(short))) {
				return XmlConvert.ToString((short)value);
			} else if (type.Equals(typeof(int))) {
				return XmlConvert.ToString((int)value);
			} else if (type.Equals(typeof(long))) {
				return XmlConvert.ToString((long)value);
			} else if (type.Equals(typeof(bool))) {
				return XmlConvert.ToString((bool)value);
			} else if (type.Equals(typeof(MemberAccess))) {
				// Each enum branch writes the member name that FromXMLString maps back. A value
				// outside the listed members, such as one cast from another integer, lands in
				// default and throws NotImplementedException; it is not passed to the custom
				// converters.
				switch ((MemberAccess)value) {
					case MemberAccess.Public:    return "Public";
					case MemberAccess.Protected: return "Protected";
					case MemberAccess.Internal:  return "Internal";
					case MemberAccess.Private:   return "Private";
					case MemberAccess.InternalProtected:   return "InternalProtected";
					
					default:
						throw new NotImplementedException("Type = " + value.GetType().FullName + ", value = " + value.ToString());
				}
			
			} else if (type.Equals(typeof(SuperCall))) {
				switch ((SuperCall)value) {
					case SuperCall.Base:
						return "Base";
					case SuperCall.Chained:
						return "Chained";
					case SuperCall.None:
						return "None";
					default:
						throw new NotImplementedException("Type = " + value.GetType().FullName + ", value = " + value.ToString());
				}
			} else if (type.Equals(typeof(MemberScope))) {
				// MemberScope and ClassStereotype both write "Class", so the string is only
				// unambiguous together with the type given to FromXMLString.
				switch ((MemberScope)value) {
					case MemberScope.Instance:
						return "Instance";
					case MemberScope.Class:
						return "Class";
					default:
						throw new NotImplementedException("Type = " + value.GetType().FullName + ", value = " + value.ToString());
				}
			} else if (type.Equals(typeof(ClassStereotype))) {
				switch ((ClassStereotype)value) {
					case ClassStereotype.Class:
						return "Class";
					case ClassStereotype.Structure:
						return "Structure";
					case ClassStereotype.Interface:
						return "Interface";
					default:
						throw new NotImplementedException("Type = " + value.GetType().FullName + ", value = " + value.ToString());
				}
			} else if (type.Equals(typeof(ClassInheritance))) {
				switch ((ClassInheritance)value) {
					case ClassInheritance.Abstract:
						return "Abstract";
					case ClassInheritance.Normal:
						return "Normal";
					case ClassInheritance.Sealed:
						return "Sealed";
					default:
						throw new NotImplementedException("Type = " + value.GetType().FullName + ", value = " + value.ToString());
				}
			} else if (type.Equals(typeof(CodeLinkage))) {
				switch ((CodeLinkage)value) {
					case CodeLinkage.Static:
						return "Static";
					case CodeLinkage.Abstract:
						return "Abstract";
					case CodeLinkage.Virtual:
						return "Virtual";
					case CodeLinkage.Override:
						return "Override";
					case CodeLinkage.OverrideSealed:
						return "OverrideSealed";
					default:
						throw new NotImplementedException("Type = " + value.GetType().FullName + ", value = " + value.ToString());
				}
			} else if (type.Equals(typeof(FieldModifier))) {
				switch ((FieldModifier)value) {
					case FieldModifier.Constant:
						return "Constant";
					case FieldModifier.None:
						return "None";
					case FieldModifier.ReadOnly:
						return "ReadOnly";
					default:
						throw new NotImplementedException("Type = " + value.GetType().FullName + ", value = " + value.ToString());
				}
			} else if (type.Equals(typeof(ParameterAccess))) {
				switch ((ParameterAccess)value) {
					case ParameterAccess.In:    return "In";
					case ParameterAccess.Ref:   return "Ref";
					case ParameterAccess.Out:   return "Out";
					
					default:
						throw new NotImplementedException("Type = " + value.GetType().FullName + ", value = " + value.ToString());
				}
			} else if (type.Equals(typeof(AttributeTarget))) {
				switch ((AttributeTarget)value) {
					case AttributeTarget.Assembly:  return "Assembly";
					case AttributeTarget.Event:     return "Event";
					case AttributeTarget.Field:     return "Field";
					case AttributeTarget.Method:    return "Method";
					case AttributeTarget.Module:    return "Module";
					case AttributeTarget.Optional:  return "Optional";
					case AttributeTarget.Param:     return "Param";
					case AttributeTarget.Property:  return "Property";
					case AttributeTarget.Return:    return "Return";
					case AttributeTarget.Type:      return "Type";
					case AttributeTarget.TypeVar:   return "TypeVar";
					
					default:
						throw new NotImplementedException("Type = " + value.GetType().FullName + ", value = " + value.ToString());
				}
			} else if (type.Equals(typeof(OperatorSymbol))) {
				// Twenty-two members are listed here; any other OperatorSymbol value throws.
				switch ((OperatorSymbol)value) {
					case OperatorSymbol.Plus: return "Plus";
					case OperatorSymbol.Minus: return "Minus";
					case OperatorSymbol.LogicalNot: return "LogicalNot";
					case OperatorSymbol.OnesComplement: return "OnesComplement";
					case OperatorSymbol.Increment: return "Increment";
					case OperatorSymbol.Decrement: return "Decrement";
					case OperatorSymbol.True: return "True";
					case OperatorSymbol.False: return "False";
					case OperatorSymbol.Multiply: return "Multiply";
					case OperatorSymbol.Division: return "Division";
					case OperatorSymbol.Modulus: return "Modulus";
					case OperatorSymbol.BitwiseAnd: return "BitwiseAnd";
					case OperatorSymbol.BitwiseOr: return "BitwiseOr";
					case OperatorSymbol.ExclusiveOr: return "ExclusiveOr";
					case OperatorSymbol.LeftShift: return "LeftShift";
					case OperatorSymbol.RightShift: return "RightShift";
					case OperatorSymbol.Equality: return "Equality";
					case OperatorSymbol.Inequality: return "Inequality";
					case OperatorSymbol.GreaterThan: return "GreaterThan";
					case OperatorSymbol.GreaterThanOrEqual: return "GreaterThanOrEqual";
					case OperatorSymbol.LessThan: return "LessThan";
					case OperatorSymbol.LessThanOrEqual: return "LessThanOrEqual";
					
					default:
						throw new NotImplementedException("Type = " + value.GetType().FullName + ", value = " + value.ToString());
				}
			}
			
			// Reached only for types without a built-in branch, because every built-in branch
			// either returns or throws.
			string converted = null;
			// Converters are asked in list order and the first that returns true decides, so an
			// earlier converter shadows a later one for the same type.
			for (int i = 0; i < customTypeConverters.Count; ++i) {
				if (customTypeConverters[i].XMLStringFor(type, value, out converted)) {
					return converted;
				}
			}
			
			throw new XMLException(String.Format(CultureInfo.InvariantCulture, "Unable to convert a value {0} of type {1}.", value.ToString(), type.ToString()));
		}
		
		/// <summary>
		/// Converters only see types that the built-in branches do not handle, so one written for
		/// int or string is never consulted.
		/// </summary>
		public static void AddCustomTypeConverter(IXmlCustomTypeConverter converter) {
			if (converter == null) {
				throw new ArgumentNullException();
			}
			customTypeConverters.Add(converter);
		}
		
		/// <summary>
		/// Once a converter is removed, its types fail with XMLException unless another registered
		/// converter accepts them.
		/// </summary>
		public static void RemoveCustomTypeConverter(IXmlCustomTypeConverter converter) {
			if (converter == null) {
				throw new ArgumentNullException();
			}
			customTypeConverters.Remove(converter);
		}

		/// <summary>
		/// Works in reverse of XMLStringFor, but the branch is chosen by the requested type rather
		/// than a runtime type. The built-in set differs: ushort, uint, ulong and short have no
		/// branch here and go to the custom converters. Malformed number or boolean text makes
		/// XmlConvert throw; it does not fall through to the converters.
		/// </summary>
		public static object FromXMLString(Type type, string xmlString)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			
			if (type.Equals(typeof(string)))
				return xmlString;
			else if (type.Equals(typeof(float)))
				return (float)XmlConvert.ToDouble(xmlString);
			else if (type.Equals(typeof(long)))
				return XmlConvert.ToInt64(xmlString);
			else if (type.Equals(typeof(int)))
				return XmlConvert.ToInt32(xmlString);
			else if (type.Equals(typeof(double)))
				return XmlConvert.ToDouble(xmlString);
			else if (type.Equals(typeof(bool)))
				return XmlConvert.ToBoolean(xmlString);
			
			else if (type.Equals(typeof(SuperCall))) {
				// Enum names match exactly and case-sensitively. An unmatched string does not
				// throw here; it leaves the switch and goes to the custom converters, then to
				// XMLException.
				switch (xmlString) {
					case "Base":    return SuperCall.Base;
					case "Chained": return SuperCall.Chained;
					case "None":    return SuperCall.None;
				}
			}
			else if (type.Equals(typeof(AttributeTarget))) {
				switch (xmlString) {
					case "Assembly":  return AttributeTarget.Assembly;
					case "Event":     return AttributeTarget.Event;
					case "Field":     return AttributeTarget.Field;
					case "Method":    return AttributeTarget.Method;
					case "Module":    return AttributeTarget.Module;
					case "Optional":  return AttributeTarget.Optional;
					case "Param":     return AttributeTarget.Param;
					case "Property":  return AttributeTarget.Property;
					case "Return":    return AttributeTarget.Return;
					case "Type":      return AttributeTarget.Type;
					case "TypeVar":   return AttributeTarget.TypeVar;
				}
			}
			else if (type.Equals(typeof(MemberAccess))) {
				switch (xmlString) {
					case "Public": return MemberAccess.Public;
					case "Protected": return MemberAccess.Protected;
					case "Private": return MemberAccess.Private;
					case "InternalProtected": return MemberAccess.InternalProtected;
					case "Internal": return MemberAccess.Internal;
				}
			}
			else if (type.Equals(typeof(MemberScope))) {
				switch (xmlString) {
					case "Instance": return MemberScope.Instance;
					case "Class": return MemberScope.Class;
				}
			}
			else if (type.Equals(typeof(ClassStereotype))) {
				switch (xmlString) {
					case "Class": return ClassStereotype.Class;
					case "Structure": return ClassStereotype.Structure;
					case "Interface": return ClassStereotype.Interface;
				}
			}
			else if (type.Equals(typeof(ClassInheritance))) {
				switch (xmlString) {
					case "Abstract": return ClassInheritance.Abstract;
					case "Normal": return ClassInheritance.Normal;
					case "Sealed": return ClassInheritance.Sealed;
				}
			}
			else if (type.Equals(typeof(CodeLinkage))) {
				switch (xmlString) {
					case "Static": return CodeLinkage.Static;
					case "Abstract": return CodeLinkage.Abstract;
					case "Virtual": return CodeLinkage.Virtual;
					case "Override": return CodeLinkage.Override;
					case "OverrideSealed": return CodeLinkage.OverrideSealed;
				}
			}
			else if (type.Equals(typeof(FieldModifier))) {
				switch (xmlString) {
					case "Constant": return FieldModifier.Constant;
					case "None": return FieldModifier.None;
					case "ReadOnly": return FieldModifier.ReadOnly;
				}
			}
			else if (type.Equals(typeof(ParameterAccess))) {
				switch (xmlString) {
					case "In": return ParameterAccess.In;
					case "Out": return ParameterAccess.Out;
					case "Ref": return ParameterAccess.Ref;
				}
			}
			else if (type.Equals(typeof(OperatorSymbol))) {
				switch (xmlString) {
					// "Addition" and "Subtraction" are read as extra spellings of Plus and Minus,
					// but XMLStringFor never writes them.
					case "Addition":
					case "Plus": return OperatorSymbol.Plus;
					
					case "Subtraction":
					case "Minus": return OperatorSymbol.Minus;
					case "LogicalNot": return OperatorSymbol.LogicalNot;
					case "OnesComplement": return OperatorSymbol.OnesComplement;
					case "Increment": return OperatorSymbol.Increment;
					case "Decrement": return OperatorSymbol.Decrement;
					case "True": return OperatorSymbol.True;
					case "False": return OperatorSymbol.False;
					case "Multiply": return OperatorSymbol.Multiply;
					case "Division": return OperatorSymbol.Division;
					case "Modulus": return OperatorSymbol.Modulus;
					case "BitwiseAnd": return OperatorSymbol.BitwiseAnd;
					case "BitwiseOr": return OperatorSymbol.BitwiseOr;
					case "ExclusiveOr": return OperatorSymbol.ExclusiveOr;
					case "LeftShift": return OperatorSymbol.LeftShift;
					case "RightShift": return OperatorSymbol.RightShift;
					case "Equality": return OperatorSymbol.Equality;
					case "Inequality": return OperatorSymbol.Inequality;
					case "GreaterThan": return OperatorSymbol.GreaterThan;
					case "GreaterThanOrEqual": return OperatorSymbol.GreaterThanOrEqual;
					case "LessThan": return OperatorSymbol.LessThan;
					case "LessThanOrEqual": return OperatorSymbol.LessThanOrEqual;
				}
			}
			
			object result = null;
			foreach (IXmlCustomTypeConverter converter in customTypeConverters) {
				// The same rule as in XMLStringFor applies: result is used only when the converter
				// returns true.
				if (converter.FromXMLString(type, xmlString, out result)) {
					return result;
				}
			}
			
			// The placeholders are swapped, with {1} the string and {0} the type, so the message
			// names the string first.
			throw new XMLException(String.Format(CultureInfo.InvariantCulture, "Cannot convert a string '{1}' to a type {0}.", type.ToString(), xmlString));
		}
	}
}
