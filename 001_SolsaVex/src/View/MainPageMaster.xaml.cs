/*
 * Builds the master menu page: the constructor loads the XAML, binds a nested view model and
 * exposes the XAML list through the public ListView field. The view model fills a fixed collection
 * of seven menu entries. Each entry pairs an id, an icon path picked for the current runtime
 * platform, a title from CBResource and an optional page type. Three entries (Home, Logoff,
 * Feedback) carry a null TargetType.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SolsaVex;
using SolsaVex.View.UX;

namespace SolsaVex.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPageMaster : ContentPage
	{
		/// <summary>
		/// Holds the same object as MenuItemsListView once the constructor has run, and is null
		/// before that.
		/// </summary>
		public ListView ListView;

		public MainPageMaster()
		{
			InitializeComponent();

			BindingContext = new MainPageMasterViewModel();
			// Must come after InitializeComponent, because the named XAML element is created
			// there.
			ListView = MenuItemsListView;
		}

		/// <summary>
		/// Private to this page, so the menu entries can only be reached through the ListView's
		/// bindings.
		/// </summary>
		class MainPageMasterViewModel : INotifyPropertyChanged
		{
			public ObservableCollection<MainPageMenuItem> MenuItems { get; set; }

			void OnPropertyChanged([CallerMemberName] string propertyName = "")
			{
				// Returns early when nothing has subscribed, so the event is never invoked while
				// it is null.
				if (PropertyChanged == null)
					return;

				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}

			public event PropertyChangedEventHandler PropertyChanged;

			public MainPageMasterViewModel()
			{
				// The list sees items added to or removed from this collection, but assigning a
				// new collection to MenuItems raises no PropertyChanged.
				MenuItems = new ObservableCollection<MainPageMenuItem>(new[]
				{
					 new MainPageMenuItem { Id = 1, Source = GetHomeImage(), Title = CBResource.TitleHome, TargetType = null },
					 new MainPageMenuItem { Id = 2, Source = GetProfile(), Title = CBResource.TitleUserProfile, TargetType = typeof(UserProfile) },
					 new MainPageMenuItem { Id = 3, Source = GetLogOff(), Title = CBResource.TitleLogoff, TargetType = null },
					 new MainPageMenuItem { Id = 4, Source = GetSettings(), Title = CBResource.TitleSettings, TargetType = typeof(Settings) },
					 new MainPageMenuItem { Id = 5, Source = GetBenefits(), Title= CBResource.TitleBenefits, TargetType = typeof(BenefitList)},
					 new MainPageMenuItem { Id = 6, Source = GetFeedback(), Title= CBResource.TitleFeedback, TargetType = null},
					 new MainPageMenuItem { Id = 7, Source = GetAbout(), Title= CBResource.TitleAbout, TargetType = typeof(UX.About)},
				});
			}

			public string GetHomeImage()
			{
				string homeUri = "";
				// Android gets a bare file name and UWP gets a path under Assets, while any other
				// platform falls through with an empty string.
				switch (Device.RuntimePlatform)
				{
					case "Android":
						homeUri = "Home.xml";
						break;

					case "UWP":
						homeUri = "Assets/Home.png";
						break;
				}

				return homeUri;
			}

			/// <summary>
			/// Uses the same platform mapping as GetHomeImage, as does each getter below it.
			/// </summary>
			public string GetProfile()
			{
				string profileUri = "";
				switch (Device.RuntimePlatform)
				{
					case "Android":
						profileUri = "Profile.xml";
						break;

					case "UWP":
						profileUri = "Assets/Profile.png";
						break;
				}

				return profileUri;
			}

			public string GetLogOff()
			{
				string logoffUri = "";
				switch (Device.RuntimePlatform)
				{
					case "Android":
						logoffUri = "LogOff.xml";
						break;

					case "UWP":
						logoffUri = "Assets/LogOff.png";
						break;
				}

				return logoffUri;
			}

			public string GetSettings()
			{
				string settingsUri = "";
				switch (Device.RuntimePlatform)
				{
					case "Android":
						settingsUri = "Settings.xml";
						break;

					case "UWP":
						settingsUri = "Assets/Settings.png";
						break;
				}

				return settingsUri;
			}

			public string GetBenefits()
			{
				string benefitsUri = "";
				switch (Device.RuntimePlatform)
				{
					case "Android":
						benefitsUri = "Benefits.xml";
						break;

					case "UWP":
						benefitsUri = "Assets/Benefits.png";
						break;
				}

				return benefitsUri;
			}

			public string GetFeedback()
			{
				string feedbackUri = "";
				switch (Device.RuntimePlatform)
				{
					case "Android":
						feedbackUri = "Feedback.xml";
						break;

					case "UWP":
						feedbackUri = "Assets/Feedback.png";
						break;
				}

				return feedbackUri;
			}

			public string GetAbout()
			{
				string aboutUri = "";
				switch (Device.RuntimePlatform)
				{
					case "Android":
						aboutUri = "About.xml";
						break;

					case "UWP":
						aboutUri = "Assets/About.png";
						break;
				}

				// An empty result reaches the menu item unchanged, since nothing here checks it.
				return aboutUri;
			}
		}
	}
}
