/*
 * Describes how one texture stage combines a texture with the color and alpha coming from earlier
 * stages: an operation and up to three arguments for color and for alpha, a texture factor, and
 * the blending to use when the layer is drawn as its own pass. Callers configure an instance
 * through the SetColorOperation, SetAlphaOperation and SetFactor overloads or the properties, or
 * start from one of the static presets. SetRenderTextureOperation then pushes the settings to a
 * Direct3D stage, using a shared XScreen.TextureState to send only the values that differ from
 * what the stage already holds. SetRenderTextureOperationDisabled turns a stage off through the
 * same cache.
 */
using System;
using System.ComponentModel;


using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Represents how to apply a texture to an triangle.
	/// </summary>
	public class XTextureLayerOperation
	{
		// multipass stuff
		private XBlending multipassBlending = XBlending.None;

// texture function
		private TextureOperation colorOperation = TextureOperation.Modulate;
		/// <summary>
		/// Until changed, both color and alpha modulate the texture color with the current value,
		/// which is the same setup the Modulate preset uses for color.
		/// </summary>
		private TextureArgument colorArgument1 = TextureArgument.TextureColor;
		private TextureArgument colorArgument2 = TextureArgument.Current;
		private TextureArgument colorArgument0 = TextureArgument.Current;
		private TextureOperation alphaOperation = TextureOperation.Modulate;
		private TextureArgument alphaArgument1 = TextureArgument.TextureColor;
		private TextureArgument alphaArgument2 = TextureArgument.Current;
		private TextureArgument alphaArgument0 = TextureArgument.Current;
		/// <summary>
		/// Packed ARGB value that SetRenderTextureOperation sends as the device's texture factor;
		/// zero until a SetFactor overload or the Factor setter changes it.
		/// </summary>
		private int factor = 0;
		/// <summary>
		/// Assigned in the static constructor; Default refers to the same object as ColorModulate,
		/// so a change made through either one is seen through both.
		/// </summary>
		public static readonly XTextureLayerOperation Default;
		public static readonly XTextureLayerOperation ColorReplace;
		public static readonly XTextureLayerOperation ColorAdd;
		public static readonly XTextureLayerOperation ColorModulate;
		public static readonly XTextureLayerOperation ColorAlphaBlending;
		public static readonly XTextureLayerOperation ColorBumpEnvironmentMap;
		public static readonly XTextureLayerOperation ColorBumpEnvironmentMapLuminance;
		/// <summary>
		/// The blending operation used to combine two render passes
		/// </summary>
		public XBlending MultipassBlending
		{
			get { return multipassBlending; }
			set { multipassBlending = value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="XTextureLayerOperation"/> class.
		/// </summary>
		public XTextureLayerOperation()
		{
		}

		/// <summary>
		///  Initializes a new instance of the <see cref="XTextureLayerOperation"/> class with the specified color operation.
		/// </summary>
		/// <param name="colorOp">The color operation to use for the texture operation.</param>
		public XTextureLayerOperation(XSimpleColorOperation colorOp)
			: this()
		{
			// Runs after the field initializers, so the alpha settings and the third color
			// argument keep their defaults.
			SetColorOperation(colorOp);
		}

		/// <summary>
		/// Cached state for stage i is compared value by value, and the device and cache are
		/// written together, so the cache keeps matching the device. The stage manager tss is
		/// fetched from the device only when the first difference is found, so a call where nothing
		/// differs makes no stage call.
		/// </summary>
		internal void SetRenderTextureOperation(XScreen screen, int i, XDeviceCaps caps, XScreen.TextureState state)
		{
			Device d = screen.Device;
			// When DotProduct3 is unsupported, Modulate is written back into this instance, so the
			// change persists for later calls and for every holder of this object, including the
			// shared presets.
			if (ColorOperation == TextureOperation.DotProduct3 && !caps.TextureOperationCaps.SupportsDotProduct3)
				ColorOperation = TextureOperation.Modulate;
			if (AlphaOperation == TextureOperation.DotProduct3 && !caps.TextureOperationCaps.SupportsDotProduct3)
				AlphaOperation = TextureOperation.Modulate;



			TextureStateManager tss = null;
			if (state.ColorArgument1 != ColorArgument1)
			{
				tss = tss ?? d.TextureState[i];
				tss.ColorArgument1 = state.ColorArgument1 = ColorArgument1;
			}
			if (state.ColorArgument2 != ColorArgument2)
			{
				tss = tss ?? d.TextureState[i];
				tss.ColorArgument2 = state.ColorArgument2 = ColorArgument2;
			}
			if (state.ColorArgument0 != ColorArgument0)
			{
				tss = tss ?? d.TextureState[i];
				tss.ColorArgument0 = state.ColorArgument0 = ColorArgument0;
			}
			if (state.AlphaArgument1 != AlphaArgument1)
			{
				tss = tss ?? d.TextureState[i];
				tss.AlphaArgument1 = state.AlphaArgument1 = AlphaArgument1;
			}
			if (state.AlphaArgument2 != AlphaArgument2)
			{
				tss = tss ?? d.TextureState[i];
				tss.AlphaArgument2 = state.AlphaArgument2 = AlphaArgument2;
			}
			if (state.AlphaArgument0 != AlphaArgument0)
			{
				tss = tss ?? d.TextureState[i];
				tss.AlphaArgument0 = state.AlphaArgument0 = AlphaArgument0;
			}
			if (state.ColorOperation != ColorOperation)
			{
				tss = tss ?? d.TextureState[i];
				// An unsupported bump-map operation falls back to Disable instead of being sent to
				// the device.
				if ((ColorOperation == TextureOperation.BumpEnvironmentMap && !caps.TextureOperationCaps.SupportsBumpEnvironmentMap)
					|| (ColorOperation == TextureOperation.BumpEnvironmentMapLuminance && !caps.TextureOperationCaps.SupportsBumpEnvironmentMapLuminance))
				{
					// Disable is written only when the stage is not already disabled; in that case
					// the instance's ColorOperation is also overwritten, so later calls skip this
					// branch. If the stage was already disabled, nothing changes.
					if (state.ColorOperation != TextureOperation.Disable)
						tss.ColorOperation = state.ColorOperation = ColorOperation = TextureOperation.Disable;
				}
				else
					tss.ColorOperation = state.ColorOperation = ColorOperation;
			}
			if (state.AlphaOperation != AlphaOperation)
			{
				tss = tss ?? d.TextureState[i];
				tss.AlphaOperation = state.AlphaOperation = AlphaOperation;
			}
			// TextureFactor is a device-wide render state rather than part of the stage cache, so
			// it is set again on every call in which any operation or argument of this layer uses
			// the factor.
			if (ColorOperation == TextureOperation.BlendFactorAlpha
				|| ColorArgument1 == TextureArgument.TFactor
				|| ColorArgument2 == TextureArgument.TFactor
				|| ColorArgument0 == TextureArgument.TFactor
				|| AlphaOperation == TextureOperation.BlendFactorAlpha
				|| AlphaArgument1 == TextureArgument.TFactor
				|| AlphaArgument2 == TextureArgument.TFactor
				|| AlphaArgument0 == TextureArgument.TFactor
				)
				d.RenderState.TextureFactor = Factor;
		}

		/// <summary>
		/// Disables color and alpha for stage i and updates the cache, writing to the device only
		/// for values not already set to Disable.
		/// </summary>
		internal static void SetRenderTextureOperationDisabled(XScreen screen, int i, XDeviceCaps caps, XScreen.TextureState state)
		{
			TextureStateManager tss = screen.device.TextureState[i];
			if (state.ColorOperation != TextureOperation.Disable)
			{
				tss.ColorOperation = state.ColorOperation = TextureOperation.Disable;
			}
			if (state.AlphaOperation != TextureOperation.Disable)
			{
				tss.AlphaOperation = state.AlphaOperation = TextureOperation.Disable;
			}
		}

		/// <summary>
		/// The third argument (ColorArgument0) is left as it was.
		/// </summary>
		public void SetColorOperation(TextureOperation op, TextureArgument source1, TextureArgument source2)
		{
			this.ColorOperation = op;
			this.ColorArgument1 = source1;
			this.ColorArgument2 = source2;
		}
		public void SetFactor(float factor)
		{
			// The factor becomes the alpha of opaque black. For example, 0.5 gives alpha
			// (int)127.5 = 127 with zero color channels. Color.FromArgb throws for an alpha
			// outside 0 to 255, so the factor must stay between 0 and 1.
			Factor = ColorValue.FromColor(System.Drawing.Color.FromArgb((int)(255 * factor), System.Drawing.Color.Black)).ToArgb();
		}
		public void SetFactor(System.Drawing.Color factor)
		{
			// Keeps the RGB of the given color but forces alpha to 255.
			Factor = ColorValue.FromColor(System.Drawing.Color.FromArgb(255, factor)).ToArgb();
		}
		/// <summary>
		/// The factor specifically used for to the TextureFactor. Blending function is theFactor*Texture+ (1-theFactor)*Color.
		/// </summary>
		public int Factor
		{
			get { return factor; }
			set { factor = value; }
		}
		/// <summary>
		/// Sets the color operation to tht formula.
		/// </summary>
		/// <param name="op">The operation to set.</param>
		public void SetColorOperation(XSimpleColorOperation op)
		{
			// Undefined enum values are rejected here, so the switch below sees only its four
			// defined cases.
			if (!Enum.IsDefined(typeof(XSimpleColorOperation), op))
				throw new System.ComponentModel.InvalidEnumArgumentException("op", (int)op, typeof(XSimpleColorOperation));
			// Each case sets both the single-pass stage operation and the matching
			// MultipassBlending, so the same layer gives the same result whether it is combined
			// inside one pass or drawn as a separate pass.
			switch (op)
			{
				case XSimpleColorOperation.Replace:
					SetColorOperation(TextureOperation.SelectArg1, TextureArgument.TextureColor, TextureArgument.Current);
					MultipassBlending = XBlending.None;
					break;
				case XSimpleColorOperation.Add:
					SetColorOperation(TextureOperation.Add, TextureArgument.TextureColor, TextureArgument.Current);
					MultipassBlending = XBlending.Add;
					break;
				case XSimpleColorOperation.Modulate:
					SetColorOperation(TextureOperation.Modulate, TextureArgument.TextureColor, TextureArgument.Current);
					MultipassBlending = XBlending.Modulate;
					break;
				case XSimpleColorOperation.AlphaBlending:
					SetColorOperation(TextureOperation.BlendTextureAlpha, TextureArgument.TextureColor, TextureArgument.Current);
					MultipassBlending = XBlending.Alpha;
					break;
			}
		}
		/// <summary>
		/// Uses TextureColor and Current as the two sources, the same ones used by the simple
		/// operations.
		/// </summary>
		public void SetColorOperation(TextureOperation op)
		{
			SetColorOperation(op, TextureArgument.TextureColor, TextureArgument.Current);
		}
		public void SetAlphaOperation(TextureOperation op, TextureArgument source1, TextureArgument source2)
		{
			this.AlphaOperation = op;
			this.AlphaArgument1 = source1;
			this.AlphaArgument2 = source2;
		}
		public void SetAlphaOperation(TextureOperation op)
		{
			SetAlphaOperation(op, TextureArgument.TextureColor, TextureArgument.Current);
		}
		/// <summary>
		/// The texture color operation.
		/// </summary>
		public TextureOperation ColorOperation
		{
			get { return colorOperation; }
			set { colorOperation = value; }
		}
		/// <summary>
		/// The 1st source of the color operation.
		/// </summary>
		public TextureArgument ColorArgument1
		{
			get { return colorArgument1; }
			set { colorArgument1 = value; }
		}
		/// <summary>
		/// The 2nd source of the color operation.
		/// </summary>
		public TextureArgument ColorArgument2
		{
			get { return colorArgument2; }
			set { colorArgument2 = value; }
		}
		/// <summary>
		/// The 3rd source of the color operation.
		/// </summary>
		public TextureArgument ColorArgument0
		{
			get { return colorArgument0; }
			set { colorArgument0 = value; }
		}
		/// <summary>
		/// The texture alpha operation.
		/// </summary>
		public TextureOperation AlphaOperation
		{
			get { return alphaOperation; }
			set { alphaOperation = value; }
		}

		/// <summary>
		/// The 1st source of the alpha operation.
		/// </summary>
		public TextureArgument AlphaArgument1
		{
			get { return alphaArgument1; }
			set { alphaArgument1 = value; }
		}
		/// <summary>
		/// The 2nd source of the alpha operation.
		/// </summary>
		public TextureArgument AlphaArgument2
		{
			get { return alphaArgument2; }
			set { alphaArgument2 = value; }
		}
		/// <summary>
		/// The 3rd source of the alpha operation.
		/// </summary>
		public TextureArgument AlphaArgument0
		{
			get { return alphaArgument0; }
			set { alphaArgument0 = value; }
		}

		static XTextureLayerOperation()
		{
			ColorReplace = new XTextureLayerOperation(XSimpleColorOperation.Replace);
			ColorAdd = new XTextureLayerOperation(XSimpleColorOperation.Add);
			ColorModulate = new XTextureLayerOperation(XSimpleColorOperation.Modulate);
			ColorAlphaBlending = new XTextureLayerOperation(XSimpleColorOperation.AlphaBlending);
			ColorBumpEnvironmentMap = new XTextureLayerOperation();
			// The bump-map presets use the texture color as both sources and keep
			// MultipassBlending at None; SetRenderTextureOperation disables them on devices that
			// lack support.
			ColorBumpEnvironmentMap.SetColorOperation(TextureOperation.BumpEnvironmentMap, TextureArgument.TextureColor, TextureArgument.TextureColor);
			ColorBumpEnvironmentMapLuminance = new XTextureLayerOperation();
			ColorBumpEnvironmentMapLuminance.SetColorOperation(TextureOperation.BumpEnvironmentMapLuminance, TextureArgument.TextureColor, TextureArgument.TextureColor);
			Default = ColorModulate;
		}

		/// <summary>
		/// Clones the current <see cref="XTextureLayerOperation"/>.
		/// </summary>
		/// <returns>The new instance.</returns>
		public XTextureLayerOperation Clone()
		{
			// Every field is an enum or an int, so the copy shares nothing with the source and can
			// be changed without affecting a preset.
			return (XTextureLayerOperation)MemberwiseClone();
		}

	}
}
