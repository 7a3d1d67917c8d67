/*
 * Builds, in code, the row layouts for three list views on the search page. Each template class
 * exposes LoadDataTemplate, which is handed to a DataTemplate as its factory, so a fresh ViewCell
 * is built for each row. Labels bind by property name to the row's item. Tehsil and village rows
 * show one bound label. The khewat row adds view and PDF image buttons whose taps, together with
 * the cell's Appearing event, go to handlers on the owning page reached through the root field.
 */
using RestSharp;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace quateVio
{
    public partial class SearchJamabandiByTehsil : ContentPage
    {
        /// <summary>
        /// Row layout for the tehsil picker list, showing only the tehsil name.
        /// </summary>
        private sealed class TehsilCellTemplate
        {
            /// <summary>
            /// Called once per row, and every call creates new controls, so no view is shared
            /// between rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var tehsilLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(10),
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.Black
                };
                // Binds to a property named tehsilName on the row item. If the item has no such
                // property, the label stays empty instead of throwing.
                tehsilLabel.SetBinding(Label.TextProperty, "tehsilName");

                var rowStack = new StackLayout { Orientation = StackOrientation.Vertical };
                Grid.SetRow(rowStack, 0);
                rowStack.Children.Add(tehsilLabel);

                var cell = new ViewCell();
                // Each cell gets its own name scope, so any names registered inside it stay local
                // to that row.
                NameScope.SetNameScope(cell, new NameScope());
                cell.View = rowStack;
                return cell;
            }
        }

        /// <summary>
        /// Row layout for the village picker list, built the same way as the tehsil row.
        /// </summary>
        private sealed class VillageCellTemplate
        {
            internal object LoadDataTemplate()
            {
                var villageLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(10),
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.Black
                };
                // villagename must match the row item's property name exactly for the text to
                // appear.
                villageLabel.SetBinding(Label.TextProperty, "villagename");

                var rowStack = new StackLayout { Orientation = StackOrientation.Vertical };
                Grid.SetRow(rowStack, 0);
                rowStack.Children.Add(villageLabel);

                var cell = new ViewCell();
                NameScope.SetNameScope(cell, new NameScope());
                cell.View = rowStack;
                return cell;
            }
        }

        /// <summary>
        /// Row layout for the khewat/khatauni popup: a bold khewat caption above two side-by-side
        /// actions, view and PDF, each an image button over a caption.
        /// </summary>
        private sealed class KhewatCellTemplate
        {
            /// <summary>
            /// The page whose handlers this row calls. It must be set before LoadDataTemplate runs,
            /// because wiring the Clicked and Appearing events dereferences it.
            /// </summary>
            internal SearchJamabandiByTehsil root;

            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var scope = new NameScope();
                // The scope is kept in a local so this row's buttons and PDF caption can be
                // registered under fixed names without clashing with other rows.
                NameScope.SetNameScope(cell, scope);

                var khewatLabel = new Label
                {
                    Margin = new Thickness(10),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Black
                };
                khewatLabel.SetBinding(Label.TextProperty, "khewats");

                var viewButton = new ImageButton
                {
                    StyleId = "img_view",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Source = "viewjam.png",
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 50
                };
                // The row's khewats value becomes the button's CommandParameter, which lets the
                // Clicked handler tell which row was tapped from the sender.
                viewButton.SetBinding(ImageButton.CommandParameterProperty, "khewats");
                // Each new cell subscribes the page handler on its own button, so one handler
                // serves every row.
                viewButton.Clicked += root.img_view_Clicked;
                ((INameScope)scope).RegisterName("img_view", viewButton);

                var viewLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 16,
                    TextColor = Color.Black
                };
                // Captions come from the row item (lblview, lblpdf), so button texts can differ
                // per row or follow the chosen language.
                viewLabel.SetBinding(Label.TextProperty, "lblview");

                var viewStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                viewStack.Children.Add(viewButton);
                viewStack.Children.Add(viewLabel);

                var pdfButton = new ImageButton
                {
                    StyleId = "img_pdf",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Source = "pdf.png",
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 50
                };
                // Both buttons carry the same khewats value. Only the handler they call differs.
                pdfButton.SetBinding(ImageButton.CommandParameterProperty, "khewats");
                // Routed to the page's PDF handler, paired with the view handler on the left-hand
                // button.
                pdfButton.Clicked += root.img_pdf_Clicked;
                ((INameScope)scope).RegisterName("img_pdf", pdfButton);

                var pdfLabel = new Label
                {
                    StyleId = "lbl_pdf",
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.Black
                };
                pdfLabel.SetBinding(Label.TextProperty, "lblpdf");
                ((INameScope)scope).RegisterName("lbl_pdf", pdfLabel);

                var pdfStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                pdfStack.Children.Add(pdfButton);
                pdfStack.Children.Add(pdfLabel);

                var actionsStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                // Order sets position: view on the left, PDF on the right.
                actionsStack.Children.Add(viewStack);
                actionsStack.Children.Add(pdfStack);

                var rowStack = new StackLayout { Orientation = StackOrientation.Vertical };
                Grid.SetRow(rowStack, 0);
                rowStack.Children.Add(khewatLabel);
                rowStack.Children.Add(actionsStack);

                // Appearing is raised as the cell is shown, so the page handler sees each khewat
                // row when it is displayed.
                cell.Appearing += root.ViewCell_Appearing;
                cell.View = rowStack;
                return cell;
            }
        }
    }
}
