/*
 * Immutable pair of text and background colors whose equality compares both colors. The one-color
 * constructor and both presets use a transparent background.
 */
using System;
using System.Drawing;

namespace MELMEREN.TextDocument {

	public class TextColorConfiguration {
		public static readonly TextColorConfiguration Default     = new TextColorConfiguration(Color.Black);
		public static readonly TextColorConfiguration Transparent = new TextColorConfiguration(Color.Transparent);
		private readonly Color textColor;
		private readonly Color backgroundColor;

		/// <summary>
		/// Two nulls are equal; a null and a non-null never are.
		/// </summary>
		public static bool Equals(TextColorConfiguration confA, TextColorConfiguration confB) {
			if (confA == null) {
				return confB == null;
			}
			return
				confB != null &&
				confA.textColor.Equals(confB.textColor) && confA.backgroundColor.Equals(confB.backgroundColor);
		}

		public TextColorConfiguration(Color textColor)
		: this(textColor, Color.Transparent) {
		}

		public TextColorConfiguration(Color textColor, Color backgroundColor) {
			this.textColor       = textColor;
			this.backgroundColor = backgroundColor;
		}

		public Color TextColor {
			get {
				return textColor;
			}
		}

		public Color BackgroundColor {
			get {
				return backgroundColor;
			}
		}

		public override bool Equals(object obj) {
			// This is a reference comparison, a shortcut before comparing colors.
			if (this == obj) {
				return true;
			}
			var config = obj as TextColorConfiguration;
			if (config == null) {
				return false;
			}
			return Equals(this, config);
		}

		/// <summary>
		/// The hash combines both colors, matching Equals, so equal configurations share a hash
		/// code.
		/// </summary>
		public override int GetHashCode() {
			return textColor.GetHashCode() ^ backgroundColor.GetHashCode();
		}
	}
}
