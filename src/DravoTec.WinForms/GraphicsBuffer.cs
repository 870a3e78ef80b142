/*
 * Provides an offscreen drawing surface: a caller gets a Graphics from RequestBuffer, draws into
 * it, then takes the backing Bitmap from PaintBuffer. The bitmap implementation keeps the bitmap
 * and its Graphics in two fields, and Dispose releases whichever of them it still holds.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms
{	
	/// <summary>
	/// GraphicsBuffer. Represents a utility class to buffer bits between Graphics objects
	/// </summary>
	public abstract class GraphicsBuffer : IDisposable
	{		
		public abstract Graphics RequestBuffer(Graphics dest, int width, int height);

		public abstract Bitmap PaintBuffer(bool bTakeOwnership);

        /// <summary>
		/// Dispose this object explicitly
		/// </summary>
        public abstract void Dispose();        

        protected GraphicsBuffer()
        {
        }
	}

    internal sealed class BitmapGraphicsBuffer : GraphicsBuffer, IDisposable
    {
        Bitmap m_bmp;
        Graphics m_graphics;
    
        /// <summary>
        /// The dest argument is not used here; the bitmap size comes only from width and height.
        /// </summary>
        public override Graphics RequestBuffer( Graphics dest, int width, int height)
        {
            m_bmp = new Bitmap(width, height);
            m_graphics = Graphics.FromImage(m_bmp);
            return m_graphics;
        }
    
        /// <summary>
        /// Returns null if RequestBuffer has not run or ownership was already taken. With
        /// bTakeOwnership true the field is cleared, so a later Dispose leaves the bitmap to the
        /// caller.
        /// </summary>
        public override Bitmap PaintBuffer(bool bTakeOwnership)
        {
            Bitmap bmpRet = m_bmp;
            if (bTakeOwnership)
                m_bmp = null;
            return bmpRet;
        }
    
        /// <summary>
        /// Fields are set to null after disposal, so repeated calls do nothing.
        /// </summary>
        public override void Dispose()
        {
            if (m_graphics != null)
            {
	            m_graphics.Dispose();
                m_graphics = null;
            }
            if (m_bmp != null)
            {
                m_bmp.Dispose();
                m_bmp = null;
            }
        }

        /// <summary>
        /// Routes the interface call to the override above.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.Dispose();
        }
    }

}
