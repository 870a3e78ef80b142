/*
 * Draws an image-based border from two tile sets and keeps a small record that places one
 * adornment element inside a rectangle. ImagePainter takes its tile sets and flags from its parent
 * StockBorderAdornment when it is built. The edge methods draw the SecondaryLayout tile tinted
 * first, then the PrimaryLayout tile untinted over it. MeasureSide reports edge thicknesses, which
 * TryGetClientRect uses to inset a rectangle. AdornmentElementRenderer reads an element id and
 * offset bounds from an IImageResolver, then asks an IAdornmentHost to draw that element.
 */
#define DEBUG_NOT
#define Trace_NOT

#define DRAVOTEC_INTERNAL

using System;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Design;

using DravoTec.WinForms.Internal;

using Attributes=System.Diagnostics.ConditionalAttribute;
using Graphics=DravoTec.WinForms.Internal.IGraphicsEx;



#region DravoTec.WinForms.Adornments.ImagePainter
namespace DravoTec.WinForms.Adornments {
    /// <summary>
    /// Tile-based border painter. Its two layouts and its flags are fixed in the constructor, and
    /// every draw call looks its tiles up by RenderOption.
    /// </summary>
    internal sealed class ImagePainter:BorderPainterBase {
        StockBorderAdornment pfPicture;
        internal BorderTileSet PrimaryLayout;
        internal BorderTileSet SecondaryLayout;
        /// <summary>
        /// Read by DrawEdgeRepeated: when MaskScale is set, the mask tile is repeated instead of
        /// being stretched.
        /// </summary>
        internal PainterFlags Flags;

        /// <summary>
        /// Copies the parent's tile sets and flags. When InternalRectObj is set, it also applies
        /// the parent's simple border type through the base class.
        /// </summary>
        public ImagePainter(StockBorderAdornment parent)
            : base(parent) {
            pfPicture = parent;
            this.PrimaryLayout = pfPicture.BorderTiles;
            this.SecondaryLayout = pfPicture.MaskTiles;
            this.Flags = pfPicture.Flags;
            if ((this.Flags & PainterFlags.InternalRectObj) != 0) {
                SetSimpleBorder(pfPicture.BorderType);
            }
        }

        /// <summary>
        /// Stretches each tile's full source bounds over rectFrame. The mask goes first so the
        /// primary tile lands on top; a primary tile with no image leaves only the tinted mask.
        /// </summary>
        public override void DrawEdge(
            Graphics gx,
            RenderOption pfr,
            ref Rectangle rectFrame
        ) {
            TileRegion subpictureT=PrimaryLayout[pfr];
            TileRegion subpictureB=SecondaryLayout[pfr];
            gx.DrawImage(
                subpictureB.Image,
                rectFrame,
                subpictureB.Bounds.X,subpictureB.Bounds.Y,subpictureB.Bounds.Width,subpictureB.Bounds.Height,
                GraphicsUnit.Pixel,TintAttributes
            );
            if(subpictureT.Image!=null) {
                gx.DrawImage(
                    subpictureT.Image,
                    rectFrame,
                    subpictureT.Bounds.X,subpictureT.Bounds.Y,subpictureT.Bounds.Width,subpictureT.Bounds.Height,
                    GraphicsUnit.Pixel,
                    default(ImageAttributes)
                );
            }
        }

