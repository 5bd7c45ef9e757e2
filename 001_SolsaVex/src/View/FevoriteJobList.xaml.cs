/*
 * Shows the user's saved jobs through a VMFevoriteJobList that is bound as the page's context. The
 * list reloads when a JobDetails page sends the "STT" message. The remove button deletes a job
 * from storage and from the shown list. Selecting a job opens its details page.
 */
using System.Linq;
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.ViewModel;
using SolsaVex.QuavoVo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FevoriteJobList : ContentPage
    {
        VMFevoriteJobList ViewModel = new VMFevoriteJobList();

        public FevoriteJobList()
        {
            InitializeComponent();
            ViewModel.RefreshList();
            // Runs whenever a JobDetails page sends "STT", so the list and user prompt stay
            // current after returning from details.
            MessagingCenter.Subscribe<JobDetails>(this, "STT", (sender) =>
            {
                ViewModel.RefreshList();
                ViewModel.UpdateUserPromt();

            });
            BindingContext = ViewModel;
            AppEvents.Instance.LogScreenviews(nameof(FevoriteJobList));


        }
       
        void Remove_Clicked(object sender, System.EventArgs e)
        {
            PlatformD.Instance.ShowTostMessage(CBResource.ToastJobRemoved);
         
            var image = sender as ImageButton;
            // The clicked button's BindingContext is the row's Job.
            var job = image.BindingContext as Job;
           
                ResultManager.DeleteFavoriteJobAt(job.JobID);
            // Single throws unless exactly one listed job has this JobID.
            ViewModel.SavedJobList.Remove(ViewModel.SavedJobList.Single(a => a.JobID == job.JobID));
            ViewModel.UpdateUserPromt();
        }
        void SavedJobSelectionChanged(object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
           
            var job = e.CurrentSelection.FirstOrDefault() as Job;
            // Null when the selection is cleared, so no page is pushed then.
            if (job != null)
            {
                Navigation.PushAsync(new JobDetails(job){Title="Job Details"});
            }
        }
    }
}
