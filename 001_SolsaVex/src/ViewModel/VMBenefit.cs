/*
 * Holds the list of benefits shown on one page. RefreshListAsync fetches them with
 * WebManager.GetBenifitsAsync and stores the result in BenifitListAll. It then copies every item
 * into BenifitList and picks a status line: the UserPromt text and UserPromtColor, which
 * ShowMessage always sets together. IsRefreshing stays true while the fetch runs. Any exception is
 * swallowed, so on failure the old items and the old status line remain.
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
    class VMBenefit: INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for UserPromtColor. It is public, so writing it directly skips the
        /// PropertyChanged event the property setter raises.
        /// </summary>
        public Color m_UserPromtColor;
        public JobFilters Filter { get; set; } = new JobFilters();
        /// <summary>
        /// Each refresh replaces this collection with a new instance, and the auto-property setter
        /// raises no event. Views should bind to BenifitList, which keeps one instance and is
        /// refilled.
        /// </summary>
        public ObservableCollection<Benifit> BenifitListAll { get; private set; } = new ObservableCollection<Benifit>();
        public ObservableCollection<Benifit> BenifitList { get; private set; } = new ObservableCollection<Benifit>();
        private bool m_isRefreshing = false;
        public string m_UserPromt = "";


        /// <summary>
        /// Clears and refills the bound collection in place so the view sees the new items. The
        /// prompt is chosen afterwards because it depends on the new count.
        /// </summary>
        void UpdateBenifitList()
        {
            BenifitList.Clear();
            foreach (Benifit benifit in BenifitListAll)
                BenifitList.Add(benifit);
            UpdateUserPromt();
        }
        public async Task RefreshListAsync()
        {
            IsRefreshing = true;

            try
            {
                // If the await throws, this assignment never happens, so BenifitListAll keeps the
                // items from the previous refresh.
                BenifitListAll = await WebManager.GetBenifitsAsync();
                UpdateBenifitList();
            }
            catch (Exception)
            {

            }

            // Placed after the try/catch so the refresh indicator clears on both success and
            // failure.
            IsRefreshing = false;
        }
        /// <summary>
        /// An empty list gives a red offline error when there is no connection, otherwise a black
        /// stay-tuned message. A non-empty list gives the details hint.
        /// </summary>
        public void UpdateUserPromt()
        {
            if (BenifitList.Count == 0)
            {
                if (!CrossConnectivity.Current.IsConnected)
                   ShowMessage(CBResource.SMInternateNotAvailable, true);
                else
                    ShowMessage(CBResource.SMBenefitsStayTuned, false);
            }
            else
            {
               ShowMessage(CBResource.SMBenefitDetails, false);
            }

        }
        /// <summary>
        /// Writes the text first, then the colour. bIsError selects red, and any other value
        /// selects black.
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
                // Comparing first means repeating the same message raises no event.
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

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters pass no argument.
        /// An empty name is ignored, and nothing is raised while no handler is attached.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName] string name = "")
        {
            if (name != "")
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Each read builds a new Command. The lambda awaits RefreshListAsync, whose own catch
        /// absorbs fetch errors.
        /// </summary>
        public ICommand RefreshCommand
        {
            get => new Command(async () => { await RefreshListAsync(); });

        }
    }
}
