/*
 * Renders one voucher as a full-width list cell: a row of status labels, an image with overlaid
 * stamp markers and a remaining-count label, then a title and a short description. The constructor
 * builds every control once through BuildUI. OnBindingContextChanged then refills the controls
 * whenever a new MemberVoucher is bound. It first runs GeneralUpdate, which hides the optional
 * controls and sets the image and text, and then runs the one status-specific update chosen by the
 * voucher's status. Taps go to HandleTapGesture, which hands the voucher to
 * VoucherFullScreenCallback.
 */
using System;
using Xamarin.Forms;
using Wallet.Helpers;
using FFImageLoading.Forms;
using Wallet.Models;
using Wallet.Views.Custom;

namespace Wallet.Views.ViewCells
{

    public class FullWidthVoucherCell : ViewCell
    {
        public static int VoucherInfoWithNoShortDesc = 75;
        public static int VoucherInfoWithShortDesc = 95;

        #region Controls & UIVariables


        /// <summary>
        /// Checked on every tap, together with the voucher's status, to decide whether the
        /// full-screen callback runs.
        /// </summary>
        VoucherDisplayMode voucherDisplayMode;

        CustomLabel pointsLabel;
        CustomLabel typeLabel;
        CustomLabel instructionLabel;
        CustomLabel voucherNumberLabel;
        CustomLabel dateLabel;
        CustomLabel titleLabel;
        CustomLabel shortDescriptionLabel;
        CustomLabel remainingLabel;

        /// <summary>
        /// Height requested for the voucher image; it is fixed at construction and is the same for
        /// every bound voucher.
        /// </summary>
        int hImage;

        //images
        CachedImage voucherImage;
        /// <summary>
        /// The three stamp markers all sit centred over the image; GeneralUpdate hides all of them,
        /// and at most one is shown again by the status-specific update.
        /// </summary>
        CustomImage usedImageFront;
        CustomImage expiredImageFront;
        CustomImage collectedImgFront;

        //layout
        HomeViewModel viewModel;
        /// <summary>
        /// Holds the number, instruction, points, type and date labels; each status update shows
        /// only the subset it needs.
        /// </summary>
        CustomStackLayout firstRowLayout;
        /// <summary>
        /// Invoked by HandleTapGesture with the bound voucher.
        /// </summary>
        public Action<MemberVoucher> VoucherFullScreenCallback;
    

        public static int Margin
        {
            get
            {
                return 20;
            }
        }
        /// <summary>
        /// Cell height in two variants matching the short-description setting that
        /// OnBindingContextChanged also reads: 170 + 80 = 250 when the description is hidden, and
        /// 170 + 110 = 280 when it is shown.
        /// </summary>
        public static int VoucherHeight
        {
            get
            {
				if (App.Instance.appConfig.VoucherLayoutConfig.DisplayShortDescription == false)
                {
                    return 170 + 80;
                }
                return 170 + 110;
            }
        }

        /// <summary>
        /// Passed to every Custom control so that each id is looked up for this page.
        /// </summary>
        public string PageId
        {
            get; set;
        }

        public MemberVoucher MemberVoucherItem { get; set; }

