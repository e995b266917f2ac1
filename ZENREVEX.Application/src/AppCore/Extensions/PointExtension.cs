/*
 * Makes the rectangle spanned by two corners given in any order, including both corners: (5,2) and
 * (3,4) give X=3, Y=2, width 3, height 3.
 */
using System;
using System.Drawing;

namespace ZENREVEX.Application.AppCore.Extensions
{
    public static class PointExtension
    {
        public static Rectangle GetRectangle(this Point start, Point end)
        {
            return new Rectangle(
                Math.Min(start.X, end.X),
                Math.Min(start.Y, end.Y),
                Math.Abs(start.X - end.X) + 1,
                Math.Abs(start.Y - end.Y) + 1);
        }
    }
}
