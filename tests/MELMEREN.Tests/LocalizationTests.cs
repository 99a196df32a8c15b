using System.Reflection;
using MELMEREN.Localization;
using Xunit;

namespace MELMEREN.Tests
{
	// Every screen's text comes from LocalizationManager.GetString over the shipped string table.
	public class LocalizationTests
	{
		private static readonly Assembly Library = typeof(LocalizationManager).Assembly;

		[Fact]
		public void ShippedTableAnswersKeysAndFormatsArguments()
		{
			Assert.Equal("Copy", LocalizationManager.GetString(Library, "MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Copy"));
			Assert.Equal("More: 3", LocalizationManager.GetString(Library, "MELMEREN.Baltie4.Editor.Glyphs.Design.FindAndReplaceForm.lblOccurrence.More", 3));
		}

		[Fact]
		public void MissingKeyThrowsUnlessTheCallerAllowsIt()
		{
			Assert.Throws<LocalizationNotFoundException>(() => LocalizationManager.GetString(Library, "No.Such.Key"));
			Assert.Null(LocalizationManager.GetString(Library, "No.Such.Key", false));
		}
	}
}
