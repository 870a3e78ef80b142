using System;
using System.Drawing;

namespace DravoTec.WinForms
{
  /// <summary>
  /// Static-only helpers; the private constructor keeps the class from being instantiated.
  /// </summary>
  internal class GeometryMath
	{
    #region constants
    public const double Tolerance = 1.0E-13;
    #endregion

    #region constructors
    private GeometryMath()
		{
		}
    #endregion

    #region double utilities

    #region rounding
    /// <summary>
    /// The tolerance lets values a hair below an integer floor to that integer, e.g.
    /// 2.99999999999999995 gives 3.
    /// </summary>
    public static double FloorWithTolerance(double dRnd) {return Math.Floor(dRnd+Tolerance);}
    public static double CeilingWithTolerance(double dRnd) {return Math.Ceiling(dRnd-Tolerance);}
    #endregion

    #region angular conversions
    public static double RadiansToDegrees(double dRad) {return dRad*180/Math.PI;}
    public static double DegreesToRadians(double dDeg) {return dDeg*Math.PI/180;}
    #endregion

    #region elliptic formula
    /// <summary>
    /// helps to get radius from the center of the ellipse to a point on the ellipse outline.
    /// </summary>
    /// <param name="x">x coordinate of the point</param>
    /// <param name="y">y coordinate of the point</param>
    /// <param name="dCenterX">x coordinate of the center</param>
    /// <param name="dCenterY">y coordinate of the center</param>
    /// <param name="dSemiAxisA">length of x semiaxis</param>
    /// <param name="dSemiAxisB">length of y semiaxis</param>
    /// <returns>
    /// radius of the ellipse in the direction of the point minus the distance of the point from the center;
    /// the larger semiaxis when the point is the center
    /// </returns>
    public static double CalculateEllipseOffset(int x,int y,int dCenterX,int dCenterY,int dSemiAxisA,int dSemiAxisB)
    {
      double dTan=0;
      x-=dCenterX;
      y-=dCenterY;
      if(
        0==x
        &&0==y)
        return Math.Max(dSemiAxisA,dSemiAxisB);

      // A zero x gives an infinite tangent whose Atan is ±π/2; Atan folds opposite quadrants together,
      // which is harmless because only sin² and cos² are used.
      dTan=(double)y/x;
      dTan=Math.Atan(dTan);

      double dAlpha2=(double)dSemiAxisA*dSemiAxisA;
      double dBeta2=(double)dSemiAxisB*dSemiAxisB;
      double dSin=Math.Sin(dTan);
      double dCos=Math.Cos(dTan);
      // Polar radius of an ellipse at angle t: ab/sqrt(a²sin²t+b²cos²t); with a=4, b=2, t=0 it
      // gives 4.
      double dTmp=Math.Sqrt(dAlpha2*dBeta2/(dAlpha2*dSin*dSin+dBeta2*dCos*dCos));
      // x*x+y*y is computed in int, so very large offsets can overflow before the square root.
      double dTmp1=Math.Sqrt(x*x+y*y);
      return dTmp-dTmp1;
    }
    #endregion

    public static bool ShiftRectangleAlongAngle(
      ref Rectangle rectSrc,
      ref Rectangle rectBox,
      double fYawAngle)
    {
      int iRX=rectBox.Width/2;
      int iRY=rectBox.Height/2;
      int iCX=(rectBox.X+rectBox.Right)/2;
      int iCY=(rectBox.Y+rectBox.Bottom)/2;

      double r=
        CalculateEllipseOffset(
          rectSrc.Right,
          rectSrc.Y,
          iCX,iCY,iRX,iRY);
      // A negative offset means this corner lies outside the ellipse, so the rectangle is left
      // unmoved.
      if(r<0)
        return false;
      double rMin=r;

      r=
        CalculateEllipseOffset(
        rectSrc.Right,
        rectSrc.Bottom,
        iCX,iCY,iRX,iRY);
      if(r<0)
        return false;
      if(r<rMin)
        rMin=r;

      r=
        CalculateEllipseOffset(
        rectSrc.X,
        rectSrc.Bottom,
        iCX,iCY,iRX,iRY);
      if(r<0)
        return false;
      if(r<rMin)
        rMin=r;

      r=
        CalculateEllipseOffset(
        rectSrc.X,
        rectSrc.Y,
        iCX,iCY,iRX,iRY);
      if(r<0)
        return false;
      if(r<rMin)
        rMin=r;

      // Moves by half the smallest corner clearance, so every corner keeps at least half its
      // margin; the cast truncates toward zero.
      rectSrc.X+=(int)(rMin*Math.Cos(fYawAngle)/2);
      rectSrc.Y+=(int)(rMin*Math.Sin(fYawAngle)/2);
      return true;
    }
    public static void NormalizeAngle(ref double fYawAngle)
    {
      // Repeated subtraction keeps the result in [0,360); the loop count grows with the size of
      // the input.
      while(fYawAngle>=360)
        fYawAngle-=360;
      while(fYawAngle<0)
        fYawAngle+=360;
    }
    public static void NormalizeAngle(ref short nYawAngle)
    {
      while(true)
      {
        if(nYawAngle<0)
        {
          nYawAngle+=360;
          continue;
        }
        if(nYawAngle>=360)
        {
          nYawAngle-=360;
          continue;
        }
        break;
      }
    }
    public static void NormalizeAngle(ref int nYawAngle)
    {
      while(true)
      {
        if(nYawAngle<0)
        {
          nYawAngle+=360;
          continue;
        }
        if(nYawAngle>=360)
        {
          nYawAngle-=360;
          continue;
        }
        break;
      }
    }

