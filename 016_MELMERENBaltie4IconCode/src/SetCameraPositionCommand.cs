using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;

using MELMEREN.Localization;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.CodeCompletion;
using MELMEREN.CSharpParser;


namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Implementace platného ikonového kódu.
	/// <seealso cref="IconCommand"/>
	/// </summary>	
	[Serializable]
	[XMLAttribute("duration", "Duration", Default = 1)]
	[XMLAttribute("y", "Y", Default = 0)]
	[XMLAttribute("z", "Z", Default = 0)]
	[XMLAttribute("yawAngle", "YawAngle", Default = 0)]
	[XMLAttribute("flags", "Flags", Default = 127)]
	[XMLAttribute("autorotation", "Autorotation", Default = 0)]
	[XMLAttribute("x", "X", Default = 0)]
	[XMLAttribute("isExtended", "Extended", Default = false)]
	[XMLAttribute("distance", "Distance", Default = 10)]
	[XMLAttribute("pitchAngle", "PitchAngle", Default = 0)]
	public class SetCameraPositionCommand : MacroCommand, IExtendableCommand
	{
		protected Int32Value flags;

		private bool vectorCreated;
		private BitVector32 bitVector;

		public Int32Value Flags
		{
			get
			{
				return flags;
			}
		}

		/// <summary>
		/// The vector is built lazily from flags and cached. OnChanged clears vectorCreated
		/// whenever flags changes from outside, so the next read rebuilds it instead of returning
		/// stale bits.
		/// </summary>
		private BitVector32 BitVector
		{
			get
			{
				if(!vectorCreated)
				{
					bitVector = new BitVector32(flags.Value);
					vectorCreated = true;
				}

				return bitVector;
			}
		}  

		public bool XEnabled 
		{
			get
			{
				return BitVector[0x0001];
			}
			set
			{
				// Reading the getter first makes sure the cached vector exists before the field is
				// written directly. Writing flags back keeps the stored value and the cache in
				// step.
				if(XEnabled != value)
				{
					bitVector[0x0001] = value;
					flags.Value = bitVector.Data;
				}
			}
		}

		public bool YEnabled 
		{
			get
			{
				return BitVector[0x0002];
			}
			set
			{
				if(YEnabled != value)
				{
					bitVector[0x0002] = value;
					flags.Value = bitVector.Data;
				}
			}
		}  

		public bool ZEnabled 
		{
			get
			{
				return BitVector[0x0004];
			}
			set
			{
				if(ZEnabled != value)
				{
					bitVector[0x0004] = value;
					flags.Value = bitVector.Data;
				}
			}
		} 

		public bool DistanceEnabled 
		{
			get
			{
				return BitVector[0x0008];
			}
			set
			{
				if(DistanceEnabled != value)
				{
					bitVector[0x0008] = value;
					flags.Value = bitVector.Data;
				}
			}
		} 

		public bool PitchEnabled 
		{
			get
			{
				return BitVector[0x0010];
			}
			set
			{
				if(PitchEnabled != value)
				{
					bitVector[0x0010] = value;
					flags.Value = bitVector.Data;
				}
			}
		} 

		public bool YawEnabled 
		{
			get
			{
				return BitVector[0x0020];
			}
			set
			{
				if(YawEnabled != value)
				{
					bitVector[0x0020] = value;
					flags.Value = bitVector.Data;
				}
			}
		} 

		/// <summary>
		/// Help for this command resolves to the viewport animation method named in the string.
		/// </summary>
		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				return new HelpResolverStrategy[]{new HelpResolverStrategyStaticMethod("this.Panel.ViewportController.AnimateDgrMs")};
			}
		}

		public bool RelativeCoordinates
		{
			get
			{
				return BitVector[0x0080];
			}
			set
			{
				if(RelativeCoordinates != value)
				{
					bitVector[0x0080] = value;
					flags.Value = bitVector.Data;
				}
			}
		} 

		public bool AutorotationEnabled 
		{
			get
			{
				return BitVector[0x0040];
			}
			set
			{
				if(AutorotationEnabled != value)
				{
					bitVector[0x0040] = value;
					flags.Value = bitVector.Data;
				}
			}
		} 

		/// <summary>
		/// Flags can also change without going through the bit setters. Dropping the cache here
		/// forces BitVector to re-read flags.Value.
		/// </summary>
		protected override void OnChanged(MELMEREN.SourceCode.ChangeEventArgs e)
		{			
			if(e.ChangedObject == flags)
			{
				vectorCreated = false;
			}

			base.OnChanged (e);
		}
      
		
		protected SingleValue distance;
		protected Int32Value duration;
		protected SingleValue autorotation;
		protected SingleValue x;
		protected SingleValue y;
		protected SingleValue z;
		protected SingleValue yawAngle;
		protected SingleValue pitchAngle;
		protected BooleanValue isExtended;

		/// <summary>
		/// Vraci hodnotu parametru
		/// <seealso cref="Distance"/>
		/// </summary>
		public SingleValue Distance
		{
			get
			{
				return distance;
			}
		}

		/// <summary>
		/// Vraci hodnotu parametru
		/// <seealso cref="Duration"/>
		/// </summary>
		public Int32Value Duration
		{
			get
			{
				return duration;
			}
		}

		/// <summary>
		/// Vraci hodnotu parametru
		/// <seealso cref="Autorotation"/>
		/// </summary>
		public SingleValue Autorotation
		{
			get
			{
				return autorotation;
			}
		}

		/// <summary>
		/// Vraci hodnotu parametru
		/// <seealso cref="X"/>
		/// </summary>
		public SingleValue X
		{
			get
			{
				return x;
			}
		}

		/// <summary>
		/// Vraci hodnotu parametru
		/// <seealso cref="Y"/>
		/// </summary>
		public SingleValue Y
		{
			get
			{
				return y;
			}
		}

		/// <summary>
		/// Vraci hodnotu parametru
		/// <seealso cref="Z"/>
		/// </summary>
		public SingleValue Z
		{
			get
			{
				return z;
			}
		}

		/// <summary>
		/// Vraci hodnotu parametru
		/// <seealso cref="YawAngle"/>
		/// </summary>
		public SingleValue YawAngle
		{
			get
			{
				return yawAngle;
			}
		}

		/// <summary>
		/// Vraci hodnotu parametru
		/// <seealso cref="PitchAngle"/>
		/// </summary>
		public SingleValue PitchAngle
		{
			get
			{
				return pitchAngle;
			}
		}


		private string GetValue(double value)
		{
            // Two decimals, no grouping. For example 3.14159 gives "3.14" and 1000 gives
            // "1000.00".
            return value.ToString("##0.00",IconCommand.NumberFormatInfo);
		}

      
      /// <summary>
      /// Builds the parameter part of the tooltip. Only enabled values are listed, except duration,
      /// which always appears.
      /// </summary>
      private string FormatString()
      {
        StringBuilder sb = new StringBuilder();
        sb.Append("\n\n");

        if (AutorotationEnabled)
        {
          sb.Append(LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.SetCameraPosition.Autorotation" ) + " = ");
          sb.Append(GetValue(Autorotation.Value));
          sb.Append(" ° / sec \n\n");
        }

        sb.Append(LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.SetCameraPosition.Center" ) + " [");
        // A disabled coordinate shows its axis letter instead of a number, for example
        // "[1.50,Y,0.00]".
        if ( XEnabled )
          sb.Append(GetValue(X.Value));
        else 
          sb.Append("X");
        sb.Append(",");
        if ( YEnabled )
          sb.Append(GetValue(Y.Value));
        else 
          sb.Append("Y");
        sb.Append(",");
        if ( ZEnabled )
          sb.Append(GetValue(Z.Value));
        else 
          sb.Append("Z");
        sb.Append("]");

        if ( DistanceEnabled )
        {
          sb.Append("\n" + LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.SetCameraPosition.Distance") + " = ");
          sb.Append(GetValue(Distance.Value));
          sb.Append(" m");
        }

        sb.Append("\n" + LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.SetCameraPosition.Duration") + " = ");
        sb.Append(GetValue(Duration.Value));
        sb.Append(" ms");

        if ( YawEnabled )
        {
          sb.Append("\n" + LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.SetCameraPosition.Yaw") + " = ");
          sb.Append(GetValue(YawAngle.Value));
          sb.Append(" °");
        }

        if ( PitchEnabled )
        {
          sb.Append("\n" + LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.SetCameraPosition.Pitch") + " = ");
          sb.Append(GetValue(PitchAngle.Value));
          sb.Append(" °");
        }

        return sb.ToString();
      }

		/// <summary>
		/// Vrati <true/>, pokud prikazy ikoneCommands jsou ekvivalentni.
		/// <param name="iconCommand">Ikonovy prikaz k porovnani</param>
		/// </summary>
		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if(!base.Matchs (iconCommand, settings)) return false;
			if(settings.MatchIconTypeOnly)
				return true;
			
			// The cast relies on the base check having already rejected commands of another type.
			SetCameraPositionCommand command = (SetCameraPositionCommand)iconCommand;
			
			// Floats are compared exactly, so values that differ only by rounding do not match.
			// isExtended is not part of the comparison.
			return x.Value == command.x.Value
				&& y.Value == command.y.Value
				&& z.Value == command.z.Value
				&& flags.Value == command.flags.Value
				&& duration.Value == command.duration.Value
				&& distance.Value == command.distance.Value
				&& autorotation.Value == command.autorotation.Value
				&& yawAngle.Value == command.yawAngle.Value
				&& pitchAngle.Value == command.pitchAngle.Value;
		}            

		/// <summary>
		/// Vraci kopii prikazu.
		/// </summary>
		/// <returns>Kopie prikazu</returns>
		public override IconCommand Clone()
		{		
			SetCameraPositionCommand command = (SetCameraPositionCommand)base.Clone();

			command.isExtended.Value = isExtended.Value;
			command.x.Value = x.Value;
			// The clone's vectorCreated stays false, so on first read it rebuilds its vector from
			// the copied flags value.
			command.bitVector = bitVector;
			command.flags.Value = flags.Value;
			command.duration.Value = duration.Value;
			command.y.Value = y.Value;
			command.z.Value = z.Value;
			command.distance.Value = distance.Value;
			command.autorotation.Value = autorotation.Value;
			command.yawAngle.Value = yawAngle.Value;
			command.pitchAngle.Value = pitchAngle.Value;

			return command;
		}

		/// <summary>
		/// Konstruktor pro serializaci.
		/// </summary>
		protected SetCameraPositionCommand(XmlLoaderInfo info) : base(info) {}

		/// <summary>
		/// Vraci text, ktery se zobrazi pri najeti mysi na ikonu prikazu v palete.
		/// </summary>
      public override string ToolTipName
      {
        get
        {
          // In design mode or when the command acts as an extension, the plain base tooltip is
          // used without parameter details.
          if(DesignMode || IsExtended.Value) return base.ToolTipName;
          return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip" ) + FormatString();
        }
      }
      

		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="x">X komponenta koncoveho bodu</param>
		/// <param name="y">Y komponenta koncoveho bodu</param>
		/// <param name="z">Z komponenta koncoveho bodu</param>
		/// <param name="distance">Rozmezi vzdalenosti kamery od koncoveho bodu.</param>
		/// <param name="pitchAngle">Pitch uhel</param>
		/// <param name="yawAngle">Yaw uhel</param>
		/// <param name="duration">Delka trvani</param>
		/// <param name="relative">Zda jsou X,Y,Z koordinaty relativni.
		///                        Nastavuje se podle toho, je-li zaskrtle okenko RelativeCoordinates.
      /// </param>
		public SetCameraPositionCommand(float x ,float y, float z, float distance, 
                                     float pitchAngle, float yawAngle, int duration, bool relative)
		{					
			this.duration = new Int32Value(this, duration);			
			this.x = new SingleValue(this, x);
			this.y = new SingleValue(this, y);
			this.z = new SingleValue(this, z);
			this.distance = new SingleValue(this, distance);
			this.autorotation = new SingleValue(this, 0);
			this.yawAngle = new SingleValue(this, yawAngle);
			this.pitchAngle = new SingleValue(this, pitchAngle);
			// Starting mask 63 sets bits 0x01 to 0x20 (X, Y, Z, distance, pitch, yaw) and leaves
			// autorotation (0x40) and relative (0x80) off. The flags value must exist before the
			// next line, whose setter reads and writes it. With relative = true the mask becomes
			// 63 + 128 = 191.
			flags = new Int32Value(this, 63);
			this.RelativeCoordinates = relative;
			this.isExtended = new BooleanValue(this, false);

		}

		/// <summary>
		/// Vraci vztah ke kolekci rozsireni ikonoveho kodu. 
		/// Hodnota <b>true</b> tohoto BooleanValue znaci, ze se ikonovy kod bude chovat 
		/// jako rozsireni ikonoveho kodu specifikovaneho v technologie.
		/// <seealso cref="IExtendableCommand"/>
		/// </summary>
		public BooleanValue IsExtended
		{
			get
			{
				return isExtended;
			}
		}      

		/// <summary>
		/// Slouzi k overeni platnosti ikonoveho kodu v aktualni sablone.
		/// </summary>
		/// <param name="template">Reference na aktualni sablonu.</param>
		/// <returns>Vraci <b>true</b>, pokud je ikonovy kod podporovan sablonou, jinak <b>false</b>.</returns>
		public override bool IsCommandSupported(Template template)
		{
			// A null template is rejected rather than treated as unsupported.
			if(template == null) throw new ArgumentNullException("template");
			// Only templates whose category is exactly "3D" offer this command.
			return template.Category == "3D";
		}            

		/// <summary>
		/// Konstruktor. 
		/// </summary>
		public SetCameraPositionCommand() : this(0,0,0,0,0,0,1000, true){}
	}
}
