namespace SolsaVex.View
{
    using System;
    using System.Linq;

    using SolsaVex.Model;
    using SolsaVex.QuavoVo;
    using SolsaVex.ViewModel;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourseSelectionEx : ContentPage
    {
        // course view model
        public VMCourseSelection ViewModel { get; set; }

        // Constructor.
        public CourseSelectionEx(int ClassRoomId)
        {
            this.InitializeComponent();

            // init viewmodel
            this.ViewModel = new VMCourseSelection(ClassRoomId);

            // set binding context to current view model.
            this.BindingContext = this.ViewModel;

            // update courses list
            this.UpdateCoursesList();

            // Log analytics events.
            AppEvents.Instance.LogViewItemList("CourseList");
            // Logged once per page construction, not each time the page reappears.
            AppEvents.Instance.LogScreenviews("CourseSelectionEx");
        }

        // update courses lIst
        private async void UpdateCoursesList()
        {
            // Started from the constructor without being awaited, so the page shows before the
            // list has loaded.
            await this.ViewModel.RefreshListAsync();
        }

        // on select course handler
        private void CourseSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // get select course
            var item = e.CurrentSelection.FirstOrDefault() as Course;

            // Clearing the selection leaves CurrentSelection empty, so item is null and nothing is
            // pushed; the same happens if the selected item is not a Course.
            if (item != null)
            {
                // navigate to contents
                this.Navigation.PushAsync(
                    new CourseContents(item)
                    {
                        Title = $"{item.Name} Contents"
                    });

                // Log analytics event.
                AppEvents.Instance.LogSelectContentEvent("Course", item.Name);
            }
        }
    }
}
