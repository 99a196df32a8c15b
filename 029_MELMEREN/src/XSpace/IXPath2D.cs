/*
 * Two-dimensional counterpart of IXPath using Vector2: points and tangents by t, a length, the
 * same flags, and end tangents that can be set or reset.
 */
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	public interface IXPath2D
	{
		Vector2 GetPoint(double t);
		Vector2 GetTangent(double t);
		float Length {get;}

		bool IsClosed {get;}
		bool IsFlexible {get;}

		void SetStartTangent(Vector2 value);
		void SetEndTangent(Vector2 value);
		
		void ResetStartTangent();
		void ResetEndTangent();
	}
}
