// Small working replacement of XF.Material: MaterialCard, a Frame holding one view.
using Xamarin.Forms;

namespace XF.Material.Forms.UI
{
    public class MaterialCard : Frame
    {
    }
}
