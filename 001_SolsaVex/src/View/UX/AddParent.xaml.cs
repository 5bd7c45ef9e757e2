/*
 * Page where the signed-in user answers a parent's link request: approving posts the parent's id
 * with the current user's identifier, and both buttons then return to the previous page.
 */
using SolsaVex.AppLogic;
using SolsaVex.Services.Authontication;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.UX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddParent : ContentPage
    {
        /// <summary>
        /// The B2C id of the parent who asked to be linked.
        /// </summary>
        public string ParentB2CID { get; private set; }

        public AddParent(string InputParentB2CID)
        {
            InitializeComponent();
            // Kept for the approve handler, which sends it unchanged.
            ParentB2CID = InputParentB2CID;
        }

        private void Cancel_Button_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void Approve_Button_Clicked(object sender, EventArgs e)
        {
            await WebManager.PostParentRequest(ParentB2CID, B2CAuthService.CurrentUser.UserIdentifier);
            // Runs only after the post completes, so the page closes once the request is sent.
            await Navigation.PopAsync();
        }
    }
}
