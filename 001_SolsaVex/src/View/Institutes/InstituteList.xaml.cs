/*
 * Shows a Xamarin.Forms list of institutes bound to a VMInstituteList view-model, loading the list
 * when the page is built. Toolbar handlers open a filter page that shares the same view-model,
 * reset the filter and reload, or open an in-app web page for adding an institute. Selecting an
 * institute opens its detail page.
 */
using System;
using System.Linq;
using SolsaVex.Model;
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.Institutes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstituteList : ContentPage
    {
        /// <summary>
        /// Passed to InstituteOptions, so filters set on that page change this same instance.
        /// </summary>
        VMInstituteList ViewModel;

        public InstituteList()
        {
            Title = CBResource.PageTitleInstitutes;
            InitializeComponent();
            ViewModel = new VMInstituteList();
            this.BindingContext = ViewModel;
            UpdateInstituteList();

            //Analytics
            AppEvents.Instance.LogScreenviews("InstituteList");
        }

        /// <summary>
        /// Not awaited by callers, so the constructor returns before the list finishes loading.
        /// </summary>
        async void UpdateInstituteList()
        {
            await ViewModel.RefreshListAsync();
        }

        void Filter_Cliecked(object sender, System.EventArgs e)
        {
            this.Navigation.PushAsync(new InstituteOptions(ViewModel) { Title = CBResource.TitleInstituteFilters });
        }

        void ClearFilter_Cliecked(object sender, System.EventArgs e)
        {
            // A fresh InstituteFilters object drops every criterion before the list is reloaded.
            ViewModel.Filter = new InstituteFilters();
            UpdateInstituteList();
        }

        void FloatingActionButton_Clicked(object sender, System.EventArgs e)
        {
            //Open Web page for adding institute.
            var url = PlatformD.Instance.GetServerURL() + "/Home/AddInstitute";
            var vm = new VMWebPage
            {
                WebPageURL = url,
                ShowAds = false
            };

            this.Navigation.PushAsync(new WebPage(vm));
        }

        void instituteSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Yields null when the selection is cleared or the item is not an Institute; the check
            // then skips navigation and analytics.
            var institute = e.CurrentSelection.FirstOrDefault() as Institute;
            if (institute != null)
            {
                this.Navigation.PushAsync(new InstituteDetail(institute) { Title = CBResource.TitleInstituteDetail });
                //Analytics
                AppEvents.Instance.LogSelectContentEvent("Institutes", institute.Name);
            }
        }
    }
}
