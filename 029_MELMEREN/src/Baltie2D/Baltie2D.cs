using System;
using System.Drawing;
using System.Speech.Synthesis;
using System.Threading;
using MELMEREN.XSpace;
using MELMEREN.DirectX.DirectMusic;

namespace MELMEREN.Baltie2D
{
	/// <summary>
	/// The 2D Baltie: a figure standing on a field of a <see cref="Baltie2DArea"/>, facing one of
	/// the four directions. It steps forward onto passable fields, turns by quarters and conjures
	/// tiles onto fields. Each action takes a time that shrinks as <see cref="Speed"/> grows.
	/// </summary>
	public class Baltie2D : XSprite2D
	{
		#region Constants
		/// <summary>The coat colour of the picture, the colour a Baltie has by default.</summary>
		public static readonly Color BaltieBitmapCoatColor = Color.FromArgb(0x80, 0x00, 0x80);

		/// <summary>Speed of a new Baltie.</summary>
		public const double DefaultSpeed = 5.0;
		/// <summary>Above this speed a Baltie acts at once, without waiting.</summary>
		public const double MaxSpeed = 9.0;
		/// <summary>Time of a step at speed 0, in milliseconds; each speed unit halves it
		/// twice over three units (speed 9 takes 1/8 of it).</summary>
		private const double SlowestStepMs = 800.0;
		#endregion

		#region Fields and ctor
		private Baltie2DArea area;
		private int fieldX, fieldY;
		private Baltie2DDirection direction = Baltie2DDirection.East;
		private double speed = DefaultSpeed;
		private bool usingCloudlet = true;
		private SpeechSynthesizer speaker;
		private Baltie2DSounds sounds;
		private static Baltie2DSounds defaultSounds;

		/// <summary>
		/// Makes a hidden Baltie with the given coat colour, on field (0, 0) facing east.
		/// </summary>
		public Baltie2D(Color coatColor)
			: base(CreateBitmap(coatColor), 4, 1)
		{
			base.Color = coatColor;
			Visible = false;
			Frame = (int)direction;
		}

		/// <summary>Makes a hidden Baltie with the default coat colour.</summary>
		public Baltie2D()
			: this(BaltieBitmapCoatColor)
		{
		}

		/// <summary>
		/// The picture: one frame per direction (north, east, south, west), a body in the coat
		/// colour with a white eye towards the direction faced.
		/// </summary>
		private static Bitmap CreateBitmap(Color coatColor)
		{
			int w = Baltie2DImageTiles.DefaultTileWidth, h = Baltie2DImageTiles.DefaultTileHeight;
			Bitmap bmp = new Bitmap(4 * w, h);
			using (Graphics g = Graphics.FromImage(bmp))
			using (Brush coat = new SolidBrush(coatColor))
			{
				g.Clear(Color.Transparent);
				for (int d = 0; d < 4; d++)
				{
					int x = d * w;
					g.FillEllipse(coat, x + 6, 3, w - 12, h - 6);
					int ex = x + w / 2 + (d == 1 ? w / 4 : d == 3 ? -w / 4 : 0) - 3;
					int ey = h / 2 + (d == 0 ? -h / 4 : d == 2 ? h / 4 : 0) - 3;
					g.FillEllipse(Brushes.White, ex, ey, 6, 6);
				}
			}
			return bmp;
		}
		#endregion

		#region State
		/// <summary>The area the Baltie stands in; set when it is added to an area.</summary>
		public Baltie2DArea Area
		{
			get { return area; }
			internal set { area = value; }
		}

		/// <summary>Column of the field the Baltie stands on.</summary>
		public int FieldX
		{
			get { return fieldX; }
		}

		/// <summary>Row of the field the Baltie stands on (0 is the top row).</summary>
		public int FieldY
		{
			get { return fieldY; }
		}

		/// <summary>The direction the Baltie faces.</summary>
		public Baltie2DDirection Direction
		{
			get { return direction; }
			set
			{
				lock (SyncRoot)
				{
					direction = (Baltie2DDirection)(((int)value % 4 + 4) % 4);
					Frame = (int)direction;
				}
			}
		}

		/// <summary>
		/// How fast the Baltie acts, 0 (slowest) to <see cref="MaxSpeed"/>; faster values act
		/// at once.
		/// </summary>
		public double Speed
		{
			get { return speed; }
			set
			{
				if (value < 0 || double.IsNaN(value))
					throw new ArgumentOutOfRangeException("value", value, string.Empty);
				speed = value;
			}
		}

		/// <summary>Whether a conjuring shows the cloudlet (its sound); true for a new Baltie.</summary>
		public bool UsingCloudlet
		{
			get { return usingCloudlet; }
			set { usingCloudlet = value; }
		}

		/// <summary>The colour of the coat.</summary>
		public override Color Color
		{
			get { return base.Color; }
			set
			{
				lock (SyncRoot)
				{
					base.Color = value;
					SetTextureTiles(XSpace.XSpace.CreateTextureTiles(CreateBitmap(value), 4, 1));
					Frame = (int)direction;
				}
			}
		}
		#endregion

		#region Sounds
		/// <summary>
		/// The sounds the Baltie plays; a copy of the runtime's own sounds until changed.
		/// </summary>
		public Baltie2DSounds Sounds
		{
			get
			{
				lock (SyncRoot)
				{
					if (sounds == null)
						sounds = (Baltie2DSounds)GetDefaultSounds().Clone();
					return sounds;
				}
			}
		}

