/*
 * Shows a list of collages held by one view model, which the page binds and refreshes when it is
 * built. The filter button opens an options page that gets the same view model instance. Clearing
 * the filter resets it and reloads the list. A floating button opens a server web page, and
 * selecting a collage opens its detail page.
 */
using SolsaVex.ViewModel;
using SolsaVex.Model;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.Collages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CollageList : ContentPage
	{
		VMCollageList ViewModel;
		public CollageList()
		{
			Title = CBResource.PageTitleColleges;
			InitializeComponent();
			ViewModel = new VMCollageList();
			BindingContext = ViewModel;
			// The refresh is not awaited here, so the constructor returns first and the list fills
			// in later.
			UpdateCollageList();
			QuavoVo.AppEvents.Instance.LogScreenviews("CollageList");
		}

		async void UpdateCollageList()
		{
			await ViewModel.RefreshListAsync();
		}
		void Filter_Cliecked(object sender, EventArgs e)
		{
			this.Navigation.PushAsync(new CollageOptions(ViewModel){ Title= CBResource.TitleCollegeFilters});
		}

		void ClearFilter_Cliecked(object sender, EventArgs e)
		{
			// A new CollageFilters replaces the current one, and the refresh that follows reloads
			// the list with it.
			ViewModel.Filter = new CollageFilters();
			UpdateCollageList();
		}

		void FloatingActionButton_Clicked(object sender, EventArgs e)
		{

			var url = PlatformD.Instance.GetServerURL() + "/Home/AddCollage";
			var vm = new VMWebPage()
			{
				WebPageURL = url,
				ShowAds = false
			};
			Navigation.PushAsync(new WebPage(vm));
		}

		void CollageSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Only the first selected item is used. An empty selection or a non-Collage item gives
			// null, and nothing happens.
			var collage = e.CurrentSelection.FirstOrDefault() as Collage;
			if (collage != null)
			{
				this.Navigation.PushAsync(new CollageDetail(collage){ Title = CBResource.TitleCollegeDetails });
				QuavoVo.AppEvents.Instance.LogSelectContentEvent("College", collage.Name);
			}
		}
	}
}
