/*
 * Builds the row templates for this page's lists: each small factory passes the property path of
 * one item type to CreateListItemTemplate, which returns a ViewCell holding a padded black label
 * bound to that property.
 */
using Xamarin.Forms;

namespace quateVio
{
    public partial class SearchJamabandiPage : ContentPage
    {
        private static DataTemplate TehsilItemTemplate()
        {
            return CreateListItemTemplate("tehsilName");
        }

        private static DataTemplate VillageItemTemplate()
        {
            return CreateListItemTemplate("villagename");
        }

        private static DataTemplate KKKValueItemTemplate()
        {
            return CreateListItemTemplate("KName");
        }

        private static DataTemplate ShajraItemTemplate()
        {
            return CreateListItemTemplate("name");
        }

        /// <summary>
        /// Binds the same "name" path as ShajraItemTemplate, so the two templates build identical
        /// rows.
        /// </summary>
        private static DataTemplate NameBasedShajraItemTemplate()
        {
            return CreateListItemTemplate("name");
        }

        private static DataTemplate CreateListItemTemplate(string bindingPath)
        {
            // The lambda runs for each cell the list creates, so every row gets its own label and
            // stack, all sharing the captured bindingPath.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(10),
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.Black
                };
                // The path is resolved against each row's item, which the list sets as the cell's
                // binding context.
                label.SetBinding(Label.TextProperty, bindingPath);

                var stack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };
                Grid.SetRow(stack, 0);
                stack.Children.Add(label);

                return new ViewCell { View = stack };
            });
        }
    }
}
