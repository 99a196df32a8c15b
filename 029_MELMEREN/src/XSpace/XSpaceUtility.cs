using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using MELMEREN.XUtility;
using RENSANIA;

namespace MELMEREN.XSpace {
	/// <summary>
	/// Provides extension utilities to Direct3D types.
	/// </summary>
	public sealed class XSpaceUtility {
		/// <summary>
		/// Initializes a new instance of the <see cref="XSpaceUtility"/> class.
		/// </summary>
		private XSpaceUtility() {}

		/// <summary>
		/// Gets the matrix without the translation part.
		/// </summary>
		/// <param name="source">The matrix to remove the translation from.</param>
		/// <returns>A copy of the given matrix, but with a zeroed translation part.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static Matrix MatrixNoTranslation(Matrix source)
		{
			Matrix result = source;

			// Remove translation elements
			result.M41 = 0.0f; result.M42 = 0.0f; result.M43 = 0.0f;

			// Return
			return result;
		}

		/// <summary>
		/// Copies the translation part of a source matrix into the specified destination matrix.
		/// </summary>
		/// <param name="source">The source matrix to copy the translation elements from.</param>
		/// <param name="destination">The destination matrix into which the translation will be copied.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static void MatrixCopyTranslation(Matrix source, ref Matrix destination)
		{
			// Copy translation elements
			destination.M41 = source.M41;
			destination.M42 = source.M42;
			destination.M43 = source.M43;
		}

		/// <summary>
		/// Gets a value indicating whether the specified vectors are equal.
		/// </summary>
		/// <param name="a">The first vector.</param>
		/// <param name="b">The second vector.</param>
		/// <returns><c>true</c> if the <see paramref="a"/> and <see paramref="b"/> represent the same vector; otherwise, <c>false</c>.</returns>
		public static bool Vector3Equals(Vector3 a, Vector3 b)
		{
			return XUtility.XMath.Equals(a.X, b.X) && XUtility.XMath.Equals(a.Y, b.Y) && XUtility.XMath.Equals(a.Z, b.Z);
		}

		/// <summary>
		/// Gets the matrix position.
		/// </summary>
		/// <param name="source">The matrix to get the position from.</param>
		/// <returns>The position of the given matrix.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static Vector3 MatrixPosition0(Matrix source)
		{
			return new Vector3(source.M41, source.M42, source.M43);
		}

		/// <summary>
		/// Multiplies one vector by another element wise (scales its coordinates).
		/// </summary>
		/// <param name="source">First vector.</param>
		/// <param name="scale">Scale vector.</param>
		/// <returns>Scaled vector.</returns>
		public static Vector3 Vector3Scale(Vector3 source, Vector3 scale)
		{
			return new Vector3(source.X * scale.X, source.Y * scale.Y, source.Z * scale.Z);
		}

		/// <summary>
		/// Creates a left-handed, look-at matrix.
		/// </summary>
		/// <param name="position">Position of the viewer's eye.</param>
		/// <param name="forward">Viewer's forward direction.</param>
		/// <param name="upward">Up vector.</param>
		/// <returns>The look-at matrix.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static Matrix MatrixLookAtLH(Vector3 position, Vector3 forward, Vector3 upward)
		{
			// Forward is used as the z axis without normalizing, and the cross products are not
			// normalized either, so the caller must pass a unit forward vector and an up vector at
			// right angles to it for an orthonormal view matrix.
			Vector3 zAxis = forward;
			// Up x forward gives the right-hand axis in a left-handed system. If up is parallel to
			// forward, this axis and the y axis are both zero.
			Vector3 xAxis = Vector3.Cross(upward, zAxis);
			Vector3 yAxis = Vector3.Cross(zAxis, xAxis);

			Matrix result = Matrix.Identity;
			// The axes go into the columns of the 3x3 part, which makes the result the inverse of
			// the camera's world orientation.
			result.M11 = xAxis.X; result.M21 = xAxis.Y; result.M31 = xAxis.Z;
			// The translation row is minus the eye position projected onto each axis, so the eye
			// maps to the origin.
			result.M41 = -Vector3.Dot(xAxis, position);
			result.M12 = yAxis.X; result.M22 = yAxis.Y; result.M32 = yAxis.Z;
			result.M42 = -Vector3.Dot(yAxis, position);
			result.M13 = zAxis.X; result.M23 = zAxis.Y; result.M33 = zAxis.Z;
			result.M43 = -Vector3.Dot(zAxis, position);

			return result;
		}

		/// <summary>
		/// Converts the component values of a <see cref="Vector3"/> structure to a string.
		/// </summary>
		/// <param name="value">The source vector to convert.</param>
		/// <returns>The string with the component values.</returns>
		public static string Vector3ToString(Vector3 value)
		{
			return string.Format(CultureInfo.InvariantCulture, "[X:{0:G} Y:{1:G} Z:{2:G}]", value.X, value.Y, value.Z);
		}

		/// <summary>
		/// Converts a <see cref="Vector3"/> structure to a floating-point array with three components.
		/// </summary>
		/// <param name="value">The vector to convert.</param>
		/// <returns>The floating-point array with array elements <c>{value.X, value.Y, value.Z}</c>.</returns>
		public static float[] Vector3ToArray(Vector3 value)
		{
			float[] array = new float[3];

			array[0] = value.X;
			array[1] = value.Y;
			array[2] = value.Z;

			return array;
		}

		/// <summary>
		/// Converts a <see cref="Vector3"/> structure to a floating-point array with three components.
		/// </summary>
		/// <param name="value">The vector to convert.</param>
		/// <param name="array">The floating-point array to convert to.</param>
		/// <param name="index">The zero-based index into <see cref="array"/> where <see cref="value"/> should start copying.</param>
		/// <exception cref="ArgumentNullException">When <see cref="array"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">When the index and the array size are not compatible.</exception>
		public static void Vector3ToArray(Vector3 value, float[] array, int index)
		{
			if (array == null) throw new ArgumentNullException("array");

			if (index + 2 >= array.Length) {
				throw new ArgumentException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpaceUtility.Vector3ArrayError"), "array");
			}

			array[index    ] = value.X;
			array[index + 1] = value.Y;
			array[index + 2] = value.Z;
		}

		/// <summary>
		/// Converts a <see cref="Vector3"/> structure to a floating-point array with three components.
		/// </summary>
		/// <param name="value">The vector to convert.</param>
		/// <param name="array">The floating-point array to convert to.</param>
		/// <exception cref="ArgumentNullException">When <see cref="array"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">When the array size is not at least three.</exception>
		public static void Vector3ToArray(Vector3 value, float[] array)
		{
			if (array == null) throw new ArgumentNullException("array");
			Vector3ToArray(value, array, 0);
		}

		/// <summary>
		/// Converts a floating-point array with three components to a <see cref="Vector3"/> structure.
		/// </summary>
		/// <param name="value">The floating-point array to convert.</param>
		/// <param name="index">The zero-based index into <see cref="value"/> where the three values to convert start.</param>
		/// <returns>The converted vector.</returns>
		/// <exception cref="ArgumentNullException">When <see cref="value"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">When the index and the array size are not compatible.</exception>
		public static Vector3 Vector3FromArray(float[] value, int index)
		{
			if (value == null) throw new ArgumentNullException("value");

			if (index + 2 >= value.Length) {
				throw new ArgumentException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpaceUtility.Vector3ArrayError"), "value");
			}

			return new Vector3(value[index], value[index + 1], value[index + 2]);
		}

		/// <summary>
		/// Converts a floating-point array with three components to a <see cref="Vector3"/> structure.
		/// </summary>
		/// <param name="value">The floating-point array to convert.</param>
		/// <returns>The converted vector.</returns>
		/// <exception cref="ArgumentNullException">When <see cref="value"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">When the array size is not at least three.</exception>
		public static Vector3 Vector3FromArray(float[] value)
		{
			if (value == null) throw new ArgumentNullException("value");
			return Vector3FromArray(value, 0);
		}

		/// <summary>
		/// Transform (rotate) the given direction vector by the given matrix, which can contain translation.
		/// </summary>
		/// <param name="source">The direction vector to transform.</param>
		/// <param name="transform">The transform matrix.</param>
		/// <returns>The transformed direction vector.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static Vector3 Vector3TransformDirection(Vector3 source, Matrix transform)
		{
			return Vector3.TransformCoordinate(source, MatrixNoTranslation(transform));
		}

		/// <summary>
		/// Rotate a vector using a quaternion
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static Vector3 Vector3Rotate(Vector3 source, Quaternion q)
		{
			// The rotation is v' = v + 2w(u x v) + 2u x (u x v), with u the vector part of q. This
			// holds only for a unit quaternion; any other q also scales the result.
			Vector3 u = new Vector3(q.X, q.Y, q.Z);
			Vector3 t = Vector3.Cross(u, source);
			Vector3 t2 = Vector3.Cross(u, t);

			// Scaling after both cross products keeps the formula to two cross products and no
			// matrix. For example, q = (0,0,sin45,cos45) rotates (1,0,0) to (0,1,0).
			t *= 2.0f * q.W;
			t2 *= 2.0f;

			return source + t + t2;
		}

		/// <summary>
		/// Computes the quaternion to rotate from one vector to another.
		/// </summary>
		/// <param name="source">The source vector.</param>
		/// <param name="destination">The desirend destination vector.</param>
		/// <returns>The quaternion that rotates from the source vector to the descination.</returns>
		public static Quaternion Vector3RotationTo(Vector3 source, Vector3 destination)
		{
			// The inputs are passed by value, so normalizing here does not touch the caller's
			// vectors, and the dot product below becomes the cosine of the angle.
			source.Normalize();
			destination.Normalize();

			Vector3 axis = Vector3.Cross(source, destination);
			float dot = Vector3.Dot(source, destination);
			// When the vectors already match, the dot product is at least one (rounding can push
			// it slightly above one), and the square root below would give no useful axis, so
			// identity is returned.
			if (dot >= 1.0f) {
				return Quaternion.Identity;
			}
			// Opposite vectors give no cross product axis, so a half turn is made about an axis
			// at right angles to the source, built from the coordinate axis least aligned with it.
			if (dot <= -1.0f) {
				axis = Vector3.Cross(Math.Abs(source.X) < Math.Abs(source.Y) ? AxisX : AxisY, source);
				axis.Normalize();
				return new Quaternion(axis.X, axis.Y, axis.Z, 0.0f);
			}
			// s = 2cos(theta/2), because 1 + cos(theta) = 2cos^2(theta/2). Dividing the cross
			// product, whose length is sin(theta), by s leaves sin(theta/2) along the axis. At 90
			// degrees, dot = 0, s = sqrt(2), and w = s/2 is about 0.707.
			float s = (float)Math.Sqrt((1.0f + dot) * 2.0f);
			float invSqrt = 1.0f / s;
			return new Quaternion(axis.X * invSqrt, axis.Y * invSqrt, axis.Z * invSqrt, s * 0.5f);
		}
		
		/// <summary>
		/// Converts a quaternion into its corresponding yaw, pitch and roll representation.
		/// For getting the conversion as closest to the original values as possible, you must supply a yaw guidance previous value.
		/// </summary>
		/// <param name="q">The source quaternion.</param>
		/// <param name="yaw">The destination yaw.</param>
		/// <param name="pitch">The destination pitch.</param>
		/// <param name="roll">The destination roll.</param>
		/// <param name="orgYaw">The original yaw (ambiguous situations).</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static void QuaternionToYawPitchRoll(Quaternion q, out float yaw, out float pitch, out float roll, float orgYaw)
		{
			// The formulas below assume a unit quaternion, so a non-normalized input is scaled
			// first rather than distorting every angle.
			q.Normalize();
			// t equals the sine of the yaw angle in this convention, computed in double so that
			// values close to plus or minus one are not rounded onto the poles before the range
			// test below.
			double t = 2.0d * ((double)q.W * q.Y - (double)q.X * q.Z);
			// We must be careful with extremely low difference angles between t and 1.0 since they may get rounded or reduced to 1.0 in float.
			if (t < 0.9999999999999993) {
				if (-0.9999999999999993 < t) {
					// STANDARD CASE
					// => ok, -1.0 < t < 1.0
					pitch = (float)Math.Atan2(2.0d * ( (double)q.Y * q.Z + (double)q.W * q.X ), 1.0d - 2.0d * ((double)q.X * q.X + (double)q.Y * q.Y )); 
					yaw = (float)Math.Asin(t);
					roll = (float)Math.Atan2(2.0d * ( (double)q.X * q.Y + (double)q.W * q.Z ), 1.0d - 2.0d * ((double)q.Y * q.Y + (double)q.Z * q.Z)); 
					// A roll of plus or minus pi, within 16 units of tolerance, is folded into an
					// equivalent triple with zero roll: pitch turns by pi and yaw is mirrored to
					// pi minus yaw. For example, yaw 0.3, pitch 0, roll pi becomes yaw pi minus
					// 0.3, pitch pi, roll 0.
					if (XMath.Equals(roll, (float)Math.PI, 16) || XMath.Equals(roll, -(float)Math.PI, 16)) {
						roll = 0.0f;
						pitch += (float)Math.PI;
						yaw = (float)Math.PI - yaw;
					}
				} else {
					// NORTH POLE CASE
					// => t = -1.0
					pitch = -(float)Math.Atan2(2.0d * ((double)q.X * q.Y - (double)q.W * q.Z),1.0d - 2.0d * ((double)q.X * q.X + (double)q.Z * q.Z)); 
					// The caller's previous yaw is reused when given, so the result stays
					// continuous near the pole; a NaN guidance value means none was given and
					// minus pi/2 is used.
					yaw = float.IsNaN(orgYaw) ? -(float)Math.PI/2.0f : orgYaw;
					roll = 0.0f;
				}
			} else {
				// SOUTH POLE CASE
				// => t = 1.0
				pitch = (float)Math.Atan2(2.0d * ((double)q.X * q.Y - (double)q.W * q.Z),1.0d - 2.0d * ((double)q.X * q.X + (double)q.Z * q.Z)); 
				// The mirror of the north pole case: plus pi/2 is used unless a guidance yaw is
				// supplied.
				yaw = float.IsNaN(orgYaw) ? (float)Math.PI/2.0f : orgYaw;
				roll = 0.0f;
			}

			// Normalize angles
			yaw = XMath.NormalizeAngle(yaw);
			pitch = XMath.NormalizeAngle(pitch);
			roll = XMath.NormalizeAngle(roll);
		}

		/// <summary>
		/// Converts a quaternion into its corresponding yaw, pitch and roll representation.
		/// </summary>
		/// <param name="q">The source quaternion.</param>
		/// <param name="yaw">The destination yaw.</param>
		/// <param name="pitch">The destination pitch.</param>
		/// <param name="roll">The destination roll.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static void QuaternionToYawPitchRoll(Quaternion q, out float yaw, out float pitch, out float roll)
		{
			// NaN tells the overload that no yaw guidance exists, so the fixed plus or minus pi/2
			// pole yaws are used.
			QuaternionToYawPitchRoll(q, out yaw, out pitch, out roll, float.NaN);
		}
		
