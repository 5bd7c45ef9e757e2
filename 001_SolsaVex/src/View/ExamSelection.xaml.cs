/*
 * Page that lists exams from its view model; it binds to that model, starts a refresh when built,
 * and on a selection either warns guest users or opens the start page for the chosen test.
 */
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamSelection : ContentPage
    {
        VMExamSelection ViewModel = new VMExamSelection();
        public ExamSelection()
        {
            Title = CBResource.PageTitleExams;

            InitializeComponent();
            BindingContext = ViewModel;
            UpdateExamsList();
            AppEvents.Instance.LogScreenviews("ExamSelection");
        }

        /// <summary>
        /// Async void lets the constructor start the refresh without awaiting it, so construction
        /// returns before the list is loaded.
        /// </summary>
        async void UpdateExamsList()
        {
            await ViewModel.RefreshListAsync();
        }

        void ExamSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Guest logins only get the alert and never navigate.
            if (SettingsManager.IsGuestLogin)
            {
                DisplayAlert(CBResource.DANoContactsAlert, CBResource.DAPreferEmailLogin, CBResource.TextOK);
                return;
            }
            // Yields null when the selection is empty or its first item is not a Test, so nothing
            // opens.
            var selectedExam = e.CurrentSelection.FirstOrDefault() as Test;
            if (selectedExam != null)
            {
                var examStartData = new VMExamStart(selectedExam);
                // The page title is the exam-id label text followed directly by the TestID.
                Navigation.PushAsync(new MCQAndExam.ExamStart(examStartData) { Title = $"{CBResource.LabelTextExamId}{selectedExam.TestID}" });
            }
        }


    }
}
