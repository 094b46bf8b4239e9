// Small working replacement of XF.Material: IMaterialModalPage, a shown dialog the caller closes;
// Dispose closes it too, and closing it again does nothing.
using System;
using System.Threading.Tasks;

namespace XF.Material.Forms.UI.Dialogs
{
    public interface IMaterialModalPage : IDisposable
    {
        Task DismissAsync();
    }
}
