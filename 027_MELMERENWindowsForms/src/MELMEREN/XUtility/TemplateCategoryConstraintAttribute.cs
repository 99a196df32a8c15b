using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Limits a member to programs of one template category, "2D" or "3D": the editor's help
	/// lists it only for programs of that category. The editor finds this attribute by its full
	/// name, MELMEREN.XUtility.TemplateCategoryConstraintAttribute, and reads
	/// <see cref="TemplateCategory"/>.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
	public sealed class TemplateCategoryConstraintAttribute : Attribute
	{
		private readonly string templateCategory;

		public TemplateCategoryConstraintAttribute(string templateCategory)
		{
			this.templateCategory = templateCategory;
		}

		/// <summary>
		/// The template category the member belongs to.
		/// </summary>
		public string TemplateCategory
		{
			get { return this.templateCategory; }
		}
	}
}
