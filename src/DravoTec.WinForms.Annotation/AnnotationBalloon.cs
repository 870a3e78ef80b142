namespace DravoTec.WinForms.Annotation {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    using DravoTec.WinForms;
    using DravoTec.WinForms.Annotation;
    using DravoTec.WinForms.Internal;

    /// <summary>
    /// Represents a speech balloon with a tail.
    /// </summary>
    public sealed class AnnotationBalloon : AnnotationText {
        private int cornerRadius;
        private int shadow;
        private int tailFactor;

        // these go with the restore action for cornerradius, shadow and arrowbounds
        private int restoreCornerRadius;

        private int restoreShadow;
        private SerializableArrowCap arrowCap;
        private Rectangle arrowBounds;
        private Rectangle restoreArrowBounds;
        private BalloonTailCorner tailCorner;
        private bool useArrow;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationBalloon"/> class.
        /// </summary>
        public AnnotationBalloon() {
            this.tailFactor = 12;
            this.cornerRadius = 5;
            this.shadow = 3;
            this.arrowBounds.X = 0;
            this.arrowBounds.Y = 0;
            this.tailCorner = BalloonTailCorner.TopLeft;
            // The cap is wrapped so it can go through Serialize. Calculate does nothing yet,
            // because useArrow is still false at this point.
            this.arrowCap = new SerializableArrowCap(new AdjustableArrowCap(5.0f, 5.0f, true));
            this.Calculate();
            this.useArrow = false;
        }
        #region Properties

        /// <summary>
        /// Gets or sets the tail factor of this balloon.
        /// </summary>
        /// <remarks>
        /// <para>The size of the tail is the size of the balloon divided by <see cref="TailFactor"/>. A tail factor of one makes the tail as wide as the balloon. A tail factor of two makes the tail half as wide as the balloon. Generally speaking, the larger the <see cref="TailFactor"/>, the smaller the tail is. The default value is 12.</para>
        /// </remarks>
        public int TailFactor {
            get { return this.tailFactor; }
            set { this.tailFactor = value; }
        }

        /// <summary>
        /// Gets or sets the size of the corners of the balloon.
        /// </summary>
        public int CornerRadius {
            get { return this.cornerRadius; }
            set { this.cornerRadius = value; }
        }

        /// <summary>
        /// Gets or sets the shadow size of this balloon.
        /// </summary>
        public int Shadow {
            get { return this.shadow; }
            set { this.shadow = value; }
        }

        /// <summary>
        /// Gets or sets the x coordinate to point the tail to.
        /// </summary>
        public int ArrowX {
            get { return this.arrowBounds.X; }
            set { this.arrowBounds.X = value; }
        }

        /// <summary>
        /// Gets or sets the y coordinate to point the tail to.
        /// </summary>
        public int ArrowY {
            get { return this.arrowBounds.Y; }
            set { this.arrowBounds.Y = value; }
        }

        /// <summary>
        /// Gets or sets the anchor corner from which the tail is emanated.
        /// </summary>
        public BalloonTailCorner TailCorner {
            get { return this.tailCorner; }
            set { this.tailCorner = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="AdjustableArrowCap"/> to use for rendering the arrow of this balloon.
        /// </summary>
        public AdjustableArrowCap ArrowCap {
            get { return this.arrowCap.arrowCap; }
            set { this.arrowCap = new SerializableArrowCap(value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether an arrow line is drawn instead of the balloon tail.
        /// </summary>
        public bool UseArrow {
            get { return this.useArrow; }
            set { this.useArrow = value; }
        }

        /// <summary>
        /// Gets a value indicating the rectangle within which text is displayed.
        /// </summary>
        protected override Rectangle TextRect {
            get {
                Rectangle rect = ObjectRect;

                // The rect is shrunk with its direction kept, then normalized, so the tail
                // arithmetic below works on a positive width and height.
                GeometryUtil.InflateKeepOrientation(ref rect, -BorderLine.Width, -BorderLine.Width);
                GeometryUtil.InflateKeepOrientation(ref rect, -this.shadow, -this.shadow);
                rect = NormalizeRect(rect);

                if (!this.useArrow) {
                    int sizeXBy;
                    int sizeYBy;

                    // leave room for the tail
                    sizeXBy = rect.Width / this.tailFactor;
                    sizeYBy = rect.Height / this.tailFactor;
                    rect.Width -= sizeXBy;
                    rect.Height -= sizeYBy;

                    // The text is pushed away from the corner that holds the tail. For BottomRight
                    // nothing moves, because cutting the width and height already frees that
                    // corner.
                    switch (this.tailCorner) {
                        case BalloonTailCorner.TopLeft:
                            rect.X += sizeXBy;
                            rect.Y += sizeYBy;
                            break;
                        case BalloonTailCorner.TopRight:
                            rect.Y += sizeYBy;
                            break;
                        case BalloonTailCorner.BottomRight:
                            break;
                        case BalloonTailCorner.BottomLeft:
                            rect.X += sizeXBy;
                            break;
                    }
                }

                // subtract corner radii
                GeometryUtil.InflateKeepOrientation(ref rect, -(this.cornerRadius - 1), -(this.cornerRadius - 1));

                return rect;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Commits the bounds of this object so it can be painted at this new location.
        /// </summary>
        /// <param name="fromAttach">True if the operation comes from an attach.</param>
        protected override void CommitBounds(bool fromAttach) {
            base.CommitBounds(fromAttach);
            this.Calculate();
        }

        /// <summary>
        /// Paints the speech balloon on the specified device.
        /// </summary>
        /// <param name="gx"><see cref="IGraphicsEx"/> device to paint onto.</param>
        /// <param name="hitTest">True if the object has to be hit test sensitive.</param>
        /// <param name="r">The rectangle to paint into.</param>
        protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r) {
            // paint arrow
            if (this.useArrow) {
                if (this.arrowCap != null) {
                    // OutlinePen is shared with the balloon outline, so the cap is set only for
                    // this line.
                    OutlinePen.CustomEndCap = this.arrowCap.arrowCap;
                }
                gx.DrawLine(OutlinePen, this.arrowBounds.Right, this.arrowBounds.Bottom, this.arrowBounds.Left, this.arrowBounds.Top);

                // reset the pen so repeated paints do not stack up end caps
                OutlinePen.EndCap = LineCap.NoAnchor;
            }

            // correct r for shadow
            GeometryUtil.InflateKeepOrientation(ref r, -this.shadow, -this.shadow);
            r = NormalizeRect(r);

            // paint shadow
            if (!hitTest && this.shadow > 0 && FillColor != Color.Transparent) {
                Color shadowColor = Color.FromArgb(128, 0, 0, 0);
                Brush shadowBrush = new SolidBrush(shadowColor);

                DrawBalloon(gx, shadowBrush, null, new Rectangle(r.X + this.shadow, r.Y + this.shadow, r.Width, r.Height), this.cornerRadius, this.cornerRadius);
                shadowBrush.Dispose();
            }

            DrawBalloon(gx, FillBrush, OutlinePen, r, this.cornerRadius, this.cornerRadius);

            // Hit testing needs only the shape, so text is not drawn.
            if (hitTest) {
                return;
            }

            if (TextValue != null) {
                DrawRotatedText(gx);
            }
        }

        /// <summary>
        /// Resizes the balloon so that its needs for text minimal space are met.
        /// </summary>
        /// <param name="gx">The <see cref="IGraphicsEx"/> device that is to be used for the resizing calculations.</param>
        protected override void SizeToFit(IGraphicsEx gx) {
            Rectangle rc;

            base.SizeToFit(gx);

            // inflate for corner radii and shadow
            rc = ObjectRect;
            GeometryUtil.InflateKeepOrientation(ref rc, this.cornerRadius, this.cornerRadius);
            GeometryUtil.InflateKeepOrientation(ref rc, this.shadow, this.shadow);

            // inflate to account for tail length
            if (!this.useArrow) {
                // This undoes the tail share that TextRect removes. With a factor of 12, a width
                // of 110 becomes ceil(110 * 12 / 11) = 120, and 120 / 12 = 10 is then given back
                // to the tail. A factor of 1 divides by zero here.
                rc.Width = (int)Math.Ceiling((double)rc.Width * ((double)this.tailFactor / (double)(this.tailFactor - 1)));
                rc.Height = (int)Math.Ceiling((double)rc.Height * ((double)this.tailFactor / (double)(this.tailFactor - 1)));
            }

            ObjectRect = rc;

            CommitBounds(false);
        }

        internal override void InvalidateObject() {
            base.InvalidateObject();

            if ((this.useArrow == true) && (Container != null)) {
                // invalidate arrow
                Container.Invalidate(this.arrowBounds);
            }
        }
        #endregion

        #region Drag and scaling

        /// <summary>
        /// Scales corner radius, shadow and arrow by the ratio of the two points and keeps the values for restoring.
        /// </summary>
        internal override bool ApplyScale(Point numerator, Point denominator) {
            // The values are saved before scaling so RestoreBounds can undo exactly one scaling step.
            this.restoreCornerRadius = this.cornerRadius;
            this.restoreShadow = this.shadow;
            this.restoreArrowBounds = this.arrowBounds;

            // Each axis is scaled only when it differs and its divisor is not zero. The radius
            // and the shadow follow the Y ratio.
            if (numerator.Y != denominator.Y && denominator.Y != 0) {
                this.cornerRadius = this.cornerRadius * numerator.Y / denominator.Y;
                this.shadow = this.shadow * numerator.Y / denominator.Y;
                this.arrowBounds.Y = this.arrowBounds.Y * numerator.Y / denominator.Y;
                this.arrowBounds.Height = this.arrowBounds.Height * numerator.Y / denominator.Y;
            }
            if (numerator.X != denominator.X && denominator.X != 0) {
                this.arrowBounds.X = this.arrowBounds.X * numerator.X / denominator.X;
                this.arrowBounds.Width = this.arrowBounds.Width * numerator.X / denominator.X;
            }

            return base.ApplyScale(numerator, denominator);
        }

        /// <summary>
        /// Restores the values kept by <see cref="ApplyScale"/>.
        /// </summary>
        internal override void RestoreBounds() {
            // This only holds values from the last ApplyScale. Calling it without one restores
            // the zeros the fields start with.
            this.cornerRadius = this.restoreCornerRadius;
            this.shadow = this.restoreShadow;
            this.arrowBounds = this.restoreArrowBounds;

            base.RestoreBounds();
        }

        internal override void MoveBy(int dx, int dy, bool commit, bool reAttach) {
            base.MoveBy(dx, dy, commit, reAttach);

            if (!commit) {
                this.Calculate();
            }
        }

        internal override void ResizeBy(int dx, int dy, bool commit, HitFlag handle, bool reAttach) {
            base.ResizeBy(dx, dy, commit, handle, reAttach);

            // While the resize is not committed, only the arrow end is refreshed and the tail
            // corner keeps its value.
            if (!commit) {
                this.Calculate();
                return;
            }

            if (this.useArrow) {
                return;
            }

            // A negative width or height means the box was dragged past its opposite edge. The
            // tail corner follows the sign so the tail stays on the side being pulled.
            if (ObjectRect.Width >= 0) {
                if (ObjectRect.Height >= 0) {
                    this.tailCorner = BalloonTailCorner.TopLeft;
                }
                else {
                    this.tailCorner = BalloonTailCorner.BottomLeft;
                }
            }
            else if (ObjectRect.Height >= 0) {
                this.tailCorner = BalloonTailCorner.TopRight;
            }
            else {
                this.tailCorner = BalloonTailCorner.BottomRight;
            }
        }

        internal override void RotateRect(bool clockwise, Point center) {
            base.RotateRect(clockwise, center);
            if (clockwise) {
                // Turning clockwise steps the corner one place forward in the 0..3 order. The sum
                // stays non-negative, so the modulo is always in range.
                this.tailCorner = (BalloonTailCorner)(((int)this.tailCorner + 1) % 4);
                return;
            }
            // The 4 is added before subtracting so that TopLeft (0) wraps round to 3 instead of
            // giving -1.
            this.tailCorner = (BalloonTailCorner)(((int)this.tailCorner + 4 - 1) % 4);
        }

        internal override void FlipRect(bool vertical, int position) {
            base.FlipRect(vertical, position);

            // A vertical flip swaps top and bottom, and a horizontal flip swaps left and right.
            // Calculate then moves the arrow end to the new corner.
            switch (this.tailCorner) {
                case BalloonTailCorner.TopLeft:
                    this.tailCorner = vertical ? BalloonTailCorner.BottomLeft : BalloonTailCorner.TopRight;
                    break;
                case BalloonTailCorner.TopRight:
                    this.tailCorner = vertical ? BalloonTailCorner.BottomRight : BalloonTailCorner.TopLeft;
                    break;
                case BalloonTailCorner.BottomRight:
                    this.tailCorner = vertical ? BalloonTailCorner.TopRight : BalloonTailCorner.BottomLeft;
                    break;
                case BalloonTailCorner.BottomLeft:
                    this.tailCorner = vertical ? BalloonTailCorner.TopLeft : BalloonTailCorner.BottomRight;
                    break;
            }

            this.Calculate();
        }

        internal override void SetObjectBounds(Rectangle snapped, bool aligned) {
            base.SetObjectBounds(snapped, aligned);
            if (aligned == false) {
                Calculate();
            }
        }
        #endregion

        #region Bounds

        internal override Rectangle Bounds {
            get {
                Rectangle arrowBound, bounds;

                bounds = base.Bounds;

                // The arrow can reach outside the balloon. The box is grown by the cap size so the
                // head is included when painting and invalidating.
                if (this.useArrow != false) {
                    arrowBound = NormalizeRect(this.arrowBounds);
                    bounds = Rectangle.Union(bounds, arrowBound);

                    if (this.arrowCap != null) {
                        bounds.Inflate((int)this.arrowCap.arrowCap.Width, (int)this.arrowCap.arrowCap.Height);
                    }
                }
                return bounds;
            }
        }
        #endregion

        private void Calculate() {
            Rectangle rc;
            int rcSignedX;
            int rcSignedY;

            // Without an arrow, arrowBounds keeps only its point and is not read for size.
            if (this.useArrow == false) {
                return;
            }

            rc = ObjectRect;
            // The offsets follow the sign of the rectangle so the arrow still ends one radius in
            // from the corner after a flip.
            rcSignedX = this.cornerRadius * ((rc.Width < 0) ? -1 : 1);
            rcSignedY = this.cornerRadius * ((rc.Height < 0) ? -1 : 1);

            // The arrow runs from the stored point to a spot near the tail corner. Width and
            // height are filled in so that Right and Bottom give that end point. Paint draws from
            // Right/Bottom back to Left/Top, so the arrow head lands on ArrowX/ArrowY.
            switch (this.tailCorner) {
                case BalloonTailCorner.TopLeft:
                    this.arrowBounds.Width = rc.Right - this.arrowBounds.X - rcSignedX;
                    this.arrowBounds.Height = rc.Y - this.arrowBounds.Y + rcSignedY;
                    return;

                case BalloonTailCorner.TopRight:
                    this.arrowBounds.Width = rc.X - this.arrowBounds.X + rcSignedX;
                    this.arrowBounds.Height = rc.Y - this.arrowBounds.Y + rcSignedY;
                    return;

                case BalloonTailCorner.BottomRight:
                    this.arrowBounds.Width = rc.X - this.arrowBounds.X + rcSignedX;
                    this.arrowBounds.Height = rc.Bottom - this.arrowBounds.Y - rcSignedY;
                    return;

                default:
                case BalloonTailCorner.BottomLeft:
                    this.arrowBounds.Width = rc.Right - this.arrowBounds.X - rcSignedX;
                    this.arrowBounds.Height = rc.Bottom - this.arrowBounds.Y - rcSignedY;
                    return;
            }
        }

        private void DrawBalloon(IGraphicsEx gx, Brush brush, Pen pen, Rectangle r, int ixShadow, int iyShadow) {
            GraphicsPath path;
            ArcSegment[] roundArrow;
            int arcCount;
            int arc;

            path = new GraphicsPath();
            path.StartFigure();

            if (!this.useArrow) {
                // the tail takes the place of one corner
                Point[] arrowPoints;

                arrowPoints = GetArrowPoints(ref r);
                for (int i = 1; i < arrowPoints.Length; i++) {
                    path.AddLine(arrowPoints[i - 1], arrowPoints[i]);
                }
            }

            // Arcs are listed clockwise from top-left, at indexes 0..3 that match the tail-corner
            // order this method relies on. Each corner box is twice the radius, so a radius of 5
            // gives a 10x10 arc.
            roundArrow = new ArcSegment[] {
                new ArcSegment(r.Left, r.Top, ixShadow * 2, iyShadow * 2, 180, 90),
                new ArcSegment(r.Right - 2 * ixShadow, r.Top, ixShadow * 2, iyShadow * 2, 270, 90),
                new ArcSegment(r.Right - ixShadow * 2, r.Bottom - iyShadow * 2, ixShadow * 2, iyShadow * 2, 0, 90),
                new ArcSegment(r.Left, r.Bottom - iyShadow * 2, ixShadow * 2, iyShadow * 2, 90, 90)
            };

            if (this.useArrow) {
                arcCount = 4;
                arc = 0;
            }
            else {
                arcCount = 3;
                arc = (int)this.tailCorner;
            }

            // Without an arrow the walk starts one past the tail corner and adds only the other
            // three arcs, so the tail replaces that corner's arc. With tail corner TopRight (1)
            // the arcs added are 2, 3 and 0.
            for (int i = 0; i < arcCount; i++) {
                arc = (arc + 1) % 4;
                roundArrow[arc].AddToPath(path);
            }

            path.CloseFigure();

            if (brush != null) {
                gx.FillPath(brush, path);
            }
            if (pen != null) {
                gx.DrawPath(pen, path);
            }

            path.Dispose();
        }

        private Point[] GetArrowPoints(ref Rectangle r) {
            int radiusX;
            int radiusY;
            int tailX;
            int tailY;
            Point[] result;

            // The radius takes the sign of the width and height so that the offsets still point
            // inward on a flipped rectangle.
            radiusX = this.cornerRadius * ((r.Width < 0) ? -1 : 1);
            radiusY = this.cornerRadius * ((r.Height < 0) ? -1 : 1);
            // This uses the same integer share as TextRect, so the text area and the drawn outline
            // agree on the tail size.
            tailX = (r.Right - r.Left) / this.tailFactor;
            tailY = (r.Bottom - r.Top) / this.tailFactor;
            result = new Point[3];

            // Point 1 is the tail tip at the outer corner. r is then shrunk away from it, and
            // points 0 and 2 sit one radius along the two sides of the shrunk box, so the tip
            // joins the neighbouring arcs. Because r is passed by ref, the caller's arcs are built
            // on the smaller box.
            switch (this.tailCorner) {
                default:
                case BalloonTailCorner.BottomRight:
                    result[1].X = r.Right;
                    result[1].Y = r.Bottom;
                    r.Width -= tailX;
                    r.Height -= tailY;
                    result[0].X = r.Right;
                    result[0].Y = r.Bottom - radiusY;
                    result[2].X = r.Right - radiusX;
                    result[2].Y = r.Bottom;
                    break;

                case BalloonTailCorner.TopRight:
                    result[1].X = r.Right;
                    result[1].Y = r.Top;
                    r.Width -= tailX;
                    r.Y += tailY;
                    r.Height -= tailY;
                    result[2].X = r.Right;
                    result[2].Y = r.Top + radiusY;
                    result[0].X = r.Right - radiusX;
                    result[0].Y = r.Top;
                    break;

                case BalloonTailCorner.BottomLeft:
                    result[1].X = r.Left;
                    result[1].Y = r.Bottom;
                    r.X += tailX;
                    r.Width -= tailX;
                    r.Height -= tailY;
                    result[2].X = r.Left;
                    result[2].Y = r.Bottom - radiusY;
                    result[0].X = r.Left + radiusX;
                    result[0].Y = r.Bottom;
                    break;

                case BalloonTailCorner.TopLeft:
                    result[1].X = r.Left;
                    result[1].Y = r.Top;
                    r.X += tailX;
                    r.Width -= tailX;
                    r.Y += tailY;
                    r.Height -= tailY;
                    result[0].X = r.Left;
                    result[0].Y = r.Top + radiusY;
                    result[2].X = r.Left + radiusX;
                    result[2].Y = r.Top;
                    break;
            }

            return result;
        }

        #region Serialization

        /// <summary>
        /// Serializes or deserializes this <see cref="AnnotationBalloon"/> to or from the specified <see cref="IPersistBase"/>.
        /// </summary>
        protected override void Serialize(bool saving, IPersistBase pers) {
            int newX = 0;
            int newY = 0;

            base.Serialize(saving, pers);

            // Load and save share this code. The defaults given here match the constructor values
            // so that missing keys give a default balloon.
            pers.Serialize("TailFactor", ref this.tailFactor, 12);
            pers.Serialize("CornerRadius", ref this.cornerRadius, 5);
            pers.Serialize("Shadow", ref this.shadow, 3);
            pers.Serialize("UseArrow", ref this.useArrow, false);
            // This call returns the value instead of using ref, so its result has to be assigned
            // back.
            this.tailCorner = (BalloonTailCorner) pers.Serialize("TailCorner", this.tailCorner, BalloonTailCorner.TopLeft);

            // The arrow point goes through locals because a field of the arrowBounds struct cannot
            // be passed by ref.
            if (saving) {
                newX = this.arrowBounds.X;
                newY = this.arrowBounds.Y;
            }

            pers.Serialize("ArrowX", ref newX, 0);
            pers.Serialize("ArrowY", ref newY, 0);

            if (!saving) {
                this.arrowBounds.X = newX;
                this.arrowBounds.Y = newY;
                // After loading, the arrow size is rebuilt from the loaded point and the
                // rectangle, so only X and Y are stored.
                Calculate();
            }

            this.arrowCap = (SerializableArrowCap) pers.Serialize("ArrowCap", this.arrowCap, null, ObjFlags.None);
        }
        #endregion

        // One rounded corner of the balloon: an arc within rect, or a single point when rect is empty.
        private struct ArcSegment {
            private Rectangle rect;
            private int startAngle;
            private int sweepAngle;

            public ArcSegment(int x, int y, int w, int h, int angleStart, int angleSweep) {
                this.rect = new Rectangle(x, y, w, h);
                this.startAngle = angleStart;
                this.sweepAngle = angleSweep;
            }

            public void AddToPath(GraphicsPath path) {
                if (this.rect.Width == 0) {
                    path.AddLine(this.rect.Location, this.rect.Location);
                }
                else if (this.rect.Height == 0) {
                    path.AddLine(this.rect.Location, this.rect.Location);
                }
                else {
                    path.AddArc(this.rect, this.startAngle, this.sweepAngle);
                }
            }
        }
    }
}
