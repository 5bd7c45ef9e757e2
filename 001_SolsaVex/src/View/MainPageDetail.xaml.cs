/*
 * Content page whose whole layout comes from its XAML, which is compiled at build time.
 */
namespace SolsaVex.View {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageDetail : ContentPage {
        
        public MainPageDetail() {
            // Builds the XAML content; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
