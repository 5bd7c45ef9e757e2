/*
 * Supplies a login page's bindable state: a fixed banner image, a greeting built from the stored
 * user name, and three visibility flags whose setters notify only on a real change.
 */
using System.ComponentModel;
using Xamarin.Forms;

using SolsaVex.AppLogic;

namespace SolsaVex.ViewModel
{
    public class VMUserLogin : INotifyPropertyChanged
    {
        public ImageSource AppImage
        {
            get
            {
                // The string becomes an ImageSource through Xamarin.Forms' implicit conversion
                // from string.
                return "https://app.example/images/FeatureGraphics.png";
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (name != "")
            {
                PropertyChanged?.Invoke(this,
                    new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        public string WelComeMsg
        {
            get
            {
                // "UNKNOWN" is treated as no stored name and gives an empty greeting. The text is
                // computed on each read, and no setter raises a notice for it.
                if (SettingsManager.UserName != "UNKNOWN")
                {
                    return "Welcome " + SettingsManager.UserName;
                }
                else
                {
                    return "";
                }
            }
        }
        private bool m_ShowLoginOptions = false;
        public bool ShowLoginOptions
        {
            get
            {
                return m_ShowLoginOptions;
            }
            set
            {
                if (m_ShowLoginOptions != value)
                {
                    m_ShowLoginOptions = value;
                    NotifyPropertyChanged ("ShowLoginOptions");
                }
            }
        }
        /// <summary>
        /// Starts true, so the activity indicator shows until a caller turns it off.
        /// </summary>
        private bool m_ShowActivity = true;
        public bool ShowActivity
        {
            get
            {
                return m_ShowActivity;
            }
            set
            {
                if (m_ShowActivity != value)
                {
                    m_ShowActivity = value;
                    NotifyPropertyChanged("ShowActivity");
                }
            }
        }

        /// <summary>
        /// This is a public backing property, and assigning it directly skips the change notice.
        /// Bound views only learn of changes made through ShowGuestOptions.
        /// </summary>
        public bool m_ShowGuestOptions { get; set; } = true;
        public bool ShowGuestOptions
        {
            get
            {
                return m_ShowGuestOptions;
            }
            set
            {
                if (m_ShowGuestOptions != value)
                {
                    m_ShowGuestOptions = value;
                    NotifyPropertyChanged("ShowGuestOptions");
                }
            }
        }
    }
}
