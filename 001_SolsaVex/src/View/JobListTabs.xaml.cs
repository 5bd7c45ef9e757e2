/*
 * Builds a tabbed page of three job lists with resource titles, logs one screen view when
 * constructed, and consumes the back button.
 */
using SolsaVex.QuavoVo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobListTabs : TabbedPage
    {
        public JobListTabs()
        {
            InitializeComponent();

            // Tabs appear in the order they are added.
            this.Children.Add(new RecommendedJobList() { Title = CBResource.TitleRecommendedJobs });
            this.Children.Add(new JobList() { Title = CBResource.TitleAllJobs });
            this.Children.Add(new FevoriteJobList() { Title = CBResource.TitleSavedJobs });

            AppEvents.Instance.LogScreenviews("JobListTabs");
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press handled, so Xamarin.Forms does not navigate back.
            return true;
        }
    }
}
