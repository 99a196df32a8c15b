using System.ComponentModel;

namespace MELMEREN.Baltie
{
	/// <summary>
	/// Material indices of a <see cref="Baltie3D"/> model.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public enum BaltieSpriteMaterialIndex:int
	{
		/// <summary>Minimal value; valid.</summary>
		Min = Coat,

		/// <summary>Coat material index.</summary>
		Coat = 0,
		/// <summary>Cap material index.</summary>
		Cap = 1,
		/// <summary>Cap star material index.</summary>
		CapStar = 2,
		/// <summary>Skin material index.</summary>
		Skin = 3,
		/// <summary>Eyeball material index.</summary>
		Eyeball = 4,
		/// <summary>Iris material index.</summary>
		Iris = 5,
		/// <summary>Eyebrow material index.</summary>
		Eyebrow = 6,
		
		/// <summary>Maximal value; valid.</summary>
		Max = Eyebrow,
	}
}