		/// <summary>
		/// The runtime's own sounds, loaded once from the library's resources; empty while the
		/// audio engine is not initialized.
		/// </summary>
		private static Baltie2DSounds GetDefaultSounds()
		{
			lock (typeof(Baltie2D))
			{
				if (defaultSounds != null)
					return defaultSounds;
				Baltie2DSounds loaded = new Baltie2DSounds();
				if (!Audio.IsInitialized)
					return loaded;
				// Min and Max only name the range; the sound files bear the other names.
				foreach (string name in Enum.GetNames(typeof(Baltie2DSound)))
					if (name != "Min" && name != "Max")
						loaded[(Baltie2DSound)Enum.Parse(typeof(Baltie2DSound), name)] =
							new MusicSegment(typeof(Baltie2D), "RENSANIA.Audio." + name + ".wav");
				return defaultSounds = loaded;
			}
		}

		/// <summary>Plays one of the Baltie's sounds, when audio is on and the Baltie is not too fast.</summary>
		private void PlaySound(Baltie2DSound sound)
		{
			if (speed > MaxSpeed || !Audio.IsInitialized)
				return;
			MusicSegment segment = Sounds[sound];
			if (segment != null)
				segment.Play();
		}
		#endregion

		#region Moves
		/// <summary>
		/// Puts the Baltie on field (x, y) at once; fields outside the area are refused.
		/// </summary>
		public void SetPosition(int x, int y)
		{
			lock (SyncRoot)
			{
				if (area != null && !area.IsInside(x, y))
					throw new ArgumentOutOfRangeException(area.IsInside(x, 0) ? "y" : "x");
				fieldX = x;
				fieldY = y;
				if (area != null)
					base.Position = new Point(x * area.FieldWidth, (area.FieldCountY - 1 - y) * area.FieldHeight);
			}
		}

		/// <summary>
		/// The field in front of the Baltie: one step in the direction it faces (north is up, so
		/// it lowers the row).
		/// </summary>
		private Point GetFrontField()
		{
			switch (direction)
			{
				case Baltie2DDirection.North: return new Point(fieldX, fieldY - 1);
				case Baltie2DDirection.South: return new Point(fieldX, fieldY + 1);
				case Baltie2DDirection.West: return new Point(fieldX - 1, fieldY);
				default: return new Point(fieldX + 1, fieldY);
			}
		}

		/// <summary>
		/// Steps forward onto the next field. At the edge of the area or before an impassable
		/// tile the Baltie stays where it is.
		/// </summary>
		/// <returns>Whether the Baltie moved.</returns>
		public bool Go()
		{
			bool moved;
			lock (SyncRoot)
			{
				Point front = GetFrontField();
				moved = area != null && area.IsPassable(front.X, front.Y);
				if (moved)
					SetPosition(front.X, front.Y);
			}
			PlaySound(moved ? Baltie2DSound.Step : Baltie2DSound.ErrorMessage);
			Pause();
			return moved;
		}

		/// <summary>Turns a quarter to the left (east to north).</summary>
		public void TurnLeft()
		{
			Direction = (Baltie2DDirection)((int)direction + 3);
			PlaySound(Baltie2DSound.TurnLeft);
			Pause();
		}

		/// <summary>Turns a quarter to the right (east to south).</summary>
		public void TurnRight()
		{
			Direction = (Baltie2DDirection)((int)direction + 1);
			PlaySound(Baltie2DSound.TurnRight);
			Pause();
		}

		/// <summary>Shows the Baltie.</summary>
		public void Show()
		{
			Visible = true;
			PlaySound(Baltie2DSound.Show);
			Pause();
		}

		/// <summary>Hides the Baltie.</summary>
		public void Hide()
		{
			Visible = false;
			PlaySound(Baltie2DSound.Hide);
			Pause();
		}

		/// <summary>
		/// Conjures the tile of number <paramref name="tile"/> onto field (x, y) of the area.
		/// </summary>
		public void Conjure(int tile, int x, int y)
		{
			if (area == null)
				throw new InvalidOperationException();
			area.SetTile(x, y, area.TilesBank[tile]);
			PlaySound(usingCloudlet ? Baltie2DSound.Conjure : Baltie2DSound.ConjureWithoutCloudlet);
			Pause();
		}

		/// <summary>
		/// Conjures the tile of number <paramref name="tile"/> onto the field in front of the Baltie
		/// (the Conjure icon with its tile).
		/// </summary>
		public void Conjure(int tile)
		{
			Point front = GetFrontField();
			Conjure(tile, front.X, front.Y);
		}

		/// <summary>
		/// Empties the field in front of the Baltie (a field holds one tile, the last conjured
		/// there).
		/// </summary>
		public void Unconjure()
		{
			Point front = GetFrontField();
			if (area == null)
				throw new InvalidOperationException();
			area.SetTile(front.X, front.Y, Baltie2DTile.None);
			Pause();
		}

		/// <summary>Says the text through the speech synthesizer.</summary>
		public void Say(object text)
		{
			if (text == null)
				return;
			if (speaker == null)
				speaker = new SpeechSynthesizer();
			speaker.Speak(text.ToString());
		}

		/// <summary>
		/// Waits the time of one action at the current speed: 800 ms at speed 0, halved every
		/// three units (100 ms at speed 9); above <see cref="MaxSpeed"/> nothing is waited.
		/// </summary>
		private void Pause()
		{
			if (speed > MaxSpeed)
				return;
			Thread.Sleep((int)(SlowestStepMs / Math.Pow(2.0, speed / 3.0)));
		}
		#endregion
	}
}
