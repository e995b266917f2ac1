/*
 * Creates a radial brush with a hard edge at 85% of the radius: both stops share offset 0.85, so
 * no blending band is drawn between color1 and color2.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;

namespace ZENREVEX.Application.AppCore.Extensions
{
    internal static class ColorExtension
    {
        [SuppressMessage("ReSharper", "ObjectCreationAsStatement")]
        public static RadialGradientBrush Create(Color color1, Color color2, double opacity)
        {
            // Center and GradientOrigin both at 0.5,0.5 keep the gradient concentric, and Opacity
            // applies to the whole brush.
            var radialGradientBrush = new RadialGradientBrush
            {
                Center = new System.Windows.Point(0.5, 0.5),
                GradientOrigin = new System.Windows.Point(0.5, 0.5),
                Opacity = opacity
            };

            // ring at 85% with color1
            var gradientStop1 = new GradientStop
            {
                Color = color1,
                Offset = 0.85
            };

            // creates hole with color2
            var gradientStop2 = new GradientStop
            {
                Color = color2,
                Offset = 0.85
            };

            radialGradientBrush.GradientStops.Add(gradientStop1);
            radialGradientBrush.GradientStops.Add(gradientStop2);

            return radialGradientBrush;
        }
    }
}
