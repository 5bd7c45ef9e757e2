/*
 * Shows the About screen bound to a VMAbout model, logs its screen view once per page instance,
 * and on button tap opens the server's CrmCreate page without ads.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolsaVex.ViewModel;
using SolsaVex.QuavoVo;

namespace SolsaVex.View.UX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About : ContentPage
    {
        VMAbout m_ViewModel = new VMAbout();
        public About()
        {
            InitializeComponent();
            this.BindingContext = m_ViewModel;

            AppEvents.Instance.LogScreenviews("About");
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            VMWebPage data=new VMWebPage();
            data.WebPageURL = PlatformD.Instance.GetServerURL() + "/Home/CrmCreate";
            data.ShowAds = false;
            data.Context = ContextID.Unknown;
            // PushAsync is not awaited, so the handler returns before navigation finishes.
            Navigation.PushAsync(new WebPage(data));
        }
    }
}