		/// <summary>
		/// Converts a quaternion into its corresponding axes representation.
		/// </summary>
		/// <param name="q">The source quaternion.</param>
		/// <param name="xAxis">The destination x-axis.</param>
		/// <param name="yAxis">The destination y-axis.</param>
		/// <param name="zAxis">The destination z-axis.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static void QuaternionToAxes(Quaternion q, out Vector3 xAxis, out Vector3 yAxis, out Vector3 zAxis)
		{
			Matrix m4 = Matrix.RotationQuaternion(q);
			xAxis = new Vector3(m4.M11, m4.M12, m4.M13);
			yAxis = new Vector3(m4.M21, m4.M22, m4.M23);
			zAxis = new Vector3(m4.M31, m4.M32, m4.M33);
		}

		/// <summary>
		/// Converts an axes representation into its corresponding quaternion.
		/// </summary>
		/// <param name="xAxis">The source x-axis.</param>
		/// <param name="yAxis">The source y-axis.</param>
		/// <param name="zAxis">The source z-axis.</param>
		/// <returns>The resulting quaternion.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static Quaternion QuaternionFromAxes(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis)
		{
			Matrix m4 = Matrix.Zero;
			m4.M11 = xAxis.X; m4.M12 = xAxis.Y; m4.M13 = xAxis.Z;
			m4.M21 = yAxis.X; m4.M22 = yAxis.Y; m4.M23 = yAxis.Z;
			m4.M31 = zAxis.X; m4.M32 = zAxis.Y; m4.M33 = zAxis.Z;
			return Quaternion.RotationMatrix(m4);
		}

		/// <summary>
		/// Retrieves the texture size.
		/// </summary>
		/// <param name="texture">The texture to process.</param>
		/// <returns>The texture size.</returns>
		/// <exception cref="ArgumentNullException">When <see paramref="texture"/> is <c>null</c>.</exception>
		/// <exception cref="ObjectDisposedException">When <see paramref="texture"/> is disposed.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public static System.Drawing.Size GetTextureSize(Texture texture)
		{
			if (texture == null) throw new ArgumentNullException("texture");
			if (texture.Disposed) throw new ObjectDisposedException("texture");

			SurfaceDescription description = texture.GetLevelDescription(0);
			return new System.Drawing.Size(description.Width, description.Height);
		}

		/// <summary>
		/// Modulates the colors of the specified material.
		/// </summary>
		/// <param name="material">The source material.</param>
		/// <param name="filter">The color filter.</param>
		/// <returns>A copy of the material with modulated colors.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static Material MaterialModulateColors(Material material, ColorValue filter)
		{
			Material result = material;
			result.DiffuseColor = ColorOperator.Modulate(result.DiffuseColor, filter);
			result.AmbientColor = ColorOperator.Modulate(result.AmbientColor, filter);
			result.EmissiveColor = ColorOperator.Modulate(result.EmissiveColor, filter);
			result.SpecularColor = ColorOperator.Modulate(result.SpecularColor, filter);
			return result;
		}

		/// <summary>
		/// Modulates the colors of the specified material.
		/// </summary>
		/// <param name="material">The source material.</param>
		/// <param name="filter">The color filter.</param>
		/// <returns>A copy of the material with modulated colors.</returns>
		public static Material MaterialModulateColors(Material material, Color filter)
		{
			return MaterialModulateColors(material, ColorValue.FromColor(filter));
		}

		/// <summary>
		/// Calculates the transposed inverted matrix of the 3x3 transformation matrix.
		/// </summary>
		/// <param name="transformation">The transformation matrix.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static Matrix MatrixNormalTransformation(Matrix transformation)
		{
			Matrix normalTransform = Matrix.Identity;
			// Normals need the inverse transpose, so that under non-uniform scale they stay
			// perpendicular to the surface. The inverse includes translation, so callers that
			// transform normals as directions get only the 3x3 part.
			normalTransform.Transpose(Matrix.Invert(transformation));
			return normalTransform;
		}

		/// <summary>
		/// Returns the element index in a vertex format declarator.
		/// </summary>
		/// <param name="declarator">The vertex format declarator.</param>
		/// <param name="usage">The used declaration usage.</param>
		/// <param name="usageIndex">The used declaration usage index.</param>
		/// <returns>The element index in the Vertex format declarator.</returns>
		/// <exception cref="ArgumentNullException">When the declarator is <c>null</c>.</exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static int FindVertexFormatElement(VertexElement[] declarator, DeclarationUsage usage, int usageIndex)
		{
			if (declarator == null) throw new ArgumentNullException("declarator");

			for (int i = 0, n = declarator.Length; i < n; i++) {
				VertexElement element = declarator[i];
				if (element.DeclarationUsage == usage) {
					// A negative usageIndex matches the first element with the given usage
					// whatever its index. The two-argument overload relies on this.
					if (usageIndex < 0 || usageIndex == element.UsageIndex) {
						return i;
					}
				}
			}

			// -1 means no element with that usage, and usage index when one is given, is present.
			// Every caller tests for a negative offset.
			return -1;
		}

		/// <summary>
		/// Returns the element index in a vertex format declarator.
		/// </summary>
		/// <param name="declarator">The vertex format declarator.</param>
		/// <param name="usage">The used declaration usage.</param>
		/// <returns>The element index in the Vertex format declarator.</returns>
		/// <exception cref="ArgumentNullException">When the declarator is <c>null</c>.</exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static int FindVertexFormatElement(VertexElement[] declarator, DeclarationUsage usage)
		{
			if (declarator == null) throw new ArgumentNullException("declarator");
			return FindVertexFormatElement(declarator, usage, -1);
		}

		/// <summary>
		/// Retrieves texture coordinate vertex information for the given vertex format.
		/// </summary>
		/// <param name="vertexFormat">The vertex format from which to extract information.</param>
		/// <param name="size">The size of the vertex format.</param>
		/// <param name="texturePosOfs">The texture offset.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static void GetVertexFormatTextureCoordinateOffset(VertexFormats vertexFormat, out int size, out int texturePosOfs)
		{
			GetVertexFormatTextureCoordinateOffset(vertexFormat, 0, out size, out texturePosOfs);
		}

		/// <summary>
		/// Retrieves texture coordinate vertex information for the given vertex format.
		/// </summary>
		/// <param name="vertexFormat">The vertex format from which to extract information.</param>
		/// <param name="textureLayer">The texture coordinate layer to retrieve.</param>
		/// <param name="size">The size of the vertex format.</param>
		/// <param name="texturePosOfs">The texture offset.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static void GetVertexFormatTextureCoordinateOffset(VertexFormats vertexFormat, int textureLayer, out int size, out int texturePosOfs)
		{
			if (textureLayer < 0) {
				throw new ArgumentOutOfRangeException("textureLayer", textureLayer, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.Positive0ValueError"));
			}

			size = VertexInformation.GetFormatSize(vertexFormat);
			// -1 is kept when the format has no matching texture coordinate layer, so callers must
			// check for it before seeking.
			texturePosOfs = -1;

			VertexElement[] declarator = VertexInformation.DeclaratorFromFormat(vertexFormat);
			int element = FindVertexFormatElement(declarator, DeclarationUsage.TextureCoordinate, textureLayer);
			if (element >= 0) {
				texturePosOfs = declarator[element].Offset;
			}
		}

		/// <summary>
		/// Retrieves diffuse color (point color) vertex information for the given vertex format.
		/// </summary>
		/// <param name="vertexFormat">The vertex format from which to extract information.</param>
		/// <param name="size">The size of the vertex format.</param>
		/// <param name="colorPosOfs">The color offset.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static void GetVertexFormatColorOffset(VertexFormats vertexFormat, out int size, out int colorPosOfs)
		{
			size = VertexInformation.GetFormatSize(vertexFormat);
			// Only the first Color element is looked up, so a format with both diffuse and
			// specular colour reports the first one.
			colorPosOfs = -1;

			VertexElement[] declarator = VertexInformation.DeclaratorFromFormat(vertexFormat);
			int element = FindVertexFormatElement(declarator, DeclarationUsage.Color);
			if (element >= 0) {
				colorPosOfs = declarator[element].Offset;
			}
		}

		/// <summary>
		/// Retrieves vertex and normal vector information for the given vertex format.
		/// </summary>
		/// <param name="vertexFormat">The vertex format from which to extract information.</param>
		/// <param name="size">The size of the vertex format.</param>
		/// <param name="vertexPosOfs">The vertex offset.</param>
		/// <param name="normalPosOfs">The normal offset.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static void GetVertexFormatSizeAndOffsets(VertexFormats vertexFormat, out int size, out int vertexPosOfs, out int normalPosOfs)
		{
			size = VertexInformation.GetFormatSize(vertexFormat);
			// Both offsets start at -1, so a missing position or normal element shows as negative
			// rather than as offset zero.
			vertexPosOfs = normalPosOfs = -1;

			VertexElement[] declarator = VertexInformation.DeclaratorFromFormat(vertexFormat);
			int element = XSpaceUtility.FindVertexFormatElement(declarator, DeclarationUsage.Position);
			if (element >= 0) {
				vertexPosOfs = declarator[element].Offset;
			}
			element = FindVertexFormatElement(declarator, DeclarationUsage.Normal);
			if (element >= 0) {
				normalPosOfs = declarator[element].Offset;
			}
		}

		/// <summary>
		/// Transforms (in place) the vertex positions and normals in a vertex buffer.
		/// </summary>
		/// <param name="buffer">The vertex buffer to transform.</param>
		/// <param name="vertexIndex">The index of the first vertex to transform.</param>
		/// <param name="vertexCount">The number of vertices to transform.</param>
		/// <param name="vertexFormat">The format of the vertices inside the vertex buffer.</param>
		/// <param name="transformation">The transformation matrix to use.</param>
		/// <exception cref="ArgumentNullException">When <see paramref="buffer"/> is <c>null</c>.</exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static void VertexBufferTransformPosition(VertexBuffer buffer, int vertexIndex, int vertexCount, VertexFormats vertexFormat, Matrix transformation)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			// The buffer object is held as a monitor so that other helpers locking on the same
			// buffer cannot run between Lock and Unlock.
			lock (buffer) {
				// Get size of vertex format and positions within the vertex
				int vertexSize, vertexPosOfs, vertexNormalOfs;
				GetVertexFormatSizeAndOffsets(vertexFormat, out vertexSize, out vertexPosOfs, out vertexNormalOfs);

				// A format without positions has nothing to transform, so the method returns
				// without locking.
				if (vertexPosOfs < 0) return; // Without vertex position element

				// Calculate the normal transformation matrix
				Matrix normalMatrix = Matrix.Identity;
				// The normal matrix is computed only when normals exist, which saves an inversion
				// for position-only formats.
				if (vertexNormalOfs >= 0) {
					normalMatrix = MatrixNormalTransformation(transformation);
				}

				// Lock the buffer section containing the vertex positions
				GraphicsStream buf = buffer.Lock(vertexIndex * vertexSize, vertexCount * vertexSize, 0);
				try {
					// Transform the positions and normals
					int i = vertexCount;
					while (i-- > 0) {
						// curPos marks the start of the current vertex; both fields are found
						// relative to it, and the loop moves on from it.
						long curPos = buf.Position;

						// Transform vertex position
						if (vertexPosOfs > 0) buf.Seek(vertexPosOfs, System.IO.SeekOrigin.Current);
						long posPos = buf.Position;
						Vector3 curVertex = GraphicsStreamUtility.ReadVector3(buf);
						curVertex.TransformCoordinate(transformation);
						// The stream is rewound to the position's start so that the write replaces
						// the three floats just read.
						buf.Seek(posPos, System.IO.SeekOrigin.Begin);
						GraphicsStreamUtility.Write(buf, curVertex);

						// Transform normal
						if (vertexNormalOfs >= 0) {
							buf.Seek(curPos + vertexNormalOfs, System.IO.SeekOrigin.Begin);
							long normPos = buf.Position;
							Vector3 normal = GraphicsStreamUtility.ReadVector3(buf);
							// TransformNormal uses only the 3x3 part, so the translation that the
							// inverse transpose moves into the w column does not affect the normal.
							normal.TransformNormal(normalMatrix);
							// Renormalizing is needed because the inverse transpose of a scaled
							// matrix changes vector length.
							normal.Normalize();
							buf.Seek(normPos, System.IO.SeekOrigin.Begin);
							GraphicsStreamUtility.Write(buf, normal);
						}

						// The next vertex is reached by absolute seek from curPos, whatever the
						// reads and writes left the stream at.
						buf.Seek(curPos + vertexSize, System.IO.SeekOrigin.Begin);
					}
				} finally {
					buffer.Unlock();
				}
			}
		}

