/*
 * Collection editor for studies that does not create new items.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Media;

namespace DravoTec.WinForms.Statistical
{
	public sealed class StudiesCollectionEditor : CollectionEditor
	{
		private Type m_type;

		public StudiesCollectionEditor(Type type) : base(type)
		{
			m_type = type;
		}

		protected override object CreateInstance(Type itemType)
		{
			// Adding an item only plays the system Hand sound and supplies no instance.
			SystemSounds.Hand.Play();
			return null;
		}
	}
}
