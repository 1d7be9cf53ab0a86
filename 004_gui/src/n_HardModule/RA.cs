/*
 * Converts between Cartesian offsets and polar angle/radius pairs in degrees, and rotates a point
 * about the origin. Every result is computed in double and cast back to float.
 */
using System;

namespace n_RA
{
	//角度/半径 与 坐标 互相转换 (角度单位为度)
	public static class RA
	{
		//由坐标求半径和角度
		public static float GetR(out float angle, float dx, float dy)
		{
			// Atan2 gives -180..180. For example, dx=0 and dy=1 give 90.
			angle = (float)(Math.Atan2(dy, dx) * 180 / Math.PI);
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}

		//由角度和半径求坐标
		public static void GetXY(out float x, out float y, float angle, float r)
		{
			double a = angle * Math.PI / 180;
			x = (float)(r * Math.Cos(a));
			y = (float)(r * Math.Sin(a));
		}

		//把点 (dx,dy) 绕原点旋转 angle 度
		public static void GetRolXY(out float x, out float y, float dx, float dy, float angle)
		{
			double a = angle * Math.PI / 180;
			double c = Math.Cos(a);
			double s = Math.Sin(a);
			x = (float)(dx * c - dy * s);
			y = (float)(dx * s + dy * c);
		}
	}
}
