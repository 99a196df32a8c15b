using System;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A named placement of a model: the scale, rotation and position it gets when it is put into
	/// the space, each in its own unit, and the point of its bounding box that is aligned with the
	/// target. A value type: a config read from <see cref="XModelConfigs"/> is a copy.
	/// </summary>
	[Serializable]
	public struct XModelConfig
	{
		/// <summary>
		/// Unit of a position or a scale.
		/// </summary>
		public enum VectorUnit
		{
			/// <summary>Multiples of the model's own bounding size.</summary>
			ModelRelative,
			/// <summary>Multiples of the size of one cube of the space.</summary>
			Relative1,
			/// <summary>Meters.</summary>
			Meter,
			/// <summary>Centimeters.</summary>
			Centimeter
		}

		/// <summary>
		/// Unit of the rotation angles.
		/// </summary>
		public enum AngleUnit
		{
			/// <summary>Radians.</summary>
			Radian,
			/// <summary>Degrees.</summary>
			Degree
		}

		/// <summary>
		/// The config that changes nothing: no name, the model's own size, no rotation, no offset,
		/// aligned at the center.
		/// </summary>
		public static readonly XModelConfig Empty = new XModelConfig(null,
			VectorUnit.ModelRelative, new Vector3(1f, 1f, 1f),
			AngleUnit.Radian, Vector3.Empty,
			VectorUnit.Meter, Vector3.Empty,
			XRelativePoint.Center);

		private string name;
		private VectorUnit scaleUnit;
		private Vector3 scale;
		private AngleUnit rotationUnit;
		internal Vector3 rotation;
		private VectorUnit positionUnit;
		internal Vector3 position;
		private XRelativePoint alignPoint;

		private XModelConfig(string name, VectorUnit scaleUnit, Vector3 scale, AngleUnit rotationUnit, Vector3 rotation,
			VectorUnit positionUnit, Vector3 position, XRelativePoint alignPoint)
		{
			this.name = name;
			this.scaleUnit = scaleUnit;
			this.scale = scale;
			this.rotationUnit = rotationUnit;
			this.rotation = rotation;
			this.positionUnit = positionUnit;
			this.position = position;
			this.alignPoint = alignPoint;
		}

		/// <summary>
		/// Name of the config within the model's <see cref="XModelConfigs"/>; null when none was found.
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Unit of <see cref="Scale"/>.
		/// </summary>
		public VectorUnit ScaleUnit
		{
			get { return scaleUnit; }
			set { scaleUnit = value; }
		}

		/// <summary>
		/// Scale along X, Y and Z in <see cref="ScaleUnit"/>.
		/// </summary>
		public Vector3 Scale
		{
			get { return scale; }
			set { scale = value; }
		}

		/// <summary>
		/// Unit of <see cref="Rotation"/>.
		/// </summary>
		public AngleUnit RotationUnit
		{
			get { return rotationUnit; }
			set { rotationUnit = value; }
		}

		/// <summary>
		/// Rotation about X, Y and Z in <see cref="RotationUnit"/>.
		/// </summary>
		public Vector3 Rotation
		{
			get { return rotation; }
			set { rotation = value; }
		}

		/// <summary>
		/// Unit of <see cref="Position"/>.
		/// </summary>
		public VectorUnit PositionUnit
		{
			get { return positionUnit; }
			set { positionUnit = value; }
		}

		/// <summary>
		/// Offset from the aligned point in <see cref="PositionUnit"/>.
		/// </summary>
		public Vector3 Position
		{
			get { return position; }
			set { position = value; }
		}

		/// <summary>
		/// Point of the model's bounding box that is put on the target's point of the same name.
		/// </summary>
		public XRelativePoint AlignPoint
		{
			get { return alignPoint; }
			set { alignPoint = value; }
		}

		/// <summary>
		/// Converts the rotation to radians and centimeters to meters; relative units stay.
		/// For example 90 degrees becomes about 1.5708 radians and 250 cm becomes 2.5 m.
		/// </summary>
		public void ConvertToDefaultUnits()
		{
			if (rotationUnit == AngleUnit.Degree) {
				rotation *= (float)(Math.PI / 180.0);
				rotationUnit = AngleUnit.Radian;
			}
			if (scaleUnit == VectorUnit.Centimeter) {
				scale *= 0.01f;
				scaleUnit = VectorUnit.Meter;
			}
			if (positionUnit == VectorUnit.Centimeter) {
				position *= 0.01f;
				positionUnit = VectorUnit.Meter;
			}
		}
	}
}
