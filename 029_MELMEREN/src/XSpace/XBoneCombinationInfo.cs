using System;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// What a skinned mesh's bone combination needs to be drawn: the highest bone influence its
	/// vertices use and whether the device can blend that many matrices or the vertices must be
	/// blended in software.
	/// </summary>
	public class XBoneCombinationInfo
	{
		private readonly int influenceMax;
		private readonly bool softwareBlending;

		/// <summary>
		/// Describes a combination whose vertices use bone influences 0 to
		/// <paramref name="influenceMax"/>, on a device that blends at most
		/// <paramref name="maxVertexBlendMatrices"/> matrices.
		/// </summary>
		public XBoneCombinationInfo(int influenceMax, int maxVertexBlendMatrices)
		{
			if (influenceMax < 0) throw new ArgumentOutOfRangeException("influenceMax");
			this.influenceMax = influenceMax;
			this.softwareBlending = influenceMax + 1 > maxVertexBlendMatrices;
		}

		/// <summary>
		/// Index of the last bone influence used; the combination blends InfluenceMax + 1 matrices.
		/// </summary>
		public int InfluenceMax
		{
			get { return influenceMax; }
		}

		/// <summary>
		/// True when the device cannot blend the combination's matrices and the vertices are
		/// processed in software.
		/// </summary>
		public bool SoftwareBlending
		{
			get { return softwareBlending; }
		}
	}
}
