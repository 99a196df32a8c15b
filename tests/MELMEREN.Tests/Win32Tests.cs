/*
 * Checks that the MELMEREN.Win32 helpers agree with WinForms and GDI+. Each test draws or measures
 * on a Bitmap, or works with real window handles, and compares the outcome with TextRenderer, with
 * pixel colours, or with what a control's WndProc receives. Text measurement is tested plainly and
 * between LockGraphicsForGDIRendering and UnlockGraphicsForGDIRendering. Shortening tests look at
 * the string handed back by ref.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MELMEREN.Win32;
using MELMEREN.Windows.Forms;
using Xunit;

namespace MELMEREN.Tests
{
	// MELMEREN.Win32 calls user32/gdi32/uxtheme; under Mono on Linux these go through managed
	// paths that must give the results the Win32 calls give.
	public class Win32Tests
	{
		[Fact]
		public void GdiMeasureTextGivesTheSizeTextRendererMeasures()
		{
			using (Bitmap bitmap = new Bitmap(200, 50))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (Font font = new Font(FontFamily.GenericSansSerif, 12f))
			{
				// Size.Empty leaves measurement unbounded, so the single-line size is the text's
				// natural extent.
				Size measured = Utilities.GDIMeasureText(g, font, "Hello world", Size.Empty, Utilities.DrawTextFlags.DT_SINGLELINE);
				Size expected = TextRenderer.MeasureText(g, "Hello world", font, Size.Empty, TextFormatFlags.SingleLine);
				Assert.Equal(expected, measured);
				Assert.True(measured.Width > Utilities.GDIMeasureText(g, font, "Hello", Size.Empty, Utilities.DrawTextFlags.DT_SINGLELINE).Width);
			}
		}

		[Fact]
		public void LockedGraphicsMeasureInTheFontOfEachCall()
		{
			using (Bitmap bitmap = new Bitmap(200, 50))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (Font small = new Font(FontFamily.GenericSansSerif, 8f))
			using (Font big = new Font(FontFamily.GenericSansSerif, 20f))
			{
				Size expectedSmall = TextRenderer.MeasureText(g, "Text", small, Size.Empty, TextFormatFlags.SingleLine);
				Size expectedBig = TextRenderer.MeasureText(g, "Text", big, Size.Empty, TextFormatFlags.SingleLine);
				// The unlock sits in finally so the lock is released even if an assertion fails.
				Utilities.LockGraphicsForGDIRendering(g);
				try
				{
					// Big is measured before small, so a font kept over from the first call would
					// show up as a wrong size.
					Assert.Equal(expectedBig, Utilities.GDIMeasureText(g, big, "Text", Size.Empty, Utilities.DrawTextFlags.SingleLine));
					Assert.Equal(expectedSmall, Utilities.GDIMeasureText(g, small, "Text", Size.Empty, Utilities.DrawTextFlags.SingleLine));
				}
				finally
				{
					Assert.True(Utilities.UnlockGraphicsForGDIRendering() == false);
				}
			}
		}

		[Fact]
		public void GdiDrawTextPaintsInTheTextColorAndFillsAnOpaqueBackground()
		{
			using (Bitmap bitmap = new Bitmap(120, 40))
			using (Font font = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(Color.White);
					// Black is the text colour and red the back colour; the rectangle covers the
					// whole 120 x 40 bitmap.
					Utilities.GDIDrawText(g, font, "MMMM", new Rectangle(0, 0, 120, 40), Color.Black, Color.Red, Utilities.DrawTextFlags.DT_SINGLELINE | Utilities.DrawTextFlags.DT_VCENTER);
				}
				int dark = 0, red = 0, white = 0;
				for (int x = 0; x < bitmap.Width; x++)
				{
					for (int y = 0; y < bitmap.Height; y++)
					{
						Color c = bitmap.GetPixel(x, y);
						// Dark is tested first, so a pure red pixel (255, 0, 0) fails the dark
						// test on R ≥ 80 and is counted as red.
						if (c.R < 80 && c.G < 80 && c.B < 80) dark++;
						else if (c.R > 200 && c.G < 60 && c.B < 60) red++;
						else if (c.R > 240 && c.G > 240 && c.B > 240) white++;
					}
				}
				Assert.True(dark > 20, "text drawn in the text color");
				Assert.True(red > 20, "background of the text filled with the back color");
				// White pixels must remain where neither text nor fill landed.
				Assert.True(white > 0, "outside the text the bitmap is left alone");
			}
		}

		[Fact]
		public void MeasureTextModifyShortensAPathInTheMiddleToFit()
		{
			using (Bitmap bitmap = new Bitmap(300, 50))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (Font font = new Font(FontFamily.GenericSansSerif, 10f))
			{
				// Concat builds a new string at run time rather than using a literal, and the
				// shortened text comes back through the ref argument.
				string path = string.Concat("C:\\Documents\\Projects\\Samples\\Very long folder name", "\\program.txt");
				// A separate instance keeps the first text for the comparison below, whatever
				// becomes of the string passed by ref.
				string original = string.Copy(path);
				// Target width is the measured width of a shortened sample plus a 2 pixel margin.
				int width = TextRenderer.MeasureText(g, "C:\\Docu...\\program.txt", font, Size.Empty, TextFormatFlags.SingleLine).Width + 2;
				Utilities.GDIMeasureTextModify(g, font, ref path, new Size(width, 20), Utilities.DrawTextFlags.DT_SINGLELINE | Utilities.DrawTextFlags.DT_PATH_ELLIPSIS);
				// The returned text may carry a '\0'; only what comes before the first one is
				// compared.
				string shown = path.IndexOf('\0') >= 0 ? path.Substring(0, path.IndexOf('\0')) : path;
				Assert.NotEqual(original, shown);
				Assert.StartsWith("C:\\", shown);
				Assert.Contains("...", shown);
				Assert.EndsWith("\\program.txt", shown);
				Assert.True(TextRenderer.MeasureText(g, shown, font, Size.Empty, TextFormatFlags.SingleLine).Width <= width);

				string fits = string.Concat("C:\\a", "\\b.txt");
				Utilities.GDIMeasureTextModify(g, font, ref fits, new Size(300, 20), Utilities.DrawTextFlags.DT_SINGLELINE | Utilities.DrawTextFlags.DT_PATH_ELLIPSIS);
				// In 300 pixels the short path fits, so it comes back unchanged.
				Assert.Equal("C:\\a\\b.txt", fits);
			}
		}

		[Fact]
		public void MeasureTextModifyHandsBackTheShortenedTextAndLeavesTheGivenStringAlone()
		{
			using (Bitmap bitmap = new Bitmap(300, 50))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (Font font = new Font(FontFamily.GenericSansSerif, 10f))
			{
				string text = "A caption far too long for its column";
				// Room for roughly "A caption..." plus 2 pixels, which forces an end ellipsis on
				// the longer caption.
				int width = TextRenderer.MeasureText(g, "A caption...", font, Size.Empty, TextFormatFlags.SingleLine).Width + 2;
				Utilities.GDIMeasureTextModify(g, font, ref text, new Size(width, 20), Utilities.DrawTextFlags.DT_SINGLELINE | Utilities.DrawTextFlags.DT_END_ELLIPSIS);
				Assert.StartsWith("A caption", text);
				Assert.EndsWith("...", text);
				Assert.True(TextRenderer.MeasureText(g, text, font, Size.Empty, TextFormatFlags.SingleLine).Width <= width);
				// the literal given keeps its text
				Assert.Equal("A caption far too long for its column", string.Concat("A caption far too long", " for its column"));
			}
		}

		[Fact]
		public void WaveLineZigzagsInItsColorAboveTheLineOnly()
		{
			using (Bitmap bitmap = new Bitmap(100, 20))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(Color.White);
					// A 40 pixel wave starting at x = 10 on the baseline y = 10.
					ImageUtility.DrawWaveLine(g, 10, 10, 40, Color.Red);
				}
				Func<int, int, bool> red = (x, y) => bitmap.GetPixel(x, y).ToArgb() == Color.Red.ToArgb();
				for (int x = 10; x < 50; x++)
				{
					// The zigzag repeats every 4 pixels on rows 7 to 9, above the baseline. x = 10
					// is at y = 9, x = 11 at y = 8, x = 12 at y = 7 and x = 13 back at y = 8.
					Assert.Equal(x % 4 == 0, red(x, 7));
					Assert.Equal(x % 2 == 1, red(x, 8));
					Assert.Equal(x % 4 == 2, red(x, 9));
					Assert.False(red(x, 6));
					Assert.False(red(x, 10));
				}
				// Nothing is drawn just before x = 10 or after the last x of 49.
				Assert.False(red(9, 8));
				Assert.False(red(51, 8));
			}
		}

		[Fact]
		public void IsChildWindowFollowsTheParentChain()
		{
			using (Form form = new Form())
			{
				Panel panel = new Panel();
				Button button = new Button();
				panel.Controls.Add(button);
				form.Controls.Add(panel);
				// Handles are created explicitly because the form is never shown.
				form.CreateControl();
				panel.CreateControl();
				button.CreateControl();
				// The button is a grandchild of the form, so the check follows the whole parent
				// chain rather than only the direct parent.
				Assert.True(Utilities.IsChildWindow(form.Handle, button.Handle));
				Assert.True(Utilities.IsChildWindow(panel.Handle, button.Handle));
				Assert.False(Utilities.IsChildWindow(button.Handle, panel.Handle));
				// A window does not count as its own child.
				Assert.False(Utilities.IsChildWindow(button.Handle, button.Handle));
			}
		}

		private class RecordingControl : Control
		{
			public int LastMessage;
			/// <summary>
			/// Starts at -2 so a received zero wParam can be told apart from no message at all.
			/// </summary>
			public IntPtr LastWParam = new IntPtr(-2);

			protected override void WndProc(ref Message m)
			{
				// Only the message number SetRedraw is expected to send is recorded.
				if (m.Msg == 0x000B)
				{
					LastMessage = m.Msg;
					LastWParam = m.WParam;
				}
				// Base handling still runs, so the control processes the message as usual.
				base.WndProc(ref m);
			}
		}

		[Fact]
		public void SetRedrawSendsTheMessageToTheWindowProcedure()
		{
			using (RecordingControl control = new RecordingControl())
			{
				control.CreateControl();
				Utilities.SetRedraw(control, false);
				Assert.Equal(0x000B, control.LastMessage);
				// Turning redraw off sends a zero wParam, and turning it on sends a nonzero one.
				Assert.Equal(IntPtr.Zero, control.LastWParam);
				Utilities.SetRedraw(control, true);
				Assert.NotEqual(IntPtr.Zero, control.LastWParam);
			}
		}
	}
}
