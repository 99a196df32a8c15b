/*
 * Marker that overrides the text colors over its range with a TextColorConfiguration and reports
 * itself as elastic.
 */
using System;

using MELMEREN.SourceCode;
using MELMEREN.TextDocument.Editor;

namespace MELMEREN.TextDocument
{
	public class ColorOverridingMarker : AbstractMarker, IMarkerEffectColorOverride
	{
		#region Constructors

		/// <summary>
		/// Uses z-order 0.
		/// </summary>
		public ColorOverridingMarker(IMarkerGroup group,
			TextCoordinates start, TextCoordinates end, TextColorConfiguration configuration)
			: this(group, start, end, 0, configuration) {}

		public ColorOverridingMarker(IMarkerGroup group,
			TextCoordinates start, TextCoordinates end, int zOrder, TextColorConfiguration configuration)
			: base(group, start, end, zOrder)
		{
			// A null configuration is rejected here and in the setter, so Configuration is never
			// null.
			if (configuration == null)
				throw new ArgumentNullException("configuration");
			this.configuration = configuration;
		}

		#endregion Constructors

		#region Class data

		private TextColorConfiguration configuration;

		#endregion

		#region Public properties

		public override bool Elastic { get { return true; } }

		public TextColorConfiguration Configuration
		{
			get
			{
				using (SyncLock.AcquireReader()) return configuration;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				using (SyncLock.AcquireWriter())
				{
					// An equal configuration leaves the marker untouched; only a real change is
					// stored and triggers a repaint request.
					if (!TextColorConfiguration.Equals(value, configuration))
					{
						configuration = value;
						InvokeRepaintRequest();
					}
				}
			}
		}

		#endregion Public properties
	}
}
