/*
 * Keeps, for a collection whose items expose text, a count of non-empty labels and the largest
 * measured label width and height, so layout need not re-measure every item. Items added are bound
 * back to the collection, and text changes reach UpdateText, which adjusts the count and cached
 * extent step by step or marks the cache invalid, then asks the ambient to repaint. The count is
 * tracked only after CountNotEmpty first rebuilds it, and the extent cache becomes valid only when
 * GetTextExtent is called with overrideTrackCollection set. Loading, clearing and a new ambient
 * under FastLegends reset these flags so the next query rebuilds them.
 */
namespace DravoTec.WinForms {
	using DravoTec.WinForms;
	using DravoTec.WinForms.Internal;
	using System;
	using System.Drawing;

	/// <summary>
	/// Base for classes that need to maintain count of non-empty labels.
	/// </summary>
	public abstract class LabelAwareCollection : RequiresAmbientCollection, IRequiresAmbient, IPersistable, ILabelCollection, ConditionalAttributesCollection2 {
		/// <summary>
		/// When set, maxSize, maxWidthIndex, maxHeightIndex and font describe the current texts;
		/// trackCollectionItems means UpdateText keeps nonEmptyCount current.
		/// </summary>
		bool cacheIsValid;
        bool trackCollectionItems;
		int maxWidthIndex;
		int maxHeightIndex;
		Size maxSize;

        int nonEmptyCount;
        Font font;

		/// <summary>
		/// Initializes a new instance of the <see cref="LabelAwareCollection"/> class.
		/// </summary>
        /// <param name="supportPosition">Indicates whether this instance is able to report its index within collection.</param>
		protected LabelAwareCollection(bool supportPosition, RepaintFlags repaintFlags) : this(null, supportPosition, repaintFlags) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LabelAwareCollection"/> class.
		/// </summary>
		/// <param name="ambient">Ambient</param>
        /// <param name="supportPosition">Indicates whether this instance is able to report its index within collection.</param>
		protected LabelAwareCollection(IAmbient ambient, bool supportPosition, RepaintFlags repaintFlags) : base(ambient, supportPosition, repaintFlags) {
            ClearCount();
			if (ambient != null)
                ambient.ReloadLegendBox();
		}

		#region IRequiresAmbient Members

		/// <summary>
		/// Under FastLegends both caches are dropped, so counts and extents are rebuilt against the
		/// new ambient.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			base.SetAmbient(ambient);
			if (ambient.ScaleInfo.IsStyle(ChartStyles.FastLegends))
                ResetValidationFlags();
			ambient.ReloadLegendBox();
		}

		#endregion

		#region IPersistable Members

		void IPersistable.Serialize(bool saving, IPersistBase ser) {
			Serialize(saving);
		}

        /// <summary>
        /// Only loading invalidates the caches, because deserialized texts never passed through
        /// UpdateText.
        /// </summary>
        protected void Serialize(bool saving) {
            if (!saving) {
                this.ResetValidationFlags();
            }
        }
		#endregion

		#region ILabelCollection Members

        /// <summary>
        /// The full scan runs once; after it, UpdateText keeps the count current until a reset
        /// clears trackCollectionItems.
        /// </summary>
        int ILabelCollection.CountNotEmpty {
			get {
				if (!this.trackCollectionItems) {
                    RecalculateCache();
				}

				return this.nonEmptyCount;
			}
		}

		bool ILabelCollection.IsEmpty {
			get {
				return Count == 0;
			}
		}

		void ILabelCollection.Clear() {
            ClearCount();
		}

		/// <summary>
		/// Returns the largest width and height among the texts of this collection.
		/// </summary>
		/// <param name="gr">Graphics used to measure the texts.</param>
		/// <param name="font">Font used to measure the texts.</param>
		/// <param name="overrideTrackCollection">Indicates whether a newly measured extent is kept for later calls.</param>
		/// <param name="hasItems">Indicates whether the extent was measured in this call.</param>
		/// <returns>Maximum value between extents.</returns>
		Size ILabelCollection.GetTextExtent(IGraphicsEx gr, Font font, bool overrideTrackCollection, out bool hasItems) {
			// With a valid cache but another font, or while printing, only the two remembered
			// labels are re-measured; if label 3 was widest, its width in the new font is
			// returned, relying on it still being the widest.
			if (this.cacheIsValid && (font != this.font || this.Ambient.ScaleInfo.IsPrinting) && gr != null) {
				ILabelCollection labels = this;
				int width = (int)gr.MeasureString(labels[this.maxWidthIndex], font).Width;
				int height = (int)gr.MeasureString(labels[this.maxHeightIndex], font).Height;
				hasItems = true;
				return new Size(width, height);
			}

			hasItems = false;

			// Without gr, a temporary graphics from the ambient is used and disposed even if
			// measuring throws.
			if (!this.cacheIsValid) {
				if (gr == null) {
					IGraphicsEx gx = ChartUtils.GetGx(Ambient);
					try {
						GetCacheSize(gx, font);
					}
					finally {
						gx.Dispose();
					}
				}
				else {
					GetCacheSize(gr, font);
				}
				hasItems = true;

				// Without overrideTrackCollection the measured size is returned but not marked
				// valid, so the next call measures again.
				if (overrideTrackCollection) {
					this.cacheIsValid = true;
					this.font = font;
				}
			}

			return this.maxSize;
		}

