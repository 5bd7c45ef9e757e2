/*
 * A view model for alerts: an observable alert collection, plus a selection property that never
 * holds a value, so a bound selection is cleared right after it is made.
 */
using SolsaVex.AppLogic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using SolsaVex.Model;
using Xamarin.Forms;
using Plugin.Connectivity;

namespace SolsaVex.ViewModel
{
    public class VMAlertList : INotifyPropertyChanged
    {
        public object m_SelectedNotification = null;
        public object SelectedNotification
        {
            get => m_SelectedNotification;
            set
            {
                // The incoming value is ignored. Storing null and raising the change resets any
                // bound selection.
                m_SelectedNotification = null;
                NotifyPropertyChanged();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name. An empty name raises nothing.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName]string name = "")
        {
            if (name != "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Filled once, at construction, from ResultManager.
        /// </summary>
        public ObservableCollection<AlertRecord> AlertList { get; set; } = ResultManager.GetAlerts();
    }
}
