using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using MELMEREN.SourceCode;
using MELMEREN.TextDocument;

namespace MELMEREN.Windows.Forms.Editor
{
    /// <summary>
    /// A popup under a call being typed in a <see cref="TextEditor"/> that shows the parameters of
    /// the called method, the current parameter highlighted by its items, and its documentation.
    /// Up and Down switch between the overloads, Escape closes the popup. The popup follows two
    /// regions of the text: when the caret leaves the visibility region (the call) the popup
    /// closes, when it leaves the parameter region (the current argument) the owner is told.
    /// </summary>
    public class ParameterListWindow : RectAnchoredWindow
    {
        #region Item collection
        /// <summary>
        /// The overloads shown by a <see cref="ParameterListWindow"/>.
        /// </summary>
        public sealed class ItemCollection : IEnumerable
        {
            private readonly ArrayList list = new ArrayList();
            private readonly ParameterListWindow owner;

            internal ItemCollection(ParameterListWindow owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Gets the count of overloads.
            /// </summary>
            public int Count
            {
                get { return list.Count; }
            }

            /// <summary>
            /// Gets the overload at <paramref name="index"/>.
            /// </summary>
            public IParameterListWindowItem this[int index]
            {
                get { return (IParameterListWindowItem)list[index]; }
            }

            /// <summary>
            /// Appends an overload and returns its index.
            /// </summary>
            public int Add(IParameterListWindowItem item)
            {
                if (item == null)
                    throw new ArgumentNullException("item");
                int index = list.Add(item);
                owner.UpdateText();
                return index;
            }

            /// <summary>
            /// Removes all overloads.
            /// </summary>
            public void Clear()
            {
                list.Clear();
                owner.UpdateText();
            }

            public IEnumerator GetEnumerator()
            {
                return list.GetEnumerator();
            }
        }
        #endregion

        #region State
        private const int MaxTextWidth = 500;

        private readonly ItemCollection items;
        private readonly MarkupLabel label;
        private readonly PrivateKeyboardController keyboardController;
        private readonly TextPointCoordinatesEventHandler textCursor_CoordinatesChanged_Handler;
        private readonly TextReplaceEventHandler text_Changed_Handler;
        private readonly TextChangingEventHandler text_Changing_Handler;
        private bool textChanging;
        private TextEditor editor;
        private Document trackedDocument;
        private TextCoordinates anchorCoordinates;
        private TextCoordinates visibilityStart, visibilityEnd;
        private TextCoordinates parameterStart, parameterEnd;
        private int selectedIndex;
        private int parameterIndex = -1;
        private int updating;
        #endregion

        #region ctor
        /// <summary>
        /// Creates an empty, hidden window.
        /// </summary>
        public ParameterListWindow()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Text = string.Empty;
            BackColor = SystemColors.Info;

            label = new MarkupLabel();
            label.Location = Point.Empty;
            label.BackColor = SystemColors.Info;
            label.ForeColor = SystemColors.InfoText;
            label.WordWrap = true;
            label.MaxWidth = MaxTextWidth;
            label.AutoSize = true;
            label.SizeChanged += label_SizeChanged;
            Controls.Add(label);

            items = new ItemCollection(this);
            keyboardController = new PrivateKeyboardController(this);
            textCursor_CoordinatesChanged_Handler = textCursor_CoordinatesChanged;
            text_Changed_Handler = text_Changed;
            text_Changing_Handler = text_Changing;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Editor = null;
            base.Dispose(disposing);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the overloads shown.
        /// </summary>
        [Browsable(false)]
        public ItemCollection Items
        {
            get { return items; }
        }

        /// <summary>
        /// Gets or sets the index of the overload shown.
        /// </summary>
        [Browsable(false)]
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                UpdateText();
            }
        }

        /// <summary>
        /// Gets or sets the index of the current parameter, -1 for none.
        /// </summary>
        [Browsable(false)]
        public int ParameterIndex
        {
            get { return parameterIndex; }
            set
            {
                parameterIndex = value;
                UpdateText();
            }
        }

        /// <summary>
        /// Gets the markup text shown for the selected overload.
        /// </summary>
        [Browsable(false)]
        public string DocumentationText
        {
            get { return label.Text; }
        }

