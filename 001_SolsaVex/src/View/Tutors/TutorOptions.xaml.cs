/*
 * Code-behind for a page that binds its controls to the Filter of a tutor list view model it is
 * given; Apply refreshes that list, then navigates back.
 */
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.Tutors
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorOptions : ContentPage
    {
        private VMTutorList ViewModel;

        public TutorOptions(VMTutorList InputViewModel)
        {
            InitializeComponent();

            ViewModel = InputViewModel;
            BindingContext = ViewModel.Filter;

            AppEvents.Instance.LogScreenviews(nameof(TutorOptions));
        }

        private async void Apply_Clicked(object sender, System.EventArgs e)
        {
            // The refresh is awaited before PopAsync, so the page stays open until reloading
            // finishes, and an exception thrown here skips the pop.
            await ViewModel.RefreshListAsync();
            await Navigation.PopAsync();
        }
    }
}