        /// <summary>
        /// Fills a long border edge. When dir is 0, each tile is stretched once. Otherwise the
        /// primary tile, and also the mask when MaskScale is set, is repeated along the edge.
        /// adjustToRect false means a vertical edge and true means a horizontal one.
        /// </summary>
        public override void DrawEdgeRepeated(
            Graphics gx,
            RenderOption pfr,
            ref Rectangle rectFrame,
            int dir,
            bool adjustToRect
        ) {
            TileRegion subpictureT=PrimaryLayout[pfr];
            TileRegion subpictureB=SecondaryLayout[pfr];
            Rectangle r=subpictureT.Bounds;
            Rectangle rs=subpictureB.Bounds;
            int
                rsX=rs.X,rsY=rs.Y,
                rsW=rs.Width,rsH=rs.Height;
            int
                rX=r.X,rY=r.Y,
                rW=r.Width,rH=r.Height;
            bool hasRM=false;
            // The stretched mask's source skips one pixel at each end of the long axis, for
            // example rows rsY+1 to rsY+rsH-1 for a vertical edge. hasRM defers the mask to the
            // tiling loops below.
            if ((this.Flags & PainterFlags.MaskScale) != 0 && dir != 0) {
                hasRM=true;
            } else if (!adjustToRect) {
                gx.DrawImage(
                    subpictureB.Image,
                    rectFrame,
                    rsX,rsY+1,rsW,rsH-2,
                    GraphicsUnit.Pixel,TintAttributes
                );
            } else {
                gx.DrawImage(
                    subpictureB.Image,
                    rectFrame,
                    rsX+1,rsY,rsW-2,rsH,
                    GraphicsUnit.Pixel,TintAttributes
                );
            }

            // dir 0 stretches the primary tile into the whole frame with the same one-pixel trim
            // at each end.
            if (dir == 0) {
                if (subpictureT.Image == null) return;
                if (!adjustToRect) {
                    gx.DrawImage(
                        subpictureT.Image,
                        rectFrame,
                        rX,rY+1,rW,rH-2,
                        GraphicsUnit.Pixel,default(ImageAttributes)
                    );
                } else {
                    gx.DrawImage(
                        subpictureT.Image,
                        rectFrame,
                        rX+1,rY,rW-2,rH,
                        GraphicsUnit.Pixel,default(ImageAttributes)
                    );
                }
                return;
            }

            // rd is the destination of one tile copy. It is moved by a full tile each step, and
            // top or left advances with it.
            int left=rectFrame.Left;
            int top=rectFrame.Top;
            Rectangle rd=new Rectangle(left,top,rW,rH);
            if (!adjustToRect) {
                // Vertical filling of the frame border:
                if (hasRM) {
                    // Whole mask tiles are placed while one still fits. Any leftover is filled
                    // from the top of the tile, cropped rather than scaled.
                    int maxTopB=rectFrame.Bottom-rsH;
                    for(;top<=maxTopB;top+=rsH) {
                        gx.DrawImage(
                            subpictureB.Image,
                            rd,
                            rsX,rsY,rsW,rsH,
                            GraphicsUnit.Pixel,TintAttributes
                        );
                        rd.Y+=rsH;
                    }
                    // Filling the remaining border part:
                    if (top<rectFrame.Bottom) {
                        rd.Height=rectFrame.Bottom-top;
                        gx.DrawImage(
                            subpictureB.Image,
                            rd,
                            rsX,rsY,rsW,rd.Height,
                            GraphicsUnit.Pixel,TintAttributes
                        );
                    }
                    // Resets the position so the primary tiles start again at the frame's top over
                    // the mask just drawn.
                    top=rectFrame.Top;
                    rd=new Rectangle(left,top,rW,rH);
                }
                if (subpictureT.Image == null) return;
                // Example: a frame 50 high and a tile 16 high gives maxTop 34, so tiles land at
                // offsets 0, 16 and 32. top ends at 48, and the last 2 pixels take the first 2
                // rows of the tile.
                int maxTop=rectFrame.Bottom-rH;
                for(;top<=maxTop;top+=rH) {
                    gx.DrawImage(
                        subpictureT.Image,
                        rd,
                        rX,rY,rW,rH,
                        GraphicsUnit.Pixel,default(ImageAttributes)
                    );
                    rd.Y+=rH;
                }
                // Filling the remaining border part:
                if (top<rectFrame.Bottom) {
                    // Only the needed source height is copied, so the partial tile matches the
                    // visible gap without stretching.
                    rd.Height=rectFrame.Bottom-top;
                    gx.DrawImage(
                        subpictureT.Image,
                        rd,
                        rX,rY,rW,rd.Height,
                        GraphicsUnit.Pixel,default(ImageAttributes)
                    );
                }
            } else {
                // Horizontal filling of the frame border:
                if (hasRM) {
                    int maxLeftB=rectFrame.Right-rsW;
                    for(;left<=maxLeftB;left+=rsW) {
                        gx.DrawImage(
                            subpictureB.Image,
                            rd,
                            rsX,rsY,rsW,rsH,
                            GraphicsUnit.Pixel,TintAttributes
                        );
                        rd.X+=rsW;
                    }
                    // Filling the remaining border part:
                    if (left<rectFrame.Right) {
                        rd.Width=rectFrame.Right-left;
                        gx.DrawImage(
                            subpictureB.Image,
                            rd,
                            rsX,rsY,rd.Width,rsH,
                            GraphicsUnit.Pixel,TintAttributes
                        );
                    }
                    // Resets the position so the primary tiles start again at the frame's left
                    // edge.
                    left=rectFrame.Left;
                    rd=new Rectangle(left,top,rW,rH);
                }
                if (subpictureT.Image == null) return;
                // Same scheme across the width: whole tiles while left is at most Right minus rW,
                // then a cropped remainder from the tile's left columns.
                int maxLeft=rectFrame.Right-rW;
                for(;left<=maxLeft;left+=rW) {
                    gx.DrawImage(
                        subpictureT.Image,
                        rd,
                        rX,rY,rW,rH,
                        GraphicsUnit.Pixel,default(ImageAttributes)
                    );
                    rd.X+=rW;
                }
                // Filling the remaining border part:
                if (left<rectFrame.Right) {
                    rd.Width=rectFrame.Right-left;
                    gx.DrawImage(
                        subpictureT.Image,
                        rd,
                        rX,rY,rd.Width,rH,
                        GraphicsUnit.Pixel,default(ImageAttributes)
                    );
                }
            }
        }

