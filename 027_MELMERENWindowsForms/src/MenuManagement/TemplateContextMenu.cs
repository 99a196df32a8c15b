/*
 * Shows a context menu whose items a MenuBuilder generates from a MenuTemplate, with images
 * handled through a MenuExtender. The image-list provider feeds both of them: its ImageList goes
 * to the extender and its NameMap to the builder. Replacing the provider pushes both values again.
 * A null provider is allowed and leaves both values null.
 */
namespace MELMEREN.Windows.Forms.MenuManagement {
	using System.ComponentModel;

	public class TemplateContextMenu : PopupContextMenu {
		private readonly MenuExtender menuExtender;
		private readonly MenuBuilder menuBuilder;

		private IImageListProvider imageListProvider;

		public TemplateContextMenu(IImageListProvider imageListProvider, MenuTemplate menuTemplate) {
			this.imageListProvider = imageListProvider;
			this.menuExtender = new MenuExtender();
			this.menuExtender.ImageList = (this.imageListProvider != null) ? this.imageListProvider.ImageList : null;
			// The extender's image list is set first, so the builder receives an extender that is
			// already configured.
			this.menuBuilder = new MenuBuilder(this, 0, this.menuExtender,
				(this.imageListProvider != null) ? this.imageListProvider.NameMap : null, menuTemplate);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (menuBuilder != null) menuBuilder.Dispose();
				if (menuExtender != null) menuExtender.Dispose();
			}

			base.Dispose(disposing);
		}

		///////////////////////////////////////////////////////////////////////////////
		// Properties
		///////////////////////////////////////////////////////////////////////////////
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IImageListProvider ImageListProvider {
			get {
				return imageListProvider;
			}
			set {
				// Assigning the same instance does nothing; a different provider, or null, updates
				// the extender and the builder together so they never disagree.
				if (!object.ReferenceEquals(value, this.imageListProvider)) {
					this.imageListProvider = value;
					this.menuExtender.ImageList = (this.imageListProvider != null) ? this.imageListProvider.ImageList : null;
					this.menuBuilder.SetExtenderAndIcons(this.menuExtender, (this.imageListProvider != null) ? this.imageListProvider.NameMap : null);
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MenuTemplate Template {
			get { return this.menuBuilder.Template; }
			set { this.menuBuilder.Template = value; }
		}

		/// <summary>
		/// Counts the visible items in the builder's item collection.
		/// </summary>
		internal int VisibleItemCount {
			get {
				return this.menuBuilder.ItemCollection.VisibleCount;
			}
		}
	} // TemplateContextMenu
} // MELMEREN.Windows.Forms.MenuManagement
