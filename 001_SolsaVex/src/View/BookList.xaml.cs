/*
 * Lists the books for one course: the constructor binds a view model built from the course ID and
 * starts its refresh, and picking a book opens its URL in a web page with ads.
 */
using SolsaVex.Model;
using SolsaVex.ViewModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookList : ContentPage
    {
        VMBookList ViewModel;

        public BookList(int CourseID)
		{
			InitializeComponent();

			ViewModel = new VMBookList(CourseID);
			BindingContext = ViewModel;

			// Not awaited, so the page is returned before the list has loaded.
			UpdateBookList(CourseID);

			QuavoVo.AppEvents.Instance.LogScreenviews("BookList");
		}

		private async void UpdateBookList(int CourseID)
		{
			await ViewModel.RefreshListAsync();
		}

		private void BookSelectionChanged(System.Object sender, SelectionChangedEventArgs e)
		{
			// Only the first selected item counts; an empty or non-Book selection skips navigation
			// and logging.
			Book b = e.CurrentSelection.FirstOrDefault() as Book;
			if (b != null)
			{
				VMWebPage vm = new VMWebPage() { WebPageURL = b.URL, ShowAds = true };
				Navigation.PushAsync(new WebPage(vm));
				QuavoVo.AppEvents.Instance.LogSelectContentEvent("Book", b.Name);
            }
		}
	}
}
