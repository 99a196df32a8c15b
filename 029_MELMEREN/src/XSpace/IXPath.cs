/*
 * Contract for a 3D path sampled by a double parameter t for points and tangents, with a length,
 * closed and flexible flags, and end tangents that can be set or reset.
 */
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	public interface IXPath
	{
		Vector3 GetPoint(double t);
		Vector3 GetTangent(double t);
		float Length {get;}

		bool IsClosed {get;}
		bool IsFlexible {get;}

		void SetStartTangent(Vector3 value);
		void SetEndTangent(Vector3 value);
		
		void ResetStartTangent();
		void ResetEndTangent();
	}
}
