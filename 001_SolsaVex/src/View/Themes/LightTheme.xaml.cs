/*
 * Code-behind for a resource dictionary whose entries InitializeComponent loads from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.Themes
{
    public partial class LightTheme : ResourceDictionary
    {
        public LightTheme()
        {
            InitializeComponent();
        }
    }
}