		string ILabelCollection.this[int index] {
			get {
				return ((ICollectionBinding)this[index]).Text;
			}
			set {
				((ICollectionBinding)this[index]).Text = value;
			}
		}

		#endregion

        private void ResetValidationFlags() {
            this.trackCollectionItems = false;
            this.cacheIsValid = false;
        }

        void RecalculateCache() {
            this.trackCollectionItems = true;
            this.nonEmptyCount = 0;
			ILabelCollection labels = this;

			for (int i = 0; i < Count; i++) {
				string text = labels[i];

				if (!String.IsNullOrEmpty(text) ) {
					this.nonEmptyCount++;
				}
			}
        }

		/// <summary>
		/// Strict greater-than keeps the first index on ties; an empty collection yields 0x0 and
		/// leaves both indices unchanged.
		/// </summary>
		private void GetCacheSize(IGraphicsEx gr, Font font) {
			this.maxSize = new Size(0, 0);
			ILabelCollection labels = this;
			int count = Count;

			for (int i = 0; i < count; i++) {
				Size size = gr.MeasureString(labels[i], font).ToSize();

				if (size.Width > this.maxSize.Width) {
					this.maxSize.Width = size.Width;
					this.maxWidthIndex = i;
				}

				if (size.Height > this.maxSize.Height) {
					this.maxSize.Height = size.Height;
					this.maxHeightIndex = i;
				}
			}
		}

		/// <summary>
		/// Clears the count of non empty items.
		/// </summary>
		protected void ClearCount() {
			cacheIsValid = false;
			trackCollectionItems = false;
			maxWidthIndex = maxHeightIndex = 0;
			nonEmptyCount = 0;
			maxSize = new Size(0, 0);
		}

        protected void UpdateText(int index, string text) {
            IGraphicsEx gfx = null;
            string oldText;
            int count = Count;
            ILabelCollection labels = this;

			// An index outside 0..Count-1, as when an item is being added at the end, counts as
			// replacing empty text.
			if (index >= 0 && index < count)
				oldText = labels[index];
			else
				oldText = string.Empty;

			if (oldText == null) {
				oldText = string.Empty;
			}

			if (text == null) {
				text = string.Empty;
			}

			bool changed = false;

			// The count moves only on empty/non-empty transitions: "" to "Q1" adds one, "Q1" to ""
			// subtracts one.
			if (trackCollectionItems) {
				bool oldEmpty = oldText.Length == 0;
				bool newEmpty = text.Length == 0;

				if (oldEmpty && !newEmpty) {
					changed = true;
					this.nonEmptyCount++;
				}
				else if (!oldEmpty && newEmpty) {
					changed = true;
					this.nonEmptyCount--;
				}
			}

			if (!cacheIsValid) {
				changed = true;
			}
			else {
				Size SizeOld = Size.Empty;
				Size SizeNew = Size.Empty;

				gfx = ChartUtils.GetGx(Ambient);
				try {
					SizeOld = gfx.MeasureString(oldText, font).ToSize();
					SizeNew = gfx.MeasureString(text, font).ToSize();
				}
				catch {
                    cacheIsValid = false;
                }  // may be unsupported text
				finally {
					gfx.Dispose();
				}

				// If the old text was as wide as the maximum and the new one is not wider, the new
				// maximum is unknown without re-measuring all, so the cache is dropped; e.g. max
				// 80 held by old width 80, new width 50.
				if (!cacheIsValid || (SizeNew.Width <= SizeOld.Width && SizeOld.Width == this.maxSize.Width)) {
					cacheIsValid = false;
					changed = true;
				}
				else {
					// Otherwise the cached extent only grows: a wider or taller new text records
					// this index as the new extreme.
					if (SizeNew.Width > this.maxSize.Width) {
						this.maxSize.Width = SizeNew.Width;
						this.maxWidthIndex = index;
						changed = true;
					}

					if (SizeNew.Height > this.maxSize.Height) {
						this.maxSize.Height = SizeNew.Height;
						this.maxHeightIndex = index;
						changed = true;
					}
				}
			}

            // Without an ambient, or under NoLegInvalidate, counters are updated but no repaint is
            // requested.
            if (Ambient == null || Ambient.ScaleInfo.IsStyle(ChartStyles.NoLegInvalidate)) {
				return;
            }

			// Axes are repainted on every call; a change adds All, and Layout too when the
			// collection had no items.
			RepaintFlags repaintFlags = RepaintFlags.AxisAll;

			if (changed) {
				repaintFlags |= RepaintFlags.All;

				if (count == 0) {
					repaintFlags |= RepaintFlags.Layout;
				}
			}

            Ambient.Repaint(repaintFlags);
        }

        void ConditionalAttributesCollection2.AssignTo(int index, string text) {
            UpdateText(index, text);
        }

        protected override void PrepareItemBeforeAdding(object item, int index) {
            base.PrepareItemBeforeAdding(item, index);
            ICollectionBinding oItem = item as ICollectionBinding;
			oItem.SetLabelsItemsCollection(this);
            UpdateText(index, oItem.Text);
		}

        public override void RemoveAt(int index) {
            // Text is reported as cleared before removal so the count and extent drop the item
            // while it is still at that index.
            UpdateText(index, string.Empty);
            base.RemoveAt(index);
        }

        public override void Clear() {
            base.Clear();
            ClearCount();
        }
	}
}
