/*
 * Backs the dashboard: on construction it starts loading the latest benefit and refreshing the
 * classroom list, without waiting for either. The benefit properties all derive from one cached
 * Benifit object and return empty text or 0 until it arrives with a non-null title. Visibility
 * also needs the platform's show-benefit setting and an ID different from the one stored as
 * dismissed. DissmissBenifit stores the current ID so the same benefit stays hidden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SolsaVex.AppLogic;
using SolsaVex.Model;

namespace SolsaVex.ViewModel
{
    public class VMDashboard : INotifyPropertyChanged
    {
        public VMDashboard()
        {
            // Neither call is awaited, so the constructor returns before data arrives; property
            // change events announce the results later.
            InitializeBenifit();
            MyClassRooms.RefreshListAsync();
        }

        public List<OptionsGroup> OptionsGroups { get; } = new List<OptionsGroup>();

        /// <summary>
        /// Returns the first group; reading it requires OptionsGroups to hold at least one entry,
        /// since the List indexer throws otherwise.
        /// </summary>
        public List<OptionItem> OptionItems => OptionsGroups[0];

        Benifit m_Benifit;

        private async void InitializeBenifit()
        {
            try
            {
                // On any failure the handler below ignores the exception and m_Benifit stays null,
                // so IsBenifitVisible remains false.
                m_Benifit = await WebManager.GetLatestBenifit();
                // Raised after the await because these getters compute from m_Benifit and have no
                // backing fields of their own.
                NotifyPropertyChanged("IsBenifitVisible");
                NotifyPropertyChanged("BenifitTitle");
                NotifyPropertyChanged("BenifitDescription");
                NotifyPropertyChanged("BenifitUrl");
            }
            catch { }
        }

        bool IsBenifitAvailable
        {
            get
            {
                // A benefit without a title counts as absent, so all benefit text reads as empty.
                return m_Benifit != null && m_Benifit.Title != null;
            }
        }

        bool IsBenifitConfigured
        {
            get
            {
                // Queried on every read rather than cached, so a changed platform setting is seen
                // at the next evaluation.
                return PlatformD.Instance.GetShowBenefitConfig();
            }
        }

        bool IsBenifitDissmissed
        {
            get
            {
                // Example: with stored ID 7, benefit 7 is hidden but a newer benefit 8 shows
                // again.
                return SettingsManager.DissmissedBenifitID == BenifitId;
            }
        }

        public bool IsBenifitVisible
        {
            get
            {
                return (IsBenifitAvailable && IsBenifitConfigured && !IsBenifitDissmissed);
            }
        }

        public string BenifitTitle
        {
            get
            {
                if (!IsBenifitAvailable)
                {
                    return "";
                }
                return m_Benifit.Title;
            }
        }

        public string BenifitDescription
        {
            get
            {
                if (!IsBenifitAvailable)
                {
                    return "";
                }
                return m_Benifit.Description;
            }
        }

        public string BenifitUrl
        {
            get
            {
                if (!IsBenifitAvailable)
                {
                    return "";
                }
                return m_Benifit.URL;
            }
        }

        public int BenifitId
        {
            get
            {
                if (!IsBenifitAvailable)
                {
                    return 0;
                }
                return m_Benifit.BenifitID;
            }
        }

        public void DissmissBenifit()
        {
            // Stores 0 when no benefit is available.
            SettingsManager.DissmissedBenifitID = BenifitId;
            NotifyPropertyChanged("IsBenifitVisible");
        }

        /// <summary>
        /// Initialized before the constructor body runs, so the refresh call there sees a ready
        /// instance.
        /// </summary>
        public VMClassRoomList MyClassRooms { get; } = new VMClassRoomList();

        #region Error Display

        string m_ErrorMessage = "";
        bool m_ShowError = false;
        /// <summary>
        /// Set from outside; nothing in this class writes it.
        /// </summary>
        public string ErrorMessage
        {
            get { return m_ErrorMessage; }
            set
            {
                if (m_ErrorMessage != value)
                {
                    m_ErrorMessage = value;
                    NotifyPropertyChanged("ErrorMessage");
                }
            }
        }

        public bool ShowError
        {
            get { return m_ShowError; }
            set
            {
                if (m_ShowError != value)
                {
                    m_ShowError = value;
                    NotifyPropertyChanged("ShowError");
                }
            }
        }

        #endregion

        public Object m_SelectedClassRoom;
        public Object SelectedClassRoom
        {
            get { return m_SelectedClassRoom; }
            set
            {
                // Any assignment stores null and raises a change, so the getter returns null
                // unless the public field is written directly.
                m_SelectedClassRoom = null;
                NotifyPropertyChanged("SelectedClassRoom");
            }
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (name != "")
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
