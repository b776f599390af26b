/*
 * Builds a two-sided voucher card for a list cell. The front shows the voucher image, points
 * badge, name, description and expiry or usage lines. The back shows the terms, a confirm button
 * or barcode, and a collection panel. The constructor builds both faces once and wraps them in a
 * ViewFlipper; OnBindingContextChanged then refills every label, stamp and panel from the bound
 * MemberVoucher on each rebind. A card tap goes to TapMyGestureView, which either cancels a
 * pending confirmation or requests a flip through FippingCallback, and a later IsBackView change
 * reaches OnPropertyChanged, which turns the flipper. Using or redeeming takes two taps on the
 * confirm frame, with MemberVoucher.IsClicked and the frame's background colour holding the armed
 * state between them.
 */
using System;

using Xamarin.Forms;
using Plugin.CrossPlatformTintedImage.Abstractions;
using FFImageLoading.Forms;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;
using ZXing.QrCode;
using Wallet.Helpers;
using System.Reflection;
using System.Diagnostics;
using Wallet.Models.Network;
using Wallet.Models;

using ZXing.Net.Mobile.Forms;
using System.Runtime.CompilerServices;


namespace Wallet.Views.Custom
{
    public class FlipperVoucherViewCell : ViewCell
    {
        /// <summary>
        /// Selects which indicator strip the front face shows above the voucher name;
        /// showVoucherType maps each value to the visibility of view_eVoucher and view_pVoucher.
        /// </summary>
        private enum VoucherType
        {
            NONE,
            E_VOUCHER,
            PHYSICAL_VOUCHER
        }

        /// <summary>
        /// Bindable, so a SetValue or binding change raises OnPropertyChanged with the name
        /// "IsBackView", which is where the card actually turns; the default is the front (false).
        /// </summary>
        public static readonly BindableProperty IsBackViewProperty =
           BindableProperty.Create("IsBackView", typeof(bool), typeof(FlipperVoucherViewCell), false);

        /// <summary>
        /// Wraps is_tapped, which is true between a tap that requested a flip and the next
        /// IsBackView change, so that change is animated instead of applied instantly.
        /// </summary>
        public bool IsTapped
        {
            get
            {
                return is_tapped;
            }
            set
            {
                is_tapped = value;
            }
        }

        /// <summary>
        /// Theme page id passed to the themed labels, images and layouts created here; the
        /// constructor sets it before either face is built.
        /// </summary>
        public string PageId
        {
            get;
            set;
        }

        /// <summary>
        /// Theme id read through a throwaway CustomStackLayout to get the confirm frame's
        /// background colour while a use or redeem is armed.
        /// </summary>
        private const string tapGuideBackgroundId = "VoucherCell_TapGuideBackground";
        private readonly string voucherTapMessage = Message.VoucherTapGuideBackside;
        private readonly string voucherTapRedeemMessage = Message.VoucherTapGuideBacksideRedeem;
        /// <summary>
        /// Guide text for vouchers used by scanning a merchant code; it is also shown after a
        /// failed scan-based use.
        /// </summary>
        private readonly string voucherTapToUseVoucher = "Tap to use \nvoucher";
        /// <summary>
        /// Resting, unarmed colour of the confirm frame. TapMyGestureView compares the frame's
        /// current colour with it to tell whether a confirmation is pending, so the armed colour
        /// has to differ from it.
        /// </summary>
        private Color VoucherTapFrameBgColor { get; set; } = Color.Black;

        //Constant functionalities
        public const int VoucherHeight = 172;
        /// <summary>
        /// Width of the image column on the front and of the right-hand panel on the back: 150 on
        /// screens narrower than 375, otherwise 160.
        /// </summary>
        private int imageWidth = App.ScreenWidth < 375 ? 150 : 160;

        /// <summary>
        /// Vertical space reserved for the front title before the description begins.
        /// </summary>
        private const int voucherNameHeight = 34;
        private CachedImage avatar;
        private CustomLabel voucherName;
        public bool IsBackView
        {
            get { return (bool)GetValue(IsBackViewProperty); }
            set { SetValue(IsBackViewProperty, value); }
        }
        // for voucher infomations
        private CustomLabel voucherDetail;
        private CustomLabel voucherExpire;
        private CustomLabel moreLbl;
        private CustomLabel tabToUseLable;
        private CustomLabel scanToUseLable;
        private CustomLabel remainingLabel;
        private CustomLabel usedVoucherNoLabel;
        private CustomLabel usedLocationLabel;
        private CustomLabel usedDateLabel;
        private CustomLabel tncDetail;
        private CustomLabel voucherNameBack;
        private CustomLabel confirmGuide;
        private CustomLabel tapGuide;
        private CustomLabel voucherNumber;
        /// <summary>
        /// Shows the voucher number as a QR code or CODE_128 barcode on the back; tapping it opens
        /// a larger view through the view model.
        /// </summary>
        private ZXingBarcodeImageView qrcodeImage;

        /// <summary>
        /// Called with this cell and the requested side (true for the back) when a tap should turn
        /// the card; when it is null, a tap starts no flip.
        /// </summary>
        public Action<FlipperVoucherViewCell, bool> FippingCallback;
        /// <summary>
        /// Used instead of flipping when the cell is in VoucherDisplayMode.FULL; TapMyGestureView
        /// invokes it directly, so it has to be set whenever the cell is created in that mode.
        /// </summary>
        public Action<MemberVoucher> VoucherFullScreenCallback;
        /// <summary>
        /// Invoked in place of the two-tap confirmation when the voucher is used by scanning a
        /// merchant code; the scan result comes back through CallbackScanQrCode.
        /// </summary>
        public Action ScanPrepareCallBack;
        /// <summary>
        /// Invoked after a successful use, redeem or scan-based use.
        /// </summary>
        public Action ReloadVoucherCallBack;

        // Redeem
        private string str_tap_to_use = "abc";

        /// <summary>
        /// Front footer guide line; its text depends on whether the voucher is a redeem voucher.
        /// </summary>
        private CustomLabel voucherGuide;

        /// <summary>
        /// Points badge over the front image column, shown only for redeem vouchers.
        /// </summary>
        private CustomLabel lb_point;
        private Xamarin.Forms.Image bg_point;

        private CustomLabel lb_cost;
        private CustomLabel lb_available;
        private CustomLabel lb_validate;
        /// <summary>
        /// Type strips on the front that share one slot; see showVoucherType.
        /// </summary>
        private Xamarin.Forms.AbsoluteLayout view_eVoucher, view_pVoucher;

        private AbsoluteLayout qrcodeContainer;
        /// <summary>
        /// Right-hand panels on the back that share one slot; binding shows exactly one of them.
        /// </summary>
        private CustomAbsoluteLayout mainViewInfo, collectViewInfo;
        private CustomLabel lbCollect_VoucherNumber;
        private VoucherDisplayMode voucherDisplayMode;
        private bool is_tapped;
        /// <summary>
        /// Lower-case UtilizationType value that marks a voucher used by scanning a merchant code.
        /// </summary>
        private string Text_ScanMerchantQRCode = "scanmerchantqrcode";

        /// <summary>
        /// Holds the front and back faces; the binding and property-change handlers read FlipState
        /// and set FlipOnTap on it.
        /// </summary>
        public ViewFlipper Flipper;

        /// <summary>
        /// Tap target on the back that first arms and then confirms a use or redeem; its
        /// BackgroundColor also serves as the armed flag that TapMyGestureView reads.
        /// </summary>
        private CustomCardView confirmFrame;

