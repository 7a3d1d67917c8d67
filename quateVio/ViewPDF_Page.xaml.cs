/*
 * Loads the given address into a WebView, lets the user share that address and title through the
 * system share sheet, and shows a loading indicator while a page loads. The constructor keeps the
 * address and title in fields so the share handler can use them later.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace quateVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewPDF_Page : ContentPage
    {
        string URL_;
        string Title_;
        public ViewPDF_Page(string _URL,string _Title)
        {
            InitializeComponent();
            URL_ = _URL;
            Title_ = _Title;
            // This must come after InitializeComponent, which creates WebView_Browser; the string
            // is converted to a URL source implicitly.
            WebView_Browser.Source = _URL;
        }
        async void Btn_Share_Clicked(System.Object sender, System.EventArgs e)
        {
            ShareTextRequest request = new ShareTextRequest()
            {
                Uri = URL_ ,
                Title = Title_
             };          
            // The share sheet receives the stored address, not whatever page the WebView has since
            // navigated to.
            await Share.RequestAsync(request);
        }

        private void WebView_Browser_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // The indicator shows when navigation starts and hides again in the Navigated handler
            // below.
            Loading_activity.IsVisible = true;
        }

        private void WebView_Browser_Navigated(object sender, WebNavigatedEventArgs e)
        {
            Loading_activity.IsVisible = false;
        }
    }
}
