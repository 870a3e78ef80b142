using System;
using System.ComponentModel;

namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// Which region labels are drawn: none at all, only those of the detail level shown, or those
	/// of the level shown and deeper ones (not the parents'). With none set every level's labels
	/// follow the point label settings.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class LabelStylesSettings
	{
		MapGallery gallery;
		bool showNothing;
		bool showThisLevelOnly;
		bool dontShowParentLevels;

		internal LabelStylesSettings(MapGallery gallery)
		{
			this.gallery = gallery;
		}

		[DefaultValue(false), NotifyParentProperty(true)]
		public bool ShowNothing
		{
			get { return showNothing; }
			set { showNothing = value; Changed(); }
		}

		[DefaultValue(false), NotifyParentProperty(true)]
		public bool ShowThisLevelOnly
		{
			get { return showThisLevelOnly; }
			set { showThisLevelOnly = value; Changed(); }
		}

		[DefaultValue(false), NotifyParentProperty(true)]
		public bool DontShowParentLevels
		{
			get { return dontShowParentLevels; }
			set { dontShowParentLevels = value; Changed(); }
		}

		private void Changed()
		{
			if (gallery == null)
				return;
			gallery.AttributesChanged = true;
			if (gallery.MapElementCollection != null)
				gallery.MapElementCollection.ForceApplyDefaultAttributes = true;
			gallery.Repaint(DravoTec.WinForms.Internal.RepaintFlags.GalleryChanged);
		}

		public override string ToString()
		{
			return string.Empty;
		}
	}
}
