// Small working replacement of Rg.Plugins.Popup: where a popup moves from and to (the app uses Center).
namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
    }
}
