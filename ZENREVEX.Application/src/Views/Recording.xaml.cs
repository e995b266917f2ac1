/*
 * Code-behind for the recording view; at construction it flips the webcam image vertically and
 * shifts it down.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace ZENREVEX.Application.Views
{
    public partial class Recording : UserControl
    {
        public Recording()
        {
            InitializeComponent();

            // Setting the shared Identity instance is what lets the check in RenderVideo pass, so
            // the flip-and-shift group gets applied.
            ImgWebCam.RenderTransform = Transform.Identity;
            RenderVideo();
        }

        private void RenderVideo()
        {
            ScaleTransform flip_transform = new ScaleTransform() { ScaleY = -1 };      // Flipping the image on the X axis

            if (object.Equals(ImgWebCam.RenderTransform, Transform.Identity))
            {
                TranslateTransform translateTransform = new TranslateTransform() { Y = 34};      // Lower the Video Feed

                TransformGroup myTransformGroup = new TransformGroup();
                myTransformGroup.Children.Add(flip_transform);
                if (!translateTransform.Y.Equals(34)) { translateTransform.Y = 34; }
                // Children apply in order: the flip comes first, then the 34-unit downward shift,
                // which is not itself flipped.
                myTransformGroup.Children.Add(translateTransform);

                ImgWebCam.RenderTransform = myTransformGroup;
            }
        }
    }
}
