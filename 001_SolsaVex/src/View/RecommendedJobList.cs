/*
 * Shows jobs recommended for the user. The constructor puts the view model in recommended mode,
 * fills its filter from saved settings, binds it, starts a list refresh and logs a screen view. An
 * empty saved skill brings up a snackbar linking to the profile page, and picking a job opens its
 * details.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RecommendedJobList : ContentPage
	{
		SolsaVex.ViewModel.VMJobList ViewModel = new ViewModel.VMJobList();
		public RecommendedJobList()
		{
			InitializeComponent();
			ViewModel.Type = SolsaVex.ViewModel.JobListType.RecommendedJobs;
			ViewModel.Filter.Skill = AppLogic.SettingsManager.UserSkillSet;
			ViewModel.Filter.Location = AppLogic.SettingsManager.UserAddress;
			ViewModel.Filter.Expirience = AppLogic.SettingsManager.UserYearOfExperience;
			BindingContext = ViewModel;
			// The refresh is async void, so the constructor goes on without waiting for it to
			// finish.
			UpdateJobList();
			ShowSnackBar();
			QuavoVo.AppEvents.Instance.LogScreenviews("RecommendedJobList");

		}
		void ShowSnackBar()
		{
			// Only an empty string triggers the snackbar; a null skill does not.
			if (ViewModel.Filter.Skill == "")
			{
				DependencyService.Get<INativeDependency>().SnackBar("Update profile", 2000, "Update", obj => Navigation.PushAsync(new SolsaVex.View.UserProfile() { Title = "User Profile" }));
			}
		}
		async void UpdateJobList()
		{
			await ViewModel.RefreshListAsync();
		}
		private void JobSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var selectedJob = e.CurrentSelection.FirstOrDefault() as SolsaVex.Model.Job;
			// The cast gives null for a cleared selection or a non-job item, so nothing is opened
			// then.
			if (selectedJob != null)
			{
				Navigation.PushAsync(new SolsaVex.View.JobDetails(selectedJob) { Title = SolsaVex.CBResource.TitleJobDetails });
			}

		}
	}
}
