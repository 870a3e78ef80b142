/*
 * Lazily builds one shared 32-bit image list of 16x16 icons from an embedded strip bitmap and
 * hands out single icons by fixed index. Every accessor calls InitIcons first, so the list is
 * built on the first request and reused afterwards.
 */
using System.Windows.Forms;

namespace DravoTec.Wizard
{
	public static class ImageListIcons
	{
		static ImageList imageList = null;

        private static void InitIcons()
        {
            if (imageList == null)
            {
                // create the image list here...
                imageList = new ImageList();
                imageList.ColorDepth = ColorDepth.Depth32Bit;
                imageList.ImageSize = new System.Drawing.Size(16, 16);

                System.Drawing.Bitmap bitmap;
                // The resource name is resolved against the type's assembly and namespace;
                // AddStrip cuts the strip into 16-pixel-wide images left to right, so the strip's
                // order fixes the indexes below.
                bitmap = new System.Drawing.Bitmap(typeof(ImageListIcons), "Res.iconstrip.png");
                imageList.Images.AddStrip(bitmap);
            }
        }

		public static ImageList GetIcons()
		{
			InitIcons();
			return imageList;
		}

		public static System.Drawing.Image WarningIcon
		{
			get
			{
				InitIcons();
				return imageList.Images[0];
			}
		}

		public static System.Drawing.Image ErrorIcon
		{
			get
			{
				InitIcons();
				return imageList.Images[1];
			}
		}

		public static System.Drawing.Image InformationIcon
		{
			get
			{
				InitIcons();
				return imageList.Images[2];
			}
		}

		public static System.Drawing.Image InformationBubbleIcon
		{
			get
			{
				InitIcons();
				return imageList.Images[3];
			}
		}

		public static System.Drawing.Image TipBubbleIcon
		{
			get
			{
				InitIcons();
				return imageList.Images[4];
			}
		}
		public static System.Drawing.Image OkIcon
		{
			get
			{
				InitIcons();
				return imageList.Images[5];
			}
		}
	}
}
