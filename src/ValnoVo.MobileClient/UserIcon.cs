/*
 * Holds an icon as base64 image text plus a size, both persisted through Serialize, and Size has
 * no setter. LoadImage decodes the data the first time the normal or selected look is asked for.
 * It passes the matching DeviceSettings background to AlphaImageHelper and caches each look
 * separately, so later calls return the stored image.
 */
namespace ValnoVo
{
    using System;
    using System.Drawing;
    using ValnoVo.Data;

    internal class UserIcon : IPersistableWrapper
    {
        private string m_data;
        private int m_size;
        private Image m_image;
        private Image m_imageSelected;

        public string Data
        {
            get
            {
                return this.m_data;
            }
            set
            {
                this.m_data = value;
            }
        }

        public int Size
        {
            get
            {
                return this.m_size;
            }
        }

        public Image LoadImage(bool selected)
        {
            Image image = selected ? this.m_imageSelected : this.m_image;
            if (image != null)
            {
                return image;
            }
            // Invalid base64 throws a FormatException, and nothing is cached in that case.
            byte[] buffer = Convert.FromBase64String(this.m_data);
            Image loaded = AlphaImageHelper.FromBuffer(buffer, selected ? DeviceSettings.Instance.SelectedBackground : DeviceSettings.Instance.Background);
            if (!selected)
            {
                this.m_image = loaded;
            }
            else
            {
                this.m_imageSelected = loaded;
            }
            return loaded;
        }

        void IPersistableWrapper.Serialize(bool saving, IPersistWrapper pers)
        {
            pers.Serialize("Data", ref this.m_data);
            pers.Serialize("Size", ref this.m_size, 0);
        }
    }
}
