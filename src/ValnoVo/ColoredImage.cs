/*
 * Pairs a bitmap with a color; the bitmap can be replaced, while the color is fixed at
 * construction.
 */
using System.Drawing;

namespace ValnoVo {
    internal class ColoredImage
    {
        private Bitmap image;
        private Color color;

        public ColoredImage(Bitmap image, Color color)
        {
            this.image = image;
            this.color = color;
        }

        public Bitmap GetImage()
        {
            return this.image;
        }

        /// <summary>
        /// The bitmap being replaced is not disposed here.
        /// </summary>
        public void SetImage(Bitmap image)
        {
            this.image = image;
        }

        public Color GetColor()
        {
            return this.color;
        }

        public void ReleaseImage()
        {
            // A null bitmap makes this a no-op; the field still holds the disposed bitmap
            // afterward.
            if (this.image != null)
            {
                this.image.Dispose();
            }
        }
    }
}
