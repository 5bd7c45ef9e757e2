/*
 * Carousel page whose code only builds its XAML content and logs a screen view.
 */
using SolsaVex.QuavoVo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.MCQAndExam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamsAndResults : CarouselPage
    {
        public ExamsAndResults()
        {
            InitializeComponent();

            AppEvents.Instance.LogScreenviews("ExamsAndResults");
        }
    }
}
