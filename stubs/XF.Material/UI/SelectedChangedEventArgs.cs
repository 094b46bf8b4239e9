// Small working replacement of XF.Material: the arguments of MaterialRadioButton.SelectedChanged.
using System;

namespace XF.Material.Forms.UI
{
    public class SelectedChangedEventArgs : EventArgs
    {
        public SelectedChangedEventArgs(bool isSelected)
        {
            IsSelected = isSelected;
        }

        public bool IsSelected { get; }
    }
}
