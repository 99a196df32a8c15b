/*
 * Builds the composite icon for a variable glyph. A static, lock-guarded table maps type names to
 * a PrimerInfo, which holds a type-indicator image index and a paste-only flag. The
 * GetFieldImageIndex overloads choose a base image index from scope, const-ness, array-ness and
 * whether a header is drawn. CreateBitmap then stacks the primer image, the base image and, for
 * paste-only types, the primer image again into one bitmap. The static constructor fills the table
 * before any member is used, and AddTypePrimer can add or overwrite entries later.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;

using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;
using MELMEREN.SourceCode;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	public class FieldImageCreator
	{
		private Glyph glyph;

		/// <summary>
		/// Base image indexes for variable icons; the header variant of each one lies HeaderOffset
		/// positions later, for example 129 + 5 = 134 for a global header.
		/// </summary>
		public const int LocalImageIndex = 127;
		public const int LocalArrayImageIndex = 128;
		public const int GlobalImageIndex = 129;
		public const int GlobalArrayImageIndex = 131;

		public const int HeaderOffset = 5;

		public const int LocalConstantsImageIndex = 795;
		public const int ConstantsImageIndex = 130;

		/// <summary>
		/// Returned for null, empty or unregistered type names, so a lookup never fails for lack of
		/// an entry.
		/// </summary>
		public const int UnknownTypePrimer = 190;

		public const int TypeIntPrimer = 192;
		public const int TypeStringPrimer = 193;
		public const int TypeFloatPrimer = 194;
		public const int TypeCharPrimer = 664;
		public const int TypeDoublePrimer = 665;
		/// <summary>
		/// A primer index of -1 means no type indicator is drawn; CreateBitmap skips the primer
		/// layer in that case.
		/// </summary>
		public const int TypeVoidPrimer = -1;
		public const int TypeObjectPrimer = 199;
		public const int TypeBoolPrimer = 191;


		private PrimerInfo primerInfo;

		public PrimerInfo PrimerInfo
		{
			get
			{
				return(primerInfo);
			}
			set
			{
				primerInfo = value;
			}
		}

		public static PrimerInfo GetFieldPrimerIndex(VariableCallGlyph glyph)
		{
			return( GetFieldPrimerIndex((VariableCallCommand)glyph.IconCommand) );
		}
		
		public static PrimerInfo GetFieldPrimerIndex(VariableHeaderGlyph glyph)
		{
			return( GetFieldPrimerIndex((VariableHeaderCommand)glyph.IconCommand, glyph.HintDeclarationArray ) );
		}

		public static PrimerInfo GetFieldPrimerIndex(VariableCallCommand cmd)
		{
			return(GetFieldPrimerIndex(cmd.Type));
		}

		/// <summary>
		/// Key is the type name with any array suffix removed; value is a PrimerInfo. Every read
		/// and write locks SyncRoot, so lookups and registrations from several threads do not
		/// interleave.
		/// </summary>
		private static Hashtable typePrimers = new Hashtable();
		
		/// <summary>
		/// Only types that resolve to TypeIntPrimer, TypeFloatPrimer or TypeStringPrimer return
		/// false; every other primer, including UnknownTypePrimer for an unregistered name, returns
		/// true.
		/// </summary>
		public static bool IsUserType(string type)
		{
			int i = GetFieldPrimerIndex(type).PrimerIndex;

			switch(i)
			{
				case TypeIntPrimer:
					return(false);
				case TypeFloatPrimer:
					return(false);
				case TypeStringPrimer:
					return(false);
				default:
					return(true);
			}
		}

		/// <summary>
		/// Lookup is exact and case-sensitive. "System.Int32[]" is cut to "System.Int32" and gives
		/// TypeIntPrimer; "Foo" with no entry gives a new PrimerInfo(UnknownTypePrimer, false).
		/// </summary>
		public static PrimerInfo GetFieldPrimerIndex(string type)
		{
			lock(typePrimers.SyncRoot)
			{
				if(type == null || type.Length == 0)
				{
					return(new PrimerInfo(UnknownTypePrimer, false));
				}

				// Kolla eventuellt array.
				int index = type.IndexOf('[');
				
				// Om arraybeteckning finns, plocka helt sonika bara bort den då primerindexet ändå är detsamma för olika arraytyper.
				if(index != -1)
				{
					// Cuts from the first '[', so "int[,]" and "int[][]" both become "int".
					type = type.Substring(0, index);		
				}

				// Kolla alltid i den globala prototypen.
				object val = typePrimers[type];

				if(val == null)
				{
					return(new PrimerInfo(UnknownTypePrimer, false));
				}

				return((PrimerInfo)val);
			}
		}
		
		/// <summary>
		/// The "[]" appended for arrays is stripped again by the string overload, so the array flag
		/// never changes the primer returned here.
		/// </summary>
		public static PrimerInfo GetFieldPrimerIndex(VariableHeaderCommand cmd, bool array)
		{
			return(GetFieldPrimerIndex(cmd.Type.Value + (array ? "[]" : string.Empty)));
		}
		
		public static int GetFieldImageIndex(VariableCallGlyph glyph)
		{
			return( GetFieldImageIndex((VariableCallCommand)glyph.IconCommand) );
		}
		
		public static int GetFieldImageIndex(VariableHeaderGlyph glyph)
		{
			return( GetFieldImageIndex((VariableHeaderCommand)glyph.IconCommand, glyph.HintDeclarationArray) );
		}
		
		/// <summary>
		/// Header indexes are the base indexes plus 5. Const is tested before the array flag, so a
		/// const array gets the constant image. Class scope shares the local images, and any other
		/// scope throws NotImplementedException.
		/// </summary>
		public static int GetFieldImageIndex(VariableHeaderCommand cmd, bool array)
		{
			// Global eller lokal.
			switch(cmd.VariableScope)
			{
				case VariableScope.Global:		// Globala
					if(cmd.Modifier.Value == FieldModifier.Const)
					{
						return(ConstantsImageIndex + 5);
					}
					else if(array)
					{
						return(GlobalArrayImageIndex + 5);
					}
					else
					{
						return(GlobalImageIndex + 5);
					}
				case VariableScope.Local:
				case VariableScope.Class:
					if(cmd.Modifier.Value == FieldModifier.Const)
					{
						return(LocalConstantsImageIndex + 5);
					}
					else if(array)
					{
						return(LocalArrayImageIndex + 5);
					}
					else
					{
						return(LocalImageIndex + 5);
					}
				default:
					throw new NotImplementedException();
			}

		}
		
		/// <summary>
		/// Any modifier other than Var counts as a constant. A constant prototype's own ImageIndex
		/// wins over the generic local or global constant image. Unlike the header overload, these
		/// are the base indexes without the offset.
		/// </summary>
		public static int GetFieldImageIndex(VariableCallCommand cmd)
		{
			// Global eller lokal.

			if(cmd.Modifier != FieldModifier.Var)
			{
				if(cmd.ConstantPrototype.Value != null)
				{
					return(cmd.ConstantPrototype.Value.ImageIndex);
				}
				else if(cmd.IsLocalVariable.Value)
				{
					return(LocalConstantsImageIndex);
				}
				else
				{
					return(ConstantsImageIndex);
				}
			}
			else if(cmd.IsLocalVariable.Value)
			{
				if(cmd.IsArray)
				{
					return(LocalArrayImageIndex);
				}
				else
				{
					return(LocalImageIndex);
				}
			}
			else
			{
				if(cmd.IsArray)
				{
					return(GlobalArrayImageIndex);
				}
				else
				{
					return(GlobalImageIndex);
				}
			}
		}

		/// <summary>
		/// The glyph must be non-null here; CreateBitmap and GetImageHashCode read this through the
		/// Glyph property.
		/// </summary>
		private int ImageIndex { get { return(this.Glyph.ImageIndex); } }

		public Glyph Glyph { get { return(glyph); } }
		
		/// <summary>
		/// Registers the full name and each shorter name left after dropping leading dot-separated
		/// parts. "System.IO.FileStream" fills "System.IO.FileStream", "IO.FileStream" and
		/// "FileStream". A name already present is overwritten, so the last registration of a short
		/// name such as "Color" wins.
		/// </summary>
		public static void AddTypePrimer(string typename, int primer, bool pasteOnly)
		{

			lock(typePrimers.SyncRoot)
			{
				int pos = 0;

				// Registrera hela typnamnet och varje kortare namn utan de inledande namnrymdsdelarna.
				do
				{
					// The search restarts at 0 on the already shortened name, so each pass removes
					// exactly one leading part, and the loop ends after storing the part with no
					// dot.
					pos = typename.IndexOf('.', 0);
                      				
					typePrimers[typename] = new PrimerInfo(primer, pasteOnly);

					if(pos != -1)
					{
						typename = typename.Substring(pos + 1);
					}
				}
				while(pos != -1);
			}


		}
		
		public static void AddTypePrimer(string typename, int primer)
		{
			AddTypePrimer(typename, primer, false);
		}

		public static void AddTypePrimer(string[] typenames, int primer)
		{
			AddTypePrimer(typenames, primer, false);
		}

		/// <summary>
		/// Unlike the single-name overload, each given name is stored verbatim, with no shortened
		/// forms.
		/// </summary>
		public static void AddTypePrimer(string[] typenames, int primer, bool pasteOnly)
		{
			lock(typePrimers.SyncRoot)
			{
				foreach(string s in typenames)
				{
					typePrimers[s] = new PrimerInfo(primer, pasteOnly);
				}
			}

		}

		/// <summary>
		/// Runs once before the first static member access, so GetFieldPrimerIndex always sees the
		/// built-in table.
		/// </summary>
		static FieldImageCreator()
		{
			InitializePrimers();

		}

		private static void InitializePrimers()
		{
			
			// The literal -1 equals TypeVoidPrimer, so void types get no type indicator.
			FieldImageCreator.AddTypePrimer(new string[]{"System.Void", "void"}, -1, false);

			FieldImageCreator.AddTypePrimer(new string[]{"System.Object", "object"}, TypeObjectPrimer, false);

			FieldImageCreator.AddTypePrimer(new string[]{"System.Boolean", "bool"}, TypeBoolPrimer, false);

			FieldImageCreator.AddTypePrimer(new string[]{"System.Single", "float"}, TypeFloatPrimer, false);

			FieldImageCreator.AddTypePrimer(new string[]{"System.Double", "double"}, TypeDoublePrimer, false);

			FieldImageCreator.AddTypePrimer(new string[]{"System.Int32", "int"}, TypeIntPrimer, false);

			FieldImageCreator.AddTypePrimer(new string[]{"System.Int64"}, TypeIntPrimer, false);

			FieldImageCreator.AddTypePrimer(new string[]{"System.Int16"}, TypeIntPrimer, false);

			FieldImageCreator.AddTypePrimer(new string[]{"System.UInt16"}, TypeIntPrimer, false);

			FieldImageCreator.AddTypePrimer(new string[]{"System.UInt32"}, TypeIntPrimer, false);

			FieldImageCreator.AddTypePrimer(new string[]{"System.UInt64"}, TypeIntPrimer, false);

			FieldImageCreator.AddTypePrimer(new string[]{"System.String", "string"}, TypeStringPrimer, false);

			FieldImageCreator.AddTypePrimer(new string[]{"System.Char", "char"}, TypeCharPrimer, false);

			FieldImageCreator.AddTypePrimer(new string[]{"MELMEREN.Baltie2D.BaltieColor"}, TypeIntPrimer, false);

			// Paste-only registrations from here on draw the object primer under the base image
			// and their own primer on top; see CreateBitmap.
			FieldImageCreator.AddTypePrimer("System.Windows.Forms.Keys", 200, true);

			FieldImageCreator.AddTypePrimer("System.DateTime", 210, true);

			FieldImageCreator.AddTypePrimer("System.Random", 201, true);

			FieldImageCreator.AddTypePrimer("MELMEREN.Baltie.Baltie", 214, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.Baltie2D.Baltie2D", 214, true);

			FieldImageCreator.AddTypePrimer("System.IO.FileStream", 224, true);

			FieldImageCreator.AddTypePrimer("System.IO.StreamWriter", 224, true);
			
			FieldImageCreator.AddTypePrimer("System.IO.StreamReader", 224, true);

			FieldImageCreator.AddTypePrimer("System.Drawing.FontStyle", TypeBoolPrimer, false);

			FieldImageCreator.AddTypePrimer("System.Drawing.Color", 230, true);

			FieldImageCreator.AddTypePrimer("System.Drawing.Image", 212, true);
			
			FieldImageCreator.AddTypePrimer("System.Drawing.Bitmap", 212, true);
			
			FieldImageCreator.AddTypePrimer("System.Drawing.Font", 219, true);

			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XSprite", 222, true);

			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XMeshSprite", 222, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XMaterialSprite", 222, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XSprite", 222, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XTextMeshSprite", 222, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XSprite2D", 222, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XBillboardSprite", 222, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XCamera", 387, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XText2D", 205, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XMaterialMesh", 212, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XBoxMesh", 212, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XCircularMesh", 212, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XTeapotMesh", 212, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XTorusMesh", 212, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XTextMesh", 212, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XSphereMesh", 212, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XCylinderMesh", 212, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XPolygonMesh", 212, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XMaterialMesh", 212, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XTerrain", 212, true);
			
			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XMaterial", 219, true);
			
			FieldImageCreator.AddTypePrimer("System.Drawing.Color", 230, true);
			
			FieldImageCreator.AddTypePrimer("System.Drawing.Point", 989, true);

			FieldImageCreator.AddTypePrimer("System.Drawing.Rectangle", 992, true);

			FieldImageCreator.AddTypePrimer("System.Drawing.Size", 215, true);

			FieldImageCreator.AddTypePrimer("System.Drawing.PointF", 989, true);

			FieldImageCreator.AddTypePrimer("System.Drawing.RectangleF", 992, true);

			FieldImageCreator.AddTypePrimer("System.Drawing.SizeF", 215, true);

			FieldImageCreator.AddTypePrimer("Microsoft.DirectX.AudioVideoPlayback.Audio", 229, true);

			FieldImageCreator.AddTypePrimer("Microsoft.DirectX.AudioVideoPlayback.Video", 229, true);

			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XAudioController", 229, true);

			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XVideoController", 229, true);

			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XAudioTable", 229, true);

			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XVideoTable", 229, true);

			FieldImageCreator.AddTypePrimer("Microsoft.DirectX.Vector2", 220, true);

			FieldImageCreator.AddTypePrimer("Microsoft.DirectX.Vector3", 220, true);

			FieldImageCreator.AddTypePrimer("Microsoft.DirectX.Vector4", 220, true);

			FieldImageCreator.AddTypePrimer("MELMEREN.Baltie2D.Baltie2DTile", 1023, true);

			FieldImageCreator.AddTypePrimer("MELMEREN.XSpace.XSimpleSpriteAnimator", 1024, true);


			
		}
		
		/// <summary>
		/// The glyph supplies the base image index through ImageIndex; the primer is assigned
		/// separately through PrimerInfo.
		/// </summary>
		public FieldImageCreator(Glyph glyph)
		{
			this.glyph = glyph;
		}
		
		/// <summary>
		/// A string key built from both indexes, for example "Primer=192,ImageIndex=127", so equal
		/// combinations give equal keys.
		/// </summary>
		public object GetImageHashCode()
		{
			return("Primer=" + primerInfo.PrimerIndex.ToString(CultureInfo.InvariantCulture) + ",ImageIndex=" + ImageIndex.ToString(CultureInfo.InvariantCulture));
		}


		/// <summary>
		/// Layers, in order: a transparent clear, the primer image shifted by PrimerOffset, the
		/// base image with one exact color keyed out and Lime optionally remapped, and for
		/// paste-only types the registered primer drawn unscaled at the origin. The result is then
		/// passed through ImageUtility to make TransparentColor transparent.
		/// </summary>
		public static Bitmap CreateBitmap(PrimerInfo primerInfo, int index)
		{
			
			int primerIndex = primerInfo.PrimerIndex;

			// Hämta den bas som ska användas.
			Bitmap basebmp = GraphicsTheme.ImageList.Images[index];

			Bitmap bmp = new Bitmap(basebmp.Width, basebmp.Height);
			
			if(basebmp != null)
			{	
				// Bitmapen för primern (typindikatorn).
				Bitmap primerbmp = null;
				
				// For paste-only types the underlying layer uses the object primer, and the
				// registered primer is drawn on top later. FileStream (224, paste-only) gets 199
				// underneath and 224 above the base image.
				if(primerInfo.PasteOnly)
				{
					primerIndex = FieldImageCreator.TypeObjectPrimer;
				}

				// A PrimerBitmap on the PrimerInfo takes precedence over any index. The -1 test
				// reads the original PrimerIndex, not the swapped local value.
				if(primerInfo.PrimerBitmap != null)
				{
					primerbmp = primerInfo.PrimerBitmap;
				}
				else if(primerInfo.PrimerIndex == -1)
				{
					primerbmp = null;
				}
				else
				{
					primerbmp = GraphicsTheme.ImageList.Images[primerIndex];
				}
				
				using(Graphics g = Graphics.FromImage(bmp))
				{
					// Rensa.
					g.Clear(Color.Transparent);
					
					// Slutområde.
					Rectangle rc = new Rectangle(0, 0, basebmp.Width, basebmp.Height);
					
					// Offsetområde
					Rectangle rc2 = new Rectangle(primerInfo.PrimerOffset.X, primerInfo.PrimerOffset.Y, basebmp.Width, basebmp.Height);

					if(primerbmp != null)
					{
						// The source rectangle is the base image's size, so a primer image larger
						// than the base is cropped to it.
						g.DrawImage(primerbmp, rc2, 0, 0, basebmp.Width, basebmp.Height, GraphicsUnit.Pixel);
					}

					// Måla ut basbilden.
					using(ImageAttributes attr = new ImageAttributes())
					{
						
						// Pixels of exactly this color in the base image are keyed out and let the
						// primer underneath show through.
						Color transparent = Color.FromArgb(255, 170, 0);

						attr.SetColorKey(transparent, transparent);

						// When the PrimerInfo asks for a transparent color other than Lime, Lime
						// pixels are repainted in that color, so the final MakeTransparent call
						// removes them.
						if(primerInfo.TransparentColor != Color.Lime)
						{
							ColorMap newColor = new ColorMap();
							newColor.OldColor = Color.Lime;
							newColor.NewColor = primerInfo.TransparentColor;
							attr.SetRemapTable(new ColorMap[]{newColor});
						}
						
						g.DrawImage(basebmp, rc, 0, 0, basebmp.Width, basebmp.Height, GraphicsUnit.Pixel, attr);
					}

					// Måla ut ev. pasteindikator.
					if(primerInfo.PasteOnly			// Dessa villkor garanterar att vi inte dubblerar
						&& primerInfo.PrimerIndex != -1)	// bilden då det var denna som renderades ovan.
					{
						// Requiring PrimerIndex != -1 keeps a paste-only entry without an image
						// from indexing the image list with -1.
						g.DrawImageUnscaled(GraphicsTheme.ImageList.Images[primerInfo.PrimerIndex], 0, 0);
					}

					
				}

				// Replaces bmp with the returned bitmap; that returned bitmap is what the caller
				// receives.
				bmp = ImageUtility.Bitmap32bppPArgbMakeTransparent(bmp, primerInfo.TransparentColor);

			}

			return(bmp);
		}
		
		public Bitmap CreateBitmap()
		{
			return CreateBitmap(primerInfo, ImageIndex);
		}
	}
}
