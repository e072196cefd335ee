/*
 * Wraps any item with a selection flag and an order number for binding; each setter raises a
 * change only when the value actually differs.
 */
using Prism.Mvvm;

namespace Garvanex.Mobile.ViewModels.Shared
{
    public class SelectableItemWrapper<T> : BindableBase
    {
        private bool isSelected;

        private T item;

        private int order;

        public T Item
        {
            get => item;
            set => SetProperty(ref item, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public int Order
        {
            get => order;
            set => SetProperty(ref order, value);
        }
    }
}
