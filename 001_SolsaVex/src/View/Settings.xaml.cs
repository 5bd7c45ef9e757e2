/*
 * Settings page bound to its own view model, logging a screen view when built; flipping the switch
 * applies a dark or light theme from the view model's flag.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Settings : ContentPage
	{
        private ViewModel.VMSettings m_ViewModel = new ViewModel.VMSettings();

		public Settings ()
		{
			InitializeComponent ();
            BindingContext = m_ViewModel;

            QuavoVo.AppEvents.Instance.LogScreenviews("Settings");
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            // Light is the default, so any state other than the dark flag being set selects Light.
            AppLogic.Theme SelectedTheme = AppLogic.Theme.Light;

            if (m_ViewModel.IsDarkTheam)
            {
                SelectedTheme = AppLogic.Theme.Dark;
            }

            AppLogic.ThemeSetting.SetTheme(SelectedTheme);
        }
    }
}
