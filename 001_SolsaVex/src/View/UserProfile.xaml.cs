/*
 * Shows the user's profile, bound to one VMUserProfile instance, and lets the user replace the
 * profile photo by tapping the image. The constructor wires that tap to the photo picker, sets the
 * binding context and logs a screen view. A picked photo's file path is saved to
 * SettingsManager.ProfileImage and shown at once. The edit button opens an edit page that receives
 * the same view model instance.
 */
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfile : ContentPage
    {
        VMUserProfile m_ViewModel = new VMUserProfile();

        public UserProfile()
        {
            InitializeComponent();

            TapGestureRecognizer imageTapGesture = new TapGestureRecognizer();
            imageTapGesture.Tapped += (s, e) =>
            {
                UserProfile_ClickedAsync();
            };

            selectedImage.GestureRecognizers.Add(imageTapGesture);

            BindingContext = m_ViewModel;

            AppEvents.Instance.LogScreenviews("UserProfile");
        }

        async void UserProfile_ClickedAsync()
        {
            // The plugin is initialized first, so the support check and the picker act on a set-up
            // instance.
            await Plugin.Media.CrossMedia.Current.Initialize();

            if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert(CBResource.DeviceNotSupportedAlert1, CBResource.DeviceNotSupportedAlert2, CBResource.TextOK);
                return;
            }
            Plugin.Media.Abstractions.PickMediaOptions pickPhotoOptions = new Plugin.Media.Abstractions.PickMediaOptions()
            {
                PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium
            };

            try
            {
                var SelectedImageFile = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(pickPhotoOptions);

                // A null result means no photo was chosen, so the saved path and the shown image
                // stay as they were.
                if (SelectedImageFile != null)
                {
                    SettingsManager.ProfileImage = SelectedImageFile.Path;
                    // The image source is given a factory, so each load opens a fresh stream from
                    // the picked file.
                    selectedImage.Source = ImageSource.FromStream(() => { return SelectedImageFile.GetStream(); });
                }
            }
            catch (Exception)
            {
            }
        }

        void Edit_Clicked(object sender, EventArgs e)
        {
            // This page's view model is passed in, so the edit page works on the object this page
            // is bound to.
            EditUserProfile editUserProfile = new EditUserProfile(m_ViewModel);
            editUserProfile.Title = "Edit Profile";

            Navigation.PushAsync(editUserProfile);
        }
    }
}