        /// <summary>
        /// Gets or sets the editor the window follows.
        /// </summary>
        [Browsable(false)]
        public TextEditor Editor
        {
            get { return editor; }
            set
            {
                if (editor == value)
                    return;
                if (editor != null)
                    editor.Controller.TextCursor.CoordinatesChanged -= textCursor_CoordinatesChanged_Handler;
                TrackDocument(null);
                editor = value;
                if (editor != null)
                    editor.Controller.TextCursor.CoordinatesChanged += textCursor_CoordinatesChanged_Handler;
                SetAnchorSettings(value);
            }
        }

        /// <summary>
        /// Gets or sets the start of the call; the window is shown below it.
        /// </summary>
        [Browsable(false)]
        public TextCoordinates AnchorCoordinates
        {
            get { return anchorCoordinates; }
            set
            {
                anchorCoordinates = value;
                if (editor != null)
                {
                    Point pt = editor.CoordinatesToPoint(value);
                    SetAnchorSettings(new Rectangle(pt, new Size(1, (int)Math.Ceiling(editor.LineHeight))),
                        RectAnchorPreferences.Bottom | RectAnchorPreferences.Toggling);
                }
            }
        }

        /// <summary>
        /// Gets the keyboard controller to add to <see cref="Editor"/>: Up and Down switch the
        /// overload and Escape closes the window while it is shown.
        /// </summary>
        [Browsable(false)]
        public IKeyboardController KeyboardController
        {
            get { return keyboardController; }
        }

        /// <summary>
        /// The window is shown without taking the focus from the editor.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Delays the update of the shown text while overloads are changed.
        /// </summary>
        public void BeginUpdate()
        {
            updating++;
        }

        /// <summary>
        /// Shows the text after <see cref="BeginUpdate"/>.
        /// </summary>
        public void EndUpdate()
        {
            if (updating > 0 && --updating == 0)
                UpdateText();
        }

        /// <summary>
        /// Sets the region of the text in which the caret keeps the window shown.
        /// </summary>
        public void VisibilityRegionSet(TextCoordinates start, TextCoordinates end)
        {
            visibilityStart = start;
            visibilityEnd = end;
            TrackDocument(editor != null ? editor.Document : null);
        }

        /// <summary>
        /// Sets the region of the current argument.
        /// </summary>
        public void ParameterRegionSet(TextCoordinates start, TextCoordinates end)
        {
            parameterStart = start;
            parameterEnd = end;
            TrackDocument(editor != null ? editor.Document : null);
        }

        /// <summary>
        /// Called when the caret left the visibility region; the window is already hidden.
        /// </summary>
        protected virtual void OnVisibilityRegionEscaped(TextPointCoordinatesEventArgs e)
        {
        }

        /// <summary>
        /// Called when the caret left the region of the current argument (but not the call).
        /// </summary>
        protected virtual void OnParameterRegionEscaped(TextPointCoordinatesEventArgs e)
        {
        }

        /// <summary>
        /// Builds the markup text of the selected overload: its position among the overloads, the
        /// header and the documentation of the current parameter.
        /// </summary>
        private void UpdateText()
        {
            if (updating > 0)
                return;
            StringBuilder text = new StringBuilder();
            if (items.Count > 0)
            {
                selectedIndex = Math.Max(0, Math.Min(selectedIndex, items.Count - 1));
                if (items.Count > 1)
                    text.Append(selectedIndex + 1).Append('/').Append(items.Count).Append("  ");
                IParameterListWindowItem item = items[selectedIndex];
                item.AppendText(text, parameterIndex);
                StringBuilder documentation = new StringBuilder();
                item.AppendDocumentationText(documentation, parameterIndex);
                if (documentation.Length > 0)
                    text.Append('\n').Append(documentation.ToString());
            }
            label.Text = text.ToString();
        }

        /// <summary>
        /// Follows the edits of <paramref name="document"/> with the regions.
        /// </summary>
        private void TrackDocument(Document document)
        {
            if (trackedDocument == document)
                return;
            if (trackedDocument != null)
            {
                trackedDocument.Text.Changing -= text_Changing_Handler;
                trackedDocument.Text.Changed -= text_Changed_Handler;
            }
            trackedDocument = document;
            textChanging = false;
            if (trackedDocument != null)
            {
                trackedDocument.Text.Changing += text_Changing_Handler;
                trackedDocument.Text.Changed += text_Changed_Handler;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible && editor != null)
            {
                Form form = editor.FindForm();
                if (form != null && form != this && Owner == null)
                    Owner = form;
            }
            base.OnVisibleChanged(e);
        }

