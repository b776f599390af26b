/*
 * Builds a news card cell: an image band of caller-chosen height above a date label, a two-line
 * headline and a two-line description. The constructor stores the image height and PageId, builds
 * the layout, and only then attaches a tap recognizer, because View exists only after BuildUI.
 * When a CarouselImage becomes the binding context, its fields replace the initial label texts and
 * its URL replaces the image. A tap passes that bound item to callBack.
 */
using System;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Wallet.Views.Custom;
using Xamarin.Forms;
using Wallet.Helpers;
using CarouselView.FormsPlugin.Abstractions;

namespace Wallet.Views.ViewCells
{
    public class NewsCell : ViewCell
    {
        FFImageLoading.Forms.CachedImage image;
        /// <summary>
        /// Receives the bound CarouselImage when the card is tapped; while it is null, taps do
        /// nothing.
        /// </summary>
        public Action<CarouselImage> callBack;
        public static int NewsCellHeight { get { return 335; } }
        /// <summary>
        /// Fixed height for everything below the image, so the card requests OtherHeight + hImage;
        /// for example 140 + 195 = 335.
        /// </summary>
        public static int OtherHeight { get { return 140; } }
        /// <summary>
        /// In BuildUI's initializer the right-hand Margin resolves to this static 16, so the card
        /// is inset 16 on the left and right.
        /// </summary>
        public static int Margin { get { return 16; } }

        /// <summary>
        /// Image band height, set by the constructor before BuildUI reads it for both the band and
        /// the image rectangle.
        /// </summary>
        int _hImage = 0;

        public string PageId { get; set; }

        public CustomLabel lbNoExipry, lbName, shortDescLb;
        /// <summary>
        /// Last bound item; it stays null until a binding context arrives, so an earlier tap hands
        /// null to callBack.
        /// </summary>
        private CarouselImage item;
        CustomStackLayout mainView;
        /// <summary>
        /// PageId is assigned before BuildUI because BuildUI passes it to CustomStackLayout.
        /// </summary>
        public NewsCell(int hImage, string pageId = null)
        {
            _hImage = hImage;
            PageId = pageId;
            BuildUI();
            View.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(HandleTapGesture),
            });
        }

        void BuildUI()
        {
            var layout = new AbsoluteLayout { BackgroundColor = Color.Transparent, Margin = new Thickness(0, 0), Padding = new Thickness(0, 0) };

            mainView = new CustomStackLayout("FVVoucherViewCell", PageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                HeightRequest = OtherHeight + _hImage,
                Padding = new Thickness(0, 10, 0, 0),
                Margin = new Thickness(Margin, 0)
            };

            // With All flags, (0.5, 0.5, 1, 1) centres the card and makes it fill the whole outer
            // layout.
            layout.Children.Add(mainView, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);//parent layout


            var voucherImageLayout = new AbsoluteLayout { BackgroundColor = Color.Transparent, HeightRequest = _hImage };

            mainView.Children.Add(voucherImageLayout);




            image = new FFImageLoading.Forms.CachedImage
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = "https://image.shutterstock.com/image-photo/bright-spring-view-cameo-island-260nw-1048185397.jpg",
                Aspect = Aspect.Fill,

            };



            // Only width is proportional, so the image spans the full band width while its height
            // stays at _hImage absolute units.
            voucherImageLayout.Children.Add(image, new Rectangle(0, 0, 1, _hImage), AbsoluteLayoutFlags.WidthProportional);




            // The texts set here show only until OnBindingContextChanged overwrites them.
            lbNoExipry = new CustomLabel
            {
                Text = "11 OCT 2020",
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Opacity = 0.80,
                FontSize = 11,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1f),
                
            };
            mainView.Children.Add(lbNoExipry);

            lbName = new CustomLabel
            {
                Text = "I AM WOMAN, HEAR ME ROAR",
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.5f),
                FontSize = 17,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                MaxLines = 2,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                
            };
            mainView.Children.Add(lbName);


            shortDescLb = new CustomLabel
            {
                Text = "What does it take to helm a professional kitchen? What happens when a global pandemic strikes?",
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                FontSize = 15,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                Opacity = 0.80,
                Margin = new Thickness(0, 2, 0, 6),
                MaxLines = 2,
                
            };


            // For the "Lorretia" theme only, the description shrinks from 15 to 14 with a line
            // height of 1. A null ThemeName keeps the defaults.
            if(App.Instance.appConfig.ThemeName != null && App.Instance.appConfig.ThemeName.Equals("Lorretia"))
            {
                shortDescLb.FontSize = 14;
                shortDescLb.LineHeight = 1;
            }

            mainView.Children.Add(shortDescLb);




            View = layout;
        }




        /// <summary>
        /// The date is set first; a null DateTime clears the date label, and the name, description
        /// and image are still updated.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A null context leaves the previous texts and image in place.
            if (BindingContext != null)
            {
                try
                {
                    item = (CarouselImage)BindingContext;
                    
                    lbNoExipry.Text = item.DateTime?.ToUpper();
                    shortDescLb.Text = item.ShortDesc;
                    lbName.Text = item.Header;


                    // The source is cleared first, so an item with a null or empty ImageUrl shows
                    // no image rather than the previous one.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        image.Source = null;
                        if (!string.IsNullOrEmpty(item.ImageUrl))
                        {
                            image.Source = item.ImageUrl;
                        }
                    });



                }
                catch (Exception)
                {


                }


            }
        }


        public void HandleTapGesture()
        {
            // callBack is invoked only through TapManager's AllowOneShortDuration wrapper, and
            // only if it is set when that action runs.
            TapManager.GetInstance().AllowOneShortDuration(() =>
            {
                if (callBack != null)
                {
                    callBack(item);
                }

            });


        }

        /// <summary>
        /// Repeats the binding's clear-then-set image step, but on the calling thread.
        /// </summary>
        void ReloadImage()
        {
            image.Source = null;
            if (!string.IsNullOrEmpty(item.ImageUrl))
            {
                image.Source = item.ImageUrl;
            }

        }
    }
}
