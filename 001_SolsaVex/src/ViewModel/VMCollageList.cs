/*
 * Lists colleges matching a filter. RefreshListAsync passes Filter to WebManager.GetCollegesAsync,
 * stores the result in CollageListAll, then copies every item into the bound CollageList and sets
 * the status line. The prompt holds text only while the list is empty. Editing Filter does not
 * refetch by itself, so RefreshCommand has to run afterwards. Errors are swallowed and leave the
 * previous colleges on screen.
 */
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.Services.Authontication;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SolsaVex.ViewModel
{
    public class VMCollageList: INotifyPropertyChanged
    {
        /// <summary>
        /// Public backing field. Setting it directly bypasses the UserPromtColor notification.
        /// </summary>
        public Color m_UserPromtColor;
        /// <summary>
        /// Read at each refresh, so changes to it apply from the next fetch.
        /// </summary>
        public CollageFilters Filter { get; set; } = new CollageFilters();
        public ObservableCollection<Collage> CollageListAll { get; private set; } = new ObservableCollection<Collage>();
        public ObservableCollection<Collage> CollageList { get; private set; } = new ObservableCollection<Collage>();
        private bool m_isRefreshing = false;
        public string m_UserPromt = "";


        /// <summary>
        /// Refills the same collection instance so bindings stay attached, then updates the prompt
        /// from the new count.
        /// </summary>
        void UpdateCollageList()
        {
            CollageList.Clear();
            foreach (Collage collage in CollageListAll)
                CollageList.Add(collage);
            UpdateUserPromt();
        }
        public async Task RefreshListAsync()
        {
            IsRefreshing = true;

            try
            {
                // When the fetch throws, this assignment is skipped and CollageListAll keeps its
                // previous items.
                CollageListAll = await WebManager.GetCollegesAsync(Filter);
                UpdateCollageList();
            }
            catch (Exception)
            {

            }

            // Runs after the catch too, so the indicator always clears.
            IsRefreshing = false;
        }
        public void UpdateUserPromt()
        {
            // An empty list sets the line; with colleges present it is cleared.
            if(CollageList.Count==0)
            { 
                if (!CrossConnectivity.Current.IsConnected)
                  ShowMessage(CBResource.SMInternateNotAvailable, true);
                else
                    ShowMessage(CBResource.ShowMassageStayTuned, false);
            }
            else
                ShowMessage("");

        }
        /// <summary>
        /// ShowMessage("") also resets the colour to black, since bIsError defaults to false.
        /// </summary>
        public void ShowMessage(string Message,bool bIsError=false)
        {
            UserPromt = Message;
            if (bIsError)
                UserPromtColor = Color.Red;
            else 
                UserPromtColor =  Color.Black;
        }
        public string UserPromt
        {
            get
            {
                return m_UserPromt;
            }

            set
            {
                // Equal text raises no event, so repeating a message has no effect.
                if (m_UserPromt != value)
                {
                    m_UserPromt = value;
                    NotifyPropertyChanged();
                }
            }
        }
        public Color UserPromtColor
        {
            get
            {
                return m_UserPromtColor;
            }

            set
            {
                if (m_UserPromtColor != value)
                {
                    m_UserPromtColor = value;
                    NotifyPropertyChanged();
                }
            }
        }
        public bool IsRefreshing
        {
            get
            {
                return m_isRefreshing;
            }

            set
            {
                if (m_isRefreshing != value)
                {
                    m_isRefreshing = value;
                    NotifyPropertyChanged();
                }
            }
        }
        public object m_SelectedCollage;
        public object SelectedCollage
        {
            get
            {
                return m_SelectedCollage;
            }

            // Stores null for every write and notifies each time, so the list's selection is
            // cleared immediately after each tap.
            set
            {
                m_SelectedCollage = null;
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName gives the property name. An empty name or no subscriber raises nothing.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName] string name = "")
        {
            if (name != "")
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// A new Command on each read, awaiting RefreshListAsync with the current Filter.
        /// </summary>
        public ICommand RefreshCommand 
        { 
            get => new Command(async () => {await RefreshListAsync();});
                 
        }
    }
}
