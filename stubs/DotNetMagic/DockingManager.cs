// Stand-in for Crownwood DotNetMagic's Docking.DockingManager: docks contents at the edges of a
// container. Here a shown content's control is put into the container as a plain docked control
// (its own Dock decides where), behind the container's own controls, and a hidden one is taken out.
using System;
using System.Windows.Forms;
using System.Xml;
using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Docking
{
	/// <summary>
	/// Shows and hides the <see cref="Contents"/> in a container and saves which of them are shown.
	/// </summary>
	public class DockingManager : IDisposable
	{
		private readonly ContainerControl container;
		private readonly VisualStyle style;
		private readonly ContentCollection contents;

		public DockingManager(ContainerControl container, VisualStyle style)
		{
			if (container == null) throw new ArgumentNullException("container");
			this.container = container;
			this.style = style;
			this.contents = new ContentCollection(this);
		}

		public ContainerControl Container
		{
			get { return container; }
		}

		public VisualStyle Style
		{
			get { return style; }
		}

		public ContentCollection Contents
		{
			get { return contents; }
		}

		/// <summary>
		/// Shows <paramref name="content"/> in the container, adding it to <see cref="Contents"/>
		/// if it is not there yet.
		/// </summary>
		public void ShowContent(Content content)
		{
			if (content == null) throw new ArgumentNullException("content");
			if (!contents.Contains(content))
			{
				// Adding to the collection calls back here.
				contents.Add(content);
				return;
			}
			Control control = content.Control;
			if (control.Parent != container)
			{
				// Added last, so it docks before the container's own (Fill) controls take the rest.
				container.Controls.Add(control);
			}
			content.SetVisible(true);
		}

		/// <summary>
		/// Hides <paramref name="content"/>; it stays in <see cref="Contents"/>.
		/// </summary>
		public void HideContent(Content content)
		{
			if (content == null) throw new ArgumentNullException("content");
			content.SetVisible(false);
		}

		internal void Detach(Content content)
		{
			if (content.Control.Parent == container)
				container.Controls.Remove(content.Control);
			content.SetVisible(false);
		}

		/// <summary>
		/// Writes which contents are shown, by their unique names.
		/// </summary>
		public void SaveConfigToXml(XmlTextWriter xmlOut)
		{
			if (xmlOut == null) throw new ArgumentNullException("xmlOut");
			xmlOut.WriteStartElement("DockingConfig");
			foreach (Content content in contents)
			{
				xmlOut.WriteStartElement("Content");
				xmlOut.WriteAttributeString("UniqueName", content.UniqueName);
				xmlOut.WriteAttributeString("Visible", content.Visible ? "True" : "False");
				xmlOut.WriteEndElement();
			}
			xmlOut.WriteEndElement();
			xmlOut.Flush();
		}

		/// <summary>
		/// Shows and hides the contents as a layout written by <see cref="SaveConfigToXml"/> says;
		/// names it does not know are skipped.
		/// </summary>
		public void LoadConfigFromXml(XmlTextReader xmlIn)
		{
			if (xmlIn == null) throw new ArgumentNullException("xmlIn");
			while (xmlIn.Read())
			{
				if (xmlIn.NodeType != XmlNodeType.Element || xmlIn.Name != "Content")
					continue;
				Content content = contents[xmlIn.GetAttribute("UniqueName")];
				if (content == null)
					continue;
				if (xmlIn.GetAttribute("Visible") == "False")
					HideContent(content);
				else
					ShowContent(content);
			}
		}

		public void Dispose()
		{
			contents.Clear();
		}
	}
}