        protected override void OnAutoHideRequest(EventArgs e)
        {
            base.OnAutoHideRequest(e);
            Hide();
        }
        #endregion

        #region Event handlers
        private void label_SizeChanged(object sender, EventArgs e)
        {
            ClientSize = label.Size;
        }

        /// <summary>
        /// The caret moves with an edit before the regions do, so it is checked after the edit.
        /// </summary>
        private void text_Changing(object sender, TextChangingEventArgs e)
        {
            textChanging = true;
        }

        /// <summary>
        /// An edit moves the regions with the text; typing at their end extends them.
        /// </summary>
        private void text_Changed(object sender, TextReplaceEventArgs e)
        {
            visibilityStart = TextCoordinates.Patch(visibilityStart, e.Start, e.End, e.NewEnd);
            visibilityEnd = TextCoordinates.Patch(visibilityEnd, e.Start, e.End, e.NewEnd, true);
            parameterStart = TextCoordinates.Patch(parameterStart, e.Start, e.End, e.NewEnd);
            parameterEnd = TextCoordinates.Patch(parameterEnd, e.Start, e.End, e.NewEnd, true);
            textChanging = false;
            if (editor != null)
            {
                ITextPoint textCursor = editor.Controller.TextCursor;
                TextCoordinates caret = textCursor.Coordinates;
                CheckCaret(new TextPointCoordinatesEventArgs(textCursor, caret, caret));
            }
        }

        private void textCursor_CoordinatesChanged(object sender, TextPointCoordinatesEventArgs e)
        {
            if (!textChanging)
                CheckCaret(e);
        }

        /// <summary>
        /// Closes the window or tells the owner when the caret left a region.
        /// </summary>
        private void CheckCaret(TextPointCoordinatesEventArgs e)
        {
            if (!Visible)
                return;
            TextCoordinates caret = e.NewCoordinates;
            if (caret < visibilityStart || caret > visibilityEnd)
            {
                Hide();
                OnVisibilityRegionEscaped(e);
            }
            else if (caret < parameterStart || caret > parameterEnd)
            {
                OnParameterRegionEscaped(e);
            }
        }
        #endregion

        #region PrivateKeyboardController
        /// <summary>
        /// Switches the overload with Up and Down and closes the window with Escape.
        /// </summary>
        private sealed class PrivateKeyboardController : DisposableObject, IKeyboardController
        {
            private readonly ParameterListWindow owner;

            public PrivateKeyboardController(ParameterListWindow owner)
            {
                this.owner = owner;
            }

            public bool IsAwaited(TextEditor editor, Keys keyData)
            {
                if (!owner.Visible)
                    return false;
                return keyData == Keys.Escape || (owner.items.Count > 1 && (keyData == Keys.Up || keyData == Keys.Down));
            }

            public bool IsAwaited(TextEditor editor, char charCode, Keys modifierKeys)
            {
                return false;
            }

            public KeyboardProcessResult ProcessDown(TextEditor editor, Keys keyData, bool alreadyProcessed)
            {
                if (alreadyProcessed || !IsAwaited(editor, keyData))
                    return KeyboardProcessResult.NoAction;
                int count = owner.items.Count;
                switch (keyData)
                {
                    case Keys.Up:
                        owner.SelectedIndex = (owner.selectedIndex + count - 1) % count;
                        break;
                    case Keys.Down:
                        owner.SelectedIndex = (owner.selectedIndex + 1) % count;
                        break;
                    default:
                        owner.Hide();
                        break;
                }
                return KeyboardProcessResult.Dump;
            }

            public KeyboardProcessResult ProcessUp(TextEditor editor, Keys keyData, bool alreadyProcessed)
            {
                return KeyboardProcessResult.NoAction;
            }

            public KeyboardProcessResult ProcessChar(TextEditor editor, char charCode, Keys modifierKeys, bool alreadyProcessed)
            {
                return KeyboardProcessResult.NoAction;
            }
        }
        #endregion
    }
}
