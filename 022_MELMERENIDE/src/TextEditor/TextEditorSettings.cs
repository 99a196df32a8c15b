/*
 * Holds the text editor preferences, loads them from a user settings key, saves them back, and
 * pushes each change to every registered editor. Editors are held through weak references, so
 * registering does not keep them alive, and Register reuses slots whose editor has been collected.
 * Each setter pushes only when the value actually changes. Register applies all current values to
 * a newly added editor, and its DocumentChanged handler re-applies the tab stop whenever that
 * editor gets a new document.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Drawing;
using MELMEREN.XUtility;
using MELMEREN.TextDocument;
using MELMEREN.Windows.Forms.Editor;

namespace MELMEREN.IDE.TextEditor {
	public class TextEditorSettings {
		/// <summary>
		/// Created at class initialisation and loaded from the user settings at that point.
		/// </summary>
		public static readonly TextEditorSettings DefaultInstance=new TextEditorSettings("MELMEREN.IDE.TextEditor",true);
		private readonly string userSettingsKey;
		private Font font=XFontUtility.CreateFont("Courier New",10);
		private bool keepTabs=false;
		private bool enableVirtualSpace=false;
		private bool showAdvancedMembers=false;
		/// <summary>
		/// Holds WeakReference entries that are never removed; UnRegister only clears the target,
		/// so the slot can be reused.
		/// </summary>
		private readonly ArrayList editors=new ArrayList();
		private int tabStop=Document.DefaultTabStop;
		private bool autoListMembers=true;
		private bool autoListParameters=true;
		private int autoListDelay=500;

		public TextEditorSettings(string userSettingsKey,bool loadUp) {
			if(userSettingsKey==null) throw new ArgumentNullException("userSettingsKey");
			this.userSettingsKey=userSettingsKey;
			// With loadUp false, or when the key does not exist, the field defaults above are
			// kept.
			if(loadUp) {
				XUserSettings.Key key=XUserSettings.OpenKey(this.userSettingsKey);
				if(key!=null) {
					string fontName=key.GetValue("FontName");
					if(fontName==null) fontName=font.Name;
					float fontSize;
					try {
						string fs=key.GetValue("FontSize");
						// Parsed with the invariant culture to match Save, so "10.5" reads the
						// same in every locale; a parse failure is reported and the current size
						// is kept.
						if(fs!=null) fontSize=float.Parse(fs,NumberStyles.Float,CultureInfo.InvariantCulture);
						else fontSize=font.Size;
					} catch(Exception ex) {
						ErrorReportingLogger.ReportNonfatalException(ex);
						fontSize=font.Size;
					}

					// The font is rebuilt only when the stored name or size differs from the
					// current Courier New 10.
					if(fontName!=font.Name || fontSize!=font.Size) {
						try {
							System.Drawing.FontFamily f=new FontFamily(fontName);
							// A family without a Regular style keeps the current font; a
							// constructor failure, such as an unknown family name, falls back to
							// Courier New at the stored size.
							if(f.IsStyleAvailable(FontStyle.Regular)) this.Font=XFontUtility.CreateFont(f,fontSize);
						} catch(Exception ex) {
							ErrorReportingLogger.ReportNonfatalException(ex);
							this.Font=XFontUtility.CreateFont("Courier New",(float)fontSize);
						}
					}

					// These go through the setters, but no editors can be registered during
					// construction, so only the fields change.
					this.KeepTabs=key.GetBooleanValue("KeepTabs",keepTabs);
					this.TabStop=key.GetInt32Value("TabStop",tabStop);
					this.AutoListMembers=key.GetBooleanValue("AutoListMembers",autoListMembers);
					this.AutoListParameters=key.GetBooleanValue("AutoListParameters",autoListParameters);
					this.AutoListDelay=key.GetInt32Value("AutoListDelay",autoListDelay);
					this.EnableVirtualSpace=key.GetBooleanValue("EnableVirtualSpace",enableVirtualSpace);
					this.ShowAdvancedMembers=key.GetBooleanValue("ShowAdvancedMembers",showAdvancedMembers);
				}
			}
		}

		public void Save() {
			// Opens the key and writes all nine values; Save(key) expects a non-null key.
			this.Save(XUserSettings.OpenKey(userSettingsKey));
		}

		public void Save(XUserSettings.Key key) {
			key.SetValue("FontName",font.Name);
			key.SetValue("FontSize",font.Size.ToString(CultureInfo.InvariantCulture));
			key.SetBooleanValue("KeepTabs",keepTabs);
			key.SetInt32Value("TabStop",tabStop);
			key.SetBooleanValue("AutoListMembers",autoListMembers);
			key.SetBooleanValue("AutoListParameters",autoListParameters);
			key.SetInt32Value("AutoListDelay",autoListDelay);
			key.SetBooleanValue("EnableVirtualSpace",enableVirtualSpace);
			key.SetBooleanValue("ShowAdvancedMembers",showAdvancedMembers);
		}

		public string UserSettingsKey {
			get {
				return userSettingsKey;
			}
		}

		public Font Font {
			get {
				return font;
			}
			set {
				if(value==null) throw new ArgumentNullException("value");
				// This is a reference comparison, so a new Font with the same name and size still
				// counts as a change and is pushed.
				if(value!=font) {
					font=value;
					foreach(WeakReference r in editors) {
						MELMEREN.Windows.Forms.Editor.TextEditor editor=(MELMEREN.Windows.Forms.Editor.TextEditor)r.Target;
						if(editor!=null) {
							editor.Font=font;
						}
					}
				}
			}
		}

		public bool KeepTabs {
			get {
				return keepTabs;
			}
			set {
				if(value!=keepTabs) {
					keepTabs=value;
					foreach(WeakReference r in editors) {
						MELMEREN.Windows.Forms.Editor.TextEditor editor=(MELMEREN.Windows.Forms.Editor.TextEditor)r.Target;
						if(editor!=null) {
							editor.KeepTabs=keepTabs;
						}
					}
				}
			}
		}

		public int TabStop {
			get {
				return tabStop;
			}
			set {
				if(value!=tabStop) {
					tabStop=value;
					foreach(WeakReference r in editors) {
						MELMEREN.Windows.Forms.Editor.TextEditor editor=(MELMEREN.Windows.Forms.Editor.TextEditor)r.Target;
						if(editor!=null) {
							// The tab stop lives on the document; an editor without a document is
							// skipped, and editor_DocumentChanged applies the value later.
							Document doc=editor.Document;
							if(doc!=null) doc.TabStop=tabStop;
						}
					}
				}
			}
		}

		public bool EnableVirtualSpace {
			get {
				return enableVirtualSpace;
			}
			set {
				if(value!=enableVirtualSpace) {
					enableVirtualSpace=value;
					foreach(WeakReference r in editors) {
						MELMEREN.Windows.Forms.Editor.TextEditor editor=(MELMEREN.Windows.Forms.Editor.TextEditor)r.Target;
						if(editor!=null) {
							editor.Controller.VirtualSpaceEnabled=enableVirtualSpace;
						}
					}
				}
			}
		}

		public bool ShowAdvancedMembers {
			get {
				return showAdvancedMembers;
			}
			set {
				if(value!=showAdvancedMembers) {
					showAdvancedMembers=value;
					foreach(WeakReference r in editors) {
						// Code-completion options exist only on TextEditorBase, so plain editors
						// are skipped.
						TextEditorBase editor=r.Target as TextEditorBase;
						if(editor!=null) {
							editor.CCAdvancedMemberList=showAdvancedMembers;
						}
					}
				}
			}
		}

		public bool AutoListMembers {
			get {
				return autoListMembers;
			}
			set {
				if(value!=autoListMembers) {
					autoListMembers=value;
					foreach(WeakReference r in editors) {
						TextEditorBase editor=r.Target as TextEditorBase;
						if(editor!=null) {
							editor.AutoListMembers=autoListMembers;
						}
					}
				}
			}
		}

		public bool AutoListParameters {
			get {
				return autoListParameters;
			}
			set {
				if(value!=autoListParameters) {
					autoListParameters=value;
					foreach(WeakReference r in editors) {
						TextEditorBase editor=r.Target as TextEditorBase;
						if(editor!=null) {
							editor.AutoListParameters=autoListParameters;
						}
					}
				}
			}
		}

		public int AutoListDelay {
			get {
				return autoListDelay;
			}
			set {
				if(value!=autoListDelay) {
					autoListDelay=value;
					foreach(WeakReference r in editors) {
						TextEditorBase editor=r.Target as TextEditorBase;
						if(editor!=null) {
							editor.AutoListDelay=autoListDelay;
						}
					}
				}
			}
		}

		public void Register(MELMEREN.Windows.Forms.Editor.TextEditor editor) {
			if(editor==null) throw new ArgumentNullException("editor");
			WeakReference emptyRef;
			// Returns the live slot for this editor, or null; emptyRef receives a slot whose
			// target has been collected, if one was seen.
			WeakReference wRef=FindEditorRef(editor,out emptyRef);
			if(wRef==null) {
				if(emptyRef==null) {
					// The list grows only when no collected slot is free to reuse.
					editors.Add(wRef=new WeakReference(editor));
				}
				else emptyRef.Target=editor;
				// Subscribing only on first registration keeps a repeated Register from attaching
				// the handler twice.
				editor.DocumentChanged+=new EventHandler(editor_DocumentChanged);
				editor.Font=font;
				editor.KeepTabs=keepTabs;
				Document doc=editor.Document;
				if(doc!=null) doc.TabStop=tabStop;
				DocumentController controller=editor.Controller;
				if(controller!=null) controller.VirtualSpaceEnabled=enableVirtualSpace;
				TextEditorBase te=editor as TextEditorBase;
				if(te!=null) {
					te.AutoListMembers=autoListMembers;
					te.AutoListParameters=autoListParameters;
					te.AutoListDelay=autoListDelay;
					te.CCAdvancedMemberList=showAdvancedMembers;
				}
			}
		}

		public void UnRegister(MELMEREN.Windows.Forms.Editor.TextEditor editor) {
			if(editor==null) throw new ArgumentNullException("editor");
			WeakReference emptyRef;
			WeakReference wRef=FindEditorRef(editor,out emptyRef);
			if(wRef!=null) {
				// Clearing the target frees the slot for reuse; the list entry stays.
				wRef.Target=null;
				editor.DocumentChanged-=new EventHandler(editor_DocumentChanged);
			}
		}

		private WeakReference FindEditorRef(MELMEREN.Windows.Forms.Editor.TextEditor editor,out WeakReference emptyRef) {
			emptyRef=null;
			Object o;
			// The first match returns at once; otherwise emptyRef ends as the last collected slot
			// seen.
			foreach(WeakReference r in editors) if((o=r.Target)==editor) return r;
			else if(o==null) emptyRef=r;
			return null;
		}

		private void editor_DocumentChanged(object sender,EventArgs e) {
			// The sender is the editor that raised the event, so its new document receives the
			// current tab stop.
			Document doc=((MELMEREN.Windows.Forms.Editor.TextEditor)sender).Document;
			if(doc!=null) doc.TabStop=tabStop;
		}
	}
}
