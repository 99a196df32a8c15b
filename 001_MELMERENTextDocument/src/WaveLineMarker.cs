using System;
using System.Drawing;
using MELMEREN;
using MELMEREN.Threading;
using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Marker that shows itself as a wave line effect underlying the marked text area.
	/// </summary>
	/// <seealso cref="IWaveLineService"/>
	/// <seealso cref="IWaveLineReferenceService"/>
	public class WaveLineMarker : AbstractMarker, IMarkerEffectWaveLine, IMarkerEffectToolTip
	{
		private Color waveColor;
		private string toolTip;
		
		/// <overloads>
		/// Initializes a new instance of <see cref="WaveLineMarker"/>.
		/// </overloads>
		/// <summary>
		/// Initializes a new instance of <see cref="WaveLineMarker"/>.
		/// </summary>
		/// <param name="group">The group of the marker.</param>
		/// <param name="start">Start coordinates.</param>
		/// <param name="end">End coordinates.</param>
		/// <param name="waveColor">The color of the wave.</param>
		/// <exception cref="ArgumentNullException"><paramref name="group"/> is <c>Null</c>.
		/// </exception>
		/// <exception cref="ArgumentException"><paramref name="end"/> is less then <paramref name="start"/>.</exception>
		public WaveLineMarker(IMarkerGroup group, TextCoordinates start, TextCoordinates end, Color waveColor)
			: this(group, start, end, 0, waveColor, string.Empty)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="WaveLineMarker"/>.
		/// </summary>
		/// <param name="group">The group of the marker.</param>
		/// <param name="start">Start coordinates.</param>
		/// <param name="end">End coordinates.</param>
		/// <param name="zOrder">The Z-order (which is not used by underlining waves,
		/// but rather with some special markers that need to be set always on the top).</param>
		/// <param name="waveColor">The color of the wave.</param>
		/// <exception cref="ArgumentNullException"><paramref name="group"/> is <c>Null</c>.
		/// </exception>
		/// <exception cref="ArgumentException"><paramref name="end"/> is less then <paramref name="start"/>.</exception>
		public WaveLineMarker(IMarkerGroup group, TextCoordinates start, TextCoordinates end, int zOrder, Color waveColor)
			: this(group, start, end, zOrder, waveColor, string.Empty)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of <see cref="WaveLineMarker"/>.
		/// </summary>
		/// <param name="group">The group of the marker.</param>
		/// <param name="start">Start coordinates.</param>
		/// <param name="end">End coordinates.</param>
		/// <param name="waveColor">The color of the wave.</param>
		/// <param name="toolTip">The tool-tip which will appear on mouse hover.</param>
		/// <exception cref="ArgumentNullException"><paramref name="group"/> is <c>Null</c>
		/// or <paramref name="toolTip"/> is <c>Null</c>.
		/// </exception>
		/// <exception cref="ArgumentException"><paramref name="end"/> is less then <paramref name="start"/>.</exception>
		public WaveLineMarker(IMarkerGroup group, TextCoordinates start, TextCoordinates end, Color waveColor, string toolTip)
			: this(group, start, end, 0, waveColor, toolTip)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of <see cref="WaveLineMarker"/>.
		/// </summary>
		/// <param name="group">The group of the marker.</param>
		/// <param name="start">Start coordinates.</param>
		/// <param name="end">End coordinates.</param>
		/// <param name="zOrder">The Z-order (which is not used by underlining waves,
		/// but rather with some special markers that need to be set always on the top).</param>
		/// <param name="waveColor">The color of the wave.</param>
		/// <param name="toolTip">The tool-tip which will appear on mouse hover.</param>
		/// <exception cref="ArgumentNullException"><paramref name="group"/> is <c>Null</c>
		/// or <paramref name="toolTip"/> is <c>Null</c>.
		/// </exception>
		/// <exception cref="ArgumentException"><paramref name="end"/> is less then <paramref name="start"/>.</exception>
		public WaveLineMarker(IMarkerGroup group, TextCoordinates start, TextCoordinates end, int zOrder,
			Color waveColor, string toolTip) : base(group, start, end, zOrder)
		{
			// Null is rejected. The overloads without a tool-tip pass an empty string instead.
			if (toolTip == null)
				throw new ArgumentNullException("toolTip");

			this.waveColor = waveColor;
			this.toolTip = toolTip;
		}

		#region AbstractMarker Members

		/// <inherit-doc/>
		public override bool Elastic
		{
			// Always true for this marker type.
			get {return true;}
		}
		#endregion
		
		/// <summary>
		/// Gets or sets the color of the wave line.
		/// </summary>
		/// <remarks>Synchronization is used.</remarks>
		public Color WaveColor
		{
			get
			{
				// Read under the lock, so a read never interleaves with a write from the setter.
				using (SyncLock.AcquireReader())
				{
					return waveColor;
				}
			}
			set
			{
				using (SyncLock.AcquireWriter())
				{
					// A repaint is requested only when the color actually changes.
					if (value != waveColor)
					{
						waveColor = value;
						InvokeRepaintRequest();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the tool-tip which appears on mouse hover.
		/// </summary>
		/// <remarks>Synchronization is used.</remarks>
		public string ToolTip
		{
			get
			{
				using (SyncLock.AcquireReader())
				{
					return toolTip;
				}
			}
			set
			{
				using (SyncLock.AcquireWriter())
				{
					// Strings are compared by value. Unlike the color, a tool-tip change does not
					// request a repaint.
					if (value != toolTip)
					{
						
						toolTip = value;
					}
				}
			}
		}
	}
}
