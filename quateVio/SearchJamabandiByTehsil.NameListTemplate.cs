/*
 * Builds the row layout for the name-search results list. Each row is a ViewCell holding a grid of
 * four labels in columns 0 to 3, bound to village name, year, owner name and khewats, inside a
 * padded stack. Every cell also hooks the striping handler that colors rows as they appear.
 */
using System;
using System.Net.Http;
using System.Net.Mail;
using System.Timers;
using quateVio.Models;
using Newtonsoft.Json;
using RestSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quateVio
{
	public partial class SearchJamabandiByTehsil : ContentPage
	{
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        #region ---NAME LIST ITEM TEMPLATE---

        private DataTemplate CreateNameListItemTemplate()
        {
            // The factory runs once for each cell the list creates, so each row gets its own
            // labels and its own Appearing subscription.
            return new DataTemplate(() =>
            {
                ViewCell cell = new ViewCell();
                cell.Appearing += ViewCell_Appearing;

                Grid grid = new Grid();
                grid.Children.Add(CreateNameListLabel("VillName", 0));
                grid.Children.Add(CreateNameListLabel("JYear", 1));
                grid.Children.Add(CreateNameListLabel("name", 2));
                grid.Children.Add(CreateNameListLabel("khewats", 3));

                StackLayout stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(5)
                };
                stack.Children.Add(grid);

                cell.View = stack;
                return cell;
            });
        }

        /// <summary>
        /// The binding path is resolved against each row's BindingContext, so it must match a
        /// property name of the bound items exactly, including case.
        /// </summary>
        private static Label CreateNameListLabel(string bindingPath, int column)
        {
            Label label = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 16,
                TextColor = Color.Black
            };
            label.SetBinding(Label.TextProperty, bindingPath);
            Grid.SetColumn(label, column);
            return label;
        }

        #endregion
    }
}
