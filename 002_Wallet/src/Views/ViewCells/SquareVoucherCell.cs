/*
 * Renders one member voucher as a list row, with an 88-by-88 image on the left, a translucent mask
 * and a small count label that can be shown over it, and a column of text labels on the right.
 * BuildUI creates every view once, in the constructor. Each time the cell is bound to a
 * MemberVoucher, OnBindingContextChanged runs GeneralUpdate and then one of four state updaters;
 * these share the label fields and only toggle visibility and rewrite text. Taps go to
 * HandleTapGesture, which passes the voucher to VoucherFullScreenCallback depending on display
 * mode and status.
 */
using System;
using Xamarin.CustomControls;
using Wallet.Views.Custom;
using Xamarin.Forms;
using Wallet.Models;
using Wallet.Helpers;
using Wallet.Utils;
using FFImageLoading.Forms;
using PhotoViewerTest;
using Wallet.Models.Network;

namespace Wallet.Views.ViewCells
{

    /// <summary>
    /// Views persist between bindings and the updaters only change their properties, so a setting
    /// from one voucher carries over to the next unless the path taken for the new voucher sets it
    /// again.
    /// </summary>
    public class SquareVoucherCell : ViewCell
    {
        public CustomLabel lbNoExipry;
        public CustomLabel lbVoucherName;
        public CustomLabel lbVoucherStatus;
        public CustomLabel lbVoucherType;
        public CustomLabel shortDecLb;
        public CustomLabel lbVoucherNo;
        public CustomLabel lbLocationName;
        public CustomLabel remainingLabel;
        RoundedBox bgVoucherType;
        CustomBoxView maskView;

        VoucherDisplayMode voucherDisplayMode;
        CustomLabel pointsLabel, typeLabel, shortDescriptionLabel;
        AbsoluteLayout layoutVoucherType;
        CachedImage voucherImage;

        HomeViewModel viewModel;
        CustomStackLayout textLayout;

        /// <summary>
        /// Fallback row height used by BuildUI when the configured fixed card height is zero or
        /// negative.
        /// </summary>
        public static int VoucherHeight { get { return 130; } }

        /// <summary>
        /// Invoked directly with the bound voucher from HandleTapGesture, so it must be assigned
        /// before a tap can reach it in SQUARE_V2, FULL or FULL_WIDTH mode.
        /// </summary>
        public Action<MemberVoucher> VoucherFullScreenCallback;
        public string PageId { get; set; }

        #region | MemberVoucherItem

        /// <summary>
        /// Set from BindingContext in OnBindingContextChanged; every updater and the tap handler
        /// read it, so they rely on a binding having happened first.
        /// </summary>
        public MemberVoucher MemberVoucherItem { get; set; }

        #endregion

        /// <summary>
        /// PageId is stored before BuildUI because BuildUI passes it to the custom stack layout and
        /// the count label it creates; the tap recognizer comes after BuildUI since it attaches to
        /// the View that BuildUI assigns.
        /// </summary>
        public SquareVoucherCell (VoucherDisplayMode _voucherDisplayMode, HomeViewModel _viewModel, string pageId = null)
        {
            viewModel = _viewModel;

            voucherDisplayMode = _voucherDisplayMode;

			PageId = pageId;

            BuildUI();
			this.View.GestureRecognizers.Add(new TapGestureRecognizer()
			{
                Command = new Command(() => {
					HandleTapGesture();
				})
			});
        }

        void BuildUI ()
        {

            AbsoluteLayout mainLayout = new AbsoluteLayout()
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, 0),
                Padding = new Thickness(0, 0)
            };

            // A configured value of 0 or less falls back to VoucherHeight, so 0 gives a row height
            // request of 130.
            var voucherCardFixedHeight = App.Instance.appConfig.UISetting.MyVoucherCardFixedHeight;

