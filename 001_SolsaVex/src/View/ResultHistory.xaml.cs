/*
 * Lists the stored results and lets the user delete one. Picking an entry shows its log in an
 * alert with delete and cancel. The list reloads from ResultManager only when the user confirms
 * and the delete succeeds.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolsaVex.AppLogic;
using SolsaVex.QuavoVo;

namespace SolsaVex.View
{
    /// <summary>
    /// The local log of practice, exam, article and video results, newest first.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultHistory : ContentPage
    {
        public ResultHistory()
        {
            InitializeComponent();
            ResultList.ItemsSource = ResultManager.GetResults();
            AppEvents.Instance.LogScreenviews("ResultHistory");
        }

        private async void ResultList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var record = e.CurrentSelection.FirstOrDefault() as ResultRecord;
            if (record == null)
                return;
            // Clears the selection at once so the same entry can be picked again. This raises
            // SelectionChanged again with nothing selected, which the null check above ignores.
            ResultList.SelectedItem = null;
            if (await DisplayAlert(CBResource.PageTitleHistory, record.ResultLog, CBResource.ButtonTextDelete, CBResource.TextCancel)
                && ResultManager.DeleteResult(record))
            {
                ResultList.ItemsSource = ResultManager.GetResults();
            }
        }
    }
}
