/*
 * Immutable point with double coordinates, used for results such as a centre of gravity; Clone
 * returns a new instance with the same X and Y.
 */
namespace BrisaVo.App.Models
{
    public class PointD
    {
        public readonly double Y;
        public readonly double X;

        public PointD(double x, double y)
        {
            Y = y;
            X = x;
        }

        public override string ToString()
        {
            return $"X={X}, Y={Y}";
        }

        public PointD Clone()
        {
            return new PointD(X, Y);
        }
    }
}
