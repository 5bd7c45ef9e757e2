// Stands in for ImageCircle.Forms.Plugin.Abstractions.CircleImage (Xam.Plugins.Forms.ImageCircle):
// an Xamarin.Forms.Image, drawn by the default image renderers (without the circular clip).
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}
