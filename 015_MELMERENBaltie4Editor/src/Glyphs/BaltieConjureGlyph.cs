/*
 * Provides the editor glyph for a conjure command, built on the model glyph base, and exposes the
 * command under its concrete type. On the first call to set a model with no name, it inserts a
 * bracketed picker glyph right after itself and marks the command as extended. Once a name is
 * given, later changes go through the editor's command manager and the glyph is remeasured.
 */
using System;
using MELMEREN.XUtility;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor.Glyphs {

	[Serializable]
	public class BaltieConjureGlyph : BaltieModelGlyph {
		public override int ImageIndex {
			get {
				return 106;
			}
		}
		protected BaltieConjureGlyph(BaltieConjureCommand cmd) : base(cmd) {
		}

		protected BaltieConjureGlyph() : this(new BaltieConjureCommand()) {
		}

		public BaltieConjureCommand BaltieConjureCommand {
			get {
				return (BaltieConjureCommand)IconCommand;
			}
		}

		protected override void SetModel(string modelName) {
			if(firstTime) {
				// With a null or empty name on the first call, the glyph inserts "(", a tile or
				// model picker for category "2D" or "3D", and ")" after its own index. Any other
				// category gets only the two brackets. The early return leaves firstTime true.
				if(modelName == null || modelName.Length == 0) {
					FastArray<Glyph> collection = new FastArray<Glyph>();
					collection.Add(GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Left)));
					if(BaltieConjureCommand.CurrentTemplateCategory == "3D") {
						collection.Add(GlyphFactory.CreateInstance(new PrototypeCommand(IconPrototypeManager.GetIconPrototype("RENSANIA.SelectModel"))));
					}
					else if(BaltieConjureCommand.CurrentTemplateCategory == "2D") {
						collection.Add(GlyphFactory.CreateInstance(new PrototypeCommand(IconPrototypeManager.GetIconPrototype("RENSANIA.SelectTile"))));
					}					
					collection.Add(GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Right)));
					GlyphCollection.InsertRange(Index + 1, collection.ToArray());
					BaltieModelCommand.IsExtended.Value = true;
					return;
				}
			}
			if(modelName != null && modelName.Length > 0) {
				// The first named model is set without a ValueChangeCommand. Later names are
				// passed through one only when an editor with a command manager is attached;
				// otherwise the name is just assigned.
				if(Editor != null && Editor.CommandManager != null && !firstTime) {
					new IDE.ValueChangeCommand(Editor.CommandManager, null, BaltieConjureCommand.ModelName, modelName).Execute(false);
				}
				firstTime = false;
				ModelName = modelName;
				RemeasureGlyph();
			}
		}		
	}
}
