/*
 * Shows a message popup over a semi-transparent grey backdrop and records the user's answer in
 * Rtn_result. Warning mode leaves only a relabelled no button, and Question mode swaps in a
 * question icon. Both buttons set the result and then pop the popup.
 */
using DrariVia.Enum;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageAlert : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Stays false unless the yes button is tapped.
        /// </summary>
        public bool Rtn_result;
        public PageAlert(string Message_input, TypeAlert typeAlert = TypeAlert.Warning)
        {
            Rtn_result = false;
            InitializeComponent();
            this.BackgroundColor = Color.FromHex("#ABADAE").MultiplyAlpha(0.6);
            // Any other alert type leaves both buttons and the icon unchanged.
            switch (typeAlert)
            {
                case TypeAlert.Warning:
                    btn_yes.IsVisible = false;
                    btn_no.Text = "تایید";
                    break;
                case TypeAlert.Question:
                    img_icon.Source = "qustion_icon.png";
                    break;
            }
            lbl_message.Text = Message_input;
        }

        private async void Btn_yes_ClickedAsync(object sender, EventArgs e)
        {
            Rtn_result = true;
            // The result is set before popping, so a caller awaiting dismissal reads the final
            // value.
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void Btn_no_ClickedAsync(object sender, EventArgs e)
        {
            Rtn_result = false;
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
