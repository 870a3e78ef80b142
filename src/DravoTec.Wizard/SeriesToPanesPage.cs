/*
 * Holds the index ranges of series that must share a pane. When the grid is built, consecutive
 * series counted by one gallery object's GetNumSeries form one PaneGroup: it opens with the first
 * series index and gets its end index when the next group starts or the loop ends. When a pane is
 * picked, FindGroup locates the edited row's group so every series in that range moves along.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using DravoTec.Designer;

namespace DravoTec.Wizard
{
	[ToolboxItem(false)]
	public partial class SeriesToPanesPage : UserControl, IWizardPage
	{
		#region class PaneGroup

		/// <summary>
		/// An inclusive range of series indices plus the gallery of the series that opened it.
		/// </summary>
		private class PaneGroup
		{
			private int beginIndex;
			private int endIndex;

			private WinForms.Gallery gallery;

			public PaneGroup()
			{
				Init();
			}

			public PaneGroup(int begin)
			{
				Init();
				this.beginIndex = begin;
			}

			public PaneGroup(int begin, int end)
			{
				Init();
				this.beginIndex = begin;
				this.endIndex = end;
			}

			/// <summary>
			/// A value of -1 means unset, so a group built with only a start index keeps end -1
			/// until SetEndIndex is called.
			/// </summary>
			private void Init()
			{
				this.beginIndex = -1;
				this.endIndex = -1;
				this.gallery = WinForms.Gallery.Bar;
			}

			public int GetStartIndex()
			{
				return beginIndex;
			}

			public void SetStartIndex(int value)
			{
				this.beginIndex = value;
			}

			public int GetEndIndex()
			{
				return endIndex;
			}

			public void SetEndIndex(int value)
			{
				this.endIndex = value;
			}

			public WinForms.Gallery GetGallery()
			{
				return gallery;
			}

			public void SetGallery(WinForms.Gallery value)
			{
				this.gallery = value;
			}

			/// <summary>
			/// True only when the range spans more than one series: begin 2, end 4 gives true,
			/// while begin 3, end 3 or an unset end of -1 gives false.
			/// </summary>
			public bool HasSeriesRange()
			{
				return this.endIndex > this.beginIndex;
			}

			public sealed class Collection : ICollection
			{
				private ArrayList arrayList;

				public Collection()
				{
					this.arrayList = new ArrayList();
				}

				public PaneGroup this[int n]
				{
					get { return (PaneGroup)this.arrayList[n]; }
				}

				public void Insert(int index, PaneGroup galleryGroup)
				{
					this.arrayList.Insert(index, galleryGroup);
				}

				public void Add(PaneGroup galleryGroup)
				{
					this.arrayList.Add(galleryGroup);
				}

				/// <summary>
				/// Returns the first group whose inclusive range contains the index, or null if
				/// none does; with groups 0–1 and 2–4, index 3 returns the second.
				/// </summary>
				public PaneGroup FindGroup(int index)
				{
					PaneGroup returnValue = null;

					foreach (PaneGroup gallery in this.arrayList)
					{
						if ((index >= gallery.GetStartIndex()) && (index <= gallery.GetEndIndex()))
						{
							returnValue = gallery;
							break;
						}
					}

					return returnValue;
				}

				public bool IsSynchronized
				{
					get { return this.arrayList.IsSynchronized; }
				}

				public int Count
				{
					get { return this.arrayList.Count; }
				}

				public void CopyTo(Array array, int index)
				{
					this.arrayList.CopyTo(array, index);
				}

				public object SyncRoot
				{
					get { return this.arrayList.SyncRoot; }
				}

				public IEnumerator GetEnumerator()
				{
					return this.arrayList.GetEnumerator();
				}

				public ArrayList List
				{
					get { return this.arrayList; }
				}
			}
		}
		#endregion
	}
}