        /// <summary>
        /// Performs use, redeem, popups and enlarged barcode display, and supplies the stamp-hiding
        /// switches read during binding.
        /// </summary>
        private HomeViewModel viewModel;

        /// <summary>
        /// Rotated stamp images laid over each face; binding shows or hides the front and back
        /// copies in pairs.
        /// </summary>
        private CustomImage usedImageFront, usedImageBack, expiredImageFront, expiredImageBack, collectedImgFront, collectedImgBack;

        /// <summary>
        /// The voucher shown by the cell, taken from BindingContext on every rebind. The tap and
        /// binding handlers expect it to be set; only isScanMerchantQRCode, TappedMoreTnC and the
        /// IsBackView handler check for null.
        /// </summary>
        public MemberVoucher MemberVoucherItem
        {
            get; set;
        }

        /// <summary>
        /// The tap colour and PageId are set before the faces are built, because confirmFrame and
        /// every themed control read them when they are created.
        /// </summary>
        public FlipperVoucherViewCell(VoucherDisplayMode _voucherDisplayMode, HomeViewModel viewModel, string pageId = null)
        {
            this.voucherDisplayMode = _voucherDisplayMode;

            // A themed button is built only so its background colour can be read for the confirm
            // frame. When its red, green and blue are all zero, whatever its alpha, opaque
            // Color.Black is used instead.
            CustomButton tapToUseVoucherButton = new CustomButton("TapToUseVoucherButton", pageId);
            VoucherTapFrameBgColor = tapToUseVoucherButton.BackgroundColor;
            if (VoucherTapFrameBgColor.R == 0 && VoucherTapFrameBgColor.G == 0 && VoucherTapFrameBgColor.B == 0)
            {
                VoucherTapFrameBgColor = Color.Black;
            }

            this.PageId = pageId;

            this.viewModel = viewModel;
            CustomAbsoluteLayout result = new CustomAbsoluteLayout("VoucherViewCell", PageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };

            // Both faces are built here, once per cell; later rebinds only change their contents
            // and visibility.
            this.Flipper = new ViewFlipper(CreateFrontView(), CreateBackView(), null,null)
            {
                HorizontalOptions = LayoutOptions.Fill,
				Padding = new Thickness(4, 0),
            };

            // On iOS the flipper gets a transparent background and padding of 6 by 3 instead of 4
            // by 0.
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                this.Flipper.BackgroundColor = Color.Transparent;
                this.Flipper.Padding = new Thickness(6, 3);
            }