            if (voucherCardFixedHeight <= 0)
            {
                voucherCardFixedHeight = VoucherHeight;
            }
            // Horizontal row holding the image box and then the text column; the 16 top padding
            // moves both down from the row's top edge.
            CustomStackLayout viewCell = new CustomStackLayout("FVVoucherViewCell", PageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                HeightRequest = voucherCardFixedHeight,
                Padding = new Thickness(0, 16, 0, 0),
                Margin = new Thickness(0, 0),
                Spacing = 0,
            };

            // Rectangle (0.5, 0.5, 1, 1) with all values proportional makes the row fill the whole
            // cell, centred.
            mainLayout.Children.Add(viewCell, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);

            var _cstVMLine = new CustomBoxView(null, null)
            {
                Color = Color.FromRgba(0, 0, 0, 0.2),
                HeightRequest = 1
            };

            // Only width and position are proportional here, so the height of 1 is absolute and Y
            // 1 puts this thin line on the bottom edge as a row separator.
            mainLayout.Children.Add(_cstVMLine, new Rectangle(0.5, 1, 1, 1), AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);

            // Fixed 88-by-88 box for the image; its 16 left and right margins space it from the
            // cell edge and from the text column.
            AbsoluteLayout absLayout = new AbsoluteLayout()
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(16, 0, 16, 16),
                HeightRequest = 88,
                WidthRequest = 88
            };

            viewCell.Children.Add(absLayout);

            voucherImage = new CachedImage()
            {
                Aspect = Aspect.Fill,
            };

            // Only Y is proportional, so Y 0.5 centres the image vertically while X, width and
            // height stay absolute at 0, 88 and 88.
            absLayout.Children.Add(voucherImage, new Rectangle(0, 0.5, 88, 88), AbsoluteLayoutFlags.YProportional);

            maskView = new CustomBoxView(null, null)
            {
                HeightRequest = 88,
                WidthRequest = 88,
                Color = Color.WhiteSmoke,
                Opacity = 0.8,
                IsVisible = false
            };

            // Same rectangle as the image, so the 0.8-opacity mask covers it exactly; the used and
            // expired paths show it to dim the image.
            absLayout.Children.Add(maskView, new Rectangle(0, 0.5, 88, 88), AbsoluteLayoutFlags.YProportional);

            remainingLabel = new CustomLabel("RemainingLabel", PageId, null, null)
            {
                IsVisible = false,
                FontSize = 9,
            };

            // Auto-sized at proportional position (0, 0), so the count label sits in the box's
            // top-left corner. It is added after the image and the mask, so it draws above both.
            absLayout.Children.Add(remainingLabel, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
            // StartAndExpand lets the text column take the row width left over after the image
            // box.
            textLayout = new CustomStackLayout(null, null)
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 0, 1, 0),
                Spacing = 2
            };

            viewCell.Children.Add(textLayout);

            // Pill that holds the category text; UpdateVoucherType hides it when the category is
            // empty and switches its colours between the active and inactive styles.
            layoutVoucherType = new AbsoluteLayout()
            {
                HeightRequest = 26,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
            };

            bgVoucherType = new RoundedBox
            {
                CornerRadius = 14,
			};

            bgVoucherType.BackgroundColor = Color.FromRgb(229, 234, 245);

            // Proportional width 1 with an absolute height of 26 stretches the rounded background
            // across the pill's full width.
            layoutVoucherType.Children.Add(bgVoucherType, new Rectangle(0.5, 0.5, 1, 26), AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);

            // These initial colours match the active style that UpdateVoucherType sets when
            // isActive is true.
            lbVoucherType = new CustomLabel
            {
                Text = "Voucher",
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColorV3("#0f3a61")),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 11.8,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                Padding = new Thickness(12, 0)
            };

			layoutVoucherType.Children.Add(lbVoucherType, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, 26), AbsoluteLayoutFlags.PositionProportional);

			// Holds the validity or redeem-by text written by the active and redeemable paths;
			// GeneralUpdate shows it, and the used and expired paths hide it again.
			lbNoExipry = new CustomLabel
            {
                Text = "NO EXPIRY",
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 11,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1f),
                Opacity = 0.8
            };

            textLayout.Children.Add(lbNoExipry);

            lbVoucherName = new CustomLabel
            {
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 14.85,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(0.6f),
                LineBreakMode = LineBreakMode.TailTruncation
            };

            textLayout.Children.Add(lbVoucherName);

            shortDecLb = new CustomLabel()
            {
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                FontSize = 13,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                Opacity = 0.8,
                Margin = new Thickness(0, 4, 0, 6),
                MaxLines = 1,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            textLayout.Children.Add(shortDecLb);

            // The placeholder text is replaced on every binding: the used and expired paths write
            // dated text, and the other paths write one of two fixed messages.
            lbVoucherStatus = new CustomLabel
            {
                Margin = new Thickness(0, 0, 0, 0),
                Text = "reward Status →".ToUpper(),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColorV3("#0f3a61")),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 12.5,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura PT Heavy"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1f)
            };

            textLayout.Children.Add(lbVoucherStatus);

            // Starts hidden; the active and used paths show it with a prefixed voucher number.
            lbVoucherNo = new CustomLabel
            {
                Margin = new Thickness(0, 0, 0, 0),
                Text = "Voucher NO ABC123".ToUpper(),
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 11,
                FontFamily = WalletExtension.DeviceFontFamilyValue("OpenSans-Regular"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1f),
				IsVisible = false
            };

            textLayout.Children.Add(lbVoucherNo);

            // Starts hidden; only the used path shows it, with the utilize location.
            lbLocationName = new CustomLabel
            {
                Margin = new Thickness(0, 0, 0, 0),
                Text = "LOCATION HQ".ToUpper(),
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 11,
                FontFamily = WalletExtension.DeviceFontFamilyValue("OpenSans-Regular"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1f),
				IsVisible = false
            };

            textLayout.Children.Add(lbLocationName);

            this.View = mainLayout;
        }

        #region | UpdateLayoutViews

        /// <summary>
        /// The first line restores visibility on every call, so a reused cell that was hidden for
        /// an empty category shows the pill again when a category arrives. Text and colours are
        /// written even when the text is null or empty. Active means a blue-grey background and
        /// coloured text at full opacity; inactive means a grey background and black text at 0.4
        /// opacity.
        /// </summary>
        void UpdateVoucherType(string text, bool isActive)
        {
            layoutVoucherType.IsVisible = true;
            if (string.IsNullOrEmpty(text))
            {
				layoutVoucherType.IsVisible = false;
			}
				lbVoucherType.Text = text;
			if (isActive)
			{
				bgVoucherType.BackgroundColor = Color.FromRgb(229, 234, 245);
				bgVoucherType.Opacity = 1.0;

				lbVoucherType.TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColorV3("#0f3a61"));
				lbVoucherType.Opacity = 1.0;
			}
            else{
				bgVoucherType.BackgroundColor = Color.FromRgb(229, 229, 229);
                lbVoucherType.TextColor = Color.FromHex("#000000");
                lbVoucherType.Opacity = 0.4;
            }

		}

        /// <summary>
        /// Vouchers that pass isUsedStatus show their number and location in black, while vouchers
        /// that reach here only through isCollectedStatus hide them. Both kinds get an inactive
        /// pill, the mask, and a dated status line.
        /// </summary>
        void UpdateUsedVoucher()
        {
            if (MemberVoucherItem.isUsedStatus())
            {
                lbVoucherNo.IsVisible = true;
                lbLocationName.IsVisible = true;

                // This CustomLabel is created with a key and PageId only to read its Text as the
                // prefix; a prefix "No." with voucher number 123 gives "No. 123".
                CustomLabel voucherNoLabel = new CustomLabel("VoucherNoText", PageId, null, null);
                lbVoucherNo.Text = voucherNoLabel.Text + " " + MemberVoucherItem.VoucherNumber;

                CustomLabel locationLabel = new CustomLabel("LocationText", PageId, null, null);
                lbLocationName.Text = locationLabel.Text + ": " + MemberVoucherItem.UtilizeLocationName;

                lbVoucherNo.TextColor = Color.Black;
                lbLocationName.TextColor = Color.Black;

                remainingLabel.IsVisible = false;
            }
            else
            {
                lbVoucherNo.IsVisible = false;
                lbLocationName.IsVisible = false;
                remainingLabel.IsVisible = false;
            }

            UpdateVoucherType(MemberVoucherItem.VoucherCategory, false);

            maskView.IsVisible = true;
            lbNoExipry.IsVisible = false;

            string voucherUsedOnFormatText = Message.VoucherUsedOnFormatText;
            // Stays "N/A" when the date that applies is null.
            string usedDate = "N/A";

            // Only the exact status "COLLECTED" reads CollectedDate; any other status on this path
            // reads UtilizeDate. A null Status throws here, and the caller's catch ends the
            // update.
            if (MemberVoucherItem.Status.Equals("COLLECTED"))
            {
                if (MemberVoucherItem.CollectedDate != null)
                {
                    usedDate = MemberVoucherItem.CollectedDate.Value.ToString("dd MMM yyyy");
                }
            }
            else
            {
                if (MemberVoucherItem.UtilizeDate != null)
                {
                    usedDate = MemberVoucherItem.UtilizeDate.Value.ToString("dd MMM yyyy");
                }
            }

            // The date is formatted as "dd MMM yyyy" and placed into the message format, and then
            // the whole line is upper-cased, so the month name also appears in capitals.
            lbVoucherStatus.Text = string.Format(voucherUsedOnFormatText, usedDate).ToUpper();
        }

        /// <summary>
        /// Redeemable vouchers show a redeem-by line computed from EndDate with
        /// Message.RedeemBefore, an active pill, and a status line chosen by VoucherForm.
        /// </summary>
        void UpdateForRedeemableVoucher()
        {
            lbVoucherNo.IsVisible = false;
            lbLocationName.IsVisible = false;
            remainingLabel.IsVisible = false;

            lbNoExipry.IsVisible = true;

            lbNoExipry.Text = DateTimeExtension.caculateDayLeftForRedeem(MemberVoucherItem.EndDate, Message.RedeemBefore, "dd MMM yyyy").ToUpper();

            // VoucherForm is compared to "p" ignoring case; a match shows RewardStatusOnFormatText
            // and anything else shows UsedRewardOnFormatText. A null VoucherForm throws, and the
            // caller's catch ends the update.
            if (MemberVoucherItem.VoucherForm.ToLower().Equals("p"))
            {
                lbVoucherStatus.Text = Message.RewardStatusOnFormatText.ToUpper();
            }
            else
            {
                lbVoucherStatus.Text = Message.UsedRewardOnFormatText.ToUpper();
            }

            UpdateVoucherType(MemberVoucherItem.VoucherCategory, true);
        }

        /// <summary>
        /// For non-utilized vouchers, both the text and the visibility of the count label are
        /// copied from a keyed CustomLabel; other expired vouchers hide it. Every expired voucher
        /// gets the mask, an inactive pill, and a status line built from ExpiryDate with
        /// VoucherExpiredOnFormatText.
        /// </summary>
        void UpdateForExpiredVoucher()
        {
            if (MemberVoucherItem.isNonUtilizedStatus())
            {
                CustomLabel expireLabel = new CustomLabel("QualityForNonUtilizedVoucher_Label", PageId, null, null);
                remainingLabel.IsVisible = expireLabel.IsVisible;
                remainingLabel.Text = expireLabel.Text;
            }
            else
            {
                remainingLabel.IsVisible = false;
			}

            UpdateVoucherType(MemberVoucherItem.VoucherCategory, false);

            lbVoucherNo.IsVisible = false;
            lbLocationName.IsVisible = false;

            maskView.IsVisible = true;
            lbNoExipry.IsVisible = false;


            lbVoucherStatus.Text = DateTimeExtension.caculateDayLeft_V3(MemberVoucherItem.ExpiryDate, true, "dd MMM yyyy", Message.VoucherExpiredOnFormatText, true).ToUpper();
        }

        /// <summary>
        /// Runs before every state path and sets what all states share: the name, the short
        /// description and the image.
        /// </summary>
        void GeneralUpdate()
        {
            lbNoExipry.IsVisible = true;

            // The cut-off is 27 characters on screens narrower than 375 and 35 otherwise. A
            // 40-character name on a 360-wide screen shows its first 27 characters followed by
            // "...", while a name of exactly 27 characters is left whole.
            int nameLimitation = App.ScreenWidth < 375 ? 27 : 35;

            bool isNameLonger = MemberVoucherItem.VoucherName.Length > nameLimitation;

            lbVoucherName.Text = isNameLonger ? string.Format("{0}...", MemberVoucherItem.VoucherName.Substring(0, nameLimitation)) : MemberVoucherItem.VoucherName;

            // MaxLines is set only for cut names and is not reset here, so a reused cell keeps the
            // one-line limit afterwards.
            if (isNameLonger)
            {
                lbVoucherName.MaxLines = 1;
            }

            // Null or empty descriptions hide the label; otherwise the label is shown with the
            // text.
            if (string.IsNullOrEmpty(MemberVoucherItem.ShortDescription))
            {
                shortDecLb.IsVisible = false;
            }
            else
            {
                shortDecLb.IsVisible = true;
                shortDecLb.Text = MemberVoucherItem.ShortDescription;
            }

            // The mask is hidden only when there is an image. When there is none it keeps its
            // earlier value, and the used and expired paths then show it regardless.
            if (!string.IsNullOrEmpty(MemberVoucherItem.Image))
            {
                maskView.IsVisible = false;
            }

            // Posted to the main thread, so this runs after the rest of the binding pass. Clearing
            // Source first means a reused cell never keeps showing the previous voucher's image,
            // including when the new voucher has no image.
            Device.BeginInvokeOnMainThread(() =>
            {
                voucherImage.Source = null;
                if (!string.IsNullOrEmpty(MemberVoucherItem.Image))
                {
                    voucherImage.Source = MemberVoucherItem.Image;

                    // A crop transformation with arguments 1.0, -0.3 and 0 is set before
                    // ReloadImage, so the reload applies both the new source and the crop.
                    voucherImage.Transformations = new System.Collections.Generic.List<FFImageLoading.Work.ITransformation>() { new FFImageLoading.Transformations.CropTransformation(1.0, -0.3, 0) };
                    voucherImage.ReloadImage();
                }
            
            });
        }

        /// <summary>
        /// Active vouchers show a validity line, the voucher number in grey, no location, a status
        /// line chosen by VoucherForm, an optional remaining-use count and an active pill.
        /// </summary>
        void UpdateForActiveVoucher()
        {
            lbNoExipry.IsVisible = true;

            lbVoucherNo.IsVisible = true;

            lbLocationName.IsVisible = false;

            CustomLabel voucherNoLabel = new CustomLabel("VoucherNoText", PageId, null, null);
            lbVoucherNo.Text = voucherNoLabel.Text + " " + MemberVoucherItem.VoucherNumber;
            lbVoucherNo.TextColor = Color.Gray;

            string remainUntilRedem =  DateTimeExtension.caculateDayForValidity(MemberVoucherItem.ExpiryDate);

            // Only an exact "No Expiry" result is kept as is, in the default colour; any other
            // result is placed into ValidUntilOnFormatText and shown in the blue colour.
            if (remainUntilRedem.Equals("No Expiry"))
            {

                lbNoExipry.Text = remainUntilRedem.ToUpper();
                lbNoExipry.TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"));
            }
            else
            {
                lbNoExipry.Text = string.Format(Message.ValidUntilOnFormatText, remainUntilRedem).ToUpper();
                lbNoExipry.TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColorV3("#0f3a61"));
            }

            if (MemberVoucherItem.VoucherForm.ToLower().Equals("p"))
            {
                lbVoucherStatus.Text = Message.RewardStatusOnFormatText.ToUpper();
            }
            else
            {
                lbVoucherStatus.Text = Message.UsedRewardOnFormatText.ToUpper();
            }

            // A negative quantity hides the count. Zero or more fills the keyed label's format
            // text, so a format with {0} and a quantity of 3 shows 3 in its place, and that
            // label's IsVisible decides whether the count appears.
            if (MemberVoucherItem.RemainingUtilizedQuantity < 0)
            {
                remainingLabel.IsVisible = false;
            }
            else
            {
                CustomLabel left_quantity_label = new CustomLabel("QualityLeftForActiveUtilizedVoucher_Label", PageId, null, null);
                remainingLabel.IsVisible = left_quantity_label.IsVisible;
                remainingLabel.Text = string.Format(left_quantity_label.Text, MemberVoucherItem.RemainingUtilizedQuantity);
            }

            UpdateVoucherType(MemberVoucherItem.VoucherCategory, true);
        }

        #endregion


        /// <summary>
        /// A context that is not a MemberVoucher casts to null, and the first member access then
        /// throws into the empty catch, leaving the cell as it was. An exception inside any updater
        /// likewise stops the rest of the pass.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext != null)
            {
                try
                {
                    MemberVoucherItem = (BindingContext as MemberVoucher);

                    GeneralUpdate();

                    // The checks run in order, so a voucher that matches several predicates takes
                    // the first matching branch: redeem, then collected or used, then expired or
                    // non-utilized. Anything else is treated as active.
                    if (MemberVoucherItem.isRedeemStatus())
                    {
                        // Redeemable Vouchers
                        UpdateForRedeemableVoucher();
                    }
                else if (MemberVoucherItem.isCollectedStatus() || MemberVoucherItem.isUsedStatus())
                {
                    UpdateUsedVoucher();
                }
                    else if (MemberVoucherItem.isExpiredStatus() || MemberVoucherItem.isNonUtilizedStatus())
                    {
                        UpdateForExpiredVoucher();
                    }
                    else
                    {
                        UpdateForActiveVoucher();
                    }

                    // This takes effect only when pointsLabel is assigned and a "Point Balance"
                    // entry exists. Then a visible points label, together with typeLabel, takes
                    // that entry's Voucher flag, and a hidden points label stays hidden.
                    HeaderPointConfig currHeaderPointConfig = null;

                    App.Instance.HeaderPointConfigs.TryGetValue("Point Balance", out currHeaderPointConfig);

                    if ((currHeaderPointConfig != null) && (pointsLabel != null))
                    {
                        if (pointsLabel.IsVisible)
                            typeLabel.IsVisible = pointsLabel.IsVisible = currHeaderPointConfig.Voucher;
                    }

                    // Visibility follows the app-wide DisplayShortDescription setting; this label
                    // is separate from shortDecLb, whose visibility GeneralUpdate sets.
                    if (shortDescriptionLabel != null)
					{
						if (App.Instance.appConfig.VoucherLayoutConfig.DisplayShortDescription)
						{
                            shortDescriptionLabel.IsVisible = true;
						}
                        else
						{
							shortDescriptionLabel.IsVisible = false;
						}
					}
				}
				catch (System.Exception)
                {
                }
            }
        }
        /// <summary>
        /// A tap does nothing when there is no network or the voucher is expired or non-utilized.
        /// Otherwise SQUARE_V2, FULL and FULL_WIDTH pass the voucher to VoucherFullScreenCallback,
        /// and every other display mode ignores the tap.
        /// </summary>
        public void HandleTapGesture()
        {
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}

            if(MemberVoucherItem.isExpiredStatus() || MemberVoucherItem.isNonUtilizedStatus())
            {
				return;
            }
            if (voucherDisplayMode == VoucherDisplayMode.SQUARE_V2)
                VoucherFullScreenCallback.Invoke(MemberVoucherItem);
            else if (voucherDisplayMode == VoucherDisplayMode.FULL || voucherDisplayMode == VoucherDisplayMode.FULL_WIDTH)
            {
                if (!MemberVoucherItem.isExpiredStatus() == true)
                {
                    VoucherFullScreenCallback.Invoke(MemberVoucherItem);
                }
            }
        }
    }
}
