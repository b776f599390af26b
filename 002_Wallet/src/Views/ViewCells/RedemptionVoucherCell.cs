/*
 * Builds a voucher card cell from a MemberVoucher binding context. The image area carries a
 * category pill and an "insufficient points" badge. Below it sit an expiry line, a truncated name,
 * an optional description and a price row. Two config labels keyed by pageId are read once in the
 * constructor to choose the pill's corner. On binding, GeneralUpdate fills the shared fields
 * first. The redeem status then decides between a dated expiry with a category pill and "NO
 * EXPIRY" with no pill. Taps call VoucherFullScreenCallback, depending on network state, display
 * mode and expiry.
 */
using Wallet.Views.Custom;
using Wallet.Models;
using Xamarin.Forms;
using PhotoViewerTest;
using Wallet.Utils;
using Wallet.Models.Network.Requests;
using System.Linq;
using System;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;
using CocosSharp;
using Wallet.Helpers;

namespace Wallet.Views.ViewCells
{
    public class RedemptionVoucherCell : ViewCell
    {
        HomeViewModel viewModel;
        VoucherDisplayMode voucherDisplayMode;
        /// <summary>
        /// voucherH is the whole card's requested height; voucherImgHeight is the image area's
        /// height.
        /// </summary>
        private int voucherH = 0;
        private int voucherImgHeight = 0;
        FFImageLoading.Forms.CachedImage voucherImage;
        public Action<MemberVoucher> VoucherFullScreenCallback;
        public CustomLabel lbNoExipry, lbVoucherName, lbVoucherStatus, lbVoucherType, shortDesc, costLb, usualPriceLb;
        AbsoluteLayout layoutVoucherType;
        CustomLabel lbInsuff;
        CustomStackLayout layoutInsuff;
        public static int Margin { get { return 20; } }
        public static int VoucherOtherInfoHeight { get { return 120; } }

        public string PageId { get; set; }
        public MemberVoucher MemberVoucherItem { get; set; }

        /// <summary>
        /// Proportional pill position, each 0 or 1: 0 anchors the left or top edge, 1 anchors the
        /// right or bottom edge.
        /// </summary>
        int anchorX = 0;
        int anchorY = 0;
        public RedemptionVoucherCell(VoucherDisplayMode _voucherDisplayMode, HomeViewModel _viewModel, int _voucherHeight, int voucherImageHeight, string pageId = null)
        {


            voucherH = _voucherHeight;
            voucherImgHeight = voucherImageHeight;
            // The label is built only to read its IsVisible for this pageId; if it is visible,
            // anchorY becomes 1 and the pill sits at the image's bottom edge.
            var enableBottomPos = new CustomLabel("VoucherCategory_ShowBottomInsteadOfTop", pageId);
            anchorY = enableBottomPos.IsVisible ? 1 : 0;

            var enableRightPos = new CustomLabel("VoucherCategory_ShowRightInsteadOfLeft", pageId);
            anchorX = enableRightPos.IsVisible ? 1 : 0;


            voucherDisplayMode = _voucherDisplayMode;
            viewModel = _viewModel;

            // PageId must be set before BuildUI, which hands it to mainView and lbInsuff.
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

            var mainView = new CustomStackLayout("FVVoucherViewCell", PageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                HeightRequest = voucherH,
                Padding = new Thickness(0, 10, 0, 0),
                Spacing = 5,

                Margin = new Thickness(16,0)
            };

            layout.Children.Add(mainView, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);//parent layout


            var voucherImageLayout = new AbsoluteLayout { BackgroundColor = Color.Transparent, HeightRequest = voucherImgHeight };


            mainView.Children.Add(voucherImageLayout);


            voucherImage = new FFImageLoading.Forms.CachedImage
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,

                Aspect = Aspect.AspectFill,

            };
            // The image spans the full width, with its height fixed at voucherImgHeight absolute
            // units.
            voucherImageLayout.Children.Add(voucherImage, new Rectangle(0, 0, 1, voucherImgHeight), AbsoluteLayoutFlags.WidthProportional);







            layoutVoucherType = new AbsoluteLayout()
            {
                HeightRequest = 26,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(8, 8),

            };


            // PositionProportional makes the anchor values act as edges; the width auto-sizes to
            // the label and the height stays at 26.
            voucherImageLayout.Children.Add(layoutVoucherType,
             new Rectangle(anchorX, //X
            anchorY, //Y
            AbsoluteLayout.AutoSize,
            26),
            AbsoluteLayoutFlags.PositionProportional);





