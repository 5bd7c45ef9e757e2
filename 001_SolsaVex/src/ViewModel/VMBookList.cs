/*
 * Holds the books for one course, whose CourseID is given to the constructor. RefreshListAsync
 * passes that id to WebManager.GetBooksAsync and stores the result in BookListAll. It then copies
 * the items into the bound BookList and picks a status line through ShowMessage. Errors are
 * swallowed, leaving the previous items and prompt in place. SelectedExam discards every value
 * written to it, so a list bound to it never keeps a selection.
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
    public class VMBookList: INotifyPropertyChanged
    {
        /// <summary>
        /// Public backing field for UserPromtColor. Assigning it directly raises no change
        /// notification.
        /// </summary>
        public Color m_UserPromtColor;
        public ObservableCollection<Book> BookListAll { get; private set; } = new ObservableCollection<Book>();
        public ObservableCollection<Book> BookList { get; private set; } = new ObservableCollection<Book>();
        private bool m_isRefreshing = false;
        public string m_UserPromt = "";
        /// <summary>
        /// Read on every refresh. Changing it takes effect only at the next RefreshListAsync, and
        /// nothing refetches on its own.
        /// </summary>
        public int CourseID { get;  set; }


        public VMBookList(int InputCourseID)
        {
            CourseID = InputCourseID;
        }




       /// <summary>
       /// Refills the same collection instance so bindings stay attached. The prompt follows
       /// because it reads BookList.Count.
       /// </summary>
       void UpdateBookList()
        {
            BookList.Clear();
            foreach (Book book in BookListAll)
                BookList.Add(book);
            UpdateUserPromt();
        }
        public async Task RefreshListAsync()
        {
            IsRefreshing = true;

            try
            {
                // A throwing fetch skips this assignment, so BookListAll keeps its earlier
                // content.
                BookListAll = await WebManager.GetBooksAsync(CourseID);
                UpdateBookList();
            }
            catch (Exception)
            {

            }

            // Reached after both success and a caught exception, so the indicator always clears.
            IsRefreshing = false;
        }
        /// <summary>
        /// With no books: a red error when offline, else a black note that books are being updated.
        /// With books: a black tap-to-download hint.
        /// </summary>
        public void UpdateUserPromt()
        {
            if(BookList.Count==0)
            { 
                if (!CrossConnectivity.Current.IsConnected)
                    ShowMessage(CBResource.SMInternateNotAvailable, true);
                else
                    ShowMessage(CBResource.SMBooksBeingUpdated, false);
            }
            else
            { 
                ShowMessage(CBResource.SMBooksTapToDownload, false);
            }

        }
        /// <summary>
        /// bIsError chooses red or black. The text is stored before the colour.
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
        /// <summary>
        /// Public backing field, always null after the first write through SelectedExam.
        /// </summary>
        public object m_SelectedExam;
        public object SelectedExam
        {
            get
            {
                return m_SelectedExam;
            }

            // Ignores value, stores null and notifies on every write with no equality check. A
            // bound list therefore clears its highlight right after each tap.
            set
            {
                m_SelectedExam = null;
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name comes from CallerMemberName. Empty names and the no-subscriber case raise
        /// nothing.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName] string name = "")
        {
            if (name != "")
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// A new Command is built on each read. It runs RefreshListAsync, which catches its own
        /// exceptions.
        /// </summary>
        public ICommand RefreshCommand 
        { 
            get => new Command(async () => {await RefreshListAsync();});
                 
        }
    }
}
