/*
 * Displays a document from a URL in a web view, with localized header labels and a loading
 * indicator. iOS loads the URL directly, while other platforms wrap it in a Google Docs viewer
 * embed link. Navigation events show and hide the loading indicator, and the toolbar item opens
 * the unwrapped URL externally.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quateVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : ContentPage
    {
        /// <summary>
        /// pdfurl keeps the raw URL for the toolbar launch; urlencoded holds whichever URL the web
        /// view loads.
        /// </summary>
        string pdfurl, urlencoded;
        public WebViewPage(string url)
        {
            InitializeComponent();
            lbl_title.Text = App.GetLabelByKey("appname");
            lbl_subtitle.Text = App.GetLabelByKey("deptt");
            lbl_loading.Text = App.GetLabelByKey("loading");
            pdfurl = url;            
            if (Device.RuntimePlatform == Device.iOS)
            {
                urlencoded = url;
                webView.Source = new Uri(url);
            }
            else
            {
                urlencoded = "https://docs.google.com/viewer?url=" + (url == null ? url : Uri.EscapeDataString(url)) + "&embedded=true";
                webView.Source = new Uri(urlencoded);
            }
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Animates the bar to 0.9 over 900 ms, so it never reads as finished; OnNavigated
            // hides it instead.
            await progress.ProgressTo(0.9, 900, Easing.SpringIn);
        }
        protected void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            stack_loading.IsVisible = true;
            progress.IsVisible = true;
        }
        protected void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            stack_loading.IsVisible = false;
            progress.IsVisible = false;
        }
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Passes the original link rather than the viewer wrapper to the default handler.
            Xamarin.Essentials.Launcher.OpenAsync(new Uri(pdfurl));
        }
    }
}