            // A radius of 14 on a box 26 high fully rounds both ends into a pill shape.
            var cornerRadiusBackground = new RoundedBox
            {
                CornerRadius = 14,
                BackgroundColor = Color.FromHex("#656565")
            };
            // Proportional width 1 stretches the background across the pill's auto-sized width,
            // centred.
            layoutVoucherType.Children.Add(cornerRadiusBackground, new Rectangle(0.5, 0.5, 1, 26), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);


            lbVoucherType = new CustomLabel
            {
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 11.8,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                Padding = new Thickness(12, 0),

            };


           



            // The label auto-sizes, and its horizontal padding of 12 makes the pill 24 wider than
            // the text.
            layoutVoucherType.Children.Add(lbVoucherType, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, 26), AbsoluteLayoutFlags.PositionProportional);






            {
                // The badge starts hidden; only GeneralUpdate turns it on.
                layoutInsuff = new CustomStackLayout
                {
                    BackgroundColor = Color.Black,
                    Opacity = 0.8,
                    WidthRequest = 88,
                    HeightRequest = 30,
                    IsVisible = false,
                };

                // Position (0, 1) pins the fixed 88×30 badge to the image's bottom-left corner.
                voucherImageLayout.Children.Add(layoutInsuff, new Rectangle(0, 1, 88, 30), AbsoluteLayoutFlags.PositionProportional);


                // The text and visibility come from the "InsufficientPoints_Text" key for this
                // PageId; GeneralUpdate shows the badge only if this label is visible and has
                // text.
                lbInsuff = new CustomLabel("InsufficientPoints_Text", PageId)
                {

                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 11,
                    FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                };
                layoutInsuff.Children.Add(lbInsuff);

            }


