/*
 * Builds and maintains the header row of a method in the icon editor. When the row's icon code is
 * empty it fills it with the header icon, a bracketed parameter list, an optional comment on the
 * class's first method, and an end-of-line icon. It listens to the method's character collection
 * so that each character's first occurrence adds a declaration line at the top of the body region.
 * It limits which glyphs may enter the header depending on whether the header is locked. Deleting
 * the header glyph removes the whole method from its class, and Dispose undoes the subscriptions
 * made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;
using MELMEREN.CodeCompletion;
using MELMEREN.Localization;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Win32;
using MELMEREN.XUtility;
using MELMEREN.IDE;
using static MELMEREN.IDE.CommandManager;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.SourceCode;
using MELMEREN.IDE.Services;


namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
    public class IconMethodRowRegion : IconCodeRowRegion {
        #region Properties
        public IconMethod IconMethod {
            // The constructor passes an IconMethod as owner, so this cast holds for regions built
            // through it.
            get { return (IconMethod) this.Owner; }
        }
        #endregion

        #region Methods
        protected override void Dispose(bool disposing) {
            try {
                // Mirrors the constructor: it detaches from every character still in the
                // collection and from the collection's own events. The null check covers a region
                // whose owner is already gone.
                if (disposing && IconMethod != null) {
                    foreach (AbstractCharacter character in IconMethod.Characters) {
                        character.AddFirst -= new CharacterOccurenceChangedEventHandler(IconMethodRowRegion_AddFirst);
                    }
                    IconMethod.Characters.Removed -= new CollectionChangeHandler(Characters_Removed);
                    IconMethod.Characters.Inserted -= new CollectionChangeHandler(Characters_Inserted);
                }
            } finally {
                base.Dispose(disposing);
            }
        }
        public override object GetResponsibleObjectFor(Glyph glyph) {
            return this.IconMethod;
        }
        protected override void OnCreateIconCode() {
            // Building only into an empty icon code keeps a repeated call from duplicating the
            // header icons.
            if (this.IconCode.Icons.Count == 0) {
                SourceCodeMethodHeaderCommand sourceCodeMethodHeaderCommand = new SourceCodeMethodHeaderCommand(this.IconMethod);
                BaltieEditorControl baltieEditorControl = CodeLoaderInfo.BaltieEditorControl;
                UserImageOverrideCollection designerUserImageOverrides = (UserImageOverrideCollection) baltieEditorControl.DesignerVariables["Glyphs.UserImageOverrides"];
                if (designerUserImageOverrides != null) {
                    // The override is looked up by method name; a missing override or an empty
                    // image string keeps the default header image.
                    UserImageOverride imageOverride = designerUserImageOverrides.FindOverrideFor(this.IconMethod.Name.Value);
                    string userImage = (imageOverride != null ? imageOverride.UserImage.Value : null);
                    if (userImage != null && userImage.Length > 0) {
                        sourceCodeMethodHeaderCommand.UserImage.Value = userImage;
                    }
                }
                this.IconCode.Icons.Add(sourceCodeMethodHeaderCommand);

                // i counts parameters: the first is preceded by "(", later ones by a comma, and
                // ")" is added only when i > 0. For params a (In) and b (Out) this yields header,
                // "(", a, ",", out, b, ")", with no brackets at all for a parameterless method.
                int i = 0;
                foreach (FixedFormalParameter formalParameter in this.IconMethod.FormalParameters.FixedParameters) {
                    if (i == 0) {
                        this.IconCode.Icons.Add(new RoundBracketCommand(IconDirection.Left));
                    } else {
                        this.IconCode.Icons.Add(new CommaCommand());
                    }
                    // The access keyword icon goes before the variable icon; In adds nothing.
                    switch (formalParameter.Access.Value) {
                        case MELMEREN.SourceCode.ParameterAccess.In:
                            // Ignore. This is default, so no keyword needed.
                            break;
                        case MELMEREN.SourceCode.ParameterAccess.InOut:
                            this.IconCode.Icons.Add(new InOutKeywordCommand());
                            break;
                        case MELMEREN.SourceCode.ParameterAccess.Out:
                            this.IconCode.Icons.Add(new OutKeywordCommand());
                            break;
                        default:
                            Debug.Assert(false, "Unknown ParameterAccess", formalParameter.Access.Value.ToString());
                            break;
                    }
                    this.IconCode.Icons.Add(new VariableHeaderCommand(formalParameter.Name.Value, formalParameter.Type.StringValue.Value));
                    ++i;
                }
                if (i > 0) {
                    this.IconCode.Icons.Add(new RoundBracketCommand(IconDirection.Right));
                }
                IPropertyService propertyService = (IPropertyService) XServiceManager.Services[typeof(IPropertyService)];
                // The setting defaults to true when the key holds no value.
                if (propertyService.RootKey.OpenSubKey("BaltieEditor\\Editing").GetBooleanValue("InsertSectionComment", true)) {
                    IconCodeClass parent = (IconCodeClass) this.IconMethod.Parent;
                    int methodsFound = 0;
                    // Scans members in order and stops at the first IconMethod, so the comment is
                    // added only when this method is the class's first method. With members
                    // [field, M1, M2], M1 gets the comment and M2 does not.
                    for (int memberIndex = 0; memberIndex < parent.Members.Count; memberIndex++) {
                        if (parent.Members[memberIndex] is IconMethod) {
                            if (methodsFound > 0) {
                                break;
                            }
                            ++methodsFound;
                            if (parent.Members[memberIndex] == this.IconMethod) {
                                this.IconCode.Icons.AddRange(new IconCommand[]{
                                        new TextCommentCommand(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Data.IconMethodRowRegion.MainMethodStart"))});
                                break;
                            }
                        }
                    }
                }

                // The end-of-line icon is always last, after any comment.
                this.IconCode.Icons.Add(new EndOfLineCommand());
            }
        }
        #endregion

        #region Constructors
        public IconMethodRowRegion(BaltieEditorCodeLoaderInfo codeLoaderInfo, GlyphCollection startRow, IconMethod owner, SyncBoolObject sync)
            : base(codeLoaderInfo, startRow, owner.IconMethodHeader, owner, sync) {
            // Characters added later are attached through Inserted, and removed ones detached
            // through Removed, so every character in the collection keeps exactly this handler.
            this.IconMethod.Characters.Removed += new CollectionChangeHandler(this.Characters_Removed);
            this.IconMethod.Characters.Inserted += new CollectionChangeHandler(this.Characters_Inserted);
            foreach (AbstractCharacter character in this.IconMethod.Characters) {
                character.AddFirst += new CharacterOccurenceChangedEventHandler(this.IconMethodRowRegion_AddFirst);
            }
        }
        #endregion

        public override bool CanInsertGlyph(Glyph glyph, int x) {
            // An end-of-line glyph at position 0 is accepted whatever the lock state.
            if (x == 0 && glyph is EndOfLineGlyph) {
                return true;
            }
            // A locked header accepts only comments; an unlocked one also accepts the
            // parameter-list glyphs.
            if (this.IconMethod.HeaderLocked.Value) {
                if (glyph is LineCommentGlyph || glyph is TextCommentGlyph) {
                    return true;
                }
            } else {
                if (glyph is InOutKeywordGlyph ||
                    glyph is SquareBracketGlyph ||
                    glyph is LineCommentGlyph ||
                    glyph is RoundBracketGlyph ||
                    glyph is CommaGlyph ||
                    glyph is TextCommentGlyph ||
                    glyph is OutKeywordGlyph ||
                    glyph is VariableHeaderGlyph) {
                    return true;
                }
            }
            // A declaration glyph is accepted only for a vicarious character and only while the
            // header is unlocked.
            if (glyph is BaltieDeclarationGlyph && ((BaltieDeclarationCommand)(((BaltieDeclarationGlyph)glyph).IconCommand)).Character is AbstractVicariousCharacter && !this.IconMethod.HeaderLocked.Value) {
                return true;
            }
            return false;
        }
        protected override RowRegion CreateRegion(ICodeObject item, GlyphCollection startRow) {
            // Together with CanCreateRegion returning false, this region never creates child
            // regions from code objects itself.
            return null;
        }
        public override void RemoveGlyphCommand(Glyph glyph) {
            // Deleting the header glyph removes the whole method from its parent class through an
            // undoable command. When the parent already drives the removal (ParentResponsible is
            // the glyph's command or this region), or the icon code is gone, the ordinary glyph
            // removal runs instead.
            if (this.sync.ParentResponsible != glyph.IconCommand && this.sync.ParentResponsible != this && this.IconCode != null && glyph is SourceCodeMethodHeaderGlyph && this.IconMethod.Parent is Class) {
                Class parentClass = (Class) this.IconMethod.Parent;
                new RemoveFromCollectionCommand(this.CodeLoaderInfo.BaltieEditorControl.UndoRedoEngine.CommandManager, parentClass.Members, this.IconMethod).Execute();
            } else {
                base.RemoveGlyphCommand(glyph);
            }
        }
        /// <summary>
        /// Deleting all icons keeps the method's header; the code below it is emptied.
        /// </summary>
        internal override void RemoveAllGlyphs() {
            // Only the child regions are emptied, so the header row and its icons stay.
            foreach (RowRegion region in ChildRegions) {
                region.RemoveAllGlyphs();
            }
        }
        protected override bool CanCreateRegion(ICodeObject o) {
            return false;
        }
        public override bool ShowToggleMarker {
            get {
                return true;
            }
        }
        public override RowRegion RegionOnNextRow {
            get {
                // The first child region is the method body, which receives declaration lines.
                if (HasChildRegions) {
                    return ChildRegions[0];
                }
                return null;
            }
        }
        /// <summary>
        /// Detaching here keeps a removed character from still adding lines to this method.
        /// </summary>
        private void Characters_Removed(object sender, CollectionChangeArgs e) {
            ((AbstractCharacter)e.Item).AddFirst -= new CharacterOccurenceChangedEventHandler(this.IconMethodRowRegion_AddFirst);
        }
        private void Characters_Inserted(object sender, CollectionChangeArgs e) {
            ((AbstractCharacter)e.Item).AddFirst += new CharacterOccurenceChangedEventHandler(this.IconMethodRowRegion_AddFirst);
        }
        private void IconMethodRowRegion_AddFirst(object sender, CharacterOccurenceChangedEventArgs e) {
            // Nothing is added when the first occurrence is itself a declaration.
            if (!(e.IconCommand is BaltieDeclarationCommand)) {
                BaltieDeclarationCommand declaration = new BaltieDeclarationCommand();
                declaration.Character = (AbstractCharacter)sender;
                Glyph intialiseGlyph = null;
                if (e.IconCommand != null) {
                    // The glyph for the occurrence is looked up only to check whether its row
                    // region is inside a bulk member insertion.
                    intialiseGlyph = this.CodeLoaderInfo.BaltieEditorControl.CommandToGlyph(e.IconCommand);
                }
                if (intialiseGlyph != null) {
                    if (intialiseGlyph.GlyphCollection != null) {
                        if (intialiseGlyph.GlyphCollection.RowRegion is IconCodeRowRegion) {
                            // A nonzero counter means members are being inserted in a loop, and no
                            // declaration line is added for that occurrence.
                            if (((IconCodeRowRegion)intialiseGlyph.GlyphCollection.RowRegion).inMembersInsertedLoop != 0) {
                                return;
                            }
                        }
                    }
                }
                IconMethod iconMethod = this.IconMethod;
                IconCodeClass iconClass = null;
                LittleBaltieCommand littleBaltie = null;
                if (iconMethod.Parent is IconCodeClass) {
                    iconClass = (IconCodeClass)iconMethod.Parent;
                    CharacterCollection characters = iconClass.Characters;
                    // When the class has characters, the declaration is initialised from its first
                    // character, giving "declaration = character".
                    if (characters.Count > 0) {
                        littleBaltie = new LittleBaltieCommand();
                        littleBaltie.Character = characters[0];
                    }
                }
                // The row insertions form one undo step; the finally block closes the operation
                // even if an insert throws.
                this.CodeLoaderInfo.BaltieEditorControl.UndoRedoEngine.BeginUndoRedoOperation();
                try {
                    // Adds a new first line to the body region.
                    GlyphCollection rowOnNextRegion = this.RegionOnNextRow.AddFirstLine();
                    rowOnNextRegion.Insert(0, new IndentCommand());
                    rowOnNextRegion.Insert(1, declaration);
                    if (littleBaltie != null) {
                        rowOnNextRegion.Insert(2, new EqualsCommand());
                        rowOnNextRegion.Insert(3, littleBaltie);
                        rowOnNextRegion.Insert(4, new EndOfLineCommand());
                    } else {
                        rowOnNextRegion.Insert(2, new EndOfLineCommand());
                    }
                } finally {
                    this.CodeLoaderInfo.BaltieEditorControl.UndoRedoEngine.EndUndoRedoOperation();
                }
            }
        }
    }
}