        #endregion
        /// <summary>
        /// BuildUI must run before the gesture is attached, because BuildUI is what assigns View.
        /// </summary>
        public FullWidthVoucherCell(VoucherDisplayMode _voucherDisplayMode, HomeViewModel _viewModel, int _hImage, string pageId = null)
        {
            viewModel = _viewModel;
            hImage = _hImage;
            voucherDisplayMode = _voucherDisplayMode;
            PageId = pageId;
            BuildUI();
            View.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(HandleTapGesture) });
           
        }

        /// <summary>
        /// Span is not a CustomLabel, so a throwaway CustomLabel is created for each span id only
        /// to copy its colours and font onto the span. The two spans render as the value followed
        /// by the word for points.
        /// </summary>
        private void CreatePointsLabel()
        {
            pointsLabel = new CustomLabel("FVPointsLabel", PageId);
            pointsLabel.FormattedText = new FormattedString();
            CustomLabel pointsValueLabel = new CustomLabel("FVPointsLabel_PointsValueSpan", PageId);
            pointsValueSpan = new Span
            {
                TextColor = pointsValueLabel.TextColor,
                BackgroundColor = pointsValueLabel.BackgroundColor,
                FontFamily = pointsValueLabel.FontFamily,
                FontSize = pointsValueLabel.FontSize
            };
          
            pointsLabel.FormattedText.Spans.Add(pointsValueSpan);

            CustomLabel PointsTextLabel = new CustomLabel("FVPointsLabel_PointsTextSpan", PageId);
            pointsTextSpan = new Span
            {
                TextColor = PointsTextLabel.TextColor,
                BackgroundColor = PointsTextLabel.BackgroundColor,
                FontFamily = PointsTextLabel.FontFamily,
                FontSize = PointsTextLabel.FontSize
            };
            pointsLabel.FormattedText.Spans.Add(pointsTextSpan);
            firstRowLayout.Children.Add(pointsLabel);
        }

        private void CreateVoucherTypeLabel()
        {
            typeLabel = new CustomLabel(id: "FVTypeLabel", pageId: PageId);
            firstRowLayout.Children.Add(typeLabel);
        }

        void BuildUI()
        {

            // The order in which children are added here is the left-to-right order of the first
            // row.
            firstRowLayout = new CustomStackLayout("FVCellFirstRow", PageId) {
                Orientation = StackOrientation.Horizontal,
            };
            voucherNumberLabel = new CustomLabel(id: "FVNumberLabel", pageId: PageId) {
                LineBreakMode = LineBreakMode.HeadTruncation,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsVisible = false,
                Text = "Voucher No: 000000"
            };
            firstRowLayout.Children.Add(voucherNumberLabel);

            instructionLabel = new CustomLabel("FVInstructionLabel", PageId) { Text = "This voucher requires collection. Tap for info." };
            firstRowLayout.Children.Add(instructionLabel);

            CreatePointsLabel();
            CreateVoucherTypeLabel();

            dateLabel = new CustomLabel("FVDateLabel", PageId)
            {
                Text = "Expires: 17/12/2019"
            };

            firstRowLayout.Children.Add(dateLabel);

            // AspectFill fills the requested height, cropping the image if needed.
            voucherImage = new CachedImage
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFill,
                HeightRequest = hImage
            };

            CustomAbsoluteLayout imageAbsoluteLayout = new CustomAbsoluteLayout();
            // The proportional rectangle (0, 0, 1, 1) makes the image fill the whole absolute
            // layout. Children added afterwards, the markers and the remaining label, are drawn
            // above it.
            imageAbsoluteLayout.Children.Add(voucherImage, 
                                             new Rectangle(0, 0, 
                                             1, 1), AbsoluteLayoutFlags.All);
            BuildWaterMarkImages(imageAbsoluteLayout);
            BuildRemainingLabel(imageAbsoluteLayout);

            titleLabel = new CustomLabel("FVVoucherTitle", PageId)
            {
                LineBreakMode = LineBreakMode.WordWrap,
                Text = "$500 Special gift for you voucher"
            };

            shortDescriptionLabel = new CustomLabel("FVShortDescLabel", PageId)
            {
                LineBreakMode = LineBreakMode.WordWrap,
                Text = "This is the voucher discriptioni that describe a little more about the specific voucher. User can tap to see full page description of vourher and more infomation"
            };

            var voucherViewCell = new CustomStackLayout("FVVoucherViewCell", PageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };

            // The configuration picks one of two orders. Either the status row comes after the
            // image, title and description, or it comes before them.
            if (AppConfig.Instance.ShowPointsBelowImage == true)
            {
                voucherViewCell.Children.Add(imageAbsoluteLayout);
                voucherViewCell.Children.Add(titleLabel);
                voucherViewCell.Children.Add(shortDescriptionLabel);
                voucherViewCell.Children.Add(firstRowLayout);
            } else 
            {
                voucherViewCell.Children.Add(firstRowLayout);
                voucherViewCell.Children.Add(imageAbsoluteLayout);
                voucherViewCell.Children.Add(titleLabel);
                voucherViewCell.Children.Add(shortDescriptionLabel);
            }

            View = voucherViewCell;
        }

        /// <summary>
        /// Centres the marker at proportional position (0.5, 0.5) with an absolute size of 100×41
        /// multiplied by scale, tilted by -30 degrees. At scale 1.7 that is 170×69.7. For the th-TH
        /// language, the source path has ".png" replaced by "_th.png" and is reloaded from the
        /// embedded resources.
        /// </summary>
        private CustomImage BuildMarkerImage(AbsoluteLayout containerView, string id, float scale = 1f) {
            var mImage = new CustomImage(id, PageId) {
                Rotation = -30,
                Aspect = Aspect.AspectFit,
            };
            var imageWidth = 100f;
            var imageHeight = 41f;
            containerView.Children.Add(mImage, new Rectangle(0.5, 0.5, imageWidth * scale, imageHeight * scale), AbsoluteLayoutFlags.PositionProportional);

            if (AppSettings.Instance.CurrentLanguageCode == "th-TH")
            {
                var source = mImage.ImageSourcePath.Replace(".png", "_th.png");
                mImage.Source = ImageSource.FromResource(source);
            }
            return mImage;
        }

        private void BuildWaterMarkImages(AbsoluteLayout absoluteLayout)
        {
			usedImageFront = BuildMarkerImage(absoluteLayout, "Used_Image_Marker");
			expiredImageFront = BuildMarkerImage(absoluteLayout, "Expired_Image_Marker");
			// The collected marker reuses the used marker's id at 1.7 scale. Its Source is then
			// overwritten, which also replaces any th-TH source set inside BuildMarkerImage.
			collectedImgFront = BuildMarkerImage(absoluteLayout, "Used_Image_Marker", 1.7f);
            collectedImgFront.Source = ThemeHelper.ImageResourceForImageName("collected_marker.png");
        }

        private void BuildRemainingLabel(AbsoluteLayout containerView)
		{
			remainingLabel  = new CustomLabel("RemainingLabel", PageId)
			{
                IsVisible = false
			};
			// Auto-sized and pinned to the top-left corner of the image; it stays hidden until an
			// active, expired or non-utilized voucher sets it.
			containerView.Children.Add(remainingLabel, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
		}
        

        /// <summary>
        /// Serves both collected and used vouchers and tells them apart by the Status string. An
        /// empty or null number shows "&lt;prefix&gt; N/A". A whitespace-only number such as "  "
        /// passes the first check but hits the inner IsNullOrWhiteSpace, so it also ends in "N/A".
        /// </summary>
        private void UpdateUsedVoucher()
        {
            remainingLabel.IsVisible = false;
            voucherNumberLabel.IsVisible = dateLabel.IsVisible = true;
            // Writes the recomputed used flag back onto the bound voucher model.
            MemberVoucherItem.IsUsed = MemberVoucherItem.isUsedStatus();

			if (!String.IsNullOrEmpty(MemberVoucherItem.VoucherNumber))
            {
                CustomLabel voucherNoLabel = new CustomLabel("VoucherNoText", PageId);
                voucherNumberLabel.Text = voucherNoLabel.Text + " " +
					(string.IsNullOrWhiteSpace(MemberVoucherItem.VoucherNumber) ? "N/A" : MemberVoucherItem.VoucherNumber);
            }
            else
            {
                CustomLabel voucherNoLabel = new CustomLabel("VoucherNoText", PageId);
                voucherNumberLabel.Text = voucherNoLabel.Text + " N/A";
            }

			string dateFormat = Message.UsedFormat;
            string dateText = "N/A";
            // This is a case-sensitive comparison against "COLLECTED"; any other status takes the
            // used format, the used stamp and the UtilizeDate.
            if (MemberVoucherItem.Status.Equals("COLLECTED"))
            {
                dateFormat = Message.CollectedFormat;
                if (viewModel.IsHHideStampCollected())
                {
                    collectedImgFront.IsVisible = false;
                }
                else 
                {
                    collectedImgFront.IsVisible = true;
                }

                if (MemberVoucherItem.CollectedDate.HasValue)
                {
                    // The format string starts with a space, so the date is separated from the
                    // text before the placeholder in CollectedFormat or UsedFormat. With no date,
                    // the placeholder receives "N/A".
                    dateText = MemberVoucherItem.CollectedDate.Value.ToString(" dd/MM/yyyy");
                }
            }
            else
            {
                if (viewModel.IsHideStampUsed())
                {
                    usedImageFront.IsVisible = false;
                }
                else 
                {
                    usedImageFront.IsVisible = true;
                }

                if (MemberVoucherItem.UtilizeDate.HasValue)
                {
                    dateText = MemberVoucherItem.UtilizeDate.Value.ToString(" dd/MM/yyyy");
                }
            }
            dateLabel.Text = string.Format(dateFormat, dateText);
        }

        /// <summary>
        /// This is the only update that makes the points and type labels visible. Points show as,
        /// for example, CostValue 500 giving "500 " followed by Message.Points.
        /// </summary>
        void UpdateForRedeemableVoucher()
        {
            remainingLabel.IsVisible = false;
            typeLabel.IsVisible = pointsLabel.IsVisible = true;
            instructionLabel.IsVisible = false;
            voucherNumberLabel.IsVisible = false;

            dateLabel.IsVisible = true;

            pointsValueSpan.Text = MemberVoucherItem.CostValue.ToString() + " ";
            pointsTextSpan.Text = Message.Points;
            // The match is case-insensitive and finds "p" anywhere. For example, "EP" becomes
            // "ep", contains "p" and gets the FVPVoucherType text; a null or empty form gets
            // FVEVoucherType.
            if (!String.IsNullOrEmpty(MemberVoucherItem.VoucherForm) && MemberVoucherItem.VoucherForm.ToLower().Contains("p"))
            {
                CustomLabel pVoucherLabel = new CustomLabel("FVPVoucherType", PageId);
                typeLabel.Text = pVoucherLabel.Text;
            }
            else
            {
                CustomLabel eVoucherLabel = new CustomLabel("FVEVoucherType", PageId);
                typeLabel.Text = eVoucherLabel.Text;
            }
            dateLabel.Text = DateTimeExtension.caculateDayLeftForRedeem(MemberVoucherItem.EndDate, Message.RedeemBefore, " dd/MM/yyyy");
           
        }

        /// <summary>
        /// Also used for non-utilized vouchers, which are the only ones here that can show the
        /// remaining label.
        /// </summary>
        void UpdateForExpiredVoucher()
        {
            voucherNumberLabel.IsVisible = dateLabel.IsVisible = true;

            if (viewModel.IsHideStampExpired())
            {
                expiredImageFront.IsVisible = false;
            }
            else 
            {
                expiredImageFront.IsVisible = true;
            }

			if (MemberVoucherItem.isNonUtilizedStatus())
			{
                CustomLabel nonUtilizedQuantity = new CustomLabel("QualityForNonUtilizedVoucher_Label", PageId);
				// Whether the label shows, and what it says, both come from the configured
				// "QualityForNonUtilizedVoucher_Label" control.
				remainingLabel.IsVisible = nonUtilizedQuantity.IsVisible;
                remainingLabel.Text = nonUtilizedQuantity.Text;
			}
			else 
            {
                remainingLabel.IsVisible = false;
			}

            if (!String.IsNullOrEmpty(MemberVoucherItem.VoucherNumber))
            {
				CustomLabel voucherNoLabel = new CustomLabel("VoucherNoText", PageId);
				voucherNumberLabel.Text = voucherNoLabel.Text + " " +
					(string.IsNullOrWhiteSpace(MemberVoucherItem.VoucherNumber) ? "N/A" : MemberVoucherItem.VoucherNumber);
            }
            else
            {
                CustomLabel voucherNoLabel = new CustomLabel("VoucherNoText", PageId);
                voucherNumberLabel.Text = voucherNoLabel.Text + " N/A";
            }

            dateLabel.Text = DateTimeExtension.caculateDayLeft(MemberVoucherItem.ExpiryDate, true, " dd/MM/yyyy");
        }


        /// <summary>
        /// Must run before any status update. The cell is rebound with new items, so every optional
        /// control and stamp is hidden here to clear state left by the previous voucher. The
        /// remaining label is not reset here; each status update sets it.
        /// </summary>
        void GeneralUpdate()
        {
            typeLabel.IsVisible = pointsLabel.IsVisible = false;
            instructionLabel.IsVisible = false;
            voucherNumberLabel.IsVisible = false;
            dateLabel.IsVisible = false;

            usedImageFront.IsVisible = collectedImgFront.IsVisible = expiredImageFront.IsVisible = false;

            CustomLabel dateLabel1 = new CustomLabel(id: "DateText", pageId: PageId);

            //image
            if (!String.IsNullOrEmpty(MemberVoucherItem.Image))
            {
                // The source is first cleared and then set on the main thread, so the previous
                // voucher's image does not stay visible while the new one loads.
                Device.BeginInvokeOnMainThread(()=> {
                    voucherImage.Source = null;
                    if (!String.IsNullOrEmpty(MemberVoucherItem.Image))
                    {
                        voucherImage.Source = MemberVoucherItem.Image;
                    }

                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => {
                    voucherImage.Source = null;
                });
            }

            //title
            titleLabel.Text = MemberVoucherItem.VoucherName;

            //description
            var cleanText = MemberVoucherItem.ShortDescription?.Replace("\r\n", " ");
            // Line breaks written as "\r\n" become single spaces; a null description leaves the
            // label text null.
            shortDescriptionLabel.Text = cleanText;
        }

        /// <summary>
        /// A negative RemainingUtilizedQuantity hides the remaining label. Zero or more fills the
        /// configured format, so 3 becomes that text with 3 in its placeholder. Visibility follows
        /// the configured label.
        /// </summary>
        void UpdateForActiveVoucher() {

            if (MemberVoucherItem.RemainingUtilizedQuantity < 0)
            {
                remainingLabel.IsVisible = false;
            }
            else 
            {
                CustomLabel quantityLeftLabel = new CustomLabel("QualityLeftForActiveUtilizedVoucher_Label", PageId);
                remainingLabel.IsVisible = quantityLeftLabel.IsVisible;
                remainingLabel.Text = string.Format(quantityLeftLabel.Text, MemberVoucherItem.RemainingUtilizedQuantity);            
            }

            typeLabel.IsVisible = pointsLabel.IsVisible = false;
            instructionLabel.IsVisible = true;
            voucherNumberLabel.IsVisible = false;

            dateLabel.IsVisible = true;

            // With an empty form, the instruction keeps whatever text it already had.
            if (!String.IsNullOrEmpty(MemberVoucherItem.VoucherForm))
            {
                CustomLabel pVoucherLabel = new CustomLabel("FVPInstructionLabel", PageId);
                CustomLabel eVoucherLabel = new CustomLabel("FVEInstructionLabel", PageId);
                instructionLabel.Text = MemberVoucherItem.VoucherForm.ToLower().Contains("p") ? pVoucherLabel.Text : eVoucherLabel.Text;
            }

            dateLabel.Text = DateTimeExtension.caculateDayLeft(MemberVoucherItem.ExpiryDate, false, " dd/MM/yyyy");
         }


        Span pointsValueSpan;
        Span pointsTextSpan;

        /// <summary>
        /// The status checks run in a fixed order, so a voucher matching several statuses gets only
        /// the first matching update: redeemable, then collected, used, expired or non-utilized,
        /// then active. Any exception thrown during the update is caught, and the controls keep the
        /// state they had reached.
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

					if (MemberVoucherItem.isRedeemStatus())
					{
						UpdateForRedeemableVoucher();
					}
					else if (MemberVoucherItem.isCollectedStatus())
					{
                        UpdateUsedVoucher();
					}
					else if (MemberVoucherItem.isUsedStatus())
					{
						UpdateUsedVoucher();
					}
					else if (MemberVoucherItem.isExpiredStatus() || MemberVoucherItem.isNonUtilizedStatus())
					{
						UpdateForExpiredVoucher();

					}
					else if (MemberVoucherItem.isActiveStatus())
					{
						UpdateForActiveVoucher();
					}

					// The "Point Balance" configuration can hide the points and type labels, but
					// only after the redeemable update has made them visible; it never shows them
					// for other statuses.
					HeaderPointConfig config = null;
					WalletExtension.TryGetValue(App.Instance.HeaderPointConfigs, "Point Balance", out config);
					if(config != null && pointsLabel.IsVisible) 
					{
						typeLabel.IsVisible = pointsLabel.IsVisible = config.Voucher;
					}

                    // Uses the same setting as VoucherHeight, so the visible description matches
                    // the height reserved for it.
                    if (App.Instance.appConfig.VoucherLayoutConfig.DisplayShortDescription == true)
                    {
                        shortDescriptionLabel.IsVisible = true;
                    }
                    else 
                    {
                        shortDescriptionLabel.IsVisible = false;
                    }
                } 
                catch (Exception) 
                {

                }
			}
        }

        /// <summary>
        /// Taps on expired or non-utilized vouchers are ignored. In FULL or FULL_WIDTH mode, the
        /// bound voucher is passed to VoucherFullScreenCallback; in any other mode a tap does
        /// nothing.
        /// </summary>
        public void HandleTapGesture()
        {
            if (MemberVoucherItem.isExpiredStatus() || MemberVoucherItem.isNonUtilizedStatus())
            {
                return;
            }
            if (voucherDisplayMode == VoucherDisplayMode.FULL
                || voucherDisplayMode == VoucherDisplayMode.FULL_WIDTH && !MemberVoucherItem.isExpiredStatus())
            {
                VoucherFullScreenCallback(MemberVoucherItem);
            }
        }

    }
}
