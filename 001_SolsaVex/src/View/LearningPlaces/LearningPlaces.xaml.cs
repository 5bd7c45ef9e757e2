/*
 * Code-behind for a carousel page that builds its XAML-defined content and logs a screen view
 * through the shared AppEvents instance when constructed.
 */
using SolsaVex.QuavoVo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.LearningPlaces
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LearningPlacesDashboard : CarouselPage
    {
        public LearningPlacesDashboard()
        {
            InitializeComponent();

            AppEvents.Instance.LogScreenviews(nameof(LearningPlacesDashboard));
        }
    }
}