        /// <summary>
        /// Draws one mask tile at its natural size with p as its anchor. p is its top-left unless
        /// the option's flags move it.
        /// </summary>
        private void drawRectangle(
            Graphics gx,RenderOption pfr,Point p,ImageAttributes ia) {
            TileRegion subpictureB=this.SecondaryLayout[pfr];
            Rectangle r=subpictureB.Bounds;
            // With ShowFrame the tile's right edge lands on p, and with ShowShadow its bottom edge
            // does, so a corner point can anchor a piece that extends inward.
            if((pfr & RenderOption.ShowFrame)!=0) p.X-=r.Width;
            if((pfr & RenderOption.ShowShadow)!=0) p.Y-=r.Height;
            Rectangle rd=new Rectangle(p,r.Size);
            gx.DrawImage(subpictureB.Image,rd,r.X,r.Y,r.Width,r.Height,GraphicsUnit.Pixel,ia);
        }

        /// <summary>
        /// Paints the four mask pieces anchored at the four corners of rectAll, all with one tint
        /// built from the adornment's external color.
        /// </summary>
        public override void Paint(
            ref PaintInfo pi,
            ref Rectangle rectAll
        ) {
            ImageAttributes ia=CreateTintAttributes(pi.adornmentInfo.clrExternal);
            Graphics gx=pi.gx;
            drawRectangle(gx,RenderOption.Baseline,new Point(rectAll.Left,rectAll.Top),ia);
            drawRectangle(gx,RenderOption.Burst,new Point(rectAll.Right,rectAll.Top),ia);
            drawRectangle(gx,RenderOption.Bundle,new Point(rectAll.Left,rectAll.Bottom),ia);
            drawRectangle(gx,RenderOption.Busy,new Point(rectAll.Right,rectAll.Bottom),ia);
            // The attributes are created per call here, so they are disposed once all four pieces
            // are drawn.
            ia.Dispose();
        }

        /// <summary>
        /// If the base class resolves the rectangle, its answer is kept. Otherwise the rectangle is
        /// inset by each side's measured thickness. Example: 0,0,100,50 with top 5, bottom 7, left
        /// 3 and right 4 becomes 3,5,93,38.
        /// </summary>
        public override bool TryGetClientRect(
            ref Rectangle rect,
            bool adjustToRect,
            AdornmentPainter painter
        ) {
            if (base.TryGetClientRect(ref rect, adjustToRect, painter)) return true;
            // Each side is measured from a single RenderOption, so only one tile's size counts per
            // side.
            Size
            szT=MeasureSide(RenderOption.ShowCaption),
            szB=MeasureSide(RenderOption.ShowShadow),
            szL=MeasureSide(RenderOption.ShowText),
            szR=MeasureSide(RenderOption.ShowFrame);
            rect.Y+=szT.Height;
            rect.Height-=szT.Height+szB.Height;
            rect.X+=szL.Width;
            rect.Width-=szL.Width+szR.Width;
            return true;
        }