    public static double ResolveAngleTowards(double dDeg,int iRX,int iRY)
    {
      // Ellipses whose semiaxes differ by at most 2 are treated as circles and the angle passes
      // through.
      if(System.Math.Abs(iRX-iRY)<=2)
        return dDeg;
      double x;
      double y;
      ComputePointOnCircle(dDeg,iRX,iRY,0,0,out x,out y);
      double dTmp=AngleOfVector(x,y);
      // Atan2 yields (-180,180]; a positive input angle is mapped back into the positive range,
      // e.g. 270 stays near 270 instead of -90.
      if(dTmp<0&&dDeg>0)
        dTmp+=360;
      return dTmp;
    }
    public static double AngleOfVector(double x,double y)
    {
      return GeometryMath.RadiansToDegrees(Math.Atan2(y,x));
    }
    public static void ComputePointOnCircle(double dDeg,int iSemiAxisA,int iSemiAxisB,int dCenterX,int dCenterY,out double x,out double y)
    {
      double dTan=DegreesToRadians(dDeg);
      double dSin=Math.Sin(dTan);
      double dCos=Math.Cos(dTan);
      // Sin and cos cannot both be exactly zero, so this guard only matters for NaN-free inputs
      // and never changes the result in practice.
      if(
        0==dSin
        &&0==dCos)
      {
        dSin=0;
        dCos=1;
      }
      y=dCenterY+iSemiAxisB*dSin;
      x=dCenterX+iSemiAxisA*dCos;
    }
    public static void ComputePointOnCircleRounded(double dDeg,int iSemiAxisA,int iSemiAxisB,int dCenterX,int dCenterY,out int x,out int y)
    {
      double _x;
      double _y;
      ComputePointOnCircle(dDeg,iSemiAxisA,iSemiAxisB,dCenterX,dCenterY,out _x,out _y);
      // Adding 0.5 before Floor rounds halves upward, so -2.5 becomes -2 rather than -3.
      y=(int)Math.Floor(_y+0.5);
      x=(int)Math.Floor(_x+0.5);
    }

    /// <summary>
    /// corrects an angle for an ellipse whose semiaxes differ by more than 2;
    /// for nearly circular ellipses the angle is returned unchanged.
    /// </summary>
    /// <param name="dDeg">angle in degrees</param>
    /// <param name="dSemiAxisA">length of x semiaxis</param>
    /// <param name="dSemiAxisB">length of y semiaxis</param>
    /// <param name="bFlip">true to always turn the angle by 180 degrees</param>
    public static double SolveEllipseAngle(double dDeg,double dSemiAxisA,double dSemiAxisB,bool bFlip)
    {
      if(Math.Abs(dSemiAxisA-dSemiAxisB)<=2)
        return dDeg;

      double dRad=DegreesToRadians(dDeg);
      // Tan is infinite at ±90 degrees; Atan2 still returns a finite angle there.
      double dPhi=Math.Atan2(-(dSemiAxisB*dSemiAxisB*Math.Tan(dRad)),dSemiAxisA*dSemiAxisA);
      double dSin=Math.Sin(dPhi);
      double dCos=Math.Cos(dPhi);
      double dDenom=Math.Sqrt(dSemiAxisA*dSemiAxisA*dSin*dSin+dSemiAxisB*dSemiAxisB*dCos*dCos);
      double x=dSemiAxisA*dSemiAxisB*Math.Cos(dPhi+dRad)/dDenom;
      double y=dSemiAxisA*dSemiAxisB*Math.Sin(dPhi+dRad)/dDenom;

      // Angles in [-270,-90) are turned by 180 so the returned correction stays on the same side
      // as the input.
      if( 
        bFlip
        || (dDeg>=-270
        && dDeg<-90))
      {
        dDeg-=180;
      }
      return dDeg-AngleOfVector(x,y);
    }



    #region integer square root

    /// <summary>
    /// retrieves the floor and the ceiling of the square root of a whole number,
    /// raising the ceiling by one when their product is still less than the number.
    /// </summary>
    /// <param name="n">the number</param>
    /// <param name="u">floor of the square root</param>
    /// <param name="v">ceiling of the square root</param>
    public static void GetIntegerSqrtBounds(int n,out int u,out int v)
    {
      while(true)
      {
        double x=System.Math.Sqrt(n);
        // For a perfect square u equals v; for n=10 u=3, v=4, and since 12 is not below 10, v is
        // kept.
        u=(int)System.Math.Floor(x);
        v=(int)System.Math.Ceiling(x);
        // u*v can overflow int for n near int.MaxValue.
        if(u*v<n)
          v++;
        return;
      }
    }
    #endregion // integer square root

    #region distance
    public static double DistanceBetween(Point p0,Point p1)
    {
      while(true)
      {
        return Math.Sqrt(
          (p0.X-p1.X)*(p0.X-p1.X)+
          (p0.Y-p1.Y)*(p0.Y-p1.Y));
      }
    }
    #endregion // distance

    #endregion // double utilities
  }
}
