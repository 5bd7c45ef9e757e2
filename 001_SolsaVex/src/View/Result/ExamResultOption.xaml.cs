/*
 * Page for the exam result list's filter: it binds to that filter and, on Apply, reloads the list
 * before going back.
 */
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.Result
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamResultOption : ContentPage
    {
        private VMExamResultList ViewModel;
        public ExamResultOption(VMExamResultList InputViewModel)
        {
            InitializeComponent();
            ViewModel = InputViewModel;
            // Bindings resolve against the filter object, not the view model.
            BindingContext = ViewModel.Filter;
            AppEvents.Instance.LogScreenviews("ExamResultOption");
        }

        private async void Apply_Clicked(object sender, System.EventArgs e)
        {
            // Awaiting the refresh before popping means the reload finishes before this page
            // leaves the navigation stack.
            await ViewModel.RefreshListAsync();
            await Navigation.PopAsync();
        }
    }
}
