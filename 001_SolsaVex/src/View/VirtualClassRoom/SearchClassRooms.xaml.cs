/*
 * Page that loads classrooms through its bound view model when built and again on each non-blank
 * search, then opens a classroom's content page on selection or a category's full list on a label
 * tap.
 */
using System;
using System.Linq;
using SolsaVex.Model;
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.VirtualClassRoom
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchClassRooms : ContentPage
    {
        public VMSearchClassRooms VMModel { get; set; } = new VMSearchClassRooms();
        public SearchClassRooms()
        {
            InitializeComponent();
            BindingContext = VMModel;
            GetClassRoomList();
            AppEvents.Instance.LogScreenviews(nameof(SearchClassRooms));

        }

        /// <summary>
        /// Async void so the constructor and search handler can start a refresh without awaiting
        /// it.
        /// </summary>
        private async void GetClassRoomList()
        {
            await VMModel.RefreshListAsync();
        }
        void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            // Blank or whitespace-only queries are ignored, leaving the previous search text and
            // list in place.
            if (!string.IsNullOrWhiteSpace(SearchClass.Text))
            {
                VMModel.SearchText = SearchClass.Text.Trim();
                GetClassRoomList();
            }
           
        }

        private async void ContentSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The pattern match skips cleared selections and items that aren't a ClassRoom.
            if (e.CurrentSelection.FirstOrDefault() is ClassRoom item )
            {
               await Navigation.PushAsync(new ClassContent(item) { Title = item.Name });
            }              
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The cast relies on the tapped label being bound to a category; a header name "Math"
            // yields the title "Math Class Rooms".
            var item = (ModelCatagoryClassRooms)((Label)sender).BindingContext;
           await Navigation.PushAsync(new AllClassRoom(item.CatagoryHeader) { Title = item.HeaderName + " Class Rooms" });
        }
    }
}
