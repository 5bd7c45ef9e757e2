/*
 * Shows an exam result bound to the given VMExamResult view model and logs a screen view when
 * built; the hardware back button is blocked, so leaving goes through the end-exam button, which
 * returns to the navigation root.
 */
using System;
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.MCQAndExam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamResultPage : ContentPage
    {
        public ExamResultPage(VMExamResult Result)
        {
            InitializeComponent();
            BindingContext = Result;
            AppEvents.Instance.LogScreenviews("ExamResultPage");
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page is not popped.
            return true;
        }
        private void EndExam_Clicked(object sender, EventArgs e)
        {
            // Pops every page above the root; the task is not awaited.
            Navigation.PopToRootAsync();
        }

        private void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
