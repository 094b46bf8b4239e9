// Small working replacement of XF.Material: MaterialButton, a Button.
using Xamarin.Forms;

namespace XF.Material.Forms.UI
{
    public class MaterialButton : Button
    {
    }
}
