/*
 * Provides glyph images and a model picker backed by XModel objects that are identified by string
 * names. CreateCookie looks up an XModel by name and subscribes to its preview-image changes, and
 * DestroyCookie removes that subscription. The drawing and sizing methods read the model's preview
 * image. Activate stores a callback and shows a lazily created viewer; when the viewer
 * deactivates, the callback receives the selected model's name or null. Both preview changes and
 * clearing of the model pool call InvalidateEditors.
 */
using System;
using System.Drawing;

using MELMEREN.XSpace;

using MELMEREN.ModelEditor;
using MELMEREN.Windows.Forms;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	public class Conjure3DXModelProvider : AbstractModelProvider
	{
		/// <summary>
		/// Created on the first read of Instance; the constructor is private, so this is the only
		/// way to obtain a provider.
		/// </summary>
		private static Conjure3DXModelProvider instance = null;

		public static Conjure3DXModelProvider Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new Conjure3DXModelProvider();
				}
				return instance;
			}
		}

		/// <summary>
		/// Makes sure the static PoolCleared handler is attached only once, on the first
		/// CreateCookie call.
		/// </summary>
		private bool poolClearedAttached = false;

		private Conjure3DXModelProvider()
		{
		}

		public override Type ModelIdentifierType
		{
			get
			{
				return typeof (string);
			}
		}

		public override bool DrawImage(object cookie, Graphics g, int x, int y, int w, int h)
		{
			XModel model = cookie as XModel;
			// Any cookie that is not an XModel, including null, is reported as a null argument.
			if (model == null)
			{
				throw new ArgumentNullException("cookie");
			}

			if (model.PreviewImage != null)
			{
				g.DrawImage(model.PreviewImage, x, y, w, h);
				return true;
			}
			// Returning false tells the caller that nothing was drawn because the model has no
			// preview yet.
			return false;
		}

		public override bool DrawImage(object cookie, Graphics g, int x, int y)
		{
			XModel model = cookie as XModel;
			if (model == null)
			{
				throw new ArgumentNullException("cookie");
			}

			if (model.PreviewImage != null)
			{
				g.DrawImageUnscaled(model.PreviewImage, x, y);
				return true;
			}
			return false;
		}

		public override object CreateCookie(Glyph glyph, string modelName)
		{
			if (!poolClearedAttached)
			{
				poolClearedAttached = true;
				XModel.PoolCleared += new EventHandler(XModel_PoolCleared);
			}

			if (glyph == null)
			{
				throw new ArgumentNullException("glyph");
			}

			XModel model = XModel.Get(modelName, true);			
			// Each call adds one handler, and DestroyCookie removes one matching delegate, so
			// every created cookie needs one matching DestroyCookie.
			model.PreviewImageChanged += new EventHandler(model_PreviewImageChanged);

			return model;
		}

		public override void DestroyCookie(object cookie)
		{
            XModel model = cookie as XModel;
            if (model == null)
            {
                throw new ArgumentNullException("cookie");
            }
            model.PreviewImageChanged -= new EventHandler(model_PreviewImageChanged);
		}

		public override Size GetImageSize(object cookie)
		{
			XModel model = cookie as XModel;
			if (model == null)
			{
				throw new ArgumentNullException("cookie");
			}

			if (model.PreviewImage == null)
			{
				return Size.Empty;
			}
			return model.PreviewImage.Size;
		}

        public override Rectangle GetImageRectangle(object cookie)
        {
            // The rectangle is the same for every cookie, whatever its preview size.
            return new Rectangle(6, 1, 27, 27);
        }
        
        XModelViewer viewer = null;

		private XModelViewer Viewer
		{
			get
			{
				// The viewer and its event subscriptions are set up only once.
				if (viewer == null)
				{
					viewer = new XModelViewer();
					XModelViewerForm.EditModelRequest += new EventHandler(OnEditModelRequest);
					viewer.ViewerDeactived += new EventHandler(viewer_ViewerDeactived);
				}
				return viewer;
			}
		}

		private void OnEditModelRequest(object sender, EventArgs e)
		{
			ModelEditorApp.Show(ApplicationManager.ApplicationMainForm, viewer.SelectedModel);
		}

		private ModelViewerCallback callback;

		public override void Activate(SimpleDragDropController dragDropController, ModelViewerCallback callback, bool moveCursor, object highlightedObject)
		{
			if (callback == null)
			{
				throw new ArgumentNullException("callback");
			}
			this.callback = callback;
			Viewer.ActivateViewer(ApplicationManager.ApplicationMainForm);
		}

		private void viewer_ViewerDeactived(object sender, EventArgs e)
		{
			// The callback receives the name string, matching ModelIdentifierType, or null when
			// nothing is selected; it is then dropped until the next Activate.
			callback(viewer.SelectedModel == null ? null : viewer.SelectedModel.Name);
			callback = null;
		}

		public override bool ShouldDrawBackground(object cookie)
		{
			return true;
		}

		private void XModel_PoolCleared(object sender, EventArgs e)
		{
			InvalidateEditors();
		}

		private void model_PreviewImageChanged(object sender, EventArgs e)
		{
			InvalidateEditors();
		}
	}
}
