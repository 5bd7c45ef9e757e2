using Xamarin.Forms;

namespace SolsaVex.Controls
{
    /// <summary>
    /// The app's web view; the platform heads may give it a custom renderer.
    /// </summary>
    public class CustomWebView : WebView
    {
    }
}