        /// <summary>
        /// For a nonzero option, returns the size of that tile. If PrimaryLayout is empty, the tile
        /// comes from SecondaryLayout.
        /// </summary>
        public override Size MeasureSide(RenderOption pfr) {
            BorderTileSet spT;
            if(PrimaryLayout.IsEmpty) spT=SecondaryLayout;
            else spT=PrimaryLayout;
            if(pfr!=0) {
                TileRegion data=spT[pfr];
                // A slot with no image in the chosen layout falls back to the mask tile's size, so
                // a side with only a mask still has a thickness.
                if(data.Image==null) return SecondaryLayout[pfr].Bounds.Size;
                return spT[pfr].Bounds.Size;
            }
            RenderOption pfrA;
            RenderOption pfrB;
            switch(pfr) {
                case RenderOption.ShowCaption:
                    pfrA=RenderOption.Alpha;
                    pfrB=RenderOption.Arrow;
                    break;
                case RenderOption.ShowBorder:
                    pfrA=RenderOption.Angled;
                    pfrB=RenderOption.Anchored;
                    break;
                case RenderOption.ShowShadow:
                    pfrA=RenderOption.Axis;
                    pfrB=RenderOption.Ascend;
                    break;
                case RenderOption.ShowText:
                    pfrA=RenderOption.Alpha;
                    pfrB=RenderOption.Axis;
                    break;
                case RenderOption.ShowFrame:
                    pfrA=RenderOption.Arrow;
                    pfrB=RenderOption.Ascend;
                    break;
                default:
                    return new Size(0,0);
            }
            Size r=spT[pfrA].Bounds.Size;
            Size rC=spT[pfrB].Bounds.Size;
            return new Size(
                Math.Max(r.Width,rC.Width),
                Math.Max(r.Height,rC.Height)
            );
        }
    }
    
}
#endregion


#region DravoTec.WinForms.Adornments.AdornmentElementRenderer
namespace DravoTec.WinForms.Adornments {
    /// <summary>
    /// One element to draw, paired with offsets relative to a target rectangle.
    /// </summary>
    internal sealed class AdornmentElementRenderer {

        /// <summary>
        /// X and Y shift the target rectangle. A nonnegative Width or Height replaces the target's
        /// size, and a negative one shrinks it by that amount.
        /// </summary>
        internal Rectangle Bounds;
        internal AdornmentElement Element;

        /// <summary>
        /// Reads an Int32 element id and then a rectangle, so the resolver's data must hold them in
        /// that order.
        /// </summary>
        public AdornmentElementRenderer(IImageResolver i) {
            this.Element=(AdornmentElement)i.ReadInt32();
            this.Bounds=AdornmentPainter.ReadRectangle(i);
        }

        /// <summary>
        /// Asks the host to draw the element with no graphics and an empty rectangle.
        /// </summary>
        public void DrawElement(IAdornmentHost pc) {
            Rectangle r=new Rectangle(0,0,0,0);
            pc.DrawElement(null,this.Element,ref r);
        }

        /// <summary>
        /// Example: rect 10,10,100,40 with Bounds 2,3,-4,20 draws into 12,13,96,20. The caller's
        /// rect is copied, so it is not changed.
        /// </summary>
        public void DrawElementInBounds(
            IAdornmentHost pc,
            Graphics gx,
            ref Rectangle rect
        ) {
            Rectangle r=rect;
            r.X+=this.Bounds.X;
            r.Y+=this.Bounds.Y;
            if(this.Bounds.Width>=0) r.Width=this.Bounds.Width;
            else r.Width+=this.Bounds.Width;
            if(this.Bounds.Height>=0) r.Height=this.Bounds.Height;
            else r.Height+=this.Bounds.Height;
            pc.DrawElement(gx,this.Element,ref r);
        }

    }
}
#endregion
