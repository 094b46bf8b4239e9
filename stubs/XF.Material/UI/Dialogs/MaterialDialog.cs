// Small working replacement of XF.Material: MaterialDialog.Instance shows the loading dialog and the
// list of actions as popups on Rg.Plugins.Popup's PopupNavigation stack.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;

namespace XF.Material.Forms.UI.Dialogs
{
    public class MaterialDialog
    {
        public static MaterialDialog Instance { get; } = new MaterialDialog();

        private MaterialDialog()
        {
        }

        /// <summary>Shows a spinner with the message until the returned page is dismissed.</summary>
        public async Task<IMaterialModalPage> LoadingDialogAsync(string message)
        {
            var dialog = new MaterialLoadingDialog(message);
            await PopupNavigation.Instance.PushAsync(dialog);
            return dialog;
        }

        /// <summary>Shows one row per action; gives the tapped row's index, or -1 when closed without a choice.</summary>
        public async Task<int> SelectActionAsync(string title, IList<string> actions)
        {
            var dialog = new MaterialSelectDialog(title, actions);
            await PopupNavigation.Instance.PushAsync(dialog);
            return await dialog.Result;
        }
    }
}
