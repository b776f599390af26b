/*
 * Builds a membership card that flips between two faces. The front shows a background image with
 * configurable name, expiry, tier and customer-number texts. The back shows a barcode or QR code
 * and the member number. The constructor stores the width and the height derived from it, then
 * BuildUI creates both faces through CreateFrontView and CreateBackView and wraps them in a
 * ViewFlipper. That ViewFlipper is added to the layout only on the first SizeChanged event. Text
 * positions come from MembershipCardTextSetting values through TextPosition and
 * AddViewWithDynamicPos, while caption paddings and alignments are read from labels built by
 * control id. Callers then fill the card through UserName, QRCodeValue and the ApplyTextColor
 * methods, and the back-side tap action can replace the code with one fetched from WalletService.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;
using Wallet.Helpers;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Wallet.Models;
using Wallet.Utils;
using Wallet.Models.Network;
namespace Wallet.Views.Custom
{
    /// <summary>
    /// The card is itself an absolute layout whose only direct child, FlipView, is added lazily by
    /// the constructor's SizeChanged handler.
    /// </summary>
    public class MembershipCardView : CustomAbsoluteLayout
    {
        /// <summary>
        /// Front-face background, stretched with Aspect.Fill over the whole front container;
        /// nothing in this class sets its source.
        /// </summary>
        public CachedImage BackgroundImage { get; private set; }

        /// <summary>
        /// Back-face image, mirrored with RotationY = 180 and visible only when the constructor
        /// received _isShowBackImage = true.
        /// </summary>
        public CachedImage BackgroundBackImage { get; private set; }

        public CustomImage LogoFrontCard { get; private set; }

        /// <summary>
        /// Caption-and-value stacks for expiry and tier; each is created only when the matching
        /// App.Instance display flag is set, so either can be null, and when placed they start
        /// hidden.
        /// </summary>
        public CustomStackLayout memberExpiryLayout;
        public CustomStackLayout memberTierLayout;

        /// <summary>
        /// Assigned unconditionally in CreateFrontView, so it exists once the constructor has
        /// returned.
        /// </summary>
        public CustomLabel NameLabel;

        /// <summary>
        /// The corner labels are always built; MemberExpiryLabel and MemberTierLabel stay null
        /// unless their App.Instance display flags are set, which is why the Apply methods check
        /// them.
        /// </summary>
        public CustomLabel LeftFrontLabel;
        public CustomLabel RightFrontLabel;
        public CustomLabel MemberExpiryLabel;
        public CustomLabel MemberTierLabel;

        /// <summary>
        /// lbMembershipCaption and lbExpiryCaption exist only when their stacks were created and
        /// configured visible, while lbMembership and FrontCustomerNumberLabel are always built by
        /// CreateFrontView.
        /// </summary>
        public CustomLabel lbMembershipCaption;
        public CustomLabel lbExpiryCaption;
        public CustomLabel FrontCustomerNumberLabel;
        public CustomLabel lbMembership;

        /// <summary>
        /// Built by BuildUI from the front and back faces; added to Children only once, on the
        /// first SizeChanged.
        /// </summary>
        public ViewFlipper FlipView { get; set; }

        /// <summary>
        /// Proxies NameLabel.Text, returning null only before NameLabel is built. The setter
        /// upper-cases when MemberNameTextSetting.IsCapital is true, so with that flag the value
        /// must not be null; a missing setting keeps the text as given.
        /// </summary>
        public string UserName
        {
            get
            {
                if(NameLabel != null)
                    return NameLabel.Text;
                return null;
            }
            set
            {
                if(NameLabel != null)
                {
                    if(App.Instance.MemberNameTextSetting?.IsCapital == true)

                    {
                        NameLabel.Text = value.ToUpper();
                    }
                    else
                    {
                        NameLabel.Text = value;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Bottom text on the back face; its Text is also what QRCodeValue returns.
        /// </summary>
        CustomLabel memberNoLabel;
        /// <summary>
        /// Code view on the back face; CreateBackView places it for some format and platform
        /// combinations, otherwise the SizeChanged handler does.
        /// </summary>
        ZXingBarcodeImageView qrCodeImage;

        /// <summary>
        /// Height as a fraction of width, e.g. 0.63 makes a 340-wide card 214.2 high; it also sizes
        /// the barcode that is added late.
        /// </summary>
        double heightRatio;

        /// <summary>
        /// The getter reports the label text, not the barcode, so after an OTC fetch the two can
        /// differ. The setter always updates the label but writes only non-empty values to the
        /// barcode; null or "" leaves the previous barcode, which starts as "Wallet".
        /// </summary>
        public string QRCodeValue
        {
            get
            {
                if (memberNoLabel != null)
                    return memberNoLabel.Text;
                return null;
            }
            set
            {
                if (memberNoLabel != null)
                {
                    memberNoLabel.Text = value;

                    if (!string.IsNullOrEmpty(value))
                    {
                        qrCodeImage.BarcodeValue = value;
                    }
                }
            } 
        }

        /// <summary>
        /// Chooses which identifier the back code should encode from
        /// appConfig.MembershipBackCardMemberIdentifyType. For OTC_IDENTIFIER it returns the fixed
        /// "000000", and the barcode is later replaced by what onTapBackViewAction fetches. Any
        /// other enum value yields "", which the QRCodeValue setter does not write to the barcode.
        /// </summary>
        public string getQRCodeData(string customerNO, string memberNO)
        {
            switch (App.Instance.appConfig.MembershipBackCardMemberIdentifyType)
            {
                case MemberIdentifyType.CUSTOMER_NUMBER:
                    return customerNO;
                case MemberIdentifyType.MEMBER_NUMBER:
                    return memberNO;
                case MemberIdentifyType.OTC_IDENTIFIER:
                    return "000000";
            }
            return "";
        }
        /// <summary>
        /// Front-face absolute layout; AddViewWithDynamicPos adds into it, so it must exist before
        /// the name, expiry, tier and customer-number views are placed.
        /// </summary>
        CustomAbsoluteLayout containter;
        /// <summary>
        /// Caption-over-number stack for the customer number; it starts hidden and nothing in this
        /// class makes it visible.
        /// </summary>
        public CustomStackLayout layoutCustomerNumber;
        /// <summary>
        /// Spinner on the back face, run while an OTC code is fetched; CreateBackView adds it to
        /// the layout only in the QR and iOS bar-code branches.
        /// </summary>
        ActivityIndicator indicator;

        /// <summary>
        /// Card width from the caller and the height derived from it; CreateFrontView and
        /// CreateBackView read height, so both are set before BuildUI runs.
        /// </summary>
        double width;
        double height;
        /// <summary>
        /// width defaults to 0, which gives a height of 0 and a late-added code side of 0. Order
        /// matters: width, height and isShowBackImage are set before BuildUI because the face
        /// builders read them.
        /// </summary>
        public MembershipCardView(double heightRatio, string id = null, string pageId = null, bool _isShowBackImage = false, double width = 0)
            : base(id, pageId)
        {
            this.width = width;
            this.height = width * heightRatio;

            this.heightRatio = heightRatio;
            this.ControlId = id;
            this.PageId = pageId;

            HorizontalOptions = LayoutOptions.Fill;
            VerticalOptions = LayoutOptions.Start;

            IsClippedToBounds = true;
            isShowBackImage = _isShowBackImage;

            BuildUI(heightRatio);
            // isFlipViewAdded limits this to the first size change, where FlipView is added at
            // full proportional width and a fixed height. If CreateBackView left qrCodeImage
            // without a parent, it is added here as a square of 65% of the card height at
            // proportional y 0.3: for width 340 and ratio 0.63, 0.63 × 340 × 0.65 ≈ 139.2.
            SizeChanged += ((sender, e) =>
            {
                if (!isFlipViewAdded)
                {
                    isFlipViewAdded = true;
                    Children.Add(FlipView, new Rectangle(0, 0, 1, height), AbsoluteLayoutFlags.WidthProportional);

                    if (qrCodeImage != null && qrCodeImage.Parent == null)
                    {
                        var side = heightRatio * this.width * 0.65;
                        backSideContainter.Children.Add(qrCodeImage, new Rectangle(0.5, 0.3, side, side), AbsoluteLayoutFlags.PositionProportional);
                    }
                }
            });
        }

        /// <summary>
        /// Set on the first SizeChanged so later resizes do not add FlipView again.
        /// </summary>
        bool isFlipViewAdded = false;
        /// <summary>
        /// Back-face layout, kept in a field so the SizeChanged handler can add the code view after
        /// construction.
        /// </summary>
        CustomAbsoluteLayout backSideContainter;
        /// <summary>
        /// Builds both faces and hands them, with the two tap actions, to ViewFlipper; the result
        /// is stored in FlipView but not added to Children until SizeChanged.
        /// </summary>
        void BuildUI(double heightRatio)
        {
            FlipView = new ViewFlipper(CreateFrontView(), CreateBackView(),
                                       onTapFrontViewAction, onTapBackViewAction)
            {
                BackgroundColor = Color.Transparent
            };
        }

        /// <summary>
        /// Passed to ViewFlipper as the front tap action; it only sends a tracking event.
        /// </summary>
        void onTapFrontViewAction()
        {
            Utils.TrackingManager.GetInstance().Access_My_MembershipCard("tap back");
        }

        /// <summary>
        /// Passed to ViewFlipper as the back tap action; besides tracking, it refreshes the code
        /// only when the back card is configured for OTC_IDENTIFIER.
        /// </summary>
        void onTapBackViewAction()
        {
            Utils.TrackingManager.GetInstance().Access_My_MembershipCard("tap front");
            // The indicator starts and the member number is hidden before the request. A null
            // response or a failed request leaves the barcode unchanged, and nothing here shows
            // the label again.
            if (App.Instance.appConfig.MembershipBackCardMemberIdentifyType == MemberIdentifyType.OTC_IDENTIFIER)
            {
                indicator.IsRunning = true;
                memberNoLabel.IsVisible = false;
                // The async lambda is started on the main thread, so the spinner and barcode
                // changes are made from the UI thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        var responseItem = await WalletService.GetMemberOTCIdentifier();
                        if (responseItem != null)
                        {
                            qrCodeImage.BarcodeValue = responseItem.Code;
                        }
                    }
                    catch (Exception)
                    {
                        // WalletService has already reported the failure and shown its error.
                    }
                    // Reached both on success and after a caught exception, so the spinner stops
                    // in either case.
                    indicator.IsRunning = false;
                });
            }
        }

        /// <summary>
        /// An empty or null hexColor changes nothing; otherwise Color.FromHex colours the left,
        /// right and name labels, and only the name label also gets fontSize.
        /// </summary>
        public void ApplyTextColorCustomerName(string hexColor,double fontSize)
        {
            if (string.IsNullOrEmpty(hexColor))
            {
                return;
            }
            var color = Color.FromHex(hexColor);

            if (LeftFrontLabel != null)
            {
                LeftFrontLabel.TextColor = color;
            }

            if (RightFrontLabel != null)
            {
                RightFrontLabel.TextColor = color;
            }

            if (NameLabel != null)
            {
                NameLabel.TextColor = color;
                NameLabel.FontSize = fontSize;
            }

        }

        /// <summary>
        /// Reads the Text of a fresh CustomLabel built with controlID and this PageId and parses it
        /// as an int. "12" gives 12, while empty text gives 0, and so does text that int.Parse
        /// rejects, such as "8px" or a value beyond int range. Callers use the result as a
        /// caption's bottom padding.
        /// </summary>
        int getPaddingBottom(string controlID)
        {
            CustomLabel lbPaddingBottom = new CustomLabel(controlID, this.PageId);
            try
            {
                if (!string.IsNullOrEmpty(lbPaddingBottom.Text))
                {
                    return int.Parse(lbPaddingBottom.Text);
                }
            }
            catch (Exception ex)
            {
                return 0;
            }
            return 0;

        }

        /// <summary>
        /// Maps the text of a CustomLabel built from controlID to an alignment: "0" Start, "1"
        /// Center, "2" End. Empty text keeps Center, and an unlisted integer such as "5" also keeps
        /// Center, but unparsable text like "left" becomes 0 and so Start.
        /// </summary>
        TextAlignment getHorAligement(string controlID)
        {
            TextAlignment resultHorAligement = TextAlignment.Center;
            CustomLabel lbHorAligement = new CustomLabel(controlID, this.PageId);

            if (!string.IsNullOrEmpty(lbHorAligement.Text))
            {
                int intHorAligment = 0;
                try
                {
                    intHorAligment = int.Parse(lbHorAligement.Text);
                }
                catch (Exception ex)
                {
                    intHorAligment = 0;
                }

                switch (intHorAligment)
                {
                    case 0:
                        resultHorAligement = TextAlignment.Start;
                        break;
                    case 1:
                        resultHorAligement = TextAlignment.Center;
                        break;
                    case 2:
                        resultHorAligement = TextAlignment.End;
                        break;

                }
            }
            return resultHorAligement;
        }

        /// <summary>
        /// True for any non-empty string; the Apply methods use it to hide captions whose text is
        /// empty.
        /// </summary>
        bool isVisible_Label(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Styles the tier value and its caption and sets the tier text. An empty tierClr returns
        /// before anything changes, including the text, and without MemberTierLabel nothing
        /// happens. App.Instance.MemberTierTextSetting is read without a null check, so it must be
        /// set whenever a tier label exists.
        /// </summary>
        public void ApplyTextColorMemberTier(string tierClr, double tierFontSize, string tierCaptClr, double tierCaptFontSize, string type)
        {
            if (string.IsNullOrEmpty(tierClr))
            {
                return;
            }
            var color = Color.FromHex(tierClr);

            if (MemberTierLabel != null)
            {

                // Shows the value label only; memberTierLayout, which addTierLayout hides, is not
                // touched here.
                MemberTierLabel.IsVisible = true;

                MemberTierLabel.TextColor = color;
                MemberTierLabel.FontSize = tierFontSize;

                // An empty caption colour leaves the caption and the value label's alignment as
                // they were. lbMembershipCaption is null when addTierLayout did not build it.
                if (!string.IsNullOrEmpty(tierCaptClr) && lbMembershipCaption != null)
                {
                    var ColorCaption = Color.FromHex(tierCaptClr);
                    // Padding and alignment come from configured labels; only a Center caption
                    // alignment is copied to the value label, so Start or End leave
                    // MemberTierLabel aligned as before.
                    var paddingBottom = getPaddingBottom("MembershipTypeCaptionPaddingBottom");
                    var horAligement = getHorAligement("MembershipTypeCaptionHorAligement");

                    lbMembershipCaption.HorizontalTextAlignment = horAligement;
                    lbMembershipCaption.TextColor = ColorCaption;
                    lbMembershipCaption.FontSize = tierCaptFontSize;
                    lbMembershipCaption.Padding = new Thickness(0, 0, 0, paddingBottom);
                    this.lbMembershipCaption.IsVisible = isVisible_Label(lbMembershipCaption.Text);
                    if (horAligement == TextAlignment.Center)
                    {
                        MemberTierLabel.HorizontalTextAlignment = horAligement;
                    }
                }
                // With IsCapital set, type must not be null.
                if (App.Instance.MemberTierTextSetting.IsCapital)
                {
                    MemberTierLabel.Text = type.ToUpper();
                }
                else
                {
                    MemberTierLabel.Text = type;
                }
            }

        }

        /// <summary>
        /// Follows the tier method without setting text: an empty expClr changes nothing, and an
        /// empty caption colour styles only the value label. Unlike the tier method, a Center
        /// alignment is copied to MemberExpiryLabel even when lbExpiryCaption is null.
        /// </summary>
        public void ApplyTextColorMemberExpiry(string expClr, double expFontSize, string expCaptClr, double expCaptFontSize)
        {
            if (string.IsNullOrEmpty(expClr))
            {
                return;
            }
            var color = Color.FromHex(expClr);

            if (MemberExpiryLabel != null)
            {

                MemberExpiryLabel.TextColor = color;
                MemberExpiryLabel.FontSize = expFontSize;

                //Do not apply more change.
                if (string.IsNullOrEmpty(expCaptClr))
                {
                    return;
                }

                var ColorCaption = Color.FromHex(expCaptClr);
                var paddingBottom = getPaddingBottom("ExpiryCaptionPaddingBottom");
                var horAligement = getHorAligement("ExpiryCaptionHorAligement");


                if (lbExpiryCaption != null)
                {
                    lbExpiryCaption.HorizontalTextAlignment = horAligement;
                    lbExpiryCaption.TextColor = ColorCaption;
                    lbExpiryCaption.FontSize = expCaptFontSize;
                    lbExpiryCaption.Padding = new Thickness(0, 0, 0, paddingBottom);
                    this.lbExpiryCaption.IsVisible = isVisible_Label(this.lbExpiryCaption.Text);
                }

                if (horAligement == TextAlignment.Center)
                {
                    MemberExpiryLabel.HorizontalTextAlignment = horAligement;
                }
            }

        }

        /// <summary>
        /// lbMembership is always created by CreateFrontView, so this caption needs no null check
        /// once construction is done. An empty cusNoClr changes nothing, and an empty caption
        /// colour styles only the number.
        /// </summary>
        public void ApplyTextColorCustomerNumber(string cusNoClr, double cusNoFontSize, string cusNoCaptClr, double cusNoCaptFontSize)
        {
            if (string.IsNullOrEmpty(cusNoClr))
            {
                return;
            }
            var color = Color.FromHex(cusNoClr);

            if (FrontCustomerNumberLabel != null)
            {

                FrontCustomerNumberLabel.TextColor = color;
                FrontCustomerNumberLabel.FontSize = cusNoFontSize;

                if (string.IsNullOrEmpty(cusNoCaptClr))
                {
                    return;
                }

                var ColorCaption = Color.FromHex(cusNoCaptClr);
                var paddingBottom = getPaddingBottom("MembershipCaptionPaddingBottom");
                var horAligement = getHorAligement("MembershipCaptionHorAligement");

                lbMembership.HorizontalTextAlignment = horAligement; ;
                lbMembership.TextColor = ColorCaption;
                lbMembership.FontSize = cusNoCaptFontSize;
                lbMembership.Padding = new Thickness(0, 0, 0, paddingBottom);
                this.lbMembership.IsVisible = isVisible_Label(lbMembership.Text);
                if (horAligement == TextAlignment.Center)
                {
                    FrontCustomerNumberLabel.HorizontalTextAlignment = horAligement;
                }
            }

        }

        /// <summary>
        /// Applies one colour to the left, right, name, expiry-value and customer-number labels;
        /// the tier label and all captions keep their colours, and font sizes are unchanged.
        /// </summary>
        public void ApplyTextColorInFrontCard(string hexColor)
        {
            if (string.IsNullOrEmpty(hexColor))
            {
                return;
            }
            var color = Color.FromHex(hexColor);

            if (LeftFrontLabel != null)
            {
                LeftFrontLabel.TextColor = color;
            }

            if (RightFrontLabel != null)
            {
                RightFrontLabel.TextColor = color;
            }

            if (NameLabel != null)
            {
                NameLabel.TextColor = color;
            }

            if (MemberExpiryLabel != null)
            {
                MemberExpiryLabel.TextColor = color;
            }

            if (FrontCustomerNumberLabel != null)
            {
                FrontCustomerNumberLabel.TextColor = color;
            }
        }


        /// <summary>
        /// Runs only when IsMemberExpiryDisplayedOnCard. A plain MemberExpiryLabel and the stack
        /// are created first, and the stack's IsVisible, as it stands right after construction from
        /// its control id, decides the rest.
        /// </summary>
        void addExpiryLayout()
        {

            //member expiry
            if (App.Instance.IsMemberExpiryDisplayedOnCard)
            {
                MemberExpiryLabel = new CustomLabel("CardMemberExpiryLabel", PageId)
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = ""
                };
                memberExpiryLayout = new CustomStackLayout("CardMemberExpiryLayout", PageId)
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Vertical,
                };

                // When true, the label is replaced by a styled one, a caption is added and the
                // stack is placed, but the stack starts hidden and nothing in this class shows it
                // again. When false, the plain label is never added to any layout and
                // lbExpiryCaption stays null.
                if (memberExpiryLayout.IsVisible)
                {
                    memberExpiryLayout.IsVisible = false;
                    MemberExpiryLabel = new CustomLabel("CardMemberExpiryLabel", PageId)
                    {
                        FontSize = 13,
                        FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                        TextColor = Color.FromRgb(70, 70, 70),
                        MaxLines = 1
                    };
                    lbExpiryCaption = new CustomLabel("ExpiryCaption", PageId)
                    {
                        VerticalTextAlignment = TextAlignment.End,
                        CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                        TextColor = Color.FromRgb(141, 144, 145),
                        FontSize = 10,
                        FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                        MaxLines = 1
                    };
                    // The caption is added first, so in the vertical stack it sits above the
                    // value; addTierLayout keeps the same order.
                    memberExpiryLayout.Children.Add(lbExpiryCaption);
                    memberExpiryLayout.Children.Add(MemberExpiryLabel);

                    // Depends on containter already existing, which holds because CreateFrontView
                    // builds it before calling this method.
                    AddViewWithDynamicPos(memberExpiryLayout, App.Instance.MemberExpiryTextSetting);
                }
            }      
        }

        /// <summary>
        /// Turns a fraction into a horizontal distance over App.Instance.ViewWidth minus 36; for
        /// ViewWidth 375 and xPos 0.1 that is 339 × 0.1 = 33.9.
        /// </summary>
        double getX(double xPos)
        {
            return (App.Instance.ViewWidth-36) * xPos;
        }
        /// <summary>
        /// Places view on the front container at a proportional position with auto size. Left and
        /// Right pin the view to that edge (x 0 or 1) and turn TextPosition's x fraction into a
        /// left or right margin through getX, while Center uses the fraction as the proportional x.
        /// </summary>
        void AddViewWithDynamicPos(Xamarin.Forms.View view, MembershipCardTextSetting setting)
        {
            var pos = TextPosition(setting);
            double marginLeft = 0;
            double marginRight = 0;
            double _xPos = 0;
            double yPos = 0;
            switch (setting?.pos_XAlign)
            {
                case Wallet.Models.HorizontalAlignment.Left:
                    marginLeft = getX(pos.Item1);
                    marginRight = 0;
                    _xPos = 0;
                    yPos = pos.Item2;
                    break;
                case Wallet.Models.HorizontalAlignment.Center:
                    marginLeft = 0;
                    marginRight = 0;
                    _xPos = pos.Item1;
                    yPos = pos.Item2;
                    break;
                case Wallet.Models.HorizontalAlignment.Right:
                    marginLeft = 0;
                    marginRight = getX(pos.Item1);
                    _xPos = 1;
                    yPos = pos.Item2;
                    break;
                // A null setting or an unlisted alignment leaves every value at 0, so the view
                // lands at the top-left with no margin even though TextPosition returned (0.5,
                // 0.5).
                default:
                    break;
            }

            view.Margin = new Thickness(marginLeft, 0, marginRight, 0);

            // With PositionProportional, x 0 puts the view's left edge at the container's left and
            // x 1 its right edge at the right; y works the same way vertically.
            containter.Children.Add(view, new Rectangle(_xPos, yPos,
                                                AbsoluteLayout.AutoSize,
                                                AbsoluteLayout.AutoSize),
                                                AbsoluteLayoutFlags.PositionProportional);
        }

        /// <summary>
        /// Mirrors addExpiryLayout under IsMemberTierDisplayedOnCard: the stack's IsVisible after
        /// construction decides whether the styled label and lbMembershipCaption are built and
        /// placed; otherwise lbMembershipCaption stays null and the plain MemberTierLabel is added
        /// to no layout.
        /// </summary>
        void addTierLayout()
        {

            //member Tier
            if (App.Instance.IsMemberTierDisplayedOnCard)
            {
                MemberTierLabel = new CustomLabel("CardMemberExpiryLabel", PageId)
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = ""
                };
                memberTierLayout = new CustomStackLayout("CardMemberTierLayout", PageId)
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Vertical,
                };

                if (memberTierLayout.IsVisible)
                {
                    memberTierLayout.IsVisible = false;
                    MemberTierLabel = new CustomLabel("CardMemberTierLayout", PageId)
                    {
                        FontSize = 13,
                        FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                        TextColor = Color.FromRgb(70, 70, 70),
                        MaxLines = 1
                    };
                    lbMembershipCaption = new CustomLabel("MembershipTypeCaption", PageId)
                    {
                        VerticalTextAlignment = TextAlignment.End,
                        CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                        TextColor = Color.FromRgb(141, 144, 145),
                        FontSize = 10,
                        FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                        MaxLines = 1
                    };
                    memberTierLayout.Children.Add(lbMembershipCaption);
                    memberTierLayout.Children.Add(MemberTierLabel);

                    AddViewWithDynamicPos(memberTierLayout, App.Instance.MemberTierTextSetting);
                }
            }
        }

        /// <summary>
        /// Builds the front face: background image, corner labels and the configurable texts,
        /// wrapped in a platform-specific card of the precomputed height. Later children draw over
        /// earlier ones, so the background is added first.
        /// </summary>
        View CreateFrontView()
        {

            bool isShowImage = false;
            // For two specific package names the container gets no horizontal margin; every other
            // package gets 20 on each side.
            string package = Hardware.GetPackageName();
            if (package.Equals("com.velridex.zendevan.uat") || package.Equals("com.velridex.zendevan"))
            {
                isShowImage = true;
            }

            containter = new CustomAbsoluteLayout(null,null)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(isShowImage ? 0 : 20, 0)
            };

            LeftFrontLabel = new CustomLabel("Membership_CardLeftLabel", this.PageId)
            {
                Margin = new Thickness(15, 15, 0, 0),
            };

            BackgroundImage = new CachedImage()
            {
                Aspect = Aspect.Fill,
                Margin = new Thickness(0, 0)
            };
        
            containter.Children.Add(BackgroundImage, new Rectangle(0.5, 0.5, 1, 1),
                                    AbsoluteLayoutFlags.All);

            // Left label: half the container's width (proportional), a fixed height of 65, at the
            // top-left.
            containter.Children.Add(LeftFrontLabel, new Rectangle(0, 0, 0.5, 65),
                                    AbsoluteLayoutFlags.WidthProportional);

            //RIGHT
            RightFrontLabel = new CustomLabel("Membership_CardRightLabel", this.PageId)
            {
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End,
                Margin = new Thickness(0, 15, 10, 0)
            };

            // Right label: XProportional 1 keeps a fixed 90 × 50 box against the right edge.
            containter.Children.Add(RightFrontLabel, new Rectangle(1, 0, 90, 50),
                                    AbsoluteLayoutFlags.XProportional);


            //NAME
            NameLabel = new CustomLabel("Membership_Name", this.PageId)
            {
                Text = "",
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(2.2)
            };
            // A missing MemberNameTextSetting hides the name, and AddViewWithDynamicPos then
            // places it at the top-left.
            NameLabel.IsVisible = (App.Instance.MemberNameTextSetting?.Enable ?? false);

            AddViewWithDynamicPos(NameLabel, App.Instance.MemberNameTextSetting);

            //Expiry
            addExpiryLayout();
            addTierLayout();

            FrontCustomerNumberLabel = new CustomLabel("Membership_FrontCustomerNo", this.PageId)
            {
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 13,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                TextColor = Color.FromRgb(70, 70, 70),
                MaxLines = 1
            };

            // Same rule for the customer number, which also sits inside layoutCustomerNumber and
            // so stays hidden while that stack is hidden.
            FrontCustomerNumberLabel.IsVisible = (App.Instance.CustomerNoTextSetting?.Enable ?? false);

            layoutCustomerNumber = new CustomStackLayout(null, null)
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                IsVisible = false
            };

            AddViewWithDynamicPos(layoutCustomerNumber, App.Instance.CustomerNoTextSetting);

            lbMembership = new CustomLabel("MembershipCaption", this.PageId)
            {
                VerticalTextAlignment = TextAlignment.End,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                TextColor = Color.FromRgb(141, 144, 145),
                FontSize = 10,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi")
            };

            layoutCustomerNumber.Children.Add(lbMembership);
            layoutCustomerNumber.Children.Add(FrontCustomerNumberLabel);



            // iOS gets a CustomCardView, other platforms a CustomFrame with no padding, shadow or
            // border colour; both request the height set in the constructor.
            if (Device.RuntimePlatform == "iOS")
            {
                return new CustomCardView
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = height,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Content = containter
                };
            }

            return new CustomFrame(null, null)
            {
                BackgroundColor = Color.Transparent,
                HasShadow = false,
                Padding = 0,
                HeightRequest = height,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BorderColor = Color.Transparent,
                Content = containter
            };
        }

        /// <summary>
        /// Assigned by the constructor before BuildUI, which is how CreateBackView sees the
        /// caller's value.
        /// </summary>
        bool isShowBackImage = false;
        /// <summary>
        /// Returns (x, y) fractions from a text setting, and a null setting gives (0.5, 0.5). For
        /// Left and Right, x is pos_X divided by 100 and means an offset from that edge, as
        /// AddViewWithDynamicPos uses it, while Center keeps 0.5. For Top, y is pos_Y / 100, and
        /// for Bottom it is 1 minus that, so pos_Y then measures from the bottom edge.
        /// </summary>
        Tuple<double, double> TextPosition(MembershipCardTextSetting nameLayoutSetting)
        {
            //return Tuple(xPos,yPos)
            double xPos = 0.5;
            double yPos = 0.5;

            if (nameLayoutSetting == null)
            {
                return Tuple.Create(xPos, yPos);
            }

            switch (nameLayoutSetting.pos_XAlign)
            {
                case Wallet.Models.HorizontalAlignment.Left:
                    xPos = nameLayoutSetting.pos_X / 100;
                    break;
                case Wallet.Models.HorizontalAlignment.Center:
                    break;
                case Wallet.Models.HorizontalAlignment.Right:
                    xPos = nameLayoutSetting.pos_X / 100;
                    break;
            }

            switch (nameLayoutSetting.pos_YAlign)
            {
                case VerticalAlignment.Top:
                    yPos = nameLayoutSetting.pos_Y / 100;
                    break;
                case VerticalAlignment.Center:
                    break;
                case VerticalAlignment.Bottom:
                    yPos = (1 - nameLayoutSetting.pos_Y / 100);
                    break;
                default:
                    break;
            }
            return Tuple.Create(xPos, yPos);
        }

        /// <summary>
        /// Builds the back face: an optional mirrored image, a right label, the member number at
        /// the bottom, and the code view, whose placement depends on MemberCardCodeImageDisplay and
        /// the platform.
        /// </summary>
        View CreateBackView()
        {
            backSideContainter = new CustomAbsoluteLayout("Membership_CardBack", this.PageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(3, 3)
            };

            BackgroundBackImage = new CachedImage() { Aspect = Aspect.AspectFill };
            BackgroundBackImage.RotationY = 180;
            BackgroundBackImage.IsVisible = isShowBackImage;

            backSideContainter.Children.Add(BackgroundBackImage, new Rectangle(0, 0, 1, 1),
                                            AbsoluteLayoutFlags.All);

            //RIGHT
            var rightLabel = new CustomLabel("Membership_CardBackRightLabel", this.PageId)
            {
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End,
                Margin = new Thickness(0, 15, 10, 0)
            };

            backSideContainter.Children.Add(rightLabel, new Rectangle(1, 0, 120, 50),
                                    AbsoluteLayoutFlags.XProportional);


            indicator = new ActivityIndicator()
            {
                Color = Xamarin.Forms.Color.Blue,
                IsRunning = false
            };

            qrCodeImage = new ZXingBarcodeImageView()
            {
                BarcodeFormat =
                BarcodeFormat.CODE_128,
                BarcodeOptions = new QrCodeEncodingOptions
                {
                    Height = 350,
                    Width = 650,
                    Margin = 1,
                    PureBarcode = false,
                    DisableECI = false,
                },
                Aspect = Aspect.AspectFill
            };
            // Initial barcode content, kept until QRCodeValue receives a non-empty value or an OTC
            // response arrives.
            qrCodeImage.BarcodeValue = "Wallet";

            memberNoLabel = new CustomLabel("Membership_Serial", this.PageId)
            {
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                Text = "MEMBERSHIPSERIAL",
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.End,
            };

            // Full width and 40 high, pinned to the bottom edge by YProportional 1.
            backSideContainter.Children.Add(memberNoLabel, new Rectangle(0, 1, 1, 40),
                        AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);

            // For QR, the code is re-encoded at 150 × 150 and drawn in a fixed 110 × 110 box at
            // proportional (0.5, 0.4), with the spinner centred on the same spot.
            if (App.Instance.appConfig.MemberCardCodeImageDisplay == BarCodeFormat.QR_CODE)
            {
                qrCodeImage.BarcodeFormat = BarcodeFormat.QR_CODE;
                qrCodeImage.BarcodeOptions.Width = 150;
                qrCodeImage.BarcodeOptions.Height = 150;
                qrCodeImage.Margin = 1;
                backSideContainter.Children.Add(qrCodeImage, new Rectangle(0.5, 0.4, 110, 110), AbsoluteLayoutFlags.PositionProportional);
                backSideContainter.Children.Add(indicator, new Rectangle(0.5, 0.4, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);

            }
            else if(App.Instance.appConfig.MemberCardCodeImageDisplay == BarCodeFormat.BAR_CODE && Device.RuntimePlatform == "iOS")
            {
                // An iOS bar code is CODE_128 inside a clipping stack taking 70% of the width and
                // 40% of the height, centred. Any other combination leaves qrCodeImage without a
                // parent and the indicator unplaced, and the SizeChanged handler then adds the
                // code.
                qrCodeImage.BarcodeFormat = BarcodeFormat.CODE_128;
                var stackLayoutBarcode = new StackLayout()
                {
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Fill,
                    IsClippedToBounds = true,
                    Children =
                    {
                        qrCodeImage
                    }
                };

                backSideContainter.Children.Add(stackLayoutBarcode, new Rectangle(0.5, 0.5, 0.7, 0.4), AbsoluteLayoutFlags.All);
                backSideContainter.Children.Add(indicator, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
			}

            // The back card on iOS has rounded corners of 10; other platforms get the same
            // CustomFrame setup as the front.
            if (Device.RuntimePlatform == "iOS")
            {
                return new CustomCardView
                {
                    CornerRadius = 10,
                    BackgroundColor = Color.Transparent,
                    HeightRequest = height,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Content = backSideContainter
                };
            }

            return new CustomFrame(null, null)
            {
                BackgroundColor = Color.Transparent,
                HasShadow = false,
                Padding = 0,
                HeightRequest = height,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BorderColor = Color.Transparent,
                Content = backSideContainter
            };
        }
    }
}
