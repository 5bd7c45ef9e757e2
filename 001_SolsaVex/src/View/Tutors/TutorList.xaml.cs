/*
 * Shows a list of tutors loaded through a VMTutorList bound as the page's context, and logs a
 * screen view on creation. Handlers open a filter page that shares the view model, reset the
 * filter and reload, open the server's add-tutor web page without ads, or push a selected tutor's
 * details.
 */
using System;
using System.Linq;
using SolsaVex.Model;
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.Tutors
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorList : ContentPage
    {
        VMTutorList ViewModel;

        public TutorList()
        {
            Title = CBResource.PageTitleTutors;
            InitializeComponent();

            ViewModel = new VMTutorList();
            BindingContext = ViewModel;

            // Not awaited, so the constructor returns before the list has loaded.
            UpdateTutorList();

            AppEvents.Instance.LogScreenviews("TutorList");
        }

        async void UpdateTutorList()
        {
            await ViewModel.RefreshListAsync();
        }

        void Filter_Cliecked(object sender, EventArgs e)
        {
            // Passes this page's own view model object rather than a filter value.
            Navigation.PushAsync(new TutorOptions(ViewModel) { Title = CBResource.TitleTutorFilters });
        }

        void ClearFilter_Cliecked(object sender, EventArgs e)
        {
            // A fresh TutorFilters replaces the current one before the reload.
            ViewModel.Filter = new TutorFilters();
            UpdateTutorList();
        }

        void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            var url = PlatformD.Instance.GetServerURL() + "/Home/AddTutor";
            var viewModel = new VMWebPage { WebPageURL = url, ShowAds = false };
            Navigation.PushAsync(new WebPage(viewModel));
        }

        void TutorSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The as cast yields null for an empty selection or a non-Tutor item, which the check
            // below skips.
            var selectedTutor = e.CurrentSelection.FirstOrDefault() as Tutor;
            if (selectedTutor != null)
            {
                Navigation.PushAsync(new TutorDetail(selectedTutor) { Title = CBResource.TitleTutorDetails });
                AppEvents.Instance.LogSelectContentEvent("Tutors", selectedTutor.Name);
            }
        }
    }
}
