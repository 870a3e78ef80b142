using System;
using System.Drawing;

namespace DravoTec.WinForms 
{
	/// <summary>
	/// This class allows you generate a series of different colors
	/// starting from two given ones.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ColorBlender
	{
		float red, green, blue;
		float redOld, greenOld, blueOld;
		float incRed, incGreen, incBlue;
		int alpha;
		
		/// <summary>
		/// ColorBlender constructor.
		/// </summary>
		/// <param name="fromColor">First color.</param>
		/// <param name="toColor">Last color.</param>
		/// <param name="steps">Number of total steps. The number of colors
		/// that can be generated.</param>
		public ColorBlender(Color fromColor, Color toColor, int steps)
		{
            if (steps <= 0) 
                throw new ArgumentException(Chart.GetResourceString("ErrSteps"));

			// Only fromColor's alpha is used; toColor's alpha is ignored.
			alpha = fromColor.A;
			
			// remember this is zero-based
			steps--;
			
			// calculate the color components
			int nFromR = fromColor.R;
			int nFromG = fromColor.G;
			int nFromB = fromColor.B;
			int nToR = toColor.R;
			int nToG = toColor.G;
			int nToB = toColor.B;
			
			// caluculate the linear steps
			incRed   = (float) ((nToR - nFromR)) / steps;
			incGreen = (float) ((nToG - nFromG)) / steps;
			incBlue  = (float) ((nToB - nFromB)) / steps;
			
			// These hold the start colour and never change, so StartBlending can rewind to it.
			red   = nFromR;
			green = nFromG;
			blue  = nFromB;
			
			StartBlending();
		}
		
		/// <summary>
		/// Starts the blending.
		/// </summary>
		public void StartBlending()
		{
			redOld   = red;
			greenOld = green;
			blueOld  = blue;
		}
		
		/// <summary>
		/// Returns a new color of the blending sequence.
		/// </summary>
		public Color NextColor()
		{
			// The int casts truncate, so 50.9 gives 50.
			Color aColor = System.Drawing.Color.FromArgb(
				alpha,(int) redOld, (int) greenOld, (int) blueOld);
			
			// Calling past the given steps carries components beyond toColor, and FromArgb throws
			// once one leaves 0 to 255.
			redOld   += incRed;
			greenOld += incGreen;
			blueOld  += incBlue;
			
			return aColor;
		}
		
	}
}
