/*
 * Lets the user edit a profile held in a VMUserProfile that serves as the page's binding context.
 * Update serializes the view model and then leaves the page. The resume button copies a picked
 * .docx, .doc or .pdf into the app's external files folder and keeps its path in settings.
 */
using SolsaVex.AppLogic;
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;
using Plugin.FilePicker;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditUserProfile : ContentPage
    {
        private VMUserProfile m_ViewModel;

        #region"Constructor"

        public EditUserProfile(VMUserProfile ViewModel)
        {
            InitializeComponent();
            m_ViewModel = ViewModel;
            BindingContext = m_ViewModel;

            AppEvents.Instance.LogScreenviews("EditUserProfile");
        }

        #endregion

        #region"Event Handlers"

        private void Update_Clicked(object sender, EventArgs e)
        {
            m_ViewModel.Serialize();
            Navigation.PopAsync();
        }

        private async void UpdateResume_ClickedAsync(object sender, EventArgs e)
        {
            var File = await CrossFilePicker.Current.PickFile();
            // No file came back from the picker, so nothing is copied.
            if (File == null)
                return;

            // These checks are case-sensitive, so a name like CV.PDF is rejected. The .docx case
            // needs its own test because it doesn't end in .doc.
            bool IsDocx = File.FileName.EndsWith(".docx");
            bool IsWord = File.FileName.EndsWith(".doc");
            bool IsPdf = File.FileName.EndsWith(".pdf");

            if (!(IsDocx || IsWord || IsPdf))
            {
                await DisplayAlert(CBResource.ResumeTypeAlertHead, CBResource.ResumeTypeAlert, CBResource.TextOK);
                return;
            }

            string Path = System.IO.Path.Combine(DependencyService.Get<INativeDependency>().GetExternalFilesDir(), File.FileName);
            // Any file with the same name already in that folder is overwritten.
            System.IO.File.WriteAllBytes(Path, File.DataArray);
            SettingsManager.ResumeFileName = Path;
            lblResume.Text = File.FileName;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so it does not close the page.
            return true;
        }

        #endregion
    }
}
