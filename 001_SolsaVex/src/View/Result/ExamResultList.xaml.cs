/*
 * Shows a list of exam results that the bound view model loads when the page is created. Tapping a
 * result opens its address in a web page with ads shown. The filter button opens an options page
 * that shares this view model, and the clear button resets the filter and reloads the list.
 */
using System;
using SolsaVex.ViewModel;
using SolsaVex.Model;
using SolsaVex.QuavoVo;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.Result
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamResultList : ContentPage
    {
        /// <summary>
        /// The filter page gets this same instance, so filters set there apply to this list.
        /// </summary>
        VMExamResultList m_ViewModel = new VMExamResultList();
        public ExamResultList()
        {
			Title = CBResource.OptioTitleExamResult;
            InitializeComponent();
            BindingContext = m_ViewModel;

            UpdateResultList();

            AppEvents.Instance.LogScreenviews("ExamResultList");
        }

        void ResultTappedAsync(object sender, ItemTappedEventArgs e)
        {
            ExamResult result = e.Item as ExamResult;
            // Tapped items that are not ExamResult are ignored.
            if (result != null)
            {
                VMWebPage vm = new VMWebPage
                {
                    ExamResultID = result.ExamResultID,
                    WebPageURL = result.URL,
					ShowAds = true,
                    Context = ContextID.ExamResult
                };

                Navigation.PushAsync(new WebPage(vm));
            }
        }

        /// <summary>
        /// Callers do not wait: the constructor and the clear handler return before the refresh
        /// finishes.
        /// </summary>
        async void UpdateResultList()
        {
            await m_ViewModel.RefreshListAsync();
        }

        void Filter_Cliecked(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new ExamResultOption(m_ViewModel) { Title = CBResource.TitleExamResultFilters });
        }

        void ClearFilter_Cliecked(object sender, System.EventArgs e)
        {
            // A new filter object replaces the current one, and the list changes only after the
            // reload below.
            m_ViewModel.Filter = new ExamResultFilters();
            UpdateResultList();
        }
    }
}
