// Small working replacement of XF.Material: MaterialLabel, a Label (Label styles apply to it).
using Xamarin.Forms;

namespace XF.Material.Forms.UI
{
    public class MaterialLabel : Label
    {
    }
}
