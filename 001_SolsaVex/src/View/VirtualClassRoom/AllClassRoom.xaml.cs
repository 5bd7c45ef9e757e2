/*
 * Lists the classrooms of one category: the constructor binds a view model built from that
 * category, starts its asynchronous refresh and logs a screen view, and choosing a classroom opens
 * its content page titled with the classroom's name.
 */
using SolsaVex.Model;
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.VirtualClassRoom
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllClassRoom : ContentPage
    {

        public VMAllClassRoom VMModel { get; set; }
        public AllClassRoom(ClassRoomCategories Categorie)
        {
            InitializeComponent();
            VMModel = new VMAllClassRoom(Categorie);
            BindingContext = VMModel;
            // The load runs without being awaited, so the page appears before the list is filled.
            GetClassRoomList();

            AppEvents.Instance.LogScreenviews("AllClassRoom");
        }
        async void GetClassRoomList()
        {
            await VMModel.RefreshListAsync();
        }
        async void ContentSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ClassRoom classRoom = e.CurrentSelection.FirstOrDefault() as ClassRoom;
            // The selection is null when it is cleared or is not a ClassRoom, and then nothing
            // opens.
            if (classRoom != null)
            {
                await Navigation.PushAsync(new ClassContent(classRoom) { Title = classRoom.Name, });

            }
        }


    }
}
