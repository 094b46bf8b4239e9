// Small working replacement of the Sharpnado tabs plug-in: how a TabHostView sizes its tabs
// (Fixed: the tabs share the width equally).
namespace Sharpnado.Tabs
{
    public enum TabType
    {
        Fixed,
    }
}
