/*
 * Page whose controls bind to a collage list view model's Filter; Apply awaits that model's list
 * refresh, then pops the page.
 */
using System;
using SolsaVex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.Collages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollageOptions : ContentPage
	{
        private VMCollageList ViewModel;

		public CollageOptions (VMCollageList InputViewModel)
		{
			InitializeComponent ();
            ViewModel = InputViewModel;
            // Bound to Filter, not the view model, so control edits land on that object.
            BindingContext = ViewModel.Filter;
            QuavoVo.AppEvents.Instance.LogScreenviews("CollageOptions");
        }

        async void Apply_Clicked(object sender, EventArgs e)
        {
            // Awaited before the pop, so the page closes only after the refresh finishes.
            await ViewModel.RefreshListAsync();
            await Navigation.PopAsync();
        }
    }
}
