/*
 * A StackLayout with ItemsSource and ItemTemplate as its own bindable properties; each change is
 * handed to BindableLayout, which builds the children.
 */
using System.Collections;
using Xamarin.Forms;

namespace Garvanex.Mobile.Controls
{
    /// <summary>
    /// A stack with one child made from ItemTemplate for each item of ItemsSource.
    /// </summary>
    public class RepeatableStack : StackLayout
    {
        /// <summary>
        /// The new value goes to BindableLayout.SetItemsSource as it is, null included; the old
        /// value is ignored.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeatableStack), null,
                propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemsSource(bindable, (IEnumerable)newValue));

        /// <summary>
        /// The template is forwarded the same way, so setting either property alone is passed on.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeatableStack), null,
                propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemTemplate(bindable, (DataTemplate)newValue));

        /// <summary>
        /// Reads only this property's store, so a source set straight through BindableLayout does
        /// not show here.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }
    }
}
