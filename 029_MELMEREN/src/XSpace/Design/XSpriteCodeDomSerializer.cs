/*
 * Writes XSprite objects to designer code while turning any Vector2, Vector3, Vector4 or
 * Quaternion value inside them into a single constructor expression. Serialize asks the manager
 * for the serializer of XSprite's base type, registers itself as a serialization provider for the
 * length of that call, and lets the base serializer do the work. Whenever the base serializer asks
 * for a CodeDom serializer for one of the four types, GetSerializer hands back the matching nested
 * serializer's shared instance. Deserialize delegates to the same base serializer without
 * registering anything.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using Microsoft.DirectX;
using System.Diagnostics.CodeAnalysis;
using CodeDom = System.CodeDom;

namespace MELMEREN.XSpace.Design
{
    [SuppressMessage("Microsoft.Performance",
                     "CA1812:AvoidUninstantiatedInternalClasses")]
    internal class XSpriteCodeDomSerializer : CodeDomSerializer, IDesignerSerializationProvider
    {
        public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
        {
            // Using the base type's serializer hands the work to that serializer rather than to
            // the one chosen for XSprite itself.
            CodeDomSerializer baseSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(XSprite).BaseType, typeof(CodeDomSerializer));
            return baseSerializer.Deserialize(manager, codeObject);
        }

        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            CodeDomSerializer baseSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(XSprite).BaseType, typeof(CodeDomSerializer));

            // The provider must be in place before the base serializer runs, since the vector
            // lookups happen during that call.
            manager.AddSerializationProvider(this);
            try
            {
                return baseSerializer.Serialize(manager, value);
            }
            finally
            {
                // The finally block removes the provider even when serialization throws, so vector
                // types outside this call go back to the manager's usual serializers.
                manager.RemoveSerializationProvider(this);
            }
        }

        public object GetSerializer(IDesignerSerializationManager manager, object currentSerializer, Type objectType, Type serializerType)
        {
            // Only CodeDom serializer requests are intercepted; requests for other serializer
            // kinds, and every other object type, get currentSerializer back unchanged.
            if (typeof(CodeDomSerializer).IsAssignableFrom(serializerType))
            {
                // The checks run in order and the first match wins; each one tests the object type
                // with IsAssignableFrom.
                if (typeof(Vector2).IsAssignableFrom(objectType))
                {
                    return Vector2CodeDomSerializer.Default;
                }

                if (typeof(Vector3).IsAssignableFrom(objectType))
                {
                    return Vector3CodeDomSerializer.Default;
                }

                if (typeof(Vector4).IsAssignableFrom(objectType))
                {
                    return Vector4CodeDomSerializer.Default;
                }

                if (typeof(Quaternion).IsAssignableFrom(objectType))
                {
                    return QuaternionCodeDomSerializer.Default;
                }
            }
            return currentSerializer;
        }

        [SuppressMessage("Microsoft.Performance",
                         "CA1812:AvoidUninstantiatedInternalClasses")]
        class Vector2CodeDomSerializer : CodeDomSerializer
        {
            /// <summary>
            /// One shared instance is returned for every Vector2 lookup; the class holds no state,
            /// so reusing it is enough.
            /// </summary>
            public static readonly Vector2CodeDomSerializer Default = new Vector2CodeDomSerializer();

            public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
            {
                return null;
            }

            public override object Serialize(IDesignerSerializationManager manager, object value)
            {
                // Each component becomes its own expression; if any of them cannot be serialized,
                // the method returns null instead of a partial argument list.
                Vector2 vector2 = (Vector2)value;
                CodeDom.CodeExpression[] parameters = new CodeDom.CodeExpression[2];
                if ((parameters[0] = SerializeToExpression(manager, vector2.X)) == null)
                {
                    return null;
                }

                if ((parameters[1] = SerializeToExpression(manager, vector2.Y)) == null)
                {
                    return null;
                }

                // For Vector2(1, 2), this yields a creation expression equivalent to new
                // Vector2(1, 2).
                return new CodeDom.CodeObjectCreateExpression(typeof(Vector2), parameters);
            }
        }

        [SuppressMessage("Microsoft.Performance",
                         "CA1812:AvoidUninstantiatedInternalClasses")]
        class Vector3CodeDomSerializer : CodeDomSerializer
        {
            public static readonly Vector3CodeDomSerializer Default = new Vector3CodeDomSerializer();

            public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
            {
                return null;
            }

            public override object Serialize(IDesignerSerializationManager manager, object value)
            {
                // Follows the same pattern as the Vector2 case, with three components in X, Y, Z
                // order passed to a three-float constructor.
                Vector3 vector3 = (Vector3)value;
                CodeDom.CodeExpression[] parameters = new CodeDom.CodeExpression[3];
                if ((parameters[0] = SerializeToExpression(manager, vector3.X)) == null)
                {
                    return null;
                }

                if ((parameters[1] = SerializeToExpression(manager, vector3.Y)) == null)
                {
                    return null;
                }

                if ((parameters[2] = SerializeToExpression(manager, vector3.Z)) == null)
                {
                    return null;
                }

                return new CodeDom.CodeObjectCreateExpression(typeof(Vector3), parameters);
            }
        }

        [SuppressMessage("Microsoft.Performance",
                         "CA1812:AvoidUninstantiatedInternalClasses")]
        class Vector4CodeDomSerializer : CodeDomSerializer
        {
            public static readonly Vector4CodeDomSerializer Default = new Vector4CodeDomSerializer();

            public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
            {
                return null;
            }

            public override object Serialize(IDesignerSerializationManager manager, object value)
            {
                // The four components go in X, Y, Z, W order, which is the order the emitted
                // Vector4 constructor call receives them.
                Vector4 vector4 = (Vector4)value;
                CodeDom.CodeExpression[] parameters = new CodeDom.CodeExpression[4];
                if ((parameters[0] = SerializeToExpression(manager, vector4.X)) == null)
                {
                    return null;
                }

                if ((parameters[1] = SerializeToExpression(manager, vector4.Y)) == null)
                {
                    return null;
                }

                if ((parameters[2] = SerializeToExpression(manager, vector4.Z)) == null)
                {
                    return null;
                }

                if ((parameters[3] = SerializeToExpression(manager, vector4.W)) == null)
                {
                    return null;
                }

                return new CodeDom.CodeObjectCreateExpression(typeof(Vector4), parameters);
            }
        }

        [SuppressMessage("Microsoft.Performance",
                         "CA1812:AvoidUninstantiatedInternalClasses")]
        class QuaternionCodeDomSerializer : CodeDomSerializer
        {
            public static readonly QuaternionCodeDomSerializer Default = new QuaternionCodeDomSerializer();

            public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
            {
                return null;
            }

            public override object Serialize(IDesignerSerializationManager manager, object value)
            {
                // The quaternion is written as new Quaternion(x, y, z, w) from its raw components,
                // not from an axis and angle.
                Quaternion quaternion = (Quaternion)value;
                CodeDom.CodeExpression[] parameters = new CodeDom.CodeExpression[4];
                if ((parameters[0] = SerializeToExpression(manager, quaternion.X)) == null)
                {
                    return null;
                }

                if ((parameters[1] = SerializeToExpression(manager, quaternion.Y)) == null)
                {
                    return null;
                }

                if ((parameters[2] = SerializeToExpression(manager, quaternion.Z)) == null)
                {
                    return null;
                }

                if ((parameters[3] = SerializeToExpression(manager, quaternion.W)) == null)
                {
                    return null;
                }

                // A null from any component above stops the method before this point, so the
                // expression here always has all four arguments.
                return new CodeDom.CodeObjectCreateExpression(typeof(Quaternion), parameters);
            }
        }
    }
}