            lbNoExipry = new CustomLabel
            {
                Text = "NO EXPIRY",
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColorV4("#0f3a61")),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 11,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1f),
                
            };

            mainView.Children.Add(lbNoExipry);



           

            lbVoucherName = new CustomLabel
            {
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.5f),
                FontSize = 15.3,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                MaxLines = 1,
            };

            mainView.Children.Add(lbVoucherName);




            shortDesc = new CustomLabel
            {
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                FontSize = 13,
                TextColor = Color.FromHex("#323232"),
                Margin = new Thickness(0, 2, 0, 6),
                MaxLines= 1,
            };
            mainView.Children.Add(shortDesc);


            // The horizontal row puts the struck-through usual price before the cost.
            var pointLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
            };
            mainView.Children.Add(pointLayout);


            

            usualPriceLb = new CustomLabel
            {
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura PT Heavy"),
                FontSize = 13,
                TextColor = Color.FromHex("#989898"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.0f),
                TextDecorations = TextDecorations.Strikethrough
            };



            pointLayout.Children.Add(usualPriceLb);


            costLb = new CustomLabel
            {
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura PT Heavy"),
                FontSize = 13,
                TextColor = Color.Black,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.0f),
            };


            pointLayout.Children.Add(costLb);

            View = layout;
        }

        /// <summary>
        /// A null or empty text hides the pill; any other text shows it with that text.
        /// </summary>
        private void UpdateVoucherType(string text)
        {
            layoutVoucherType.IsVisible = true;

            if (string.IsNullOrEmpty(text))
            {
                layoutVoucherType.IsVisible = false;
            }

            lbVoucherType.Text = text;
        }

        private void UpdateForRedeemableVoucher()
        {
            lbNoExipry.IsVisible = true;
            // The expiry text comes from caculateDayLeftForRedeem, using EndDate, the RedeemBefore
            // message and the "dd MMM yyyy" format, then upper-cased.
            lbNoExipry.Text = DateTimeExtension.caculateDayLeftForRedeem(MemberVoucherItem.EndDate, Message.RedeemBefore, "dd MMM yyyy").ToUpper();
            UpdateVoucherType(MemberVoucherItem.VoucherCategory);

        }



        /// <summary>
        /// Equal counts as enough, e.g. MyPoint 500 against CostValue 500 returns true.
        /// </summary>
        public bool isEnoughPointToRedeem() => App.Instance.MyPoint >= MemberVoucherItem.CostValue;

        private void GeneralUpdate()
        {


            // The name cap is 57 characters below a screen width of 375 and 65 otherwise. For
            // example, a 70-character name on a 414-wide screen becomes its first 65 characters
            // plus "...".
            int textLength = 57;
            if (App.ScreenWidth < 375)
            {
                textLength = 57;
            }
            else
            {
                textLength = 65;
            }

            bool isOverLength = MemberVoucherItem.VoucherName.Length > textLength;
            lbVoucherName.Text = isOverLength ? MemberVoucherItem.VoucherName.Substring(0, textLength) + "..." : MemberVoucherItem.VoucherName;

            // The description is hidden when null or empty, so the stack closes up the gap.
            if (string.IsNullOrEmpty(MemberVoucherItem.ShortDescription))
            {
                shortDesc.IsVisible = false;
            }
            else
            {
                shortDesc.IsVisible = true;
                shortDesc.Text = MemberVoucherItem.ShortDescription;
            }

            // The usual price is shown only when non-empty, as the converted number followed by
            // the point-type label.
            if (string.IsNullOrEmpty(MemberVoucherItem?.UsualPrice))
            {
                usualPriceLb.IsVisible = false;
            }
            else
            {
                usualPriceLb.IsVisible = true;
                usualPriceLb.Text = CommonUtils.ConvertNumberFromString(MemberVoucherItem.UsualPrice) + " " + Message.PointType_Label;

            }

            // A cost of 0 shows "COMPLIMENTARY →"; any other cost shows the converted number, the
            // point-type label and an arrow, both in the same colour.
            if (MemberVoucherItem?.CostValue == 0)
            {

                costLb.Text = "Complimentary →".ToUpper();
                costLb.TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColorV3("#0f3a61"));
            }
            else
            {
                costLb.Text = CommonUtils.ConvertNumber(MemberVoucherItem.CostValue) + " " + Message.PointType_Label + " →";
                costLb.TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColorV3("#0f3a61"));
            }


            // The image is cleared before it is set, so a null or empty Image leaves no earlier
            // picture behind.
            Device.BeginInvokeOnMainThread(() =>
            {
                voucherImage.Source = null;
                if (!string.IsNullOrEmpty(MemberVoucherItem.Image))
                {
                    voucherImage.Source = MemberVoucherItem.Image;
                }
            });


            // The badge shows only when the user is logged in, the points fall short and lbInsuff
            // is visible with text. For example, MyPoint 300 against cost 500 shows it; otherwise
            // it is hidden.
            if (App.Instance.IsLoginSuccess)
            {

                if (!isEnoughPointToRedeem() && lbInsuff != null && lbInsuff.IsVisible && !WalletExtension.IsNullOrEmpty(lbInsuff.Text))
                {
                    layoutInsuff.IsVisible = true;
                }
                else
                {
                    layoutInsuff.IsVisible = false;
                }
            }
            else
            {
                layoutInsuff.IsVisible = false;
            }
        }


        /// <summary>
        /// GeneralUpdate runs before the status branch. Any exception from either step is caught,
        /// leaving whatever was already set.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext != null)
            {
                try
                {
                    MemberVoucherItem = (MemberVoucher)BindingContext;
                    GeneralUpdate();



                    // A redeemable voucher gets a dated expiry line and its category pill; any
                    // other status gets "NO EXPIRY" and the pill hidden.
                    if (MemberVoucherItem.isRedeemStatus())
                    {
                        UpdateForRedeemableVoucher();
                    }
                    else
                    {
                        lbNoExipry.IsVisible = true;
                        lbNoExipry.Text = "NO EXPIRY";
                        UpdateVoucherType(null);
                    }


                }
                catch (Exception)
                {


                }


            }
        }



        /// <summary>
        /// Nothing happens offline. SQUARE_V2 always opens, even when expired. Otherwise, expired
        /// vouchers are ignored, FULL and FULL_WIDTH open, and other modes do nothing.
        /// </summary>
        public void HandleTapGesture()
        {
            if (!WalletService.CheckNetworkConnectivity())
            {
                return;
            }

            if (voucherDisplayMode == VoucherDisplayMode.SQUARE_V2)
            {
                VoucherFullScreenCallback.Invoke(MemberVoucherItem);
                return;
            }

            if (MemberVoucherItem.isExpiredStatus())
            {
                return;
            }

            if (voucherDisplayMode == VoucherDisplayMode.FULL || (voucherDisplayMode == VoucherDisplayMode.FULL_WIDTH && !MemberVoucherItem.isExpiredStatus()))
            {
                VoucherFullScreenCallback.Invoke(MemberVoucherItem);
            }
        }

        /// <summary>
        /// Repeats GeneralUpdate's clear-then-set image step, but on the calling thread rather than
        /// the main thread.
        /// </summary>
        void ReloadImage()
        {
            voucherImage.Source = null;
            if (!string.IsNullOrEmpty(MemberVoucherItem.Image))
            {
                voucherImage.Source = MemberVoucherItem.Image;
            }
        }
    }
}
