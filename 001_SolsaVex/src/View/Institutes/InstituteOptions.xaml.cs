/*
 * Page for editing the institute list's filter; applying reloads the list through the shared view
 * model, then closes the page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolsaVex.ViewModel;
using SolsaVex.QuavoVo;

namespace SolsaVex.View.Institutes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstituteOptions : ContentPage
    { 
        VMInstituteList ViewModel;
        
        public InstituteOptions(VMInstituteList InputViewModel)
        {
            InitializeComponent();
            ViewModel = InputViewModel;
            // Controls bind to the view model's Filter, so edits go straight onto the object
            // passed in.
            BindingContext = ViewModel.Filter;
            AppEvents.Instance.LogScreenviews("InstituteOptions");
        }

        private async void Apply_Clicked(object sender, EventArgs e)
        {
            // The page closes only after the reload finishes.
            await ViewModel.RefreshListAsync();
            await Navigation.PopAsync();
        }
    }
}
