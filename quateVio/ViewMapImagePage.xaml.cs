/*
 * Shows a stored map image for one khasra record and lets the user zoom and move it. The
 * constructor looks up the saved jamabandi row that matches the five codes passed in. It shows
 * that row's image bytes and stage text, then attaches pinch, pan and double-tap recognizers to
 * the image. These handlers change the Scale and Anchor of the page itself, and they share the
 * Start fields between a gesture's Started and Running events. OnMeasure puts all of these back to
 * their defaults on every measure pass.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using quateVio.Models;

namespace quateVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewMapImagePage : ContentPage
    {
        /// <summary>
        /// While a pinch is running the scale may go past these limits by this fraction, so the
        /// live range is 0.85 to 4.6 until Completed springs it back.
        /// </summary>
        private const double MIN_SCALE = 1;
        private const double MAX_SCALE = 4;
        private const double OVERSHOOT = 0.15;

        /// <summary>
        /// These are set when a gesture starts and read on each Running update of the same gesture.
        /// </summary>
        double StartScale;
        double StartX;
        double StartY;
        string Districtcode, Tehsilcode, Villagecode, Jamyear, Khasra;

        public ViewMapImagePage(string districtcode, string tehsilcode, string villagecode, string jamyear, string khasra)
        {
            InitializeComponent();

            Districtcode = districtcode;
            Tehsilcode = tehsilcode;
            Villagecode = villagecode;
            Jamyear = jamyear;
            Khasra = khasra;

            this.lbl_title.Text = App.GetLabelByKey("appname");
            this.lbl_subtitle.Text = App.GetLabelByKey("deptt");
            this.lbl_footer.Text = App.GetLabelByKey("footer");

            // Each value is quote-escaped before it is placed into the literal SQL text.
            string wherestr = $"DistrictCode = '{EscapeSql(districtcode)}' and TehsilCode = '{EscapeSql(tehsilcode)}' and VillageCode = '{EscapeSql(villagecode)}' and Jyear = '{EscapeSql(jamyear)}' and KKKF = '{EscapeSql(Khasra)}' and JamabandiType = 'Khasra'";
            var listsavejamabandi = new SaveJamabandiDatabase().GetSaveJamabandi($"Select * from savejamabandi where {wherestr} ").ToList();
            // ElementAt(0) needs at least one matching row, and only the first row is used.
            var imagebytes = listsavejamabandi.ElementAt(0).mapimage;

            // The factory builds a new MemoryStream over the same bytes on each call, so the image
            // can be loaded again.
            img_mapimage.Source = ImageSource.FromStream(() =>
            {
                return new System.IO.MemoryStream(imagebytes);
            });

            this.lbl_mapinfo.Text = listsavejamabandi.ElementAt(0).mapstage;
            var GridLayoutActivityIndicator = new ActivityIndicator { Color = new Color(0.1) };
            GridLayoutActivityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
            GridLayoutActivityIndicator.BindingContext = img_mapimage;

            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            this.img_mapimage.GestureRecognizers.Add(pinchGesture);

            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            this.img_mapimage.GestureRecognizers.Add(panGesture);

            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            tapGesture.Tapped += OnTapped;
            this.img_mapimage.GestureRecognizers.Add(tapGesture);

            // Defaults
            Scale = 1;
            TranslationX = TranslationY = 0;
            AnchorX = AnchorY = 0;
        }

        static string EscapeSql(string value)
        {
            // Each single quote is doubled so it stays inside the SQL literal, for example a'b
            // becomes a''b. A null value stays null.
            return value?.Replace("'", "''");
        }

        private void ToolbarItem_Clicked(object sender, System.EventArgs e)
        {
            // This replaces the app's root page, so the current navigation stack is dropped rather
            // than popped.
            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new MainPage())
            {
                BarBackgroundColor = Xamarin.Forms.Color.FromHex("#598cc3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                StartScale = Scale;
                // The anchor moves to the pinch origin so the zoom centres under the fingers.
                AnchorX = e.ScaleOrigin.X;
                AnchorY = e.ScaleOrigin.Y;
            }

            if (e.Status == GestureStatus.Running)
            {
                // Calculate the scale factor to be applied.
                double currentScale = Scale + (e.Scale - 1) * StartScale;
                // With a StartScale of 2 and an e.Scale of 1.1, the running update adds 0.2 to the
                // current Scale before it is clamped to the overshoot range.
                Scale = Clamp(currentScale, MIN_SCALE * (1 - OVERSHOOT), MAX_SCALE * (1 + OVERSHOOT));
            }

            if (e.Status == GestureStatus.Completed)
            {
                // Return to normal size.
                //If the zoom scale is lower than the minimum scale, go back to the minimum scale. If the zoom scale is greater 
                //than the maximum scale, go back to the maximum scale.
                if (Scale > MAX_SCALE)
                    this.ScaleTo(MAX_SCALE, 250, Easing.SpringOut);
                else if (Scale < MIN_SCALE)
                    this.ScaleTo(MIN_SCALE, 250, Easing.SpringOut);
            }
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Handle the pan
            if (e.StatusType == GestureStatus.Started)
            {
                // Store the current position
                StartX = (1 - AnchorX) * Width;
                // The anchor is turned into a pixel distance so that the pan's TotalX and TotalY
                // can be added to it.
                StartY = (1 - AnchorY) * Height;
            }

            if (e.StatusType == GestureStatus.Running)
            {
                // Move the anchor, kept within the element bounds.
                AnchorX = Clamp(1 - (StartX + e.TotalX) / Width, 0, 1);
                // For example, a Width of 400 and an AnchorX of 0.5 give a StartX of 200, and a
                // 100-pixel drag to the right gives an AnchorX of 1 - 300/400 = 0.25.
                AnchorY = Clamp(1 - (StartY + e.TotalY) / Height, 0, 1);
            }
        }

        protected override Xamarin.Forms.SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Defaults
            Scale = 1;
            // This runs on each measure pass, so any relayout undoes the current zoom and pan.
            TranslationX = TranslationY = 0;
            AnchorX = AnchorY = 0;

            return base.OnMeasure(widthConstraint, heightConstraint);
        }

        async void btn_downloadimageasperscale_Clicked(System.Object sender, System.EventArgs e)
        {
            if (Xamarin.Essentials.Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                var url = Preferences.Get("ImageAsPerScaleURL", "");

                // The URL is read from the ImageAsPerScaleURL preference and handed to the system
                // launcher, but only when internet access is reported.
                await Launcher.OpenAsync(new Uri(url));
            }
            else
            {
                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
            }
        }

        void OnTapped(object sender, EventArgs e)
        {
            // A double tap toggles the zoom. Any scale above 1 animates back to 1 with zero
            // translation, and otherwise the anchor is centred and the view zooms to 4 over 250
            // ms.
            if (Scale > MIN_SCALE)
            {
                // If scaled, return back to normal size.
                this.ScaleTo(MIN_SCALE, 250, Easing.CubicInOut);
                this.TranslateTo(0, 0, 250, Easing.CubicInOut);
            }
            else
            {
                AnchorX = AnchorY = 0.5;

                this.ScaleTo(MAX_SCALE, 250, Easing.CubicInOut);
            }
        }

        /// <summary>
        /// Returns whichever bound the value falls outside of, or the value itself. Here it is used
        /// with doubles, which are boxed to call IComparable.
        /// </summary>
        T Clamp<T>(T value, T minimum, T maximum) where T : IComparable
        {
            if (value.CompareTo(minimum) < 0)
                return minimum;
            else if (value.CompareTo(maximum) > 0)
                return maximum;
            else return value;
        }
    }
}
