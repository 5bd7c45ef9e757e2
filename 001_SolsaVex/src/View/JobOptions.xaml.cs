/*
 * Page for editing a job list's filter: it binds its controls to the passed view model's Filter
 * object, hides the advanced filter section at start and shows it only while a toggle is on, and
 * on Apply reloads the list through the view model before closing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolsaVex.ViewModel;
using SolsaVex.QuavoVo;

namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobOptions : ContentPage
    {
        VMJobList ViewModel;

        public JobOptions(VMJobList InputViewModel)
        {
            InitializeComponent ();
            ViewModel = InputViewModel;
            BindingContext = ViewModel.Filter;
            AdvanceFilter.IsVisible = false;
            AppEvents.Instance.LogScreenviews("JobOptions");
        }

        async void Apply_Clicked(object sender, EventArgs e)
        {
            await ViewModel.RefreshListAsync();
            // Popping comes after the awaited refresh, so the page closes only once the reload
            // finishes.
            await Navigation.PopAsync();
        }

        void AdvanceFilterToggled(object sender, ToggledEventArgs e)
        {
            if (ShowAdvanceFilter.IsToggled)
            {
                AdvanceFilter.IsVisible = true;
            }
            else
            {
                AdvanceFilter.IsVisible = false;
            }
        }
    }
}
