namespace DravoTec.WinForms {
	using DravoTec.WinForms;
	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Internal.Highlight;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Globalization;

	/// <summary>
	/// Represents a portion of an <see cref="Axis"/> that can be highlighted independently.
	/// </summary>
	/// <seealso cref="Axis.Sections"/>
	public class AxisSection : AxisSectionBase, IPersistable, IRequiresAmbient, IUIObject, IHighlightObject, IRequiresIndex, ICollectionBinding, ILegendBoxItem {
        /// <summary>
        /// Set through ICollectionBinding when the section joins a label-aware collection; null
        /// until then, and Text only reports changes while it is set.
        /// </summary>
        ConditionalAttributesCollection2 m_labelCollection;
        double from;
        FontStyle style = FontStyle.Regular;
        double to;
        AmbientColor backColor;
        int series;
        int point;
        IUIObject m_parent;
        int index;
        bool visible = true;
        string text;
        Axis m_axis;
        internal bool highlightSuppressed;

		/// <summary>
		/// Initializes a new instance of the <see cref="AxisSection"/> class.
		/// </summary>
		public AxisSection() : base(null) {
			// An unbounded range by default, so a new section covers the whole axis until From and
			// To are set. These are also the defaults skipped when saving.
			from = double.NegativeInfinity;
			to = double.PositiveInfinity;
			// Series and Point both start at -3, the value this class uses when neither is set.
			this.series = this.point = -3;
			this.backColor = new AmbientColor(ElementColor.AxisSection);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AxisSection"/> class.
		/// </summary>
		/// <param name="from">Starting point.</param>
		/// <param name="to">Ending point.</param>
		/// <param name="backColor">Background color.</param>
		public AxisSection(double from, double to, Color backColor) : this() {
			this.from = from;
			this.to = to;
			// Setting the colour explicitly stops it from following the ambient colour, so
			// ShouldSerializeBackColor then returns true.
			this.backColor.Set(backColor);
		}

		void IPersistable.Serialize(bool saving, IPersistBase ser) {
			FileContents supported = (FileContents)ser.FileContents;

			// The base part is handled first, before any of the flag-gated groups below.
			SerializeSectionBase( ser );

			ser.Serialize("Visible", ref this.visible, true);
			ser.Serialize("Text", ref this.text);

			// Each group is read or written only when the file's contents include it, so a load
			// without Scale keeps the current From and To.
			if ((supported & FileContents.Scale) != 0) {
				ser.Serialize("From", ref from, double.NegativeInfinity);
				ser.Serialize("To", ref to, double.PositiveInfinity);
			}
			if ((supported & FileContents.ColorsAndStyles) != 0) {
				backColor.Serialize("BackColor", ser);
			}
			if ((supported & FileContents.Fonts) != 0) {
				// FontStyle goes through the overload that returns the value, so it is assigned
				// back rather than passed by reference.
				style = (FontStyle)ser.Serialize("FontStyle", style, FontStyle.Regular);
			}
		}

		void IRequiresIndex.SetIndex(int index) {
			this.index = index;
		}

        internal IUIObject FallBackUIObject {
            set {
                this.m_parent = value;
            }
        }

		void ICollectionBinding.SetLabelsItemsCollection(ConditionalAttributesCollection2 labelCollection) {
            m_labelCollection = labelCollection;
        }

		HitType IHitTestElement.HitType {
			get {
				return HitType.AxisSection;
			}
		}

		object IHitTestElement.ContextData {
			get {
				// Assumes the section is attached to an axis; m_axis is null until the Axis setter
				// runs.
				return m_axis.LastHitValue;
			}
		}

		int IUIObject.GetCommandMenu() {
			// The parent builds its menu first, and this section then adjusts the grid command's
			// checked state on top of it.
			m_parent.GetCommandMenu();

            Ambient.GetCommand(CommandId.AxisGrid).Checked = Grids.Major.Visible;
			
			// The section always reports menu 35 as its own, whatever the parent returned.
			return 35;
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool defaultHandled) {
			HandleCommand(sender, e);

			// Unhandled commands go up to the parent once; bContinue is cleared first so the
			// parent sees a fresh request.
			if (e.bContinue && m_parent != null) {
                e.bContinue = false;
				m_parent.OnCommandEvent(sender, e, ref defaultHandled);
			}
		}

		string IUIObject.GetString(UIString id) {
			switch(id) {
				case UIString.ObjectName:
					return ToString();
				case UIString.BuildMenuKey: {
						string part = m_parent.GetString( UIString.BuildMenuKey);

						// The menu key puts 'S' and this section's index in front of the parent's
						// key, for example "S,2,<parentKey>" for the third section.
						return String.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", 'S', this.index, part);
					}
				default:
					return m_parent.GetString( id);
			}
		}

		bool IUIObject.MouseTrack(int X, int Y) {
			return false;
		}

		#region IHighlightObject Members

		bool IHighlightObject.IsHighlight(Chart chart, object value, HighlightEventArgs e) {
            // While highlighting is suppressed, the highlight switches to values greater than the
            // hit value on the axis instead of this section's own range.
            if (highlightSuppressed && m_axis != null) {
				e.Resolver = new AxisValueResolver(chart, m_axis, (double)value, HighlightCondition.GreaterThan, true);
			}
			else {
				e.Resolver = new AxisSectionResolver(chart, m_axis, this);
			}

			// Immediate is added to the mode without clearing the modes the caller already set.
			e.Mode |= HighlightModes.Immediate;

			return true;
		}

		#endregion

		internal bool GetHighlightStates(SeriesPainter gr, out HighlightState shapeState, out HighlightState textState) {
            // Highlight states are looked up only under uniform scaling; otherwise both stay
            // Normal and false tells the caller nothing was resolved.
            if (gr.IsUniformScaling()) {
				AxisSectionTest test = new AxisSectionTest( this.m_axis, this );
				shapeState = gr.m_highlightManager.GetState(HighlightType.AxisSection, test);
				textState = gr.m_highlightManager.GetState(HighlightType.AxisSectionText, test);
				return true;
			}
			else {
				shapeState = HighlightState.Normal;
				textState = HighlightState.Normal;
				return false;
			}
		}


        /// <summary>
        /// Called internaly by an axis to render this section.
        /// </summary>
		internal void DrawSection(SeriesPainter gr, Axis axis, HighlightState highlightState) {
			Color color = this.BackColor;

			// A hidden or transparent section draws nothing, and CurrentObject and m_parent then
			// stay as they were.
			if (!visible || color == Color.Transparent) {
        		return;
            }

			Object oldObject = gr.m_gx.CurrentObject;

            gr.m_gx.CurrentObject = this;
            // The drawing axis becomes the parent, so menus and strings go through the axis the
            // section was last drawn on.
            m_parent = axis;

            if (gr.IsStyle( ChartStyles.Monochrome))
                color = Color.LightGray;

			// The highlight colour is applied after the monochrome override, so highlighting still
			// shows in monochrome.
			color = gr.ResolveHighlightColor(color, highlightState);

			Brush backBrush = new SolidBrush(color);

			gr.FillAxisRange(backBrush, color, this.from, this.to, axis);

            backBrush.Dispose();
            // CurrentObject is set back to the value it held before drawing.
            gr.m_gx.CurrentObject = oldObject;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current <see cref="object"/>.
		/// </returns>
		public override string ToString() {
			if (String.IsNullOrEmpty(this.text)) {
				// With no text, the range is shown in the current culture, for example "From 0 To
				// 10".
				return String.Format(CultureInfo.CurrentCulture, "From {0} To {1}", this.from, this.to);
			}

			return this.text;
		}

        /// <summary>
        /// Internal use only. Specifies the Axis this AxisSection belongs to.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Axis Axis {
            get {
                return this.m_axis;
            }
            internal set {
                this.m_axis = value;
            }
        }

		/// <summary>
		/// Gets or sets the begining of the range covered by this section in axis values.
		/// </summary>
		[EldevexDescription("AxisSection.From")]
		[NotifyParentProperty(true)]
		[DefaultValue(double.NegativeInfinity)]
		public double From {
            get {
                return this.from;
            }
            set {
                this.from = value;

                Repaint();
            }
		}

		/// <summary>
		///   Gets or sets the ending of the range covered by this section in axis values.</summary>
		/// <value>
		///   Default is <see cref="System.Double.PositiveInfinity"/>.</value>
		[EldevexDescription("AxisSection.To")]
		[NotifyParentProperty(true)]
		[DefaultValue(double.PositiveInfinity)]
		public double To {
			get {
                return this.to;
            }
			set {
                this.to = value;

                Repaint();
			}
		}

		/// <summary>
        ///   Gets or sets the FontStyle of the label for this section.</summary>
		/// <value>
		///   Default is <see cref="System.Drawing.FontStyle.Regular"/>.</value>
		[EldevexDescription("AxisSection.FontStyle")]
		[DefaultValue(typeof(FontStyle), "Regular")]
		[NotifyParentProperty(true)]
		public FontStyle FontStyle {
			get {
                return this.style;
            }
            set {
                this.style = value;

                Repaint();
            }
		}

		/// <summary>
		/// Gets or sets the background color for this section.
		/// </summary>
		[EldevexDescription("AxisSection.BackColor")]
		public Color BackColor {
			get {
                return this.backColor.Get(Ambient);
			}
			set {
                this.backColor.Set(value);

                Repaint();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this section is visible.
		/// </summary>
		[EldevexDescription("AxisSection.Visible")]
        [DefaultValue(true)]
		[NotifyParentProperty(true)]
        public bool Visible {
			get {
                return this.visible;
			}
            set {
				this.visible = value;

				Repaint();
            }
		}

		/// <summary>
		/// Gets or sets the text for this section.
		/// </summary>
		[EldevexDescription("AxisSection.Text")]
		[NotifyParentProperty(true)]
		public string Text {
			get {
				return this.text;
			}
			set {
				this.text = value;
				if (m_labelCollection != null) {
					// The owning collection is told about every change so it can update its
					// non-empty count and largest-label cache.
					this.m_labelCollection.AssignTo(this.index, this.text);
				}
				Repaint();
			}
        }

        /// <summary>
        /// This property is not supported in this version.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Series {
			get {
				return this.series;
			}
            set {
				this.series = value;
            }
        }

        /// <summary>
        /// This property is not supported in this version.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Point {
			get {
                return this.point;
			}
            set {
                this.point = value;
            }
        }

		/// <summary>
		/// Determines whether backcolor value should be serialized at design time.
		/// </summary>
		/// <returns>
		/// Always returns <see langword="true"/> if property has been set, 
		/// relies on a parent object otherwise.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor() {
			return !this.backColor.IsFromAmbient;
		}
	}
}