		/// <summary>
		/// Gets the specified mesh vertex positions in the order they have been passed in.
		/// </summary>
		/// <param name="mesh">The mesh to obtain the vertex positions from. The mesh must contain <see cref="DeclarationUsage.Position"/> data.</param>
		/// <param name="indices">The vertex indices from which to obtain the vertex positions.</param>
		/// <returns>An array of vertex positions in the order the indices have been passed.</returns>
		/// <exception cref="ArgumentNullException">When <paramref name="mesh"/> or <see paramref="indices"/> is <see langword="null"/>.</exception>
		/// <exception cref="ObjectDisposedException">When <paramref name="mesh"/> is disposed.</exception>
		/// <exception cref="ArgumentException">When <paramref name="mesh"/> does not contain vertex positions.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public unsafe static Vector3[] GetMeshVertices(Mesh mesh, int[] indices)
		{
			if (mesh == null) throw new ArgumentNullException("mesh");
			if (indices == null) throw new ArgumentNullException("indices");

			// An empty index list returns an empty array before any lock, because the min and max
			// below would otherwise stay at int.MaxValue and int.MinValue.
			if (indices.Length == 0) return new Vector3[0];

			lock (mesh) {
				if (mesh.Disposed) throw new ObjectDisposedException("mesh");
				if (mesh.UnmanagedComPointer == IntPtr.Zero) throw new ObjectDisposedException("mesh");

				// Get mesh format sizes and positions
				int vertexSize, vertexPosOfs, normalOfs;
				GetVertexFormatSizeAndOffsets(mesh.VertexFormat, out vertexSize, out vertexPosOfs, out normalOfs);
				if (vertexPosOfs < 0) throw new ArgumentException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpaceUtility.MeshNoVerticesPos"), "mesh");

				// Create the result array
				Vector3[] result = new Vector3[indices.Length];

				// Get the minimal and maximal indices
				int maxIndex = int.MinValue;
				int minIndex = int.MaxValue;
				for (int i = 0; i < indices.Length; i++) {
					maxIndex = Math.Max(maxIndex, indices[i]);
					minIndex = Math.Min(minIndex, indices[i]);
				}

				// Lock the area of the vertex buffer between the least and greates index (in case the indices are not sequential)
				VertexBuffer vb = mesh.VertexBuffer;
				// The lock covers every vertex from minIndex to maxIndex inclusive. With indices
				// {5, 2, 9} and 32-byte vertices, it starts at byte 64, spans 8 vertices (256
				// bytes), and vertex 5 is then read at offset (5 - 2) * 32.
				GraphicsStream buf = vb.Lock(minIndex * vertexSize, (maxIndex - minIndex + 1) * vertexSize, LockFlags.ReadOnly);
				try {
					// Loop through all the indices and read the values
					int tempSize = sizeof(Vector3);
					for (int i = 0, n = indices.Length; i < n; i++) {
						// Seek to the vertex position
						buf.Seek(vertexSize * (indices[i] - minIndex) + vertexPosOfs, SeekOrigin.Begin);
						// This check keeps the raw memory copy below inside the locked range.
						if (buf.Position + tempSize > buf.Length) throw new InvalidOperationException();
						Vector3 temp;
						unsafe {
							// The copy reads straight from the locked memory through the stream's
							// data pointer, so it must happen before Unlock.
							XUtility.XMemory.Copy(new IntPtr(&temp), new IntPtr((byte*)buf.InternalDataPointer + (int)buf.Position), tempSize);
						}
						// Position is moved by hand because the raw copy does not move the stream.
						buf.Position += tempSize;
						result[i] = temp;
					}
				} finally {
					vb.Unlock();
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the mesh vertex positions.
		/// </summary>
		/// <param name="mesh">The mesh to obtain the vertex positions from. The mesh must contain <see cref="DeclarationUsage.Position"/> data.</param>
		/// <returns>An array of vertex positions in the order they are stored.</returns>
		/// <exception cref="ArgumentNullException">When <see paramref="mesh"/> is <see langword="null"/>.</exception>
		/// <exception cref="ObjectDisposedException">When <paramref name="mesh"/> is disposed.</exception>
		/// <exception cref="ArgumentException">When <paramref name="mesh"/> does not contain vertex positions.</exception>
		/// <exception cref="InvalidOperationException">When the vertex buffer is locked.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public unsafe static Vector3[] GetMeshVertices(Mesh mesh)
		{
			if (mesh == null) throw new ArgumentNullException("mesh");

			lock (mesh) {
				if (mesh.Disposed) throw new ObjectDisposedException("mesh");
				if (mesh.UnmanagedComPointer == IntPtr.Zero) throw new ObjectDisposedException("mesh");

				// Get mesh format sizes and positions
				int vertexSize, vertexPosOfs, normalOfs;
				GetVertexFormatSizeAndOffsets(mesh.VertexFormat, out vertexSize, out vertexPosOfs, out normalOfs);
				if (vertexPosOfs < 0) throw new ArgumentException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpaceUtility.MeshNoVerticesPos"), "mesh");

				// Create the result array
				Vector3[] result = new Vector3[mesh.NumberVertices];

				// Lock the vertex buffer
				GraphicsStream buf = mesh.LockVertexBuffer(LockFlags.ReadOnly);
				try {
					// Loop through all the indices and read the values
					int tempSize = sizeof(Vector3);
					for (int i = 0, n = mesh.NumberVertices; i < n; i++) {
						// Seek to the vertex position
						buf.Seek(vertexSize * i + vertexPosOfs, SeekOrigin.Begin);
						if (buf.Position + tempSize > buf.Length) throw new InvalidOperationException();
						Vector3 temp;
						unsafe {
							XUtility.XMemory.Copy(new IntPtr(&temp), new IntPtr((byte*)buf.InternalDataPointer + (int)buf.Position), tempSize);
						}
						buf.Position += tempSize;
						result[i] = temp;
					}
				} finally {
					mesh.UnlockVertexBuffer();
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the axis aligned bounding volume of a mesh part.
		/// </summary>
		/// <param name="mesh">The mesh to get the bounding volume from.</param>
		/// <param name="vertexStart">The vertex range start.</param>
		/// <param name="vertexCount">The vertex range count.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public unsafe static XAxisAlignedBox GetMeshVerticesBoundingVolume(Mesh mesh, int vertexStart, int vertexCount)
		{
			if (mesh == null) throw new ArgumentNullException("mesh");

			lock (mesh) {
				if (mesh.Disposed) throw new ObjectDisposedException("mesh");
				if (mesh.UnmanagedComPointer == IntPtr.Zero) throw new ObjectDisposedException("mesh");

				// Get mesh format sizes and positions
				int vertexSize, vertexPosOfs, normalOfs;
				GetVertexFormatSizeAndOffsets(mesh.VertexFormat, out vertexSize, out vertexPosOfs, out normalOfs);
				if (vertexPosOfs < 0) throw new ArgumentException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpaceUtility.MeshNoVerticesPos"), "mesh");

				// Create the result value
				XAxisAlignedBox result = XAxisAlignedBox.Empty;

				// Lock part of the vertex buffer
				VertexBuffer vb = mesh.VertexBuffer;
				// Offsets in the loop are relative to vertexStart, because the lock begins at that
				// vertex.
				GraphicsStream buf = vb.Lock(vertexStart * vertexSize, vertexCount * vertexSize, LockFlags.ReadOnly);

				// Loop through all the indices and read the values
				int tempSize = sizeof(Vector3);
				try {
					for (int i = 0; i < vertexCount; i++) {
						// Seek to the vertex position
						buf.Seek(vertexSize * i + vertexPosOfs, SeekOrigin.Begin);
						if (buf.Position + tempSize > buf.Length) throw new InvalidOperationException();
						Vector3 temp;
						unsafe {
							XUtility.XMemory.Copy(new IntPtr(&temp), new IntPtr((byte*)buf.InternalDataPointer + (int)buf.Position), tempSize);
						}
						buf.Position += tempSize;
						result.Include(temp);
					}
				} finally {
					vb.Unlock();
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the specified mesh vertex position.
		/// </summary>
		/// <param name="index">The vertex index from which to obtain the vertex positions.</param>
		/// <returns>The requested vertex position.</returns>
		/// <exception cref="ArgumentNullException">When <paramref name="mesh"/> is <see langword="null"/>.</exception>
		/// <exception cref="ObjectDisposedException">When <paramref name="mesh"/> is disposed.</exception>
		/// <exception cref="ArgumentException">When <paramref name="mesh"/> does not contain vertex positions.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public unsafe static Vector3 GetMeshVertex(Mesh mesh, int index)
		{
			if (mesh == null) throw new ArgumentNullException("mesh");

			lock (mesh) {
				if (mesh.Disposed) throw new ObjectDisposedException("mesh");
				if (mesh.UnmanagedComPointer == IntPtr.Zero) throw new ObjectDisposedException("mesh");

				// Reading a single vertex goes through the array overload, which locks just that
				// one vertex.
				Vector3[] positions = GetMeshVertices(mesh, new int[] {index});
				return positions[0];
			}
		}

		/// <summary>
		/// Gets the specified mesh face vertex indices.
		/// </summary>
		/// <param name="mesh">The mesh to obtain the vertex indices from.</param>
		/// <param name="faceIndex">The face index from which to obtain the vertex indices.</param>
		/// <returns>The three vertex indices for the face <paramref name="faceIndex"/>.</returns>
		/// <exception cref="ArgumentNullException">When <paramref name="mesh"/> is <see langword="null"/>.</exception>
		/// <exception cref="ObjectDisposedException">When <paramref name="mesh"/> is disposed.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public unsafe static int[] GetMeshFaceIndices(Mesh mesh, int faceIndex)
		{
			if (mesh == null) throw new ArgumentNullException("mesh");

			lock (mesh) {
				if (mesh.Disposed) throw new ObjectDisposedException("mesh");
				if (mesh.UnmanagedComPointer == IntPtr.Zero) throw new ObjectDisposedException("mesh");

				IndexBuffer ib = mesh.IndexBuffer;
				// The index width is inferred from the buffer size: bytes divided by faces times
				// three. For example, 100 faces in 600 bytes gives 2, meaning 16-bit indices. Any
				// other width is read as 32-bit.
				int indexSize= ib.Description.Size / mesh.NumberFaces / 3;
				// Only the three indices of the requested face are locked, starting at faceIndex *
				// 3 * indexSize.
				GraphicsStream buf = ib.Lock(faceIndex * 3 * indexSize, 3 * indexSize, LockFlags.ReadOnly);

				int[] result = new int[3];
				try {
					unsafe {
						if (indexSize == 2) {
							// 16-bit indices are widened to int, so both index widths come back in
							// the same array type.
							result[0] = GraphicsStreamUtility.ReadInt16(buf);
							result[1] = GraphicsStreamUtility.ReadInt16(buf);
							result[2] = GraphicsStreamUtility.ReadInt16(buf);
						} else {
							result[0] = GraphicsStreamUtility.ReadInt32(buf);
							result[1] = GraphicsStreamUtility.ReadInt32(buf);
							result[2] = GraphicsStreamUtility.ReadInt32(buf);
						}
					}
				} finally {
					ib.Unlock();
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the mesh face vertex indices.
		/// </summary>
		/// <param name="mesh">The mesh to obtain the vertex indices from.</param>
		/// <returns>An array of vertex indices in the order they are stored.</returns>
		/// <exception cref="ArgumentNullException">When <paramref name="mesh"/> is <see langword="null"/>.</exception>
		/// <exception cref="ObjectDisposedException">When <paramref name="mesh"/> is disposed.</exception>
		/// <exception cref="InvalidOperationException">When the index buffer is locked.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public unsafe static int[] GetMeshFaceIndices(Mesh mesh)
		{
			if (mesh == null) throw new ArgumentNullException("mesh");

			lock (mesh) {
				if (mesh.Disposed) throw new ObjectDisposedException("mesh");
				if (mesh.UnmanagedComPointer == IntPtr.Zero) throw new ObjectDisposedException("mesh");

				// The index buffer is locked before the result is built. The finally block below
				// unlocks it, including when reading fails.
				GraphicsStream buf = mesh.LockIndexBuffer(LockFlags.ReadOnly);

				// Create the result value
				int faceIndexCount = mesh.NumberFaces*3;
				int[] result = new int[faceIndexCount];

				try {
					int indexSize = mesh.IndexBuffer.Description.Size / mesh.NumberFaces / 3;
					if (indexSize == 2) {
						for (int i = 0; i < faceIndexCount; i += 3) {
							result[i]   = GraphicsStreamUtility.ReadInt16(buf);
							result[i+1] = GraphicsStreamUtility.ReadInt16(buf);
							result[i+2] = GraphicsStreamUtility.ReadInt16(buf);
						}
					} else {
						for (int i = 0; i < faceIndexCount; i += 3) {
							result[i]   = GraphicsStreamUtility.ReadInt32(buf);
							result[i+1] = GraphicsStreamUtility.ReadInt32(buf);
							result[i+2] = GraphicsStreamUtility.ReadInt32(buf);
						}
					}
				} finally {
					mesh.UnlockIndexBuffer();
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the specified mesh face vertices.
		/// </summary>
		/// <param name="mesh">The mesh to obtain the face vertices from. The mesh must contain <see cref="DeclarationUsage.Position"/> data.</param>
		/// <param name="faceIndex">The face indices from which to obtain the face vertices.</param>
		/// <returns>An array of face vertices in the order the vertices (0, 1, 2) of a face have been passed.</returns>
		/// <exception cref="ArgumentNullException">When <paramref name="mesh"/> is <see langword="null"/>.</exception>
		/// <exception cref="ObjectDisposedException">When <paramref name="mesh"/> is disposed.</exception>
		/// <exception cref="ArgumentException">When <paramref name="mesh"/> does not contain vertex positions.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public unsafe static Vector3[] GetMeshFaceVertices(Mesh mesh, int faceIndex)
		{
			if (mesh == null) throw new ArgumentNullException("mesh");

			lock (mesh) {
				if (mesh.Disposed) throw new ObjectDisposedException("mesh");
				if (mesh.UnmanagedComPointer == IntPtr.Zero) throw new ObjectDisposedException("mesh");

				// The face's three indices become the vertex list, so the result order is face
				// corner 0, 1, 2.
				return GetMeshVertices(mesh, GetMeshFaceIndices(mesh, faceIndex));
			}
		}

		/// <summary>
		/// Gets the mesh vertex normals.
		/// </summary>
		/// <param name="mesh">The mesh to obtain the vertex normals from.. The mesh must contain <see cref="DeclarationUsage.Normal"/> data.</param>
		/// <returns>An array of vertex normals in the order they are stored.</returns>
		/// <exception cref="ArgumentNullException">When <see paramref="mesh"/> is <see langword="null"/>.</exception>
		/// <exception cref="ObjectDisposedException">When <paramref name="mesh"/> is disposed.</exception>
		/// <exception cref="InvalidOperationException">When the vertex buffer is locked.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public unsafe static Vector3[] GetMeshNormals(Mesh mesh)
		{
			if (mesh == null) throw new ArgumentNullException("mesh");

			// This overload does not take the mesh lock itself; the overload it calls does.
			if (mesh.Disposed) throw new ObjectDisposedException("mesh");
			if (mesh.UnmanagedComPointer == IntPtr.Zero) throw new ObjectDisposedException("mesh");

			// Get the vertex index array
			int[] indices = new int[mesh.NumberVertices];
			// The identity index list makes the indexed overload read every vertex in stored
			// order.
			for (int i = 0; i < indices.Length; i++) indices[i] = i;

			return GetMeshNormals(mesh, indices);
		}

		/// <summary>
		/// Gets the specified mesh vertex normals in the order they have been passed in.
		/// </summary>
		/// <param name="mesh">The mesh to obtain the vertex normals from. The mesh must contain <see cref="DeclarationUsage.Normal"/> data.</param>
		/// <param name="indices">The vertex indices from which to obtain the vertex normals.</param>
		/// <returns>An array of vertex normals in the order the indices have been passed.</returns>
		/// <exception cref="ArgumentNullException">When <paramref name="mesh"/> or <see paramref="indices"/> is <see langword="null"/>.</exception>
		/// <exception cref="ObjectDisposedException">When <paramref name="mesh"/> is disposed.</exception>
		/// <exception cref="ArgumentException">When <paramref name="mesh"/> does not contain vertex normals.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public unsafe static Vector3[] GetMeshNormals(Mesh mesh, int[] indices)
		{
			if (mesh == null) throw new ArgumentNullException("mesh");
			if (indices == null) throw new ArgumentNullException("indices");

			if (indices.Length == 0) return new Vector3[0];

			lock (mesh) {
				if (mesh.Disposed) throw new ObjectDisposedException("mesh");
				if (mesh.UnmanagedComPointer == IntPtr.Zero) throw new ObjectDisposedException("mesh");

				// Get mesh format sizes
				int vertexSize, vertexPosOfs, normalPosOfs;
				GetVertexFormatSizeAndOffsets(mesh.VertexFormat, out vertexSize, out vertexPosOfs, out normalPosOfs);
				// Normals, not positions, are required here; a mesh with no normal element is
				// rejected.
				if (normalPosOfs < 0) throw new ArgumentException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpaceUtility.MeshNoVerticesNormal"), "mesh");

				// Create the result array
				Vector3[] result = new Vector3[indices.Length];

				// Get the minimal and maximal indices
				int maxIndex = int.MinValue;
				int minIndex = int.MaxValue;
				for (int i = 0; i < indices.Length; i++) {
					maxIndex = Math.Max(maxIndex, indices[i]);
					minIndex = Math.Min(minIndex, indices[i]);
				}

				// Lock the area of the vertex buffer between the least and greates index (in case the indices are not sequential)
				VertexBuffer vb = mesh.VertexBuffer;
				GraphicsStream buf = vb.Lock(minIndex * vertexSize, (maxIndex - minIndex + 1) * vertexSize, LockFlags.ReadOnly);
				try {
					// Loop through all the indices and read the values
					int tempSize = sizeof(Vector3);
					for (int i = 0, n = indices.Length; i < n; i++) {
						// Seek to the vertex normal
						buf.Seek(vertexSize * (indices[i] - minIndex) + normalPosOfs, SeekOrigin.Begin);
						if (buf.Position + tempSize > buf.Length) throw new InvalidOperationException();
						Vector3 temp;
						unsafe {
							XUtility.XMemory.Copy(new IntPtr(&temp), new IntPtr((byte*)buf.InternalDataPointer + (int)buf.Position), tempSize);
						}
						buf.Position += tempSize;
						result[i] = temp;
					}
				} finally {
					vb.Unlock();
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the specified mesh texture coordinates in the order they have been stored.
		/// </summary>
		/// <param name="mesh">The mesh to obtain the vertex texture coordinates from. The mesh must contain a coresponding <see cref="DeclarationUsage.TextureCoordinate"/> and <paramref name="index"/> pair.</param>
		/// <param name="index">The texture coordinate index.</param>
		/// <returns>An array of texture coordinates in the order the indices have been passed.</returns>
		/// <exception cref="ArgumentNullException">When <see paramref="mesh"/> is <see langword="null"/>.</exception>
		/// <exception cref="ObjectDisposedException">When <paramref name="mesh"/> is disposed.</exception>
		/// <exception cref="ArgumentException">When <paramref name="mesh"/> does not contain vertex texture coordinates for the specified <paramref name="index"/>.</exception>
		/// <exception cref="InvalidOperationException">When the vertex buffer is locked.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public unsafe static Vector2[] GetMeshTextureCoordinates(Mesh mesh, int index)
		{
			if (mesh == null) throw new ArgumentNullException("mesh");

			lock (mesh) {
				if (mesh.Disposed) throw new ObjectDisposedException("mesh");
				if (mesh.UnmanagedComPointer == IntPtr.Zero) throw new ObjectDisposedException("mesh");

				// Get the vertex index array
				int[] indices = new int[mesh.NumberVertices];
				for (int i = 0; i < indices.Length; i++) indices[i] = i;

				return GetMeshTextureCoordinates(mesh, indices, index);
			}
		}

		/// <summary>
		/// Gets the specified mesh texture coordinates in the order they have been passed in.
		/// </summary>
		/// <param name="mesh">The mesh to obtain the vertex texture coordinates from. The mesh must contain a coresponding <see cref="DeclarationUsage.TextureCoordinate"/> and <paramref name="index"/> pair.</param>
		/// <param name="indices">The vertex indices from which to obtain the vertex normals.</param>
		/// <param name="index">The texture coordinate index.</param>
		/// <returns>An array of texture coordinates in the order the indices have been passed.</returns>
		/// <exception cref="ArgumentNullException">When <see paramref="mesh"/> or <paramref name="indices"/> is <see langword="null"/>.</exception>
		/// <exception cref="ObjectDisposedException">When <paramref name="mesh"/> is disposed.</exception>
		/// <exception cref="ArgumentException">When <paramref name="mesh"/> does not contain vertex texture coordinates for the specified <paramref name="index"/>.</exception>
		/// <exception cref="InvalidOperationException">When the vertex buffer is locked.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public unsafe static Vector2[] GetMeshTextureCoordinates(Mesh mesh, int[] indices, int index)
		{
			if (mesh == null) throw new ArgumentNullException("mesh");
			if (indices == null) throw new ArgumentNullException("indices");

			if (indices.Length == 0) return new Vector2[0];

			lock (mesh) {
				if (mesh.Disposed) throw new ObjectDisposedException("mesh");
				if (mesh.UnmanagedComPointer == IntPtr.Zero) throw new ObjectDisposedException("mesh");

				// Get mesh format sizes
				int vertexSize = VertexInformation.GetFormatSize(mesh.VertexFormat);

				// Get mesh format positions
				VertexElement[] elements = VertexInformation.DeclaratorFromFormat(mesh.VertexFormat);
				// index selects the texture coordinate set by usage index. It is passed on
				// unchanged, so a negative index matches the first set found.
				int element = FindVertexFormatElement(elements, DeclarationUsage.TextureCoordinate, index);
				if (element < 0) throw new ArgumentException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpaceUtility.MeshNoVerticesTexCoord"), "mesh");
				int texPosOfs = elements[element].Offset;

				// Create the result array
				Vector2[] result = new Vector2[indices.Length];

				// Get the minimal and maximal indices
				int maxIndex = int.MinValue;
				int minIndex = int.MaxValue;
				for (int i = 0; i < indices.Length; i++) {
					maxIndex = Math.Max(maxIndex, indices[i]);
					minIndex = Math.Min(minIndex, indices[i]);
				}

				// Lock the area of the vertex buffer between the least and greates index (in case the indices are not sequential)
				VertexBuffer vb = mesh.VertexBuffer;
				GraphicsStream buf = vb.Lock(minIndex * vertexSize, (maxIndex - minIndex + 1) * vertexSize, LockFlags.ReadOnly);
				try {
					// Loop through all the indices and read the values
					for (int i = 0, n = indices.Length; i < n; i++) {
						// Seek to the texture coordinates
						buf.Seek(vertexSize * (indices[i] - minIndex) + texPosOfs, SeekOrigin.Begin);
						// Two floats are read per vertex, so texture coordinate sets stored with
						// another size are not read correctly.
						result[i] = GraphicsStreamUtility.ReadVector2(buf);
					}
				} finally {
					vb.Unlock();
				}

				return result;
			}
		}

		/// <summary>
		/// Gets a texture file format name from a file extension.
		/// </summary>
		/// <param name="fileExtension">The name of the file extension.</param>
		/// <returns>The name of the texture file format.</returns>
		/// <exception cref="ArgumentNullException">When <see paramref="fileExtension"/> is <c>null</c>.</exception>
		public static ImageFileFormat ImageFileFormatFromFileExtension(string fileExtension)
		{
			if (fileExtension == null) throw new ArgumentNullException("fileExtension");

			// The comparison is made on lowercase text, so ".PNG" and ".png" map alike. The
			// extension must include the leading dot.
			string ext = fileExtension.ToLower(CultureInfo.CurrentUICulture);

			switch (ext) {
				case ".bmp":
					return ImageFileFormat.Bmp;
				case ".dds":
					return ImageFileFormat.Dds;
				case ".dib":
					return ImageFileFormat.Dib;
				case ".hdr":
					return ImageFileFormat.Hdr;
				case ".jpg":
					return ImageFileFormat.Jpg;
				case ".pfm":
					return ImageFileFormat.Pfm;
				case ".png":
					return ImageFileFormat.Png;
				case ".ppm":
					return ImageFileFormat.Ppm;
				case ".tga":
					return ImageFileFormat.Tga;
				// Unknown extensions fall back to Png rather than throwing; the reverse mapping
				// below throws instead.
				default:
					return ImageFileFormat.Png;
			}
		}

		/// <summary>
		/// Gets a file extension from a texture file format name.
		/// </summary>
		/// <param name="format">The name of the texture file format.</param>
		/// <returns>The name of the file extension.</returns>
		/// <exception cref="ArgumentOutOfRangeException">When <see paramref="format"/> is invalid.</exception>
		public static string GetImageFileFormatExtension(ImageFileFormat format)
		{
			switch (format) {
				case ImageFileFormat.Bmp:
					return ".bmp";
				case ImageFileFormat.Dds:
					return ".dds";
				case ImageFileFormat.Dib:
					return ".dib";
				case ImageFileFormat.Hdr:
					return ".hdr";
				case ImageFileFormat.Jpg:
					return ".jpg";
				case ImageFileFormat.Pfm:
					return ".pfm";
				case ImageFileFormat.Png:
					return ".png";
				case ImageFileFormat.Ppm:
					return ".ppm";
				case ImageFileFormat.Tga:
					return ".tga";
				default:
					// Formats without a known extension throw rather than guess, which differs
					// from the lenient reverse mapping above.
					throw new ArgumentOutOfRangeException("format", format, string.Empty);
			}
		}

		/// <summary>
		/// Retrieves a DirectX pixel format from a GDI+ pixel format.
		/// </summary>
		/// <param name="format">The GDI+ pixel format.</param>
		/// <returns>A corresponding DirecX pixel format.</returns>
		public static Microsoft.DirectX.Direct3D.Format GetTextureFormat(System.Drawing.Imaging.PixelFormat format)
		{
			switch (format) {
				case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
					return Microsoft.DirectX.Direct3D.Format.R8G8B8;
				case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
					return Microsoft.DirectX.Direct3D.Format.A8R8G8B8;
				case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
					return Microsoft.DirectX.Direct3D.Format.X8R8G8B8;
				case System.Drawing.Imaging.PixelFormat.Format16bppRgb565:
					return Microsoft.DirectX.Direct3D.Format.R5G6B5;
				case System.Drawing.Imaging.PixelFormat.Format16bppRgb555:
					return Microsoft.DirectX.Direct3D.Format.X1R5G5B5;
				case System.Drawing.Imaging.PixelFormat.Format16bppArgb1555:
					return Microsoft.DirectX.Direct3D.Format.A1R5G5B5;
				// Unknown is returned for any GDI+ format without a direct Direct3D match, so
				// callers must check for it before creating a texture.
				default:
					return Microsoft.DirectX.Direct3D.Format.Unknown;
			}
		}

		/// <summary>
		/// Retrieves a GDI+ pixel format from a DirectX pixel format.
		/// </summary>
		/// <param name="format">The DirectX pixel format.</param>
		/// <returns>A corresponding GDI+ pixel format.</returns>
		public static System.Drawing.Imaging.PixelFormat GetPixelFormat(Microsoft.DirectX.Direct3D.Format format)
		{
			switch (format) {
				case Microsoft.DirectX.Direct3D.Format.R8G8B8:
					return System.Drawing.Imaging.PixelFormat.Format24bppRgb;
				case Microsoft.DirectX.Direct3D.Format.A8R8G8B8:
					return System.Drawing.Imaging.PixelFormat.Format32bppArgb;
				case Microsoft.DirectX.Direct3D.Format.X8R8G8B8:
					return System.Drawing.Imaging.PixelFormat.Format32bppRgb;
				case Microsoft.DirectX.Direct3D.Format.R5G6B5:
					return System.Drawing.Imaging.PixelFormat.Format16bppRgb565;
				case Microsoft.DirectX.Direct3D.Format.X1R5G5B5:
					return System.Drawing.Imaging.PixelFormat.Format16bppRgb555;
				case Microsoft.DirectX.Direct3D.Format.A1R5G5B5:
					return System.Drawing.Imaging.PixelFormat.Format16bppArgb1555;
				// Undefined marks a Direct3D format GDI+ cannot hold. CreateBitmap uses it to
				// reject the texture.
				default:
					return System.Drawing.Imaging.PixelFormat.Undefined;
			}
		}

		/// <summary>
		/// Retrieves the size of one pixel of the given Direct3D format in bytes.
		/// </summary>
		/// <param name="format">The Direct3D format.</param>
		/// <returns>The byte size of one pixel.</returns>
		public static int GetPixelByteSize(Microsoft.DirectX.Direct3D.Format format)
		{
			switch (format) {
				case Microsoft.DirectX.Direct3D.Format.R8G8B8:
					return 3;
				case Microsoft.DirectX.Direct3D.Format.A8R8G8B8:
				case Microsoft.DirectX.Direct3D.Format.X8R8G8B8:
				case Microsoft.DirectX.Direct3D.Format.A2B10G10R10:
				case Microsoft.DirectX.Direct3D.Format.A8B8G8R8:
				case Microsoft.DirectX.Direct3D.Format.X8B8G8R8:
				case Microsoft.DirectX.Direct3D.Format.G16R16:
				case Microsoft.DirectX.Direct3D.Format.A2R10G10B10:
					return 4;
				case Microsoft.DirectX.Direct3D.Format.R5G6B5:
				case Microsoft.DirectX.Direct3D.Format.X1R5G5B5:
				case Microsoft.DirectX.Direct3D.Format.A1R5G5B5:
				case Microsoft.DirectX.Direct3D.Format.A4R4G4B4:
				case Microsoft.DirectX.Direct3D.Format.A8R3G3B2:
				case Microsoft.DirectX.Direct3D.Format.X4R4G4B4:
				case Microsoft.DirectX.Direct3D.Format.A8P8:
				case Microsoft.DirectX.Direct3D.Format.A8L8:
				case Microsoft.DirectX.Direct3D.Format.L16:
					return 2;
				case Microsoft.DirectX.Direct3D.Format.R3G3B2:
				case Microsoft.DirectX.Direct3D.Format.A8:
				case Microsoft.DirectX.Direct3D.Format.P8:
				case Microsoft.DirectX.Direct3D.Format.L8:
				case Microsoft.DirectX.Direct3D.Format.A4L4:
					return 1;
				case Microsoft.DirectX.Direct3D.Format.A16B16G16R16:
					return 8;
				// Zero means the byte size is not known for this format. GetTexturePixel treats it
				// as unreadable, and any copy using it would move no bytes.
				default:
					return 0;
			}
		}

		/// <summary>
		/// Checks whether the specified format contains alpha channel.
		/// </summary>
		/// <param name="format">The format to check.</param>
		/// <returns><c>true</c> if the specified format contains alpha channel; otherwise, <c>false</c>.</returns>
		public static bool IsAlphaFormat(Microsoft.DirectX.Direct3D.Format format)
		{
			switch (format) {
				case Microsoft.DirectX.Direct3D.Format.A8R8G8B8:
				case Microsoft.DirectX.Direct3D.Format.A1R5G5B5:
				case Microsoft.DirectX.Direct3D.Format.A4R4G4B4:
				case Microsoft.DirectX.Direct3D.Format.A8:
				case Microsoft.DirectX.Direct3D.Format.A8R3G3B2:
				case Microsoft.DirectX.Direct3D.Format.A2B10G10R10:
				case Microsoft.DirectX.Direct3D.Format.A8B8G8R8:
				case Microsoft.DirectX.Direct3D.Format.A2R10G10B10:
				case Microsoft.DirectX.Direct3D.Format.A16B16G16R16:
				case Microsoft.DirectX.Direct3D.Format.A8P8:
				case Microsoft.DirectX.Direct3D.Format.A8L8:
				case Microsoft.DirectX.Direct3D.Format.A4L4:
				case Microsoft.DirectX.Direct3D.Format.A2W10V10U10:
				case Microsoft.DirectX.Direct3D.Format.A16B16G16R16F:
				case Microsoft.DirectX.Direct3D.Format.A32B32G32R32F:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Retrieves a DirectX pixel format from a texture.
		/// </summary>
		/// <param name="texture">The texture to get the pixel format from.</param>
		/// <returns>The DirecX pixel format.</returns>
		/// <exception cref="ArgumentNullException">When <paramref name="texture"/> is <c>null</c>.</exception>
		/// <exception cref="ObjectDisposedException">When <paramref name="texture"/> has been disposed.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public static Microsoft.DirectX.Direct3D.Format GetTextureFormat(Microsoft.DirectX.Direct3D.Texture texture)
		{
			if (texture == null) throw new ArgumentNullException("texture");
			if (texture.Disposed) throw new ObjectDisposedException("texture");

			// The level-0 surface is disposed after reading its description, so no surface
			// reference is kept.
			using (Surface surface = texture.GetSurfaceLevel(0)) {
				return surface.Description.Format;
			}
		}

		/// <summary>
		/// Extracts a GDI+ bitmap from a DirectX texture level.
		/// </summary>
		/// <param name="texture">The texture to extract the image from.</param>
		/// <param name="level">The texture level to extract. Zero-based.</param>
		/// <param name="x">X coordinate of the upper left corner.</param>
		/// <param name="y">Y coordinate of the upper right corner.</param>
		/// <param name="width">The image width in pixels.</param>
		/// <param name="height">The image height in pixels.</param>
		/// <returns>A GDI+ bitmap containing the desired part of the texture level.</returns>
		/// <exception cref="ArgumentNullException">When <paramref name="texture"/> is <c>null</c>.</exception>
		/// <exception cref="ObjectDisposedException">When <paramref name="texture"/> has been disposed.</exception>
		/// <exception cref="ArgumentOutOfRangeException">When the <paramref name="level"/> has an invalid value.</exception>
		/// <exception cref="ArgumentOutOfRangeException">When the <paramref name="width"/> has an invalid value.</exception>
		/// <exception cref="ArgumentOutOfRangeException">When the <paramref name="height"/> has an invalid value.</exception>
		/// <exception cref="ArgumentOutOfRangeException">When the <paramref name="x"/> has an invalid value.</exception>
		/// <exception cref="ArgumentOutOfRangeException">When the <paramref name="y"/> has an invalid value.</exception>
		/// <exception cref="ArgumentException">When the pixel format of the texture is not supported.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public static System.Drawing.Bitmap CreateBitmap(Texture texture, int level, int x, int y, int width, int height)
		{
			if (texture == null) throw new ArgumentNullException("texture");
			if (texture.Disposed) throw new ObjectDisposedException("texture");

			// Only the upper bound of level is checked here; a negative level is left to
			// GetSurfaceLevel.
			if (level >= texture.LevelCount) throw new ArgumentOutOfRangeException("level", level, string.Empty);
			if (width < 0) throw new ArgumentOutOfRangeException("width", width, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.Positive0ValueError"));
			if (height < 0) throw new ArgumentOutOfRangeException("height", height, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.Positive0ValueError"));
			if (x < 0) throw new ArgumentOutOfRangeException("x", x, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.Positive0ValueError"));
			if (y < 0) throw new ArgumentOutOfRangeException("y", y, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.Positive0ValueError"));

			using (Surface s = texture.GetSurfaceLevel(level)) {
				SurfaceDescription desc = s.Description;
				System.Drawing.Imaging.PixelFormat finalFormat = GetPixelFormat(desc.Format);
				// Unsupported formats are rejected before the surface is locked, so no unlock is
				// needed on this path.
				if (finalFormat == System.Drawing.Imaging.PixelFormat.Undefined) throw new ArgumentException(string.Empty, "texture");

				int rowPitch;
				// Only the requested rectangle is locked, so the stream data begins at pixel (x,
				// y) and rowPitch is the surface's byte stride between rows.
				GraphicsStream gs = s.LockRectangle(new System.Drawing.Rectangle(x, y, width, height), LockFlags.ReadOnly, out rowPitch);
				try {
					int texWidth = s.Description.Width;
					int texHeight = s.Description.Height;
					if (x + width > texWidth) throw new ArgumentOutOfRangeException("width", width, string.Empty);
					if (y + height > texHeight) throw new ArgumentOutOfRangeException("height", height, string.Empty);

					System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height, finalFormat);
					System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, finalFormat);
					try {
						// Each row copies width * bytes-per-pixel bytes. The source stride is
						// rowPitch and the destination stride is the bitmap's Stride; the two can
						// differ because of padding. For example, 10 pixels of A8R8G8B8 copy 40
						// bytes per row, whatever the pitch is.
						XUtility.XMemory.StrideCopy(bitmapData.Scan0, bitmapData.Stride, gs.InternalData, rowPitch, width * GetPixelByteSize(s.Description.Format), height);
					} finally {
						// The bitmap bits are unlocked before it is returned, even when the copy
						// fails, so the caller gets a usable bitmap or an exception.
						bitmap.UnlockBits(bitmapData);
					}
					return bitmap;
				} finally {
					// The surface is unlocked on every path, including the bounds exceptions
					// thrown inside the try.
					s.UnlockRectangle();
				}
			}
		}

		/// <summary>
		/// Extracts a GDI+ bitmap from a DirectX texture.
		/// </summary>
		/// <param name="texture">The texture to extract the image from.</param>
		/// <param name="x">X coordinate of the upper left corner of the first texture level.</param>
		/// <param name="y">Y coordinate of the upper right corner of the first texture level.</param>
		/// <param name="width">The image width in pixels of the first texture level.</param>
		/// <param name="height">The image height in pixels of the first texture level.</param>
		/// <returns>A GDI+ bitmap containing the desired part of the first texture level.</returns>
		/// <exception cref="ArgumentNullException">When <paramref name="texture"/> is <c>null</c>.</exception>
		/// <exception cref="ObjectDisposedException">When <paramref name="texture"/> has been disposed.</exception>
		/// <exception cref="ArgumentOutOfRangeException">When the <paramref name="width"/> has an invalid value.</exception>
		/// <exception cref="ArgumentOutOfRangeException">When the <paramref name="height"/> has an invalid value.</exception>
		/// <exception cref="ArgumentOutOfRangeException">When the <paramref name="x"/> has an invalid value.</exception>
		/// <exception cref="ArgumentOutOfRangeException">When the <paramref name="y"/> has an invalid value.</exception>
		/// <exception cref="ArgumentException">When the pixel format of the texture is not supported.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public static System.Drawing.Bitmap CreateBitmap(Texture texture, int x, int y, int width, int height)
		{
			if (texture == null) throw new ArgumentNullException("texture");
			if (texture.Disposed) throw new ObjectDisposedException("texture");
			return CreateBitmap(texture, 0, x, y, width, height);
		}
		
		/// <summary>
		/// Extracts a GDI+ bitmap from a DirectX texture level.
		/// </summary>
		/// <param name="texture">The texture to extract the image from.</param>
		/// <param name="level">The texture level to extract. Zero-based.</param>
		/// <returns>A GDI+ bitmap containing the desired part of the texture level.</returns>
		/// <exception cref="ArgumentNullException">When <paramref name="texture"/> is <c>null</c>.</exception>
		/// <exception cref="ObjectDisposedException">When <paramref name="texture"/> has been disposed.</exception>
		/// <exception cref="ArgumentOutOfRangeException">When the <paramref name="level"/> has an invalid value.</exception>
		/// <exception cref="ArgumentException">When the pixel format of the texture is not supported.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public static System.Drawing.Bitmap CreateBitmap(Texture texture, int level)
		{
			if (texture == null) throw new ArgumentNullException("texture");
			if (texture.Disposed) throw new ObjectDisposedException("texture");

			if (level >= texture.LevelCount) throw new ArgumentOutOfRangeException("level", level, string.Empty);

			using (Surface s = texture.GetSurfaceLevel(level)) {
				SurfaceDescription desc = s.Description;
				System.Drawing.Imaging.PixelFormat finalFormat = GetPixelFormat(desc.Format);
				if (finalFormat == System.Drawing.Imaging.PixelFormat.Undefined) throw new ArgumentException(string.Empty, "texture");

				int rowPitch;
				// With no rectangle, the whole level is locked and the bitmap gets the surface's
				// full width and height.
				GraphicsStream gs = s.LockRectangle(LockFlags.ReadOnly, out rowPitch);
				try {
					int width = s.Description.Width;
					int height = s.Description.Height;

					System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height, finalFormat);
					System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, finalFormat);
					try {
						XUtility.XMemory.StrideCopy(bitmapData.Scan0, bitmapData.Stride, gs.InternalData, rowPitch, width * GetPixelByteSize(s.Description.Format), height);
					} finally {
						bitmap.UnlockBits(bitmapData);
					}
					return bitmap;
				} finally {
					s.UnlockRectangle();
				}
			}
		}

		/// <summary>
		/// Extracts a GDI+ bitmap from a DirectX texture.
		/// </summary>
		/// <param name="texture">The texture to extract the image from.</param>
		/// <returns>A GDI+ bitmap containing the desired part of the first texture level.</returns>
		/// <exception cref="ArgumentNullException">When <paramref name="texture"/> is <c>null</c>.</exception>
		/// <exception cref="ObjectDisposedException">When <paramref name="texture"/> has been disposed.</exception>
		/// <exception cref="ArgumentException">When the pixel format of the texture is not supported.</exception>
		/// <exception cref="Direct3DXException">On Direct3D error.</exception>
		public static System.Drawing.Bitmap CreateBitmap(Texture texture)
		{
			if (texture == null) throw new ArgumentNullException("texture");
			if (texture.Disposed) throw new ObjectDisposedException("texture");

			return CreateBitmap(texture, 0);
		}
	
		/// <summary>
		/// Gets the coordinate (x, y or z) values from the specified vector.
		/// </summary>
		/// <param name="value">The vector to process.</param>
		/// <param name="i">Zero-based index of the coordinate.</param>
		/// <returns>The coordinate (x, y or z) of the specified vector.</returns>
		/// <exception cref="ArgumentOutOfRangeException">When <paramref name="i"/> is outside the range [0, 2].</exception>
		public static float GetVector3Coordinate(Vector3 value, int i)
		{
			switch (i) {
				case 0:
					return value.X;
				case 1:
					return value.Y;
				case 2:
					return value.Z;
				default:
					throw new ArgumentOutOfRangeException("i", i, string.Empty);
			}
		}

		/// <summary>
		/// Computes the oriented bounding volume for a specified list of vertices using
		/// <para>
		/// "Oriented Bounding Boxes for Triangle Meshes by Phillip Dutré (Oct. 1999)"
		/// </para>
		/// method.
		/// </summary>
		/// <param name="vertices">The vertices to process.</param>
		/// <returns>The computed bounding volume.</returns>
		/// <exception cref="ArgumentNullException">When <paramref name="vertices"/> is <c>null</c>.</exception>
		public static XOrientedBox ComputeVerticesSimpleOBB(IXVertexArray vertices)
		{
			if (vertices == null) throw new ArgumentNullException("vertices");


			int vertexCount = vertices.Count;
			// The vertex set must hold at least one vertex. Count zero makes this reciprocal
			// infinite, and vertices[0] below must exist.
			float invVertexCount = 1.0f / vertexCount;
			Vector3 centroid = ComputeCentroid(vertices);

			// The six sums are the upper triangle of the covariance matrix of the vertices about
			// their centroid; the matrix is symmetric, so the rest is mirrored when loaded.
			Vector3 temp;
			float a00 = 0.0f, a01 = 0.0f, a02 = 0.0f;
			float a11 = 0.0f, a12 = 0.0f;
			float a22 = 0.0f;
			for (int i = 0; i < vertexCount; i++) {
				temp = vertices[i] - centroid;
				a00 += temp.X * temp.X;
				a01 += temp.X * temp.Y;
				a02 += temp.X * temp.Z;
				a11 += temp.Y * temp.Y;
				a12 += temp.Y * temp.Z;
				a22 += temp.Z * temp.Z;
			}
			// Dividing by n gives the population covariance. Only the directions of its
			// eigenvectors are used, so the scale does not affect the axes.
			a00 *= invVertexCount;
			a01 *= invVertexCount;
			a02 *= invVertexCount;
				
			a11 *= invVertexCount;
			a12 *= invVertexCount;
			a22 *= invVertexCount;

			XSpaceUtility.XEigenSolver m1 = new XSpaceUtility.XEigenSolver();
			m1.M00 = a00; m1.M01 = a01; m1.M02 = a02;
			m1.M10 = a01; m1.M11 = a11; m1.M12 = a12;
			m1.M20 = a02; m1.M21 = a12; m1.M22 = a22;
			// Eigenvectors come back as columns sorted by increasing eigenvalue, so dir2 follows
			// the direction of largest spread.
			m1.ComputeIncreasingEigenvectors();

			// getting direction
			Vector3 dir0 = m1.GetEigenvector(0);
			Vector3 dir1 = m1.GetEigenvector(1);
			Vector3 dir2 = m1.GetEigenvector(2);

			float min0, min1, min2;
			float max0, max1, max2;
			// Extents start at the first vertex's projection. Because of this, the else-if below
			// cannot miss a new maximum: any value that is not a new minimum is tested against the
			// maximum.
			temp = vertices[0] - centroid;
			min0 = max0 = Vector3.Dot(temp, dir0);
			min1 = max1 = Vector3.Dot(temp, dir1);
			min2 = max2 = Vector3.Dot(temp, dir2);
			for (int i = 1; i < vertexCount; i++) {
				temp = vertices[i] - centroid;
				float val0 = Vector3.Dot(temp, dir0);
				float val1 = Vector3.Dot(temp, dir1);
				float val2 = Vector3.Dot(temp, dir2);
				if (val0 < min0) min0 = val0; else if (val0 > max0) max0 = val0;
				if (val1 < min1) min1 = val1; else if (val1 > max1) max1 = val1;
				if (val2 < min2) min2 = val2; else if (val2 > max2) max2 = val2;
			}

			// The projected extents need not be centred on the centroid, so the box centre moves
			// by half of (max + min) along each axis. For example, min 1 and max 5 along dir0 put
			// the centre 3 units along dir0 with half-extent 2.
			return new XOrientedBox(
				centroid + (dir0 * (max0 + min0) + dir1 * (max1 + min1) + dir2 * (max2 + min2))*0.5f,
				dir0, 
				dir1, 
				dir2, 
				new Vector3((max0 - min0)*0.5f, (max1 - min1)*0.5f, (max2 - min2) * 0.5f));
		}

		/// <summary>
		/// This internal overload accepts a supplied hull solver. The public overload always passes
		/// a new one.
		/// </summary>
		internal static XOrientedBox ComputeVerticesOBB(IXVertexArray vertices, XConvexHullSolver hullSolver)
		{
			// Following algorthims contain many optimizations on its own.
			// This class replaces system errors with simplier method.
			try { 
				hullSolver.ComputeHull(vertices);
			} catch (ArgumentException) {
				return ComputeVerticesSimpleOBB(vertices);
			} catch (Exception ex) {
				System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Convex Hull failure - {0} ", ex));
				System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} vertices", vertices.Count));
				for (int i = 0, n = vertices.Count; i < n; i++) {
					Vector3 oo = vertices[i];
					System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "  [ {0}f, {1}f, {2}f ],", oo.X, oo.Y, oo.Z));
				}
				return ComputeVerticesSimpleOBB(vertices);
			}

			// Gets direction and center of mass of the convex hull.
			int[] faces;
			Vector3[] faceCentroids;
			double[] faceAreas;
			double hullArea;
			hullSolver.GetFaces(out faces, out faceCentroids, out faceAreas, out hullArea);

			XFaceArrayAdapter hull = new XFaceArrayAdapter(vertices, faces);
			int faceCount = hull.Count;

			// The hull's surface is treated as a thin shell. Its centre of mass is the
			// area-weighted mean of the triangle centroids, and hullArea must be non-zero.
			float invHullArea = (float)(1.0 / hullArea);
			Vector3 mu = new Vector3(); // center of mass
			for (int i = 0; i < faceCount; i++) {
				mu.Add(faceCentroids[i] * (float)faceAreas[i]);
			}
			mu.Scale(invHullArea);

			// Matrix containing second order statistics about the faces of the hull
			double a00, a01, a02, a11, a12, a22;
			a00 = a01 = a02 = a11 = a12 = a22 = 0;

			for (int i = 0; i < faceCount; i++) {
				Vector3 t0 = hull[i, 0];
				Vector3 t1 = hull[i, 1];
				Vector3 t2 = hull[i, 2];
				Vector3 mut = faceCentroids[i];
				// For a triangle with vertices p0, p1, p2 and centroid m, the area-normalized
				// second moment is (9 m m^T + sum of p p^T) / 12 times the area. That is where the
				// factors 9 and 12 come from.
				double area12 = faceAreas[i] / 12.0;

				a00 += (9.0d * mut.X * mut.X + t0.X * t0.X + t1.X * t1.X + t2.X * t2.X) * area12;
				a01 += (9.0d * mut.X * mut.Y + t0.X * t0.Y + t1.X * t1.Y + t2.X * t2.Y) * area12;
				a02 += (9.0d * mut.X * mut.Z + t0.X * t0.Z + t1.X * t1.Z + t2.X * t2.Z) * area12;
				a11 += (9.0d * mut.Y * mut.Y + t0.Y * t0.Y + t1.Y * t1.Y + t2.Y * t2.Y) * area12;
				a12 += (9.0d * mut.Y * mut.Z + t0.Y * t0.Z + t1.Y * t1.Z + t2.Y * t2.Z) * area12;
				a22 += (9.0d * mut.Z * mut.Z + t0.Z * t0.Z + t1.Z * t1.Z + t2.Z * t2.Z) * area12;
			}

			// Subtracting mu mu^T turns the moments about the origin into covariance about the
			// hull's centre of mass, as with E[xx] - E[x]^2.
			a00 = a00 * invHullArea - mu.X * mu.X;
			a01 = a01 * invHullArea - mu.X * mu.Y;
			a02 = a02 * invHullArea - mu.X * mu.Z;
			a11 = a11 * invHullArea - mu.Y * mu.Y;
			a12 = a12 * invHullArea - mu.Y * mu.Z;
			a22 = a22 * invHullArea - mu.Z * mu.Z;

			// Eigenvectors are obtained by applying a Jacobi iteration procedure to the matrix <see cref="A"/> defined in "OBB Construction" (see http://www.ugrad.cs.ubc.ca/~cs314/Vjan2000/Lectures/Lecture16/update/obb_construct.html).
			// The eigenvectors of <see cref="A"/> are a nice coordinate system for the solid.
			// Moreover, the <b>eigenvector that corresponds with the largest eigenvalue</b>, is the best axis you are going to find.
			XEigenSolver s = new XEigenSolver();
			s.M00 = a00; s.M01 = a01; s.M02 = a02;
			s.M10 = a01; s.M11 = a11; s.M12 = a12;
			s.M20 = a02; s.M21 = a12; s.M22 = a22;
			// Weighting by surface area instead of by vertex count keeps dense vertex clusters
			// from pulling the axes.
			s.ComputeIncreasingEigenvectors();
			Vector3 dir0 = s.GetEigenvector(0);
			Vector3 dir1 = s.GetEigenvector(1);
			Vector3 dir2 = s.GetEigenvector(2);

			// Only vertices that appear in hull faces are projected, because interior points
			// cannot widen the extents.
			XVertexArrayAdapter2I hullVertices = new XVertexArrayAdapter2I(vertices, faces);
			Vector3 i1 = hullVertices[0] - mu;
			float min0, max0; min0 = max0 = Vector3.Dot(i1, dir0);
			float min1, max1; min1 = max1 = Vector3.Dot(i1, dir1);
			float min2, max2; min2 = max2 = Vector3.Dot(i1, dir2);

			for (int i = 1, n = hullVertices.Count; i < n; i++) {
				i1 = hullVertices[i] - mu;
				float val0 = Vector3.Dot(i1, dir0);
				float val1 = Vector3.Dot(i1, dir1);
				float val2 = Vector3.Dot(i1, dir2);
				if (val0 < min0) min0 = val0; else if (val0 > max0) max0 = val0;
				if (val1 < min1) min1 = val1; else if (val1 > max1) max1 = val1;
				if (val2 < min2) min2 = val2; else if (val2 > max2) max2 = val2;
    		}

			// The centre moves from mu by half of (max + min) on each axis, as in the simple box.
			return new XOrientedBox(
				mu + (dir0 * (max0 + min0) + dir1 * (max1 + min1) + dir2 * (max2 + min2))*0.5f,
				dir0, 
				dir1, 
				dir2, 
				new Vector3((max0 - min0)*0.5f, (max1 - min1)*0.5f, (max2 - min2) * 0.5f));
		}

		/// <summary>
		/// Computes the oriented bounding volume for a specified list of vertices using
		/// <para>
		/// "Oriented Bounding Boxes for Triangle Meshes by Phillip Dutré (Oct. 1999)"
		/// </para>
		/// method.
		/// </summary>
		/// <param name="vertices">The vertices to process.</param>
		/// <returns>The computed bounding volume.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static XOrientedBox ComputeVerticesOBB(IXVertexArray vertices)
		{
			if (vertices == null) throw new ArgumentNullException("vertices");
			// A new solver per call keeps hull state separate between calls.
			return ComputeVerticesOBB(vertices, new XConvexHullSolver());
		}

		/// <summary>
		/// Runs the oriented bounding volume computation on sample vertex sets.
		/// </summary>
		[Conditional("DEBUG")]
		public static void UnitTestComputeVerticesOBB()
		{
			// 1
			Vector3[] testVertices1 = new Vector3[5];
			testVertices1[ 0 ] = new Vector3( 0.0f, 0.0f, 0.0f ); 
			testVertices1[ 1 ] = new Vector3( 3.0f, 0.0f, -3.0f ); 
			testVertices1[ 2 ] = new Vector3( 0.0f, 0.0f, -9.0f ); 
			testVertices1[ 3 ] = new Vector3( -3.0f, 0.0f, -6.0f ); 
			testVertices1[ 4 ] = new Vector3( 0.0f, 5.0f, 0.0f ); 
			ComputeVerticesOBB( testVertices1 );

			// 2
			Vector3[] testVertices2 = new Vector3[5];
			testVertices2[ 0 ] = new Vector3( 0.0f, 0.0f, 0.0f ); 
			testVertices2[ 1 ] = new Vector3( 0.3f, 0.0f, -0.3f ); 
			testVertices2[ 2 ] = new Vector3( 0.0f, 0.0f, -0.9f ); 
			testVertices2[ 3 ] = new Vector3( -0.3f, 0.0f, -0.6f ); 
			testVertices2[ 4 ] = new Vector3( 0.0f, 0.5f, 0.0f ); 
			ComputeVerticesOBB( testVertices2 );

			// 3
			Vector3[] testVertices3 = new Vector3[5];
			testVertices3[ 0 ] = new Vector3( 0.0f, 0.0f, 0.0f ); 
			testVertices3[ 1 ] = new Vector3( 30.0f, 0.0f, -30.0f ); 
			testVertices3[ 2 ] = new Vector3( 0.0f, 0.0f, -90.0f ); 
			testVertices3[ 3 ] = new Vector3( -30.0f, 0.0f, -60.0f ); 
			testVertices3[ 4 ] = new Vector3( 0.0f, 50.0f, 0.0f ); 
			ComputeVerticesOBB( testVertices3 );
		}

		/// <summary>
		/// Computes the oriented bounding volume for a specified list of vertices using
		/// <para>
		/// "Oriented Bounding Boxes for Triangle Meshes by Phillip Dutré (Oct. 1999)"
		/// </para>
		/// method.
		/// </summary>
		/// <param name="vertices">The vertices to process.</param>
		/// <returns>The computed bounding volume.</returns>
		/// <exception cref="ArgumentNullException">When <paramref name="vertices"/> is <c>null</c>.</exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static XOrientedBox ComputeVerticesOBB(Vector3[] vertices)
		{
			if (vertices == null) throw new ArgumentNullException("vertices");
			return ComputeVerticesOBB(new XVertexArrayAdapter1(vertices));
		}

		// --- _ComputeCentroid_ --------------------------------------------------------

		/// <summary>
		/// Computes median of 3 triangle vertices.
		/// </summary>
		/// <param name="v1">The vertex 1</param>
		/// <param name="v2">The vertex 2</param>
		/// <param name="v3">The vertex 3</param>
		/// <returns>Centroid of the 3 vertices.</returns>
		public static Vector3 ComputeCentroid(Vector3 v1, Vector3 v2, Vector3 v3)
		{
			// 0.33333334f is the float nearest to one third, so it is used in place of a division.
			return (v1 + v2 + v3) * 0.33333334f;
		}

		/// <summary>
		/// Computes median of a specified group of vertices.
		/// </summary>
		/// <param name="vertices">The vertex array.</param>
		/// <returns>Centroid of the group of vertices.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static Vector3 ComputeCentroid(IXVertexArray vertices)
		{
			if (vertices == null) throw new ArgumentNullException("vertices");
			// Summing starts from the first element, so the array must not be empty. With n = 0,
			// vertices[0] fails before the division is reached.
			Vector3 result = vertices[0];
			int n = vertices.Count;
			for (int i = 1; i < n; i++)
				result = result + vertices[i];
			return result * (1.0f/n);
		}

		/// <summary>
		/// Computes median of a specified group of vertices.
		/// </summary>
		/// <param name="vertices">The vertex array.</param>
		/// <returns>Centroid of the group of vertices.</returns>
		public static Vector3 ComputeCentroid(Vector3[] vertices)
		{
			if (vertices == null) throw new ArgumentNullException("vertices");
			return ComputeCentroid(new XVertexArrayAdapter1(vertices));
		}

		/// <summary>
		/// Gets the color of a single pixel of the specified texture level.
		/// </summary>
		/// <param name="level">The texture level to read from.</param>
		/// <param name="texture">The texture to read from.</param>
		/// <param name="x">X coordinate of the pixel.</param>
		/// <param name="y">Y coordinate of the pixel.</param>
		/// <returns>The pixel color, or <see cref="Color.Empty"/> when the pixel is outside the texture or the format has no known size.</returns>
		public static Color GetTexturePixel(int level, Texture texture, int x, int y)
		{
			// Negative coordinates are rejected before the lock, and Color.Empty marks "no pixel"
			// rather than a real colour.
			if (x < 0 || y < 0) return Color.Empty;

			int pitch;
			SurfaceDescription description = texture.GetLevelDescription(level);
			if (x >= description.Width || y >= description.Height) return Color.Empty;

			int pixelSize = GetPixelByteSize(description.Format);
			// Formats with unknown byte size give Color.Empty instead of reading an unknown number
			// of bytes.
			if (pixelSize <= 0) return Color.Empty;

			byte[] buffer = new byte[pixelSize];
			System.Drawing.Rectangle rect = new System.Drawing.Rectangle(x, y, 1, 1);
			Color result = Color.Empty;
			// A 1x1 rectangle is locked, so the stream starts at the requested pixel and only
			// pixelSize bytes are read.
			using (GraphicsStream stream = texture.LockRectangle(level, rect, LockFlags.ReadOnly, out pitch)) {
				stream.Read(buffer, 0, pixelSize);
			}
			// The colour is decoded from the copied buffer, which no longer depends on the locked
			// memory.
			try {
				result = GetColorFromByteArray(description.Format, buffer);
			} finally {
				texture.UnlockRectangle(level);
			}
			return result;
		}

		/// <summary>
		/// Converts the raw bytes of one pixel in the given Direct3D format into a color.
		/// </summary>
		/// <param name="format">The Direct3D format of the pixel.</param>
		/// <param name="buffer">The raw pixel bytes.</param>
		/// <returns>The pixel color.</returns>
		/// <exception cref="NotSupportedException">When the format is not supported.</exception>
		public static Color GetColorFromByteArray(Microsoft.DirectX.Direct3D.Format format, byte[] buffer)
		{
			byte high, low, alpha, red, green, blue;
			switch (format) {
				case Microsoft.DirectX.Direct3D.Format.R8G8B8:
					// Direct3D formats are named from the most significant byte, and memory is
					// little-endian, so R8G8B8 is stored blue, green, red. buffer[2] is therefore
					// red.
					return Color.FromArgb(buffer[2], buffer[1], buffer[0]);
				case Microsoft.DirectX.Direct3D.Format.A8R8G8B8:
					return Color.FromArgb(buffer[3], buffer[2], buffer[1], buffer[0]);
				case Microsoft.DirectX.Direct3D.Format.X8R8G8B8:
					return Color.FromArgb(buffer[2], buffer[1], buffer[0]);
				case Microsoft.DirectX.Direct3D.Format.A8B8G8R8:
					// In A8B8G8R8 the byte order is reversed relative to A8R8G8B8, so red is
					// buffer[0].
					return Color.FromArgb(buffer[3], buffer[0], buffer[1], buffer[2]);
				case Microsoft.DirectX.Direct3D.Format.X8B8G8R8:
					return Color.FromArgb(buffer[0], buffer[1], buffer[2]);
				case Microsoft.DirectX.Direct3D.Format.R5G6B5:
					// The 16-bit pixel is little-endian, so buffer[1] holds the high byte, with
					// red and the top green bits.
					high = buffer[1];
					low = buffer[0];
					// Each field is widened by multiplying instead of replicating bits, so 5-bit
					// fields reach at most 248 and the 6-bit green field at most 252. 0xFFFF
					// decodes to (248, 252, 248).
					red = (byte)(((high & 0xF8) >> 3) * 8);
					green = (byte)((((high & 0x07) << 3) | ((low & 0xE0) >> 5)) * 4);
					blue = (byte)((low & 0x1F) * 8);
					return Color.FromArgb(red, green, blue);
				case Microsoft.DirectX.Direct3D.Format.X1R5G5B5:
					high = buffer[1];
					low = buffer[0];
					// In the 555 layouts, the top bit of the high byte is the unused or alpha bit,
					// so red comes from bits 2 to 6 of the high byte.
					red = (byte)(((high & 0x7C) >> 2) * 8);
					green = (byte)((((high & 0x03) << 3) | ((low & 0xE0) >> 5)) * 8);
					blue = (byte)((low & 0x1F) * 8);
					return Color.FromArgb(red, green, blue);
				case Microsoft.DirectX.Direct3D.Format.A1R5G5B5:
					high = buffer[1];
					low = buffer[0];
					// The single alpha bit becomes either fully transparent (0) or fully opaque
					// (255).
					alpha = (byte)(((high & 0x80) >> 7) * 255);
					red = (byte)(((high & 0x7C) >> 2) * 8);
					green = (byte)((((high & 0x03) << 3) | ((low & 0xE0) >> 5)) * 8);
					blue = (byte)((low & 0x1F) * 8);
					return Color.FromArgb(alpha, red, green, blue);
				case Microsoft.DirectX.Direct3D.Format.A4R4G4B4:
					high = buffer[1];
					low = buffer[0];
					// 4-bit fields times 16 reach at most 240, so full intensity decodes to 240,
					// not 255.
					alpha = (byte)(((high & 0xF0) >> 4) * 16);
					red = (byte)((high & 0x0F) * 16);
					green = (byte)(((low & 0xF0) >> 4) * 16);
					blue = (byte)((low & 0x0F) * 16);
					return Color.FromArgb(alpha, red, green, blue);
				case Microsoft.DirectX.Direct3D.Format.X4R4G4B4:
					high = buffer[1];
					low = buffer[0];
					red = (byte)((high & 0x0F) * 16);
					green = (byte)(((low & 0xF0) >> 4) * 16);
					blue = (byte)((low & 0x0F) * 16);
					return Color.FromArgb(red, green, blue);
				default:
					// GetPixelByteSize accepts more formats than this switch decodes.
					// GetTexturePixel therefore throws here for a format such as L8, instead of
					// returning Color.Empty.
					throw new NotSupportedException(format.ToString());
			}
		}

		/// <summary>
		/// Contains eigensolver algorithm which is useful for computing oriented
		/// bounding volumes.
		/// </summary>
		internal struct XEigenSolver
		{
			private double diag0;
			private double diag1;
			private double diag2;
			private double subdiag0;
			private double subdiag1;
			private double subdiag2;
			/// <summary>
			/// isRotation records whether the accumulated eigenvector matrix has determinant +1.
			/// Reflections and column swaps flip it, and MakeRotation corrects it at the end.
			/// </summary>
			private bool isRotation;
			public double M00, M01, M02;
			public double M10, M11, M12;
			public double M20, M21, M22;

			#region Maintenance

			private double getM(int i, int j)
			{
				switch (i) {
					case 0:
						switch (j) {
							case 0: return this.M00;
							case 1: return this.M01;
							case 2: return this.M02;
							default: throw new ArgumentOutOfRangeException("j", j, string.Empty);
						}
					case 1:
						switch (j) {
							case 0: return this.M10;
							case 1: return this.M11;
							case 2: return this.M12;
							default: throw new ArgumentOutOfRangeException("j", j, string.Empty);
						}
					case 2:
						switch (j) {
							case 0: return this.M20;
							case 1: return this.M21;
							case 2: return this.M22;
							default: throw new ArgumentOutOfRangeException("j", j, string.Empty);
						}
					default:
						throw new ArgumentOutOfRangeException("i", i, string.Empty);
				}
			}

			private void setM(int i, int j, double value)
			{
				switch (i) {
					case 0:
						switch (j) {
							case 0: this.M00 = value; break;
							case 1: this.M01 = value; break;
							case 2: this.M02 = value; break;
							default: throw new ArgumentOutOfRangeException("j", j, string.Empty);
						}
						break;
					case 1:
						switch (j) {
							case 0: this.M10 = value; break;
							case 1: this.M11 = value; break;
							case 2: this.M12 = value; break;
							default: throw new ArgumentOutOfRangeException("j", j, string.Empty);
						}
						break;
					case 2:
						switch (j) {
							case 0: this.M20 = value; break;
							case 1: this.M21 = value; break;
							case 2: this.M22 = value; break;
							default: throw new ArgumentOutOfRangeException("j", j, string.Empty);
						}
						break;
					default:
						throw new ArgumentOutOfRangeException("i", i, string.Empty);
				}
			}
			#endregion

			#region Diagnonal managment

			private double GetDiagonal(int i)
			{
				switch (i) {
					case 0: return this.diag0;
					case 1: return this.diag1;
					case 2: return this.diag2;
					default: throw new ArgumentOutOfRangeException("i", i, string.Empty);
				}
			}

			private void SetDiagonal(int i, double value)
			{
				switch (i) {
					case 0: this.diag0 = value; return;
					case 1: this.diag1 = value; return;
					case 2: this.diag2 = value; return;
					default: throw new ArgumentOutOfRangeException("i", i, string.Empty);
				}
			}

			private double GetSubdiagonal(int i)
			{
				switch (i) {
					case 0: return this.subdiag0;
					case 1: return this.subdiag1;
					case 2: return this.subdiag2;
					default: throw new ArgumentOutOfRangeException("i", i, string.Empty);
				}
			}

			private void SetSubdiagonal(int i, double value)
			{
				switch (i) {
					case 0: this.subdiag0 = value; return;
					case 1: this.subdiag1 = value; return;
					case 2: this.subdiag2 = value; return;
					default: throw new ArgumentOutOfRangeException("i", i, string.Empty);
				}
			}

			/// <summary>
			/// The indexer lets the QL sweep address the fields by row and column without an array,
			/// keeping the struct free of heap allocations.
			/// </summary>
			public double this[int i, int j]
			{
				get { return getM(i, j); }
				set { setM(i, j, value); }
			}

			#endregion

			/// <summary>
			/// Makes the matrix tridiagonal.
			/// </summary>
			public void MakeTridiagonal()
			{
				// Based on Wild Magnet 2

				double a00 = this.M00;
				double a01 = this.M01;
				double a02 = this.M02;
				double a11 = this.M11, a12 = this.M12;
				double a22 = this.M22;

				this.diag0 = a00;
				// A 3x3 tridiagonal matrix has only two subdiagonal entries. The third slot is a
				// zero sentinel used by the QL loop.
				this.subdiag2 = 0.0f;
				// A non-zero a02 is removed by a Householder reflection in the 1-2 plane. Its
				// matrix is stored as the starting eigenvector basis, and its determinant is -1,
				// hence isRotation false.
				if (a02 != 0.0) {
					double fLength = Math.Sqrt(a01*a01 + a02*a02);
					double fInvLength = 1.0d/fLength;
					a01 *= fInvLength;
					a02 *= fInvLength;
					double fQ = 2.0d*a01*a12 + a02*(a22 - a11);
					this.diag1 = a11 + a02*fQ;
					this.diag2 = a22- a02*fQ;
					this.subdiag0 = fLength;
					this.subdiag1 = a12- a01*fQ;
					this.M00 = 1.0d;   this.M01 = 0.0d;   this.M02 = 0.0d;
					this.M10 = 0.0d;   this.M11 = a01;    this.M12 = a02;
					this.M20 = 0.0d;   this.M21 = a02;    this.M22 = -a01;
					this.isRotation = false;
				} else {
					this.diag1 = a11;
					this.diag2 = a22;
					this.subdiag0 = a01;
					this.subdiag1 = a12;
					this.M00 = 1.0d;   this.M01 = 0.0d;   this.M02 = 0.0d;
					this.M10 = 0.0d;   this.M11 = 1.0d;   this.M12 = 0.0d;
					this.M20 = 0.0d;   this.M21 = 0.0d;   this.M22 = 1.0d;
					this.isRotation = true;
				}
			}

			private bool QLAlgorithm()
			{
				for (int i0 = 0; i0 < 3; i0++) {
					int iter;
					// Each eigenvalue gets at most 32 QL iterations. After that the method reports
					// failure. ComputeIncreasingEigenvectors ignores the result, so the partial
					// result is used.
					for (iter = 0; iter < 32; iter++) {
						int i1;
						for (i1 = i0; i1 <= 1; i1++) {
							double sum = Math.Abs(GetDiagonal(i1)) + Math.Abs(GetDiagonal(i1+1));
							// A subdiagonal entry counts as zero once adding it to the
							// neighbouring diagonal magnitudes no longer changes their sum in
							// double precision; this is a tolerance-free convergence test.
							if (Math.Abs(GetSubdiagonal(i1)) + sum == sum) {
								break;
							}
						}
						// When the subdiagonal at i0 is already negligible, eigenvalue i0 has
						// converged and the next one is processed.
						if (i1 == i0) {
							break;
						}

						// fG and fR form the shift from the leading 2x2 block, which speeds
						// convergence. The sign test picks the root that avoids cancellation.
						double fG = (GetDiagonal(i0 + 1) - GetDiagonal(i0))/(2.0d * GetSubdiagonal(i0));
						double fR = Math.Sqrt(fG * fG + 1.0d);
						if (fG < 0.0d) {
							fG = GetDiagonal(i1) - GetDiagonal(i0) + GetSubdiagonal(i0)/(fG - fR);
						} else {
							fG = GetDiagonal(i1) - GetDiagonal(i0) + GetSubdiagonal(i0)/(fG + fR);
						}

						double fSin = 1.0d;
						double fCos = 1.0d;
						double fP = 0.0d;
						for (int i2 = i1 - 1; i2 >= i0; i2--) {
							double fF = fSin * GetSubdiagonal(i2);
							double fB = fCos * GetSubdiagonal(i2);
							// Each Givens rotation divides by the larger of fF and fG, so the
							// tangent stays at or below one and nothing overflows.
							if (Math.Abs(fF) >= Math.Abs(fG)) {
								fCos = fG/fF;
								fR = Math.Sqrt(fCos * fCos + 1.0d);
								SetSubdiagonal(i2 + 1, fF*fR);
								fSin = 1.0d/fR;
								fCos *= fSin;
							} else {
								fSin = fF/fG;
								fR = Math.Sqrt(fSin * fSin + 1.0d);
								SetSubdiagonal(i2 + 1, fG*fR);
								fCos = 1.0d/fR;
								fSin *= fCos;
							}

							fG = GetDiagonal(i2 + 1) - fP;
							fR = (GetDiagonal(i2) - fG) * fSin + 2.0d * fB * fCos;
							fP = fSin * fR;
							SetDiagonal(i2 + 1, fG + fP);
							fG = fCos*fR - fB;

							// Applying each rotation to the columns of M accumulates the
							// eigenvectors alongside the diagonal updates.
							for (int k = 0; k < 3; k++) {
								double fF2 = this[k, i2 + 1];
								this[k, i2 + 1] = fSin*this[k, i2] + fCos*fF2;
								this[k, i2    ] = fCos*this[k, i2] - fSin*fF2;
							}
						}
						SetDiagonal(i0, GetDiagonal(i0) - fP);
						SetSubdiagonal(i0, fG);
						SetSubdiagonal(i1, 0.0);
					}

					if (iter >= 32) {
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// A selection sort on the eigenvalues. Each swap also swaps the matching eigenvector
			/// columns, so column i stays paired with eigenvalue i.
			/// </summary>
			private void SortIncreasing()
			{
				for (int i0 = 0; i0 <= 1; i0++) {

					int i1 = i0;
					double fMax = GetDiagonal(i1);
					for (int i2 = i0 + 1; i2 < 3; i2++) {
						double dVal = GetDiagonal(i2);
						if (dVal < fMax) {
							i1 = i2;
							fMax = dVal;
						}
					}

					if (i1 != i0) {
						SetDiagonal(i1, GetDiagonal(i0));
						SetDiagonal(i0, fMax);
						for (int i2 = 0; i2 < 3; i2++) {
							double temp = this[i2, i0]; this[i2, i0] = this[i2, i1]; this[i2, i1] = temp;
							// This toggle runs once for each of the three rows, an odd count, so
							// each column swap flips the orientation flag once in net.
							this.isRotation = !this.isRotation;
						}
					}
				}
			}

			private void MakeRotation()
			{
				// Negating one column turns a reflection into a rotation without changing the
				// eigenvector directions, so callers get a right-handed axis set.
				if (!this.isRotation) {
					for (int i2 = 0; i2 < 3; i2++) {
						this[i2, 0] = -this[i2, 0];
					}
					this.isRotation = true;
				}
			}

			/// <summary>
			/// Computes eigenvectors in increasing order.
			/// </summary>
			public void ComputeIncreasingEigenvectors()
			{
				// Based on Wild Magnet 2

				MakeTridiagonal();
				// The QL result is not checked, so a matrix that does not converge in 32
				// iterations still yields sorted, unconverged columns.
				QLAlgorithm();
				SortIncreasing();
				MakeRotation();
			}

			/// <summary>
			/// Gets eigenvector with the given <paramref name="i"/> index.
			/// </summary>
			/// <param name="i">Index of the eigenvector.</param>
			/// <returns>The eigenvector.</returns>
			public Vector3 GetEigenvector(int i)
			{
				// Eigenvector i is column i of M, narrowed to float.
				return new Vector3((float)this[0, i], (float)this[1, i], (float)this[2, i]);
			}

			/// <summary>
			/// Gets eigenvalue with the given <paramref name="i"/> index.
			/// </summary>
			/// <param name="i">Index of the eigenvalue.</param>
			public double GetEigenvalue(int i)
			{
				return GetDiagonal(i);
			}

			/// <summary>
			/// Unit testing of the <see cref="XEigenSolver"/> class.
			/// </summary>
			[Conditional("DEBUG")]
			public static void UnitTest()
			{
				XEigenSolver s = new XEigenSolver();
				s.M00 = 2; s.M01 = 1; s.M02 = 1;
				s.M10 = 1; s.M11 = 2; s.M12 = 1;
				s.M20 = 1; s.M21 = 1; s.M22 = 2;
				s.ComputeIncreasingEigenvectors();
				// The loop body is empty, so this test only checks that the solver runs without
				// throwing.
				for (int row = 0; row < 3; row++) {
				}
			}
		}

		/// <summary>
		/// Represents the convex hull solver.
		/// </summary>
		internal class XConvexHullSolver
		{
			MELMEREN.XSpace.QuickHull.QuickHull3 quickHull;
			/// <summary>
			/// Initializes a new instance of the <see cref="XConvexHullSolver"/> class.
			/// </summary>
			public XConvexHullSolver()
			{
				quickHull = new MELMEREN.XSpace.QuickHull.QuickHull3();
			}

			/// <summary>
			/// Computes the convex hull for the specified vertices.
			/// </summary>
			/// <param name="vertices">The vertex array.</param>
			/// <exception cref="ArgumentException">When the hull could not be computed.</exception>
			public void ComputeHull(IXVertexArray vertices)
			{
				// Triangulate must follow Build, because GetFaces reads triangle faces.
				quickHull.Build(vertices);
				quickHull.Triangulate();
			}

			/// <summary>
			/// Computes the convex hull for the specified vertices.
			/// </summary>
			/// <param name="vertices">The vertex array.</param>
			/// <exception cref="ArgumentException">When the hull could not be computed.</exception>
			public void ComputeHull(Vector3[] vertices)
			{
				ComputeHull(new XVertexArrayAdapter1(vertices));
			}

			/// <summary>
			/// Gets the faces of the convex hull.
			/// </summary>
			/// <param name="faceIndices">Array of face indices.</param>
			/// <param name="faceCentroids">Array of face normalized centroids.</param>
			/// <param name="faceAreas">Array of face areas.</param>
			/// <param name="hullArea">Area of the whole hull.</param>
			public void GetFaces(out int[] faceIndices, out Vector3[] faceCentroids, out double[] faceAreas, out double hullArea)
			{
				quickHull.GetTriangleFaces(out faceIndices, out faceCentroids, out faceAreas, out hullArea);
			}

			/// <summary>
			/// Gets the number of faces in the convex hull.
			/// </summary>
			public int FaceCount
			{
				get { return quickHull.FaceCount; }
			}
		}

		/// <summary>
		/// Provides a simple implementation of the <see cref="IXVertexArray"/> interface.
		/// </summary>
		public sealed class XVertexArrayAdapter1 : IXVertexArray
		{
			internal Vector3[] vertices;

			/// <summary>
			/// Initializes a new instance of the <see cref="XVertexArrayAdapter1"/> class.
			/// </summary>
			/// <param name="vertices">The adapted vertex collection.</param>
			/// <exception cref="ArgumentNullException">When the <paramref name="vertices"/> is <c>null</c>.</exception>
			public XVertexArrayAdapter1(Vector3[] vertices)
			{
				if (vertices == null) throw new ArgumentNullException("vertices");
				this.vertices = vertices;
			}

			#region IXVertexArray Members

			/// <summary>
			/// Gets the vertex with the given index.
			/// </summary>
			public Vector3 this[int i]
			{
				get { return vertices[i]; }
			}

			/// <summary>
			/// Gets the specified coordinate of the vertex with the given index.
			/// </summary>
			public float this[int i, int j]
			{
				get { return XSpaceUtility.GetVector3Coordinate(this[i], j); }
			}

			/// <summary>
			/// Gets the vertex count.
			/// </summary>
			public int Count
			{
				get { return vertices.Length; }
			}
			#endregion
		}

		/// <summary>
		/// Provides an simple implementation of the <see cref="IXVertexArray"/> interface.
		/// </summary>
		public sealed class XVertexArrayAdapter2 : IXVertexArray
		{
			internal Vector3[] vertices;
			internal int[] usedVertices;

			/// <summary>
			/// Initializes a new instance of the <see cref="XVertexArrayAdapter2"/> class.
			/// </summary>
			/// <param name="vertices">The adapted vertex collection.</param>
			/// <param name="faces">List of face vertex indices.</param>
			/// <exception cref="ArgumentNullException">When the <paramref name="vertices"/> or faces is <c>null</c>.</exception>
			public XVertexArrayAdapter2(Vector3[] vertices, int[] faces)
			{
				if (vertices == null) throw new ArgumentNullException("vertices");
				if (faces == null) throw new ArgumentNullException("faces");
				this.vertices = vertices;
				// The BitArray keeps each referenced vertex once, in the order first seen in
				// faces. Every face index must be below vertices.Length.
				BitArray usedTable = new BitArray(vertices.Length);
				List<int> usedList = new List<int>(vertices.Length);
				for (int i = 0, n = faces.Length; i < n; i++) {
					int p = faces[i];
					if (!usedTable[p]) {
						usedTable[p] = true;
						usedList.Add(p);
					}
				}
				usedVertices = usedList.ToArray();
			}
		
			#region IXVertexArray Members
			/// <summary>
			/// Gets the vertex with the given index.
			/// </summary>
			public Vector3 this[int i]
			{
				get { return vertices[usedVertices[i]]; }
			}

			/// <summary>
			/// Gets the specified coordinate of the vertex with the given index.
			/// </summary>
			public float this[int i, int j]
			{
				get { return XSpaceUtility.GetVector3Coordinate(this[i], j); }
			}

			/// <summary>
			/// Gets the vertex count.
			/// </summary>
			public int Count
			{
				get { return usedVertices.Length; }
			}
			#endregion
		}

		/// <summary>
		/// Provides an simple implementation of the <see cref="IXVertexArray"/> interface.
		/// </summary>
		public sealed class XVertexArrayAdapter2I : IXVertexArray
		{
			internal IXVertexArray vertices;
			internal int[] usedVertices;

			/// <summary>
			/// Initializes a new instance of the <see cref="XVertexArrayAdapter2I"/> class.
			/// </summary>
			/// <param name="vertices">The adapted vertex collection.</param>
			/// <param name="faces">List of face vertex indices.</param>
			/// <exception cref="ArgumentNullException">When the <paramref name="vertices"/> or faces is <c>null</c>.</exception>
			public XVertexArrayAdapter2I(IXVertexArray vertices, int[] faces)
			{
				if (vertices == null) throw new ArgumentNullException("vertices");
				if (faces == null) throw new ArgumentNullException("faces");
				this.vertices = vertices;
				// Same deduplication as the array adapter, sized by the wrapped collection's
				// Count, so every face index must be below that count.
				BitArray usedTable = new BitArray(vertices.Count);
				List<int> usedList = new List<int>(vertices.Count);
				for (int i = 0, n = faces.Length; i < n; i++) {
					int p = faces[i];
					if (!usedTable[p]) {
						usedTable[p] = true;
						usedList.Add(p);
					}
				}
				usedVertices = usedList.ToArray();
			}
		
			#region IXVertexArray Members
			/// <summary>
			/// Gets the vertex with the given index.
			/// </summary>
			public Vector3 this[int i]
			{
				get { return vertices[usedVertices[i]]; }
			}

			/// <summary>
			/// Gets the specified coordinate of the vertex with the given index.
			/// </summary>
			public float this[int i, int j]
			{
				get { return XSpaceUtility.GetVector3Coordinate(this[i], j); }
			}

			/// <summary>
			/// Gets the vertex count.
			/// </summary>
			public int Count
			{
				get { return usedVertices.Length; }
			}
			#endregion
		}

		/// <summary>
		/// Provides an simple implementation of the <see cref="IXVertexArray"/> interface.
		/// </summary>
		public sealed class XVertexArrayAdapter3 : IXVertexArray
		{
			internal Vector3[] vertices;
			internal int[] usedVertices;

			/// <summary>
			/// Initializes a new instance of the <see cref="XVertexArrayAdapter3"/> class.
			/// </summary>
			/// <param name="vertices">List of face vertex positions.</param>
			/// <param name="faces">List of face vertex indices.</param>
			/// <param name="faceIndices">List of face triangle indices.</param>
			/// <param name="firstFaceIndex">Zero-based index to the first face access to adapt.</param>
			/// <param name="faceIndexCount">The number of faces to adapt.</param>
			/// <exception cref="ArgumentNullException">When the <paramref name="vertices"/>, <paramref name="faceIndices"/> or <paramref name="faces"/> is <c>null</c>.</exception>
			/// <exception cref="ArgumentOutOfRangeException">When the <paramref name="firstFaceIndex"/> does not specify valid face.</exception>
			/// <exception cref="ArgumentOutOfRangeException">When the <paramref name="faceIndexCount"/> does specify wrong count of faces beginning at the first.</exception>
			public XVertexArrayAdapter3(Vector3[] vertices, int[] faces, int[] faceIndices, int firstFaceIndex, int faceIndexCount)
			{
				if (vertices == null) throw new ArgumentNullException("vertices");
				if (faceIndices == null) throw new ArgumentNullException("faceIndices");
				if (faces == null) throw new ArgumentNullException("faces");

				// firstFaceIndex indexes faceIndices, not faces. An empty faceIndices array
				// therefore fails this check even with a count of zero.
				if (firstFaceIndex < 0 || firstFaceIndex >= faceIndices.Length) throw new ArgumentOutOfRangeException("firstFaceIndex", firstFaceIndex, string.Empty);
				if (faceIndexCount < 0 || firstFaceIndex + faceIndexCount > faceIndices.Length) throw new ArgumentOutOfRangeException("faceIndexCount", faceIndexCount, string.Empty);

				this.vertices = vertices;

				BitArray usedTable = new BitArray(vertices.Length);
				List<int> usedList = new List<int>(vertices.Length);
				for (int i = firstFaceIndex, n = firstFaceIndex + faceIndexCount; i < n; i++) {
					// Each entry of faceIndices is a triangle number; its three corner indices are
					// at faces[3t] to faces[3t + 2].
					int j = faceIndices[i]*3;
					for (int e = j + 3; j < e; j++) {
						int p = faces[j];
						if (!usedTable[p]) {
							usedTable[p] = true;
							usedList.Add(p);
						}
					}
				}
				usedVertices = usedList.ToArray();
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="XVertexArrayAdapter3"/> class.
			/// </summary>
			/// <param name="vertices">List of face vertex positions.</param>
			/// <param name="faces">List of face vertex indices.</param>
			/// <param name="faceIndices">List of face triangle indices.</param>
			/// <exception cref="ArgumentNullException">When the <paramref name="vertices"/>, <paramref name="faceIndices"/> or <paramref name="faces"/> is <c>null</c>.</exception>
			public XVertexArrayAdapter3(Vector3[] vertices, int[] faces, int[] faceIndices) : this(vertices, faces, faceIndices, 0, faceIndices == null ? 0 : faceIndices.Length)
			{
			}
		
			#region IXVertexArray Members
			/// <summary>
			/// Gets the vertex with the given index.
			/// </summary>
			public Vector3 this[int i]
			{
				get { return vertices[usedVertices[i]]; }
			}

			/// <summary>
			/// Gets the specified coordinate of the vertex with the given index.
			/// </summary>
			public float this[int i, int j]
			{
				get { return XSpaceUtility.GetVector3Coordinate(this[i], j); }
			}

			/// <summary>
			/// Gets the vertex count.
			/// </summary>
			public int Count
			{
				get { return usedVertices.Length; }
			}
			#endregion
		}

		/// <summary>
		/// Provides an simple implementation of the <see cref="IXVertexArray"/> interface.
		/// </summary>
		public sealed class XVertexArrayAdapter : IXVertexArray
		{
			private IXVertexArray impl;

			/// <summary>
			/// Initializes a new instance of the <see cref="XVertexArrayAdapter"/> class.
			/// </summary>
			/// <param name="vertices">List of face vertex positions.</param>
			/// <param name="faces">List of face vertex indices.</param>
			/// <param name="faceIndices">List of face triangle indices.</param>
			/// <exception cref="ArgumentNullException">When the <paramref name="vertices"/>, <paramref name="faceIndices"/> or <paramref name="faces"/> is <c>null</c>.</exception>
			public XVertexArrayAdapter(Vector3[] vertices, int[] faces, int[] faceIndices)
			{
				if (vertices == null) throw new ArgumentNullException("vertices");
				if (faceIndices == null) throw new ArgumentNullException("faceIndices");
				if (faces == null) throw new ArgumentNullException("faces");
				// The wrapper picks an implementation by which arrays are supplied and forwards
				// all reads to it.
				impl = new XVertexArrayAdapter3(vertices, faces, faceIndices);
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="XVertexArrayAdapter"/> class.
			/// </summary>
			/// <param name="vertices">List of face vertex positions.</param>
			/// <param name="faces">List of face vertex indices.</param>
			/// <exception cref="ArgumentNullException">When the <paramref name="vertices"/> or <paramref name="faces"/> is <c>null</c>.</exception>
			public XVertexArrayAdapter(Vector3[] vertices, int[] faces)
			{
				if (vertices == null) throw new ArgumentNullException("vertices");
				if (faces == null) throw new ArgumentNullException("faces");
				impl = new XVertexArrayAdapter2(vertices, faces);
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="XVertexArrayAdapter"/> class.
			/// </summary>
			/// <param name="vertices">List of face vertex positions.</param>
			/// <exception cref="ArgumentNullException">When the <paramref name="vertices"/> is <c>null</c>.</exception>
			public XVertexArrayAdapter(Vector3[] vertices)
			{
				if (vertices == null) throw new ArgumentNullException("vertices");
				impl = new XVertexArrayAdapter1(vertices);
			}
		
			#region IXVertexArray Members
			/// <summary>
			/// Gets the vertex with the given index.
			/// </summary>
			public Vector3 this[int i]
			{
				get { return impl[i]; }
			}

			/// <summary>
			/// Gets the specified coordinate of the vertex with the given index.
			/// </summary>
			public float this[int i, int j]
			{
				get { return impl[i, j]; }
			}

			/// <summary>
			/// Gets the vertex count.
			/// </summary>
			public int Count
			{
				get { return impl.Count; }
			}
			#endregion			
		}

		/// <summary>
		/// Provides an simple implementation of the <see cref="IXFaceArray"/> interface.
		/// </summary>
		public sealed class XFaceArrayAdapter : IXFaceArray
		{
			internal IXVertexArray vertices;
			internal int[] indices;

			/// <summary>
			/// Initializes a new instance of the <see cref="XFaceArrayAdapter"/> class.
			/// </summary>
			/// <param name="vertices">The vertex collection.</param>
			/// <param name="faceIndices">List of face vertex indices.</param>
			public XFaceArrayAdapter(IXVertexArray vertices, int[] faceIndices)
			{
				if (vertices == null) throw new ArgumentNullException("vertices");
				if (faceIndices == null) throw new ArgumentNullException("faceIndices");
				this.vertices = vertices;
				this.indices = faceIndices;
			}

			#region IXFaceArray Members
			/// <summary>
			/// Gets the vertex <paramref name="j"/> of the face <paramref name="i"/>.
			/// </summary>
			public Vector3 this[int i, int j]
			{
				get
				{
					// Only the corner index j is range-checked; face index i is bounded by the
					// indices array.
					if (j < 0 || j >= 3) throw new ArgumentOutOfRangeException("j", j, string.Empty);
					return vertices[indices[i * 3 + j]];
				}
			}

			float IXFaceArray.this[int i, int j, int k]
			{
				get { return XSpaceUtility.GetVector3Coordinate(this[i, j], k); }
			}

			/// <summary>
			/// Gets the face count.
			/// </summary>
			public int Count
			{
				// Trailing indices that do not fill a complete triangle are not counted as a face.
				get { return indices.Length / 3; }
			}
			#endregion	
		}

		public static readonly Vector3 AxisX = new Vector3(1.0f, 0.0f, 0.0f);
		public static readonly Vector3 AxisY = new Vector3(0.0f, 1.0f, 0.0f);
		public static readonly Vector3 AxisZ = new Vector3(0.0f, 0.0f, 1.0f);
		public static readonly Vector3 AxisMinusX = new Vector3(-1.0f, 0.0f, 0.0f);
		public static readonly Vector3 AxisMinusY = new Vector3(0.0f, -1.0f, 0.0f);
		public static readonly Vector3 AxisMinusZ = new Vector3(0.0f, 0.0f, -1.0f);
		public static readonly Vector3 Scale1 = new Vector3(1.0f, 1.0f, 1.0f);
	}
}