            result.Children.Add(Flipper, new Rectangle(0d, 0d, 1d, 1d), AbsoluteLayoutFlags.All);
            // Any tap handling that the faces or the flipper bring with them is removed, so one
            // recognizer routes every card tap through TapMyGestureView.
            this.Flipper.BackView.GestureRecognizers.Clear();
            this.Flipper.FrontView.GestureRecognizers.Clear();
            this.Flipper.GestureRecognizers.Clear();
            this.Flipper.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(TapMyGestureView),
            });
            View = result;
        }

        /// <summary>
        /// Returns true when the bound voucher's UtilizationType matches "scanmerchantqrcode" in
        /// any letter case, e.g. "ScanMerchantQRCode", and false when no voucher is bound.
        /// UtilizationType itself has to be non-null, because ToLower is called on it.
        /// </summary>
        public bool isScanMerchantQRCode()
        {
            return MemberVoucherItem?.UtilizationType.ToLower().Equals(Text_ScanMerchantQRCode)??false;
        }

        public void TapCloseView()
        {
            
        }

        public void TapBackView()
        {
             
        }

        public void TapMyFrontView()
        {
            
        }

        public void TapMyBackView()
        {

        }

        /// <summary>
        /// Handles a tap anywhere on the card. Not-utilized and expired vouchers ignore it, and
        /// FULL mode hands the voucher to VoucherFullScreenCallback. Otherwise the tap either
        /// cancels a pending confirmation on the back or requests a flip.
        /// </summary>
        public void TapMyGestureView()
        {
            if (MemberVoucherItem.isNonUtilizedStatus()||MemberVoucherItem.isExpiredStatus())
            {
                return;
            }
            if (voucherDisplayMode==VoucherDisplayMode.FULL)
            {
                VoucherFullScreenCallback.Invoke(this.MemberVoucherItem);
                return;
            }
            // A pending confirmation is recognised from the frame's colour: on the back, any
            // colour other than the resting one sets IsClicked for the step below.
            if (this.MemberVoucherItem.IsBackView&& this.confirmFrame.BackgroundColor != this.VoucherTapFrameBgColor)
            {
                this.MemberVoucherItem.IsClicked = true;
            } else
            {
                this.MemberVoucherItem.IsClicked = false;
            }

            // Fully utilized vouchers leave the frame Gray, which the check above would read as
            // armed; clearing IsClicked here lets the tap fall through to a flip.
            if (MemberVoucherItem.isFullyUtilizedStatus())
            {
                this.MemberVoucherItem.IsClicked = false;
            }

            // Used vouchers do nothing here; binding also turns off their flipping through
            // FlipOnTap.
            if (!MemberVoucherItem.IsUsed)
            {
                // This is the cancel path. A tap that reaches this method while the frame is armed
                // restores the resting colour and guide text and clears IsClicked instead of
                // turning the card, then applies the not-enough-points text if it fits.
                if (this.MemberVoucherItem.IsClicked)
                {
                    this.confirmFrame.BackgroundColor = this.VoucherTapFrameBgColor;
                    this.confirmGuide.Text = MemberVoucherItem.isRedeemStatus() ? this.voucherTapRedeemMessage : this.voucherTapMessage;
                    this.MemberVoucherItem.IsClicked = false;
                    this.CheckShowText_NotEnoughPointsToRedeem();

                }
                else if ((FippingCallback != null))
                {
                    is_tapped = true;
                    FippingCallback?.Invoke(this, !this.IsBackView);
                }
            }

        }

        /// <summary>
        /// Builds the front face as a row: the image column with its points badge and
        /// remaining-quantity label, a one-pixel divider, and the text column. The text column
        /// places its children at fixed y offsets (type strip at 2, title at 18, description at 52,
        /// footer at 100), and OnBindingContextChanged cuts long names and descriptions to fit
        /// these slots.
        /// </summary>
        private View CreateFrontView()
        {
            CustomCardView mainFrame = new CustomCardView()
            {
                BackgroundColor = Color.White,
                CornerRadius = 5f
            };

            CustomAbsoluteLayout cardViewContent = new CustomAbsoluteLayout();
            mainFrame.Content = cardViewContent;


            CustomStackLayout voucherRootLayout = new CustomStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                BackgroundColor = Color.White,
            };

            cardViewContent.Children.Add(voucherRootLayout, new Rectangle(0.0, 0.0, 1.0, 1.0), AbsoluteLayoutFlags.All);

            // For Collected Image, Expired Image
            usedImageFront = BuildMarkerImage(cardViewContent, "Used_Image_Marker");
            // The stamps are added after the content row, so they draw over it.
            expiredImageFront = BuildMarkerImage(cardViewContent, "Expired_Image_Marker");

            // Temporary use the same
            collectedImgFront = BuildMarkerImage(cardViewContent, "Used_Image_Marker", 1.7f);
            // Replaces the used-stamp image that BuildMarkerImage loaded, including any Thai
            // variant, with the collected marker; the 1.7 size factor stays.
            collectedImgFront.Source = ThemeHelper.ImageResourceForImageName("collected_marker.png");
            collectedImgFront.IsVisible = false;


            AbsoluteLayout rewardsContainerView = new AbsoluteLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = this.imageWidth
            };
			bg_point = new Image()
			{
				Source = ThemeHelper.ImageResourceForImageName("label_bg.png"),
			};

			lb_point = new CustomLabel("Label_VoucherPoints", PageId)
			{ 
                Text = "----",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			this.avatar = new CachedImage
			{
				WidthRequest = this.imageWidth,
				Aspect = Aspect.AspectFill,
				HorizontalOptions = LayoutOptions.Start
			};
			AbsoluteLayout abs = new AbsoluteLayout();

            // On Android the points badge is shifted 3 to the left and lifted 7 from the bottom.
            if (Device.RuntimePlatform.Equals(Device.Android))
            {
                abs.Margin = new Thickness(-3, 0, 0, 7);
            }
			// The badge background and its text share one rectangle, imageWidth wide and full
			// height, so the text is centred on the badge image.
			abs.Children.Add(bg_point, new Rectangle(0d, 0d, imageWidth, 1d), AbsoluteLayoutFlags.HeightProportional);
			abs.Children.Add(lb_point, new Rectangle(0d, 0d, imageWidth, 1d), AbsoluteLayoutFlags.HeightProportional);
			// The voucher image is pinned to the bottom-right of the column at full height. The
			// badge sits 15 past the column's left edge and covers its bottom quarter (height
			// 0.25).
			rewardsContainerView.Children.Add(avatar, new Rectangle(1d, 1d, imageWidth, 1d), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.HeightProportional);
			rewardsContainerView.Children.Add(abs, new Rectangle(-15d, 1d, imageWidth, 0.25), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.HeightProportional);

            voucherRootLayout.Children.Add(rewardsContainerView);


            // For remaining quantity
            this.remainingLabel = new CustomLabel("RemainingLabel", PageId) { IsVisible = false };
            // The remaining-quantity text sits at the column's top-left at its natural size, over
            // the image, and stays hidden until binding decides.
            rewardsContainerView.Children.Add(remainingLabel, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);


            var lineStackLayout = new CustomStackLayout()
            {
                VerticalOptions = LayoutOptions.Fill,
                WidthRequest = 1,
                BackgroundColor = Color.LightGray,
                Margin = 0,
                Padding = 0
            };

            voucherRootLayout.Children.Add(lineStackLayout);



            CustomAbsoluteLayout voucherContainerView = new CustomAbsoluteLayout()
            {
                HorizontalOptions= LayoutOptions.FillAndExpand,
                Margin= new Thickness(10, 0, 10, 10)
            };

            voucherRootLayout.Children.Add(voucherContainerView);

            // Both type strips occupy the same slot, 2 from the top and 18 high at full width;
            // showVoucherType shows at most one of them.
            this.view_eVoucher = createLayoutTypeVoucher(false);
            voucherContainerView.Children.Add(this.view_eVoucher, new Rectangle(1, 2, 1, 18), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
            this.view_eVoucher.IsVisible = false;

            this.view_pVoucher = createLayoutTypeVoucher(true);
            voucherContainerView.Children.Add(this.view_pVoucher, new Rectangle(1, 2, 1, 18), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
            this.view_pVoucher.IsVisible = false;

            // Title row offset; the description is placed relative to it.
            int top = 18;
            this.voucherName = new CustomLabel("VoucherCell_Title", PageId)
            {
                FontAttributes = FontAttributes.Bold,
            };
            voucherContainerView.Children.Add(this.voucherName, new Rectangle(0, top, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional);
            this.voucherDetail = new CustomLabel("VoucherCell_VoucherDetail", PageId)
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
            };

            // The description starts at voucherNameHeight + top = 34 + 18 = 52 and gets 60 of
            // height.
            voucherContainerView.Children.Add(this.voucherDetail, new Rectangle(0.5, voucherNameHeight + top, 1, 60), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);

            CustomStackLayout voucherFootContainerView = new CustomStackLayout()
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.End,
            };



            // The footer slot starts at y 100 with a height of 65 and holds the usage lines, the
            // expiry line and the guide line, in that order.
            voucherContainerView.Children.Add(voucherFootContainerView, new Rectangle(0.5, 100, 1, 65), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
            this.voucherExpire = new CustomLabel(null)
            {
                HorizontalOptions = LayoutOptions.Start,
				FontSize = 9.0,
				TextColor = Color.Black
            };

            // Three red lines for a used voucher's number, location and date; they start hidden,
            // and binding shows them only for used vouchers that are not collected.
            usedVoucherNoLabel = CreateSmallRedLabel();
            usedDateLabel = CreateSmallRedLabel();
            usedLocationLabel = CreateSmallRedLabel();




            voucherFootContainerView.Children.Add(usedVoucherNoLabel);
            voucherFootContainerView.Children.Add(usedLocationLabel);
            voucherFootContainerView.Children.Add(usedDateLabel);
            voucherFootContainerView.Children.Add(this.voucherExpire);

            voucherGuide = new CustomLabel(null)
            {
                HorizontalOptions = LayoutOptions.Start,
				FontSize = 9.0,
                TextColor = Color.Black,
                Text = Message.VoucherTapGuideFrontside
            };
            voucherFootContainerView.Children.Add(voucherGuide);

            return mainFrame;

        }

        /// <summary>
        /// Shared style for the usage lines: 9-point red text, start-aligned and hidden until
        /// needed.
        /// </summary>
        private CustomLabel CreateSmallRedLabel()
        {
            return new CustomLabel()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                FontSize = 9,
                TextColor = Color.Red,
                IsVisible = false
            };
        }

        /// <summary>
        /// Shows only the strip that matches the type; NONE hides both.
        /// </summary>
        private void showVoucherType(VoucherType voucher_type)
        {
            switch (voucher_type)
            {
                case VoucherType.NONE:
                    this.view_eVoucher.IsVisible = false;
                    this.view_pVoucher.IsVisible = false;
                    break;
                case VoucherType.E_VOUCHER:
                    this.view_eVoucher.IsVisible = true;
                    this.view_pVoucher.IsVisible = false;
                    break;
                case VoucherType.PHYSICAL_VOUCHER:
                    this.view_eVoucher.IsVisible = false;
                    this.view_pVoucher.IsVisible = true;
                    break;
            }
        }

        /// <summary>
        /// Builds one type strip as two right-aligned 8-point spans in the configured indicator
        /// colour, giving "PHYSICAL for Collection" or "E-VOUCHER in Wallet"; the first span uses
        /// the semi-bold font.
        /// </summary>
        private AbsoluteLayout createLayoutTypeVoucher(bool is_physical_voucher)
        {
            Color label_color = App.Instance.appConfig.getColorVoucherFormIndicator();
            AbsoluteLayout view = new AbsoluteLayout();

            Label label = new Label()
            {
                TextColor = label_color,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Start

            };

            FormattedString fs = new FormattedString();
            fs.Spans.Add(new Span()
            {
                Text = (is_physical_voucher) ? "PHYSICAL" : "E-VOUCHER",
                FontFamily = WalletExtension.DeviceFontFamilyValue("OpenSans-SemiBold"),
                FontSize = 8,
                ForegroundColor = label_color

            });

            fs.Spans.Add(new Span()
            {
                Text = (is_physical_voucher) ? " for Collection" : " in Wallet" ,
                FontFamily = WalletExtension.DeviceFontFamilyValue("OpenSans-Regular"),
                FontSize = 8,
                ForegroundColor = label_color

			});

            label.FormattedText = fs;
            view.Children.Add(label, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);
            return view;

        }

        /// <summary>
        /// Adds a themed stamp centred in the container, rotated 30 degrees anticlockwise, at 100
        /// by 41 times the scale (1.7 gives 170 by 69.7). For the Thai language code, ".png" in the
        /// themed path is replaced by "_th.png" and that name is loaded as an embedded resource.
        /// </summary>
        private CustomImage BuildMarkerImage(AbsoluteLayout containerView, string id, float scale = 1.0f)
        {
            CustomImage result = new CustomImage(id, PageId)
            {
                Rotation = -30,
                Aspect = Aspect.AspectFit
                
            };

            containerView.Children.Add(result, new Rectangle(0.5, 0.5, 100 * scale, 41 * scale), AbsoluteLayoutFlags.PositionProportional);

            if (AppSettings.Instance.CurrentLanguageCode == "th-TH")
            {
                string sourceId = result.ImageSourcePath;
                string tempSource = sourceId.Replace(".png", "_th.png");
                result.Source = ImageSource.FromResource(tempSource, (Assembly)null);
            }
            return result;
        }

        /// <summary>
        /// Builds the back face. The left side holds the name, the terms title, the cut terms and a
        /// "more" link. On the right, two panels of width imageWidth share one slot:
        /// collectViewInfo for collected vouchers and mainViewInfo otherwise. Stamps are layered
        /// over everything.
        /// </summary>
        private View CreateBackView()
        {
            CustomCardView mainFrame = new CustomCardView()
            {
                CornerRadius = 5f,
                BackgroundColor = Color.White
            };

            CustomAbsoluteLayout cardViewContent = new CustomAbsoluteLayout()
            {
                BackgroundColor = Color.White
            };

            // The right padding of 10 + imageWidth keeps the left-hand text clear of the right
            // panel, e.g. 160 + 10 = 170 on a narrow screen.
            CustomAbsoluteLayout backViewContainer = new CustomAbsoluteLayout()
            {
                Padding = new Thickness(10, 5, 10 + imageWidth, 10)
            };

            voucherNameBack = new CustomLabel("VoucherCell_TitleBack", PageId)
            {
                FontAttributes = FontAttributes.Bold,               
			};


			backViewContainer.Children.Add(
				voucherNameBack,
				new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize),
				AbsoluteLayoutFlags.WidthProportional);

            CustomLabel titleTnC = new CustomLabel("Label_TermAndCondition", PageId);
            backViewContainer.Children.Add(
                titleTnC,
                new Rectangle(0, 34, 1, 1),
                AbsoluteLayoutFlags.SizeProportional);
			tncDetail = new CustomLabel("Label_TermAndConditionContent", PageId);
			
			backViewContainer.Children.Add(
				tncDetail,
				new Rectangle(0, 54, 1, 85),
				AbsoluteLayoutFlags.WidthProportional);

			// The "more" link sits on the bottom 20 of the left area and opens the full terms
			// through TappedMoreTnC; binding shows it only when the terms were cut.
			moreLbl = new CustomLabel("Label_TermAndConditionMore", PageId);
            moreLbl.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(TappedMoreTnC),
			});
            backViewContainer.Children.Add(
                moreLbl,
                new Rectangle(0, 1, 1, 20),
                AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);


            cardViewContent.Children.Add(
                backViewContainer,
                new Rectangle(0, 0, 1, 1),
				AbsoluteLayoutFlags.All);


            // collect code block
            var leftlineStackLayout = new CustomStackLayout()
            {
                VerticalOptions = LayoutOptions.Fill,
                WidthRequest = 1,
                BackgroundColor = Color.LightGray,
                Margin = 0,
                Padding = 0
            };

            var rightlineStackLayout = new CustomStackLayout()
            {
                VerticalOptions = LayoutOptions.Fill,
                WidthRequest = 1,
                BackgroundColor = Color.LightGray,
                Margin = 0,
                Padding = 0
            };

            // The collected panel shows the voucher number at the top and a fixed guide line at y
            // 50. Its divider sits 5 outside its left edge, while mainViewInfo's divider sits at
            // 0.
            collectViewInfo = new CustomAbsoluteLayout()
            {
                WidthRequest = this.imageWidth,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(4, 5, 4, 5)
            };
            collectViewInfo.Children.Add(rightlineStackLayout, new Rectangle(-5, 0, 1, 1), AbsoluteLayoutFlags.HeightProportional);

            cardViewContent.Children.Add(
               collectViewInfo,
               new Rectangle(1, 0, this.imageWidth, 1),
               AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional);

            lbCollect_VoucherNumber = new CustomLabel("ForCollectionLabel", PageId)
            {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = ""
            };
            collectViewInfo.Children.Add(
              lbCollect_VoucherNumber,
              new Rectangle(10, 0, 1, AbsoluteLayout.AutoSize),
              AbsoluteLayoutFlags.WidthProportional);

            CustomLabel collectGuideLabel = new CustomLabel("Label_TabToUse", PageId)
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = Message.VoucherNeedToBeCollectedText
            };
            collectViewInfo.Children.Add(
              collectGuideLabel,
              new Rectangle(0, 50, 1, AbsoluteLayout.AutoSize),
              AbsoluteLayoutFlags.WidthProportional);

            // Stays hidden until binding finds a collected voucher; otherwise mainViewInfo takes
            // the same slot.
            collectViewInfo.IsVisible = false;
            // end collect code block


            // main code 
            mainViewInfo = new CustomAbsoluteLayout()
            {
				WidthRequest = this.imageWidth,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(4, 5, 4, 5)
            };

            mainViewInfo.Children.Add(leftlineStackLayout, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.HeightProportional);

            cardViewContent.Children.Add(
                mainViewInfo,
                new Rectangle(1, 0, this.imageWidth, 1),
                AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional);


            // Binding replaces this initial text with the themed voucher-number caption and the
            // real number.
            this.tabToUseLable = new CustomLabel("TapToUseLabel", PageId)
            {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = "Voucher Number:\n423432424"
            };
            str_tap_to_use = tabToUseLable.Text;
            mainViewInfo.Children.Add(
                tabToUseLable,
                new Rectangle(10, 0, 1, AbsoluteLayout.AutoSize),
                AbsoluteLayoutFlags.WidthProportional);

            scanToUseLable = new CustomLabel("Label_ScanToUse", PageId)
			{
				HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = false,
			};

			// Binding shows this label whenever the confirm frame is hidden.
			mainViewInfo.Children.Add(
				scanToUseLable,
				new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize),
				AbsoluteLayoutFlags.WidthProportional);


            //redeem options
            lb_cost = new CustomLabel("CostLabel", PageId) { 
                Text = "Cost: ",
                VerticalTextAlignment = TextAlignment.Start
            };
            // The redeem-only rows are stacked 15 apart at y 0, 15 and 30; binding fills them for
            // redeem vouchers and hides them otherwise.
            mainViewInfo.Children.Add(
				lb_cost,
                new Rectangle(15, 0, 1, AbsoluteLayout.AutoSize),
				AbsoluteLayoutFlags.WidthProportional);
            lb_cost.IsVisible = false;

			lb_available = new CustomLabel("AvailableLabel", PageId) { 
                Text = "Available: ",
                VerticalTextAlignment = TextAlignment.Start
            };
			mainViewInfo.Children.Add(
			lb_available,
				new Rectangle(15, 15, 1, AbsoluteLayout.AutoSize),
				AbsoluteLayoutFlags.WidthProportional);
			

			lb_validate = new CustomLabel("ValidDateLabel", PageId) { 
                Text = "Validity date: ",
                VerticalTextAlignment = TextAlignment.Center,
            };
			mainViewInfo.Children.Add(
			lb_validate,
				new Rectangle(15, 30, 1, AbsoluteLayout.AutoSize),
				AbsoluteLayoutFlags.WidthProportional);

            // This container starts at y 35 and is 130 high. It layers the voucher number text
            // (bottom-aligned), the confirm frame (lower part of a centred 85% by 75% area) and
            // the barcode (150 by 100, top centre).
            this.qrcodeContainer = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
			mainViewInfo.Children.Add(
				qrcodeContainer,
                new Rectangle(0, 35, 1, 130),
				AbsoluteLayoutFlags.WidthProportional);

            // Starts as a QR code; binding replaces the value with the voucher number and takes
            // the format and size from the app config.
            this.qrcodeImage = new ZXingBarcodeImageView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BarcodeValue = "default",
                BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
                BarcodeOptions = new QrCodeEncodingOptions()
                {
                    Height = 150,
                    Width = 150,
					Margin = 1,
				},
                Aspect = Aspect.AspectFill
            };


			// Tapping the barcode asks the view model to show it larger. It passes whether the
			// configured display is QR, the currently encoded value and the voucher name, which is
			// read from MemberVoucherItem at tap time.
			TapGestureRecognizer tapImageRecognizer = new TapGestureRecognizer();
            tapImageRecognizer.Command = new Command(() => {
                viewModel.ShowQRCodeOrBarCodeImage(App.Instance.appConfig.VoucherCodeImageDisplay == BarCodeFormat.QR_CODE, this.qrcodeImage.BarcodeValue, MemberVoucherItem.VoucherName);
            });
			qrcodeImage.GestureRecognizers.Add(tapImageRecognizer);

            this.voucherNumber = new CustomLabel
            {
				FontSize = 12,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                TextColor = Color.Black,
				Margin = new Thickness(0, 0, 0, 10)
            };
            
            qrcodeContainer.Children.Add(voucherNumber, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

			CustomStackLayout qrcontainer = new CustomStackLayout()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical
			};
			qrcodeContainer.Children.Add(qrcontainer, new Rectangle(0.5, 0.2, 0.85, 0.75), AbsoluteLayoutFlags.All);

			qrcodeContainer.Children.Add(
                qrcodeImage,
                new Rectangle(0.5, 0.0, 150, 100),
                AbsoluteLayoutFlags.PositionProportional
            );
            // Binding sets its size per voucher: 140 by 90 for redeem vouchers, 150 by 150
            // otherwise.
            this.confirmFrame = new CustomCardView()
            {
                BackgroundColor = this.VoucherTapFrameBgColor,
                CornerRadius = 10f,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.Center
            };

            qrcontainer.Children.Add(confirmFrame);

            CustomStackLayout tapGestureContainer = new CustomStackLayout()
            {
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
            };

            confirmFrame.Content = tapGestureContainer;

            TapGestureRecognizer confirmFrameTGR = new TapGestureRecognizer();
            // This is the two-step confirmation. Taps are ignored for redeem vouchers the user
            // cannot afford and for fully utilized ones, and merchant-scan vouchers go straight to
            // ScanPrepareCallBack. Otherwise the first tap arms the frame (IsClicked true, armed
            // colour, confirm text), and the second tap clears IsClicked and performs the redeem
            // or use.
            confirmFrameTGR.Tapped += async (sender, e) =>
            {
                // check if use voucher
                if ((MemberVoucherItem.isRedeemStatus() && (AppSettings.Instance.UserPoints < MemberVoucherItem.CostValue))
                    || (MemberVoucherItem.isFullyUtilizedStatus()))
                {
                    return;
                }
                if (isScanMerchantQRCode())
                {
                    ScanPrepareCallBack?.Invoke();
                    return;
                }

                if (!this.MemberVoucherItem.IsClicked)
                {
                    this.MemberVoucherItem.IsClicked = true;
                    this.confirmFrame.BackgroundColor = new CustomStackLayout(tapGuideBackgroundId, PageId).BackgroundColor;
                    this.confirmGuide.Text = Message.VoucherTapConfirmGuideBackside;
                }
                else
                {
                    this.MemberVoucherItem.IsClicked = false;
                    // Without a view model nothing is sent. The frame keeps its armed colour with
                    // IsClicked false, and TapMyGestureView later reads that as pending and resets
                    // it.
                    if (viewModel != null)
                    {
                        if (MemberVoucherItem.isRedeemStatus())
                        {
                            // When offline, the redeem stops with the frame still armed and
                            // IsClicked cleared; a later card tap resets it through
                            // TapMyGestureView.
                            if (!WalletService.CheckNetworkConnectivity())
                            {
                                return;
                            }
                            // On success the owner is asked to reload; on failure the frame and
                            // the redeem guide return to resting so the user can start over.
                            if (await viewModel.RedeemVoucher(MemberVoucherItem))
                            {
                                ReloadVoucherCallBack?.Invoke();
                            }
                            else
                            {
                                this.confirmFrame.BackgroundColor = this.VoucherTapFrameBgColor;
                                this.confirmGuide.Text = voucherTapRedeemMessage;
                            }
                        }
                        else
                        {
                            // The location sent with a use is the configured default, or the
                            // member's own location code when that default is null or empty.
                            string defaultUtilizedLocationCode = App.Instance.appConfig.DefaultUtilizedLocationCode;
                            if (App.Instance.appConfig.DefaultUtilizedLocationCode == null || App.Instance.appConfig.DefaultUtilizedLocationCode == "")
                            {
                                defaultUtilizedLocationCode = App.Instance.AppSettings.MemberLocationCode;
                            }
                            if (await viewModel.UseVoucher(MemberVoucherItem, defaultUtilizedLocationCode))
                            {
                                // The status is set locally and the binding is rerun, so the card
                                // shows the used state before the owner reloads. This works
                                // because OnBindingContextChanged re-reads the bound object, which
                                // is the one just changed.
                                MemberVoucherItem.Status = VoucherStatus.USED.ToString();
                                this.OnBindingContextChanged();
                                ReloadVoucherCallBack?.Invoke();
                            }
                            else
                            {
                                this.confirmFrame.BackgroundColor = this.VoucherTapFrameBgColor;
                                this.confirmGuide.Text = voucherTapMessage;
                            }
                        }
                    }
                }
            };
            tapGestureContainer.GestureRecognizers.Add(confirmFrameTGR);

            // A rebind always returns this to the resting text, while a side change keeps the
            // armed text for as long as IsClicked is set.
            this.confirmGuide = new CustomLabel("ConfirmGuideLabel", PageId)
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = this.voucherTapMessage,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            tapGestureContainer.Children.Add(confirmGuide);

            this.tapGuide = new CustomLabel("Label_TapVoucherGuide", PageId)
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0,0,0,10),
            };
            // On iOS the tap guide loses its bottom margin of 10.
            if (Device.iOS == Device.RuntimePlatform)
            {
                tapGuide.Margin = new Thickness(0, 0, 0, 0);
            }
			mainViewInfo.Children.Add(
				tapGuide,
				new Rectangle(0.5, 1, AbsoluteLayout.AutoSize, 13),
				AbsoluteLayoutFlags.PositionProportional);


			// An extra wrapper lets the back stamps lie over the whole back content.
			CustomAbsoluteLayout maincardViewContent = new CustomAbsoluteLayout();
            maincardViewContent.Children.Add(cardViewContent, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            usedImageBack = BuildMarkerImage(maincardViewContent, "Used_Image_Marker");
            expiredImageBack = BuildMarkerImage(maincardViewContent, "Expired_Image_Marker");

            collectedImgBack = BuildMarkerImage(maincardViewContent, "Used_Image_Marker", 1.7f);
            collectedImgBack.Source = ThemeHelper.ImageResourceForImageName("collected_marker.png");
            collectedImgBack.IsVisible = false;

            mainFrame.Content = maincardViewContent;
            return mainFrame;

        }


        /// <summary>
        /// Receives the scanner result for a merchant-scan voucher. Null or empty data is ignored.
        /// Data starting with "tenantcode=" in any letter case is used, with everything after those
        /// 11 characters as the location, e.g. "TenantCode=AB12" uses "AB12" with its case kept.
        /// Anything else shows the invalid-code popup.
        /// </summary>
        public async void CallbackScanQrCode(string scanData)
        {
            if (scanData != null && !scanData.Equals(""))
            {
                if (scanData.ToLower().StartsWith("tenantcode="))
                {
                    var tenantCode = scanData.Substring(11);
                    // Success follows the same local status change, rebind and reload as a
                    // tap-confirmed use; failure restores the resting frame with the scan guide
                    // text.
                    if (await viewModel.UseVoucher(MemberVoucherItem, tenantCode))
                    {
                        MemberVoucherItem.Status = VoucherStatus.USED.ToString();
                        this.OnBindingContextChanged();
                        ReloadVoucherCallBack?.Invoke();
                    }
                    else
                    {
                        this.confirmFrame.BackgroundColor = this.VoucherTapFrameBgColor;
                        this.confirmGuide.Text = voucherTapToUseVoucher;
                    }
                }
                else
                {
                    viewModel.ShowPopupMessage(Message.Voucher_InvalidQrCode);
                }
            }
        }



        /// <summary>
        /// Replaces the guide text when a redeem voucher costs more than the user's points, e.g. a
        /// cost of 500 against 300 points; the frame colour is left unchanged.
        /// </summary>
        private void CheckShowText_NotEnoughPointsToRedeem()
        {
            if (MemberVoucherItem.isRedeemStatus() && (AppSettings.Instance.UserPoints < MemberVoucherItem.CostValue))
            {
                this.confirmGuide.Text = Message.VoucherTapNotEnoughtPointsToRedeem;
            }
        }

        /// <summary>
        /// Shows the full terms in a popup; nothing happens when no voucher is bound or the terms
        /// are null or empty.
        /// </summary>
        private void TappedMoreTnC(object obj)
        {
            if (!string.IsNullOrEmpty(MemberVoucherItem?.TermsAndConditions))
            {
                viewModel.View.ShowPopupMessage(MemberVoucherItem?.TermsAndConditions);
            }
        }

		/// <summary>
		/// Only the IsBackView change does work here. It first brings the confirm frame in line
		/// with the voucher: Gray "Fully Utilized", the resting colour with the matching guide, or
		/// the armed look while IsClicked is set. Then it turns the flipper, with an animation when
		/// is_tapped marks a user request and instantly otherwise.
		/// </summary>
		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "IsClicked")
            {
            }
            else if (propertyName == "IsBackView")
            {
                try
                {

                    if (MemberVoucherItem != null)
                    {
                        if (!this.MemberVoucherItem.IsClicked)
                        {
                            if (MemberVoucherItem.isFullyUtilizedStatus())
                            {
                                this.confirmFrame.BackgroundColor = Color.Gray;
                                this.confirmGuide.Text = "Fully Utilized";
                            }
                            else
                            {
                                this.confirmFrame.BackgroundColor = this.VoucherTapFrameBgColor;
                                this.confirmGuide.Text = MemberVoucherItem.isRedeemStatus() ? this.voucherTapRedeemMessage : this.voucherTapMessage;
                            }
                            this.CheckShowText_NotEnoughPointsToRedeem();
                        }
                        else
                        {
                            this.confirmFrame.BackgroundColor = new CustomStackLayout(tapGuideBackgroundId, PageId).BackgroundColor;
                            this.confirmGuide.Text = Message.VoucherTapConfirmGuideBackside;
                        }
                        // Merchant-scan vouchers that are not fully utilized show the scan guide,
                        // replacing any text set above, including the armed and not-enough-points
                        // texts.
                        if (!MemberVoucherItem.isFullyUtilizedStatus() && isScanMerchantQRCode())
                        {
                            this.confirmGuide.Text = voucherTapToUseVoucher;
                        }
                    }
                    // The animation runs only when the flipper is on the other side, so repeating
                    // the same value changes nothing visible; is_tapped is cleared either way, so
                    // the next change not started by a tap is instant.
                    if (is_tapped)
                    {
                        if (this.IsBackView)
                        {
                            if (this.Flipper.FlipState == FlipState.Front)
                            {
                                this.Flipper.OnTappedAnimation(FlipState.Back);
                            }
                        }
                        else if (this.Flipper.FlipState == FlipState.Back)
                        {
                            this.Flipper.OnTappedAnimation(FlipState.Front);
                        }
                        is_tapped = false;
                    }
                    else
                    {
                        // Changes not started by a tap jump straight to the side without
                        // animation.
                        if (this.IsBackView)
                        {
                            this.Flipper.OnTapped(FlipState.Back);
                        }
                        else
                        {
                            this.Flipper.OnTapped(FlipState.Front);
                        }
                    }
                } catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Refills the whole cell from the new BindingContext, which has to be a MemberVoucher.
        /// Each visibility is set on every pass, so nothing set for an earlier voucher survives a
        /// rebind. A null context leaves the cell unchanged. An exception ends the pass where it
        /// occurs, and later parts keep their previous values.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
			if ((this.BindingContext != null))
            {
                	try
                {
                  

					MemberVoucherItem = (MemberVoucher)this.BindingContext;

                    // Active vouchers with a negative RemainingUtilizedQuantity hide the
                    // remaining-quantity text. Otherwise a themed label built only to be read
                    // supplies the visibility and a format string in which {0} becomes the
                    // quantity, e.g. 3.
                    if (MemberVoucherItem.isActiveStatus())
                    {
                        // no utilized voucher
                        if (MemberVoucherItem.RemainingUtilizedQuantity <0)
                        {
                            remainingLabel.IsVisible = false;
                        } 
                        else
                        {
                            CustomLabel lb = new CustomLabel("QualityLeftForActiveUtilizedVoucher_Label", PageId);
                            remainingLabel.IsVisible = lb.IsVisible;
                            remainingLabel.Text = string.Format(lb.Text, MemberVoucherItem.RemainingUtilizedQuantity);
                        }

                    } else if (MemberVoucherItem.isNonUtilizedStatus()) {
                        // Not-utilized vouchers use a second themed label's text as it is; every
                        // other status hides the line.
                        CustomLabel lb = new CustomLabel("QualityForNonUtilizedVoucher_Label", PageId);
                        remainingLabel.IsVisible = lb.IsVisible;
                        remainingLabel.Text = lb.Text;
                    } else
                    {
                        remainingLabel.IsVisible = false;
                    }


                    // Redeem vouchers show the days left to redeem from EndDate, the cost badge,
                    // the stock and validity rows, the smaller 140 by 90 frame and a type strip.
                    // Other vouchers show the days left from ExpiryDate and hide all of these.
                    if (MemberVoucherItem.isRedeemStatus())
                    {
                        this.voucherExpire.Text = MemberVoucherItem.EndDate.caculateDayLeftForRedeem();
						voucherGuide.Text = Message.VoucherTapGuideFrontsideForRedeem;

                        this.lb_point.Text = MemberVoucherItem.CostValue + " points";
                        this.lb_point.IsVisible = true;
                        this.bg_point.IsVisible = true;

                        this.lb_available.IsVisible = true;

                        // A null StockBalance reads "Unlimited"; otherwise, e.g., 5 gives
                        // "Available: 5 items".
                        string stock_balance = (MemberVoucherItem.StockBalance == null) ? "Unlimited" : MemberVoucherItem.StockBalance + " items";
                        this.lb_available.Text = "Available: " + stock_balance;
                        this.lb_validate.IsVisible = true;
                        this.lb_validate.Text = "Validity date: " + MemberVoucherItem.ExpiryDate.caculateDayForValidity();

                        this.confirmFrame.WidthRequest = 140;
                        this.confirmFrame.HeightRequest = 90;

                        // VoucherForm "P" selects the physical strip and any other value the
                        // e-voucher strip; VoucherForm has to be non-null here.
                        if (MemberVoucherItem.VoucherForm.Equals("P"))
                        {
                            this.showVoucherType(VoucherType.PHYSICAL_VOUCHER);
                        } else
                        {
                            this.showVoucherType(VoucherType.E_VOUCHER);
                        }
                    } else
                    {
                        this.voucherExpire.Text = MemberVoucherItem.ExpiryDate.caculateDayLeft();
                        this.voucherGuide.Text = Message.VoucherTapGuideFrontside;

                        this.lb_point.IsVisible = false;
			            this.bg_point.IsVisible = false;

                        this.lb_available.IsVisible = false;
                        this.lb_validate.IsVisible = false;

                        this.confirmFrame.WidthRequest = 150;
                        this.confirmFrame.HeightRequest = 150;

                        this.showVoucherType(VoucherType.NONE);
                    }

                    // set title (for long string cut short and append '...')
					int voucherNameLength = (App.ScreenWidth < 375) ? 30 : 40; 
					// Names longer than 30 characters (screens under 375 wide) or 40 (other
					// screens) are cut and get "..." appended; e.g. a 45-character name on a
					// 414-wide screen shows its first 40 characters plus "...". The front and back
					// titles share the result.
					bool voucherNameTruncated = MemberVoucherItem.VoucherName.Length > voucherNameLength;
					voucherNameBack.Text = voucherNameTruncated
						? string.Format("{0}...", MemberVoucherItem.VoucherName.Substring(0, voucherNameLength))
						: MemberVoucherItem.VoucherName;

					voucherName.Text = voucherNameBack.Text;


                    // set details (for long string cut short and append '...')
					int tncDetailStringLength = 100;
					// The cut length for terms and descriptions is 100 unless the screen is wider
					// than 1400, where it is 155; the under-375 branch keeps the same 100.
					if (App.ScreenWidth < 375)
					{
						tncDetailStringLength = 100;
					}
					else if (App.ScreenWidth > 1400)
					{
						tncDetailStringLength = 155;
					}
					// The "more" link shows only when the terms exceed the cut length; e.g. 130
					// characters against 100 shows the first 100 plus " ...".
					bool hasMoreInfo = !string.IsNullOrEmpty(MemberVoucherItem.TermsAndConditions) && MemberVoucherItem.TermsAndConditions.Length > tncDetailStringLength;
					moreLbl.IsVisible = hasMoreInfo;
					if (MemberVoucherItem.TermsAndConditions != null)
					{
						tncDetail.Text = hasMoreInfo
							? string.Format("{0} ...", MemberVoucherItem.TermsAndConditions.Substring(0, tncDetailStringLength))
							: MemberVoucherItem.TermsAndConditions;
					}
					else
					{
						tncDetail.Text = null;
					}
					// Line breaks are replaced only after cutting, so each CRLF counts as two
					// characters toward the cut length.
					tncDetail.Text = tncDetail.Text?.Replace("\r\n", " ");

					// VoucherDescription is preferred. When it is null or empty, Description is
					// used with the same cut, and a null Description leaves the detail text null.
					if (!string.IsNullOrEmpty(MemberVoucherItem.VoucherDescription))
					{
                        voucherNameTruncated = MemberVoucherItem.VoucherDescription.Length > tncDetailStringLength;
						voucherDetail.Text = voucherNameTruncated
							? string.Format("{0} ...", MemberVoucherItem.VoucherDescription.Substring(0, tncDetailStringLength))
							: MemberVoucherItem.VoucherDescription;
					}
					else
					{
                        voucherNameTruncated = !string.IsNullOrEmpty(MemberVoucherItem.Description) && MemberVoucherItem.Description.Length > tncDetailStringLength;
						voucherDetail.Text = voucherNameTruncated
							? string.Format("{0} ...", MemberVoucherItem.Description.Substring(0, tncDetailStringLength))
							: MemberVoucherItem.Description;
					}

					voucherDetail.Text = voucherDetail.Text?.Replace("\r\n", " ");


					// Because the source is set to null before the new one, a voucher without an
					// image shows none instead of the previous voucher's picture. The work is
					// queued on the main thread.
					Device.BeginInvokeOnMainThread(() =>
					{
						// clear memory cache, otherwise it will load cached image

						avatar.Source = null;
						if (!string.IsNullOrEmpty(MemberVoucherItem.Image))
						{
							avatar.Source = MemberVoucherItem.Image;
						}
					});

					// A rebind returns the frame to its resting state: Gray "Fully Utilized" for
					// fully utilized vouchers, otherwise the resting colour with the redeem or use
					// guide. The not-enough-points text is then applied if it fits.
					if (MemberVoucherItem.isFullyUtilizedStatus())
					{
                        this.confirmFrame.BackgroundColor = Color.Gray;
                        this.confirmGuide.Text = "Fully Utilized";
                    }
                    else
                    {
                        this.confirmFrame.BackgroundColor = this.VoucherTapFrameBgColor;
                        this.confirmGuide.Text = MemberVoucherItem.isRedeemStatus() ? this.voucherTapRedeemMessage : this.voucherTapMessage;
                    }
					this.CheckShowText_NotEnoughPointsToRedeem();

					// IsUsed is recomputed from the status on each bind and controls the stamps,
					// usage lines and barcode below.
					MemberVoucherItem.IsUsed = MemberVoucherItem.isUsedStatus();
                    // UtilizationType is compared with "showqr" in any letter case; a ShowQR
                    // voucher never shows the confirm frame and shows its code instead.
                    bool utilizationTypeIsShowQR = "ShowQR".ToLower().Equals(MemberVoucherItem.UtilizationType.ToLower());

                    // The frame appears only for vouchers that are neither used nor ShowQR. The
                    // barcode, the caption, the scan label and the tap guide below are all derived
                    // from this value, so it is set first.
                    this.confirmFrame.IsVisible = (!MemberVoucherItem.IsUsed && !utilizationTypeIsShowQR);

					if (!string.IsNullOrEmpty(MemberVoucherItem.VoucherNumber))
                    {
                        // If the barcode view rejects the value, the exception is ignored and the
                        // number is still shown as text.
                        try
                        {
                            this.qrcodeImage.BarcodeValue = MemberVoucherItem.VoucherNumber;
                        }
                        catch (Exception)
                        {

                        }
                        this.voucherNumber.Text = MemberVoucherItem.VoucherNumber;
                    }
                    else
                    {
                        this.voucherNumber.Text = string.Empty;
                    }
                    // The barcode appears when the frame is hidden and a voucher number exists,
                    // e.g. for a used voucher or a ShowQR voucher that has a number.
                    qrcodeImage.IsVisible = (!confirmFrame.IsVisible && !string.IsNullOrEmpty(MemberVoucherItem.VoucherNumber));

                    // This is a first setting of the used stamps; the IsUsed branch below sets
                    // them again and decides their final state.
                    if (viewModel.IsHideStampUsed())
                    {
                        this.usedImageFront.IsVisible = false;
                    } else
                    {
                        this.usedImageFront.IsVisible = MemberVoucherItem.IsUsed;
                    }
                    this.usedImageBack.IsVisible = MemberVoucherItem.IsUsed;


                    tabToUseLable.IsVisible = confirmFrame.IsVisible;

                    // display the row have infomation for used code
                    usedVoucherNoLabel.IsVisible = false;
                    // The footer is reset to the unused layout first: usage lines hidden, expiry
                    // and guide lines shown.
                    usedDateLabel.IsVisible = false;
                    usedLocationLabel.IsVisible = false;
                    voucherExpire.IsVisible = true;
                    voucherGuide.IsVisible = true;

                    if (MemberVoucherItem.IsUsed)
                    {
                        // A used voucher whose Status is exactly "COLLECTED" shows the collected
                        // stamps instead of the used ones, subject to IsHHideStampCollected, and
                        // no usage lines.
                        if (MemberVoucherItem.Status.Equals("COLLECTED"))
                        {
                            usedImageBack.IsVisible = false;
                            usedImageFront.IsVisible = false;

                            if (viewModel.IsHHideStampCollected())
                            {
                                collectedImgFront.IsVisible = false;
                                collectedImgBack.IsVisible = false;
                            }
                            else
                            {
                                collectedImgFront.IsVisible = true;
                                collectedImgBack.IsVisible = true;
                            }
                        
                        } else
                        {
                            // Other used vouchers show the used stamps unless IsHideStampUsed is
                            // set, plus the number, date and location lines captioned from themed
                            // labels.
                            if (viewModel.IsHideStampUsed())
                            {
                                usedImageFront.IsVisible = false;
                                usedImageBack.IsVisible = false;
                            }
                            else
                            {
                                usedImageFront.IsVisible = true;
                                usedImageBack.IsVisible = true;
                            }


                            usedVoucherNoLabel.IsVisible = true;
                            usedDateLabel.IsVisible = true;
                            usedLocationLabel.IsVisible = true;

                            CustomLabel lb_VoucherNo = new CustomLabel("VoucherNoText", PageId);
                            CustomLabel lb_Date = new CustomLabel("DateText", PageId);
                            CustomLabel lb_Location = new CustomLabel("LocationText", PageId);
                            usedVoucherNoLabel.Text = $"{lb_VoucherNo.Text}: {MemberVoucherItem.VoucherNumber}";
                            // UtilizeDate has to have a value here. The time uses a 12-hour clock
                            // with the AM/PM marker appended, e.g. 14:05 shows as "02:05PM"; an
                            // empty location name shows "N/A".
                            usedDateLabel.Text = $"{lb_Date.Text}: {MemberVoucherItem.UtilizeDate.Value.ToString("dd-MM-yyyy hh:mmtt")}";
                            usedLocationLabel.Text = $"{lb_Location.Text}: {(String.IsNullOrEmpty(MemberVoucherItem.UtilizeLocationName) ? "N/A" : MemberVoucherItem.UtilizeLocationName)}";

                            collectedImgFront.IsVisible = false;
                            collectedImgBack.IsVisible = false;
                        }

                        // Used vouchers drop the expiry and tap-guide lines from the front footer.
                        voucherExpire.IsVisible = false;
                        voucherGuide.IsVisible = false;
                    }
					else
					{
						usedImageBack.IsVisible = false;
						usedImageFront.IsVisible = false;

                        collectedImgFront.IsVisible = false;
                        collectedImgBack.IsVisible = false;
                    }

                    // Redeem vouchers replace the voucher-number caption with a cost line of
                    // "Cost: ", then CostValue, a space and CostCurrency; other vouchers get the
                    // themed caption, a line break and the number.
                    if (MemberVoucherItem.isRedeemStatus())
                    {
                        tabToUseLable.IsVisible = false;
                        lb_cost.IsVisible = true;
                        lb_cost.Text = $"Cost: {MemberVoucherItem.CostValue} {MemberVoucherItem.CostCurrency}";
					} else
					{
                        lb_cost.IsVisible = false;
                        CustomLabel lb = new CustomLabel("VoucherNoText", PageId);
                        tabToUseLable.Text = $"{lb.Text}:\n{MemberVoucherItem.VoucherNumber}";
					}


                    scanToUseLable.IsVisible = !confirmFrame.IsVisible;

                    // Expired stamps follow isExpiredStatus on both faces unless the view model
                    // hides them.
                    if (viewModel.IsHideStampExpired())
                    {
                        this.expiredImageFront.IsVisible = false;
                        this.expiredImageBack.IsVisible = false;
                    }
                    else
                    {
                        this.expiredImageFront.IsVisible = MemberVoucherItem.isExpiredStatus();
                        this.expiredImageBack.IsVisible = MemberVoucherItem.isExpiredStatus();
                    }

                    // The printed voucher number under the barcode shows for used or ShowQR
                    // vouchers, and the tap guide follows the frame's visibility.
                    voucherNumber.IsVisible = (MemberVoucherItem.IsUsed || utilizationTypeIsShowQR);
                    tapGuide.IsVisible = confirmFrame.IsVisible;

                    // Check if is scanable
                    if (isScanMerchantQRCode())
                    {
                        // Merchant-scan vouchers replace whatever guide text was set above,
                        // including the not-enough-points text.
                        this.confirmGuide.Text = voucherTapToUseVoucher;

                    }


                    // The barcode format follows the app config: QR at 150 by 150, or CODE_128 at
                    // 650 by 350; any other configured value leaves the previous settings in
                    // place.
                    if (App.Instance.appConfig.VoucherCodeImageDisplay == BarCodeFormat.QR_CODE)
                    {
                        qrcodeImage.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;
						qrcodeImage.BarcodeOptions.Width = 150;
						qrcodeImage.BarcodeOptions.Height = 150;
                        qrcodeImage.Margin = new Thickness(1.0);
                    }
                    else if (App.Instance.appConfig.VoucherCodeImageDisplay == BarCodeFormat.BAR_CODE)
                    {
                        qrcodeImage.BarcodeFormat = ZXing.BarcodeFormat.CODE_128;
						qrcodeImage.BarcodeOptions.Width = 650;
						qrcodeImage.BarcodeOptions.Height = 350;
                        qrcodeImage.Margin = new Thickness(1.0);
                    }

                    // Both right-hand panels are hidden, then exactly one is shown:
                    // collectViewInfo for collected vouchers and mainViewInfo otherwise.
                    // ForceLayout is called on it so it is laid out again once it is visible.
                    this.mainViewInfo.IsVisible = false;
                    this.collectViewInfo.IsVisible = false;
                    // Set main or collect info
                    if (MemberVoucherItem.isCollectedStatus())
                    {
                        this.collectViewInfo.IsVisible = true;
                        
                        this.collectViewInfo.ForceLayout();

                        CustomLabel lb = new CustomLabel("VoucherNoText", PageId);
						lbCollect_VoucherNumber.Text = $"{lb.Text}:\n{MemberVoucherItem.VoucherNumber}";

					} else
                    {
                        this.mainViewInfo.IsVisible = true;
						this.mainViewInfo.ForceLayout();
					}

                    // Tap-flipping is turned off for used and expired vouchers and in FULL mode,
                    // and turned on for every other case.
                    if (MemberVoucherItem.isUsedStatus() || MemberVoucherItem.isExpiredStatus() || voucherDisplayMode == VoucherDisplayMode.FULL)
                    {
                        this.Flipper.FlipOnTap = false;
                    } else
                    {
                        this.Flipper.FlipOnTap = true;
                    }
                }
                catch (Exception e)
                {
                    e.StackTrace.ToString();
                }
            }
        }




    }


}
