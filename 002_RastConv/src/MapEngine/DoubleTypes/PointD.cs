using System;

namespace DoubleTypes
{
	//Point with double coordinates
	public struct PointD
	{
		public PointD(double x, double y)
		{
			X = x;
			Y = y;
		}

		public double X;
		public double Y;
	}
}
