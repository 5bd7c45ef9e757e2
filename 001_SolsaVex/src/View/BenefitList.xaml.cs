/*
 * Binds the page to a benefit view model, starts a list refresh as it is built, and opens a
 * clicked benefit's link in a web page without ads.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolsaVex.ViewModel;
using SolsaVex.Model;
using SolsaVex.QuavoVo;


namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BenefitList : ContentPage
    { 
        VMBenefit ViewModel = new VMBenefit();
        public BenefitList()
        {
            InitializeComponent();
            BindingContext = ViewModel;
            // The constructor does not wait for this refresh, so the page can appear before the
            // list is filled.
            UpdateBenefitList();
            AppEvents.Instance.LogScreenviews("BenefitList");
        }
        async void UpdateBenefitList()
        {
            await ViewModel.RefreshListAsync();
        }

        void KnowMore_Clicked(object sender, EventArgs e)
        {
            // The clicked button's binding context is taken to be the benefit row it belongs to.
            Benifit selectedBenifit = (sender as Button).BindingContext as Benifit;
            VMWebPage vmPage = new VMWebPage()
            {
                WebPageURL = selectedBenifit.URL,
                ShowAds = false
            };
            Navigation.PushAsync(new WebPage(vmPage));
        }
    }
}
