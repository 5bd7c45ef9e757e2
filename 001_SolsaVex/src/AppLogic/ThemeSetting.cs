/*
 * Applies a theme by adding the matching resource dictionary to the application's merged
 * dictionaries on the UI thread; Theme values other than Dark and Light change nothing.
 */
using Xamarin.Forms;

namespace SolsaVex.AppLogic
{
    public static class ThemeSetting
    {
        public static void SetTheme(Theme theme)
        {
            Device.BeginInvokeOnMainThread(()=>
            {
            switch (theme)
            {
                case Theme.Dark:
                    // Earlier theme dictionaries are not removed, so each call adds one more.
                    Application.Current.Resources.MergedDictionaries.Add(new View.Themes.DarkTheme());
                    break;

                    case Theme.Light:
                    Application.Current.Resources.MergedDictionaries.Add(new View.Themes.LightTheme());
                    break;
            }
            });
           
        }
    }
}
