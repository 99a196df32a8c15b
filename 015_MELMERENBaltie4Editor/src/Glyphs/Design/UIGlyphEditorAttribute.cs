using System;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>
	/// Names an inline editor of a glyph class: the <see cref="UIGlyphEditor"/> type and the
	/// control it hosts. The first attribute gives the editor a glyph opens by default.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class UIGlyphEditorAttribute : Attribute
	{
		private readonly Type control;
		private readonly Type editorType;

		/// <summary>
		/// An editor created as <c>new editorType(BaltieEditorControl, new control())</c>; one
		/// instance serves every glyph class naming the same control.
		/// </summary>
		public UIGlyphEditorAttribute(Type control, Type editorType)
		{
			if (editorType == null)
				throw new ArgumentNullException("editorType");
			this.control = control;
			this.editorType = editorType;
		}

		/// <summary>
		/// An editor created as <c>new editorType(BaltieEditorControl)</c> for each glyph class.
		/// </summary>
		public UIGlyphEditorAttribute(Type editorType) : this(null, editorType)
		{
		}

		/// <summary>
		/// Gets the type of the hosted control (an <see cref="IUIEditorControl"/>), or null.
		/// </summary>
		public Type Control
		{
			get { return control; }
		}

		/// <summary>
		/// Gets the type of the <see cref="UIGlyphEditor"/>.
		/// </summary>
		public Type EditorType
		{
			get { return editorType; }
		}
	}
}
