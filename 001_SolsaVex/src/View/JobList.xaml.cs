using System;
using System.Collections.Generic;
using System.Linq;
using SolsaVex.Model;
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobList : ContentPage
    {
        /// <summary>
        /// One view model instance serves this page and is handed to JobOptions, so a filter set
        /// there applies when this list refreshes.
        /// </summary>
        VMJobList ViewModel = 
        new SolsaVex.ViewModel.VMJobList();

        // Constructor for the jobs all page
        public JobList()
        {
            InitializeComponent();

            BindingContext = ViewModel;
            UpdateJobList();

            AppEvents.Instance.LogViewItemList("JobList");
            AppEvents.Instance.LogScreenviews("JobList");
        }//End Method

        // Method to update the List
        async void UpdateJobList()
        {
            // Callers do not wait for this; the constructor returns before loading finishes and
            // the list fills in afterwards.
            await ViewModel.RefreshListAsync();
        }//End Method

        // Method called when the filter toolbar button is clicked
        void Filter_Cliecked(System.Object sender, System.EventArgs e)
        {
            // push the filter object to an all options page
            Navigation.PushAsync(new JobOptions(ViewModel) { Title = CBResource.TitleJobFilter });
        }//Endmethod

        // Method called when the clear filter toolbarbutton is clicked
        void ClearFilter_Cliecked(System.Object sender, System.EventArgs e)
        {
            // reset the filter and list and update the list
            ViewModel.Filter = new JobFilters();
            // The filter is replaced first so this reload runs with no filter applied.
            UpdateJobList();
        }//End method

        // Method called when the selected job within the collection view changes
        void JobSelectionChanged(System.Object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            // get the selected job object
            Job selectedjob = e.CurrentSelection.FirstOrDefault() as Job;

            // if a job is selcted open the selcted jobs details page
            if (selectedjob != null)
            {
                // push a jobdetails page to the stack
                Navigation.PushAsync(new JobDetails(selectedjob) { Title = CBResource.TitleJobDetails });
            }
        }//End Method
    }
}
