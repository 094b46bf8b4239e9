// Small working replacement of XF.Material: the kinds of input a MaterialTextField takes.
namespace XF.Material.Forms.UI
{
    public enum MaterialTextFieldInputType
    {
        Plain,
        Text,
        Numeric,
        Password,
        NumericPassword,
    }
}
