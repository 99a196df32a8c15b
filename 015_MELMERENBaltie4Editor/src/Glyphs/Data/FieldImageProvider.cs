/*
 * Caches composite field icons. Each DemandImage overload reduces its arguments to a PrimerInfo
 * and a base image index. The final overload builds the bitmap once per key through
 * FieldImageCreator.CreateBitmap and afterwards returns the stored instance.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.Windows.Forms;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	public class FieldImageProvider
	{
	
		/// <summary>
		/// Entries are never removed, and every caller asking for the same key receives the same
		/// Image object.
		/// </summary>
		private static Hashtable hashtable = new Hashtable();

        public static Image DemandImage(string typename, bool isLocal, bool isConst)
		{
			return(DemandImage(typename, isLocal, isConst, false));
		}

		public static Image DemandImage(string typename, bool isLocal, bool isConst, bool isHeader)
		{
			PrimerInfo primerInfo = FieldImageCreator.GetFieldPrimerIndex(typename);
			
			int imageIndex;
			
			// Konstant?
			if(isConst)
			{
				if(isLocal)
				{
					// These literals equal FieldImageCreator.LocalConstantsImageIndex and
					// ConstantsImageIndex. Const is checked before array, so a const array gets
					// the constant image.
					imageIndex	= 795;
				}
				else
				{
					imageIndex	= 130;
				}

				// Header? Lägg till offset.
				if(isHeader)
				{
					imageIndex = imageIndex + 5;
				}

				return(DemandImage(primerInfo, imageIndex));
			}

			// Starts from the local non-array image, so a local scalar keeps 127, and the header
			// offset later turns it into 132.
			imageIndex	= 127;
				
			// Array?
			bool isArray	= typename.EndsWith("]");
				
			if(isLocal)
			{
				if(isArray)
				{
					imageIndex = 128;
				}
			}
			else
			{
				if(isArray)
				{
					imageIndex = 131;
				}
				else
				{
					imageIndex = 129;
				}
			}
				
			// Header? Lägg till offset.
			if(isHeader)
			{
				imageIndex = imageIndex + 5;
			}

			return(DemandImage(primerInfo, imageIndex));
		}

		public static Image DemandImage(string typename, int imageIndex)
		{
			return(FieldImageProvider.DemandImage(FieldImageCreator.GetFieldPrimerIndex(typename), imageIndex));
		}

		public static Image DemandImage(PrimerInfo primerInfo, int imageIndex)
		{
			lock(hashtable.SyncRoot)
			{
				// The key combines the primer's hash code with the image index, for example 192's
				// hash code and ":127". All PrimerInfo values with equal PrimerHashCode therefore
				// share one cached bitmap.
				string hashCode	= primerInfo.PrimerHashCode.ToString(CultureInfo.InvariantCulture) + ":" + imageIndex.ToString(CultureInfo.InvariantCulture);

				if(hashtable[hashCode] != null)
				{
					return(hashtable[hashCode] as Image);
				}
			
				Bitmap b = FieldImageCreator.CreateBitmap(primerInfo, imageIndex);
		
				hashtable[hashCode] = b;
				
				return(b);
			}
		}

		public static Image DemandImage(VariableCallCommand variable)
		{
			return(DemandImage(FieldImageCreator.GetFieldPrimerIndex(variable), FieldImageCreator.GetFieldImageIndex(variable)));
		}

	}
}
