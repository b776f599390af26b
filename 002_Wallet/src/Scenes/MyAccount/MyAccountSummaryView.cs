/*
 * Builds and refreshes an account summary screen: a pull-to-refresh scroll view whose content
 * stack is filled, in the order the account sub-tab configuration gives, with sections such as
 * progress bars, a membership card, benefit lists, point and voucher summaries, a carousel of
 * sub-menu icons and a list of action rows. Construction only lays out controls and keeps
 * references to those that later show data. UpdateData, UpdateBenefitList, UpdateListMiniCards and
 * LoadNotifications then write member data into whichever of those references were built, skipping
 * the ones left null. Appearing and the pull gesture both request user info through
 * HeaderPage.LoadData and pass the result to the view model's FinishLoadData. Appearing may also
 * prompt the user to turn on notifications, using a time kept in preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using Plugin.SimpleLogger;
using Refractored.XamForms.PullToRefresh;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Settings;
using Wallet.Scenes.MyBenifits;
using Wallet.Scenes.HomeWeb;
using Wallet.Utils;
using Wallet.Views;
using Wallet.Views.Base;
using Wallet.Views.Custom;
using Wallet.Views.CustomLayout;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using MenuItem = Wallet.Models.MenuItem;
using ZXing.Net.Mobile.Forms;
using Wallet.Models.Network;

namespace Wallet.Scenes.MyAccount
{
    /// <summary>
    /// Content view for one account page. It keeps the parent page for popups and the parent's menu
    /// item id for tracking menu selection. Most controls are created with a control id plus
    /// pageId, and their text, size and visibility are read back from those controls rather than
    /// set here.
    /// </summary>
    public class MyAccountSummaryView : BaseContentView
    {
        public bool SkippedTheFirstUpdatingOfBenefitList = false;
        CustomScrollView benefitScrollView;
        CustomStackLayout benefitsContainer;
        /// <summary>
        /// Stays null unless the virtual card section is configured and the "MembershipCardView"
        /// control is visible; UpdateData and UpdateCardView are only reached for it when it is
        /// non-null.
        /// </summary>
        protected MembershipCardView membershipCardView;
        public bool isTapped;
        PullToRefreshLayout pullToRefreshLayout;
        /// <summary>
        /// Created only by BuildMiniCards, so UpdateListMiniCards needs the mini card section to
        /// have been built first.
        /// </summary>
        CustomStackLayout layoutMiniCards;
        MyAccountPage parentPage;

        /// <summary>
        /// Preferences key under which the UTC time of the last notification prompt is stored;
        /// written by TrackingLastNotificationCheckingTime and read by
        /// GetLastNotificationCheckingTime.
        /// </summary>
        private string LastNotificationCheckingTime = "LastNotificationCheckingTime";
        /// <summary>
        /// Assigned only in BuildMemberExpiryLayout; when that layout is skipped or hidden it stays
        /// null and UpdateData leaves the expiry text alone.
        /// </summary>
        protected CustomLabel MembershipExpiryValueLabel { get; set; }
        protected CustomLabel MemberNumberValueLabel { get; set; }
        protected CustomLabel JoinDateValueLabel { get; set; }
        public string PageId => pageId;
        /// <summary>
        /// Order matters: pageId and ViewModel are set before BuildSubviews, because the section
        /// builders create controls keyed on pageId and bind action rows to view model methods, and
        /// turning a method of a null view model into a delegate would throw. contentContainer
        /// already exists here because it comes from a field initializer.
        /// </summary>
        public MyAccountSummaryView(MyAccountPage parent, string pageId, MyAccountViewModel viewModel) : base(parent)
        {
            parentPage = parent;
            // Kept so Appearing can mark this menu as selected and Disappearing can clear that
            // mark only if it is still this menu's id.
            menuID_Parent = parent.MenuItem.Id;


            // Two specific package names get a 10-unit side margin and every other build keeps 18;
            // marginValue feeds the card widths, the separator and expiry rows, and the action-row
            // padding built below.
            string packageName = Hardware.GetPackageName();
            if (packageName.Equals("com.example.loyalty.uat") || packageName.Equals("com.example.loyalty")) { marginValue = 10; }
            else { marginValue = 18; }

            // The container gets its ids and theme before BuildSubviews, so sections that fall
            // back to contentContainer.BackgroundColor for a transparent card background copy
            // whatever colour the container has by then.
            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            this.pageId = pageId;
            ThemeHelper.ApplyTheme(contentContainer);

            ViewModel = viewModel;

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            BuildSubviews();

            // The content stack sits inside a ScrollView inside the PullToRefreshLayout; pulling
            // runs ReloadData through RefreshCommand and the spinner stays on until ReloadData
            // sets IsRefreshing back to false.
            pullToRefreshLayout = new PullToRefreshLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = new ScrollView
                {
                    Content = contentContainer
                },
                RefreshColor = Color.Black,
                IsPullToRefreshEnabled = true
            };

            pullToRefreshLayout.RefreshCommand = new Command(ReloadData);

            // The background depends only on the configured theme name: the one named theme gets
            // #FFFBF5 and every other theme gets white.
            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
            {
                pullToRefreshLayout.BackgroundColor = Color.FromHex("#ffffff");
            }
            else
            {
                pullToRefreshLayout.BackgroundColor = Color.FromHex("#FFFBF5");
            }

            Content = pullToRefreshLayout;
        }

        /// <summary>
        /// Handler for the pull gesture. It reloads the "UserInfo" data through the header page and
        /// also refreshes the unread message count.
        /// </summary>
        private void ReloadData()
        {
            // When offline the spinner is turned off here, because the load callback that normally
            // turns it off never runs; the unread count is not refreshed in that case either.
            if (!WalletService.CheckNetworkConnectivity())
            {
                pullToRefreshLayout.IsRefreshing = false;
                return;
            }

            // The completion callback stops the spinner and then gives the loaded data to the view
            // model. The last argument is true here, while Appearing passes false for the same
            // key.
            HeaderPage.LoadData("UserInfo",
                async () =>
                {
                    return await ViewModel.LoadUserInfoAsync("Loading data...");
                },
                (data) =>
                {
                    pullToRefreshLayout.IsRefreshing = false;
                    ViewModel.FinishLoadData(data);
                },
                true
            );
            App.Instance.GetNumberUnreadMsgAndUpdateUI();
        }

        /// <summary>
        /// Maps a configured colour string to a Color. Null, empty or the literal "transparent"
        /// give defaultClr; anything else goes through Color.FromHex. For example, null with a
        /// white default gives white, and "#FF0000" gives red. The initial White is always replaced
        /// before returning.
        /// </summary>
        Color parseColor(string hexColor, Color defaultClr)
        {
            var clr = Color.White;
            if (string.IsNullOrEmpty(hexColor) || hexColor != null && hexColor.Equals("transparent"))
            {
                clr = defaultClr;
            }
            else
            {
                clr = Color.FromHex(hexColor);
            }
            return clr;
        }

        /// <summary>
        /// Turns a configured position code into text alignment: 0 is Start, 1 is Center, 2 is End,
        /// and any other number falls back to Center.
        /// </summary>
        TextAlignment GetHorizontalAlignment(int pos)
        {
            switch (pos)
            {
                case 0:
                    return TextAlignment.Start;
                case 1:
                    return TextAlignment.Center;
                case 2:
                    return TextAlignment.End;
                default:
                    break;
            }
            return TextAlignment.Center;
        }

        /// <summary>
        /// Appends one benefit mini card to layoutMiniCards: a bordered card holding an optional
        /// background image under a stack of name and validity labels, followed by a bottom line.
        /// Every size, colour and visibility comes from the shared BenefitMiniCard configuration.
        /// </summary>
        void CreateNewMiniCard(BenifitModel benifitModel)
        {
            BenefitMiniCard benefitMiniCardModel = App.Instance.appConfig.MyAccountSubTabConfig.BenefitMiniCard;

            // The side margin is read from a throwaway CustomStackLayout built with the
            // "BenefitMiniCardLayout" id, so the configured margin is used both for the card and
            // in the image width below.
            int mgLeft = (int)(new CustomStackLayout("BenefitMiniCardLayout", pageId)).Margin.Left;
            // Spacing equals bottomLineWidth, so the gap between the card and its bottom line is
            // the same size as the line's thickness.
            var mCard = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(mgLeft, 0),
                Spacing = benefitMiniCardModel.bottomLineWidth
            };
            layoutMiniCards.Children.Add(mCard);

            var cardBorderRadius = benefitMiniCardModel.cardBorderRadius;
            var cardBorderColor = parseColor(benefitMiniCardModel.cardBorderColor, Color.White);
            // A zero or negative border width makes the outer frame transparent, so no border
            // colour shows even if one is configured.
            if (benefitMiniCardModel.cardBorderWidth <= 0)
            {
                cardBorderColor = Color.Transparent;
            }
            // The border is drawn with two frames: this outer frame is filled with the border
            // colour, and the inner frame below is inset by the border width so only a rim of the
            // outer colour stays visible.
            var frame1 = new Frame()
            {
                Padding = 0,
                BackgroundColor = cardBorderColor,
                CornerRadius = cardBorderRadius,
                HasShadow = false
            };

            mCard.Children.Add(frame1);


            // Negative line widths are clamped to a zero height, which hides the line.
            var bottomLine = new BoxView()
            {
                HeightRequest = benefitMiniCardModel.bottomLineWidth <= 0 ? 0 : benefitMiniCardModel.bottomLineWidth,
                Color = parseColor(benefitMiniCardModel.bottomLineColor, Color.White)
            };
            mCard.Children.Add(bottomLine);

            // An empty, missing or "transparent" card colour takes the container's background
            // instead, so the inner frame never shows the border colour through it.
            var cardBackgroundColor = parseColor(benefitMiniCardModel.cardBackgroundColor, Color.Transparent);
            if (cardBackgroundColor == Color.Transparent)
            {
                cardBackgroundColor = contentContainer.BackgroundColor;
            }
            // The inner radius is two less than the outer one so its curve stays inside the outer
            // frame: an outer radius of 10 gives 8, and 1 gives 0. IsClippedToBounds keeps the
            // image inside the rounded corners.
            var frame2 = new Frame()
            {
                Margin = benefitMiniCardModel.cardBorderWidth,
                BackgroundColor = cardBackgroundColor,
                CornerRadius = cardBorderRadius >= 2 ? cardBorderRadius - 2 : 0,
                HasShadow = false,
                Padding = 0,
                IsClippedToBounds = true
            };

            frame1.Content = frame2;

            var contentLayout = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            {

                // The image fills the card width: view width minus the card margins and the page
                // margins on both sides. For example, a width of 375 with mgLeft 10 and
                // marginValue 18 gives 375 - 20 - 36 = 319, and an aspect ratio of 2 makes it
                // 159.5 high.
                var imgWidth = App.Instance.ViewWidth - mgLeft * 2 - marginValue * 2;
                var height = imgWidth / benefitMiniCardModel.imageBgAspectRatio;

                var bgImg = new CachedImage()
                {
                    Aspect = Aspect.Fill,
                    Margin = new Thickness(0, 0),
                    Source = benifitModel.GetImage(),
                    IsVisible = benefitMiniCardModel.imageBgDisplay,
                    WidthRequest = imgWidth,
                    HeightRequest = height
                };
                // The image is added to the layout only when it is shown. Otherwise the card
                // height comes from the labels alone.
                if (benefitMiniCardModel.imageBgDisplay)
                {
                    contentLayout.Children.Add(bgImg, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);
                }

                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(benefitMiniCardModel.cardContentPadding, benefitMiniCardModel.cardContentPadding),
                    Spacing = 0
                };
                // The label stack is added after the image with the same proportional full-size
                // rectangle, so it is placed over the image and takes the taps.
                contentLayout.Children.Add(layout, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);
                frame2.Content = contentLayout;

                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    // The tap opens a popup whose title is the benefit name and whose body is its
                    // description, then records the access as "Name(Code)", for example
                    // "Gift(G1)".
                    TapManager.GetInstance().AllowOneShortDuration(() =>
                    {
                        HeaderPage.ShowPopupMessage(benifitModel.Description, null, null, "", "", benifitModel.Name);
                        TrackingManager.GetInstance().Access_My_MiniBenefit(benifitModel.Name + "(" + benifitModel.Code + ")");
                    });
                };

                layout.GestureRecognizers.Add(tapGestureRecognizer);

                // A font size of zero or less falls back to 24. The name is bold, wraps to at most
                // two lines, and its colour defaults to black passed through
                // ThemeManager.ConvertBlackToGreenColor.
                var lblName = new CustomLabel(null, null, null, null)
                {
                    FontSize = benefitMiniCardModel.nameFontSize <= 0 ? 24 : benefitMiniCardModel.nameFontSize,
                    HorizontalTextAlignment = GetHorizontalAlignment(benefitMiniCardModel.nameHozAlign),
                    Padding = new Thickness(0, benefitMiniCardModel.namePaddingTop, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.4),
                    TextColor = parseColor(benefitMiniCardModel.nameTextColor, Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))),
                    Text = benifitModel.Name,
                    FontAttributes = FontAttributes.Bold,
                    MaxLines = 2,
                    IsVisible = benefitMiniCardModel.nameDisplay
                };
                layout.Children.Add(lblName);

                // The prefix text comes from the "BenefitMiniSection_ValidFromLbl" control and is
                // joined to the date as dd/MM/yyyy. A missing date shows "N/A", so a prefix "Valid
                // from" gives "Valid from N/A".
                var sectionValidFromLbl = new CustomLabel("BenefitMiniSection_ValidFromLbl", pageId);
                var validFromValue = string.Format((sectionValidFromLbl).Text + " {0}",
                benifitModel.ValidFrom == null ? "N/A" : benifitModel.ValidFrom.Value.ToString("dd/MM/yyyy"));

                // Both validity labels use the same control id and font rules, with a size of zero
                // or less falling back to 14.
                var lblValidFrom = new CustomLabel("BenefitMiniCard_Valid", pageId, null, null)
                {
                    FontSize = benefitMiniCardModel.validityFontSize <= 0 ? 14 : benefitMiniCardModel.validityFontSize,
                    HorizontalTextAlignment = GetHorizontalAlignment(benefitMiniCardModel.validityHozAlign),
                    Padding = new Thickness(0, benefitMiniCardModel.validityPaddingTop, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.4),
                    TextColor = parseColor(benefitMiniCardModel.validityTextColor, Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))),
                    Text = validFromValue,
                    IsVisible = benefitMiniCardModel.validityDisplay
                };
                layout.Children.Add(lblValidFrom);

                var sectionValidToLbl = new CustomLabel("BenefitMiniSection_ValidToLbl", pageId);
                var validToValue = string.Format(sectionValidToLbl.Text + " {0}",
                benifitModel.ExpiryDate == null ? "N/A" : benifitModel.ExpiryDate.Value.ToString("dd/MM/yyyy"));

                // The second line takes validityLineSpacing as its top padding, while the first
                // takes validityPaddingTop, so that setting controls the gap between the two
                // validity lines.
                var lblValidTo = new CustomLabel("BenefitMiniCard_Valid", pageId, null, null)
                {
                    FontSize = benefitMiniCardModel.validityFontSize <= 0 ? 14 : benefitMiniCardModel.validityFontSize,
                    HorizontalTextAlignment = GetHorizontalAlignment(benefitMiniCardModel.validityHozAlign),
                    Padding = new Thickness(0, benefitMiniCardModel.validityLineSpacing, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.4),
                    TextColor = parseColor(benefitMiniCardModel.validityTextColor, Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))),
                    Text = validToValue,
                    IsVisible = benefitMiniCardModel.validityDisplay
                };
                layout.Children.Add(lblValidTo);
            }
        }

        /// <summary>
        /// Rebuilds every mini card from scratch. An empty list leaves the section empty, and a
        /// repeated call never adds duplicates because the old cards are cleared first.
        /// </summary>
        public void UpdateListMiniCards(IList<BenifitModel> items)
        {
            layoutMiniCards.Children.Clear();

            foreach (var item in items)
            {
                CreateNewMiniCard(item);
            }
        }

        /// <summary>
        /// Adds an empty, zero-spacing container for mini cards. It stays empty until
        /// UpdateListMiniCards fills it.
        /// </summary>
        void BuildMiniCards()
        {
            layoutMiniCards = new CustomStackLayout();
            layoutMiniCards.Spacing = 0;
            contentContainer.Children.Add(layoutMiniCards);
        }

        /// <summary>
        /// Builds the horizontal benefit strip and adds it in its section position. Cells are only
        /// added later by UpdateBenefitList.
        /// </summary>
        void BuildBenefitList()
        {
            benefitScrollView = new CustomScrollView("BenefitScrollView", PageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = ScrollOrientation.Horizontal
            };
            // The configured strip height is adjusted to what will be shown. If the configured
            // height is 150 and the image is 100 high, hiding images leaves 50, and hiding names
            // sets the height to exactly 100.
            if (!App.Instance.appConfig.ShowBenefitImage)
            {
                var img = new CustomImage("BenefitImage", PageId);
                benefitScrollView.HeightRequest -= img.HeightRequest;
            }
            if (!App.Instance.appConfig.ShowBenefitName)
            {
                var img = new CustomImage("BenefitImage", PageId);
                benefitScrollView.HeightRequest = img.HeightRequest;
            }

            benefitsContainer = new CustomStackLayout("BenefitScrollViewContent", PageId)
            {
                Orientation = StackOrientation.Horizontal
            };
            benefitScrollView.Content = benefitsContainer;

            // The strip starts hidden unless the section is enabled and at least one of image or
            // name is shown.
            benefitScrollView.IsVisible = ShouldShowBenefitListView();

            contentContainer.Children.Add(benefitScrollView);
        }


        /// <summary>
        /// Builds one benefit cell, an image above a name truncated after two lines. The image and
        /// name are each shown according to the app configuration, and tapping anywhere on the cell
        /// calls tapCommand with this item.
        /// </summary>
        CustomStackLayout CreateBenefitCell(BenifitModel item, Action<BenifitModel> tapCommand)
        {
            var cell = new CustomStackLayout("BenefitCell", PageId);

            var image = new CustomImage("BenefitImage", PageId)
            {
                Source = item.GetImage(),
                IsVisible = App.Instance.appConfig.ShowBenefitImage,
            };
            cell.Children.Add(image);

            var label = new CustomLabel("BenefitLabel", PageId)
            {
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = item.Name,
                IsVisible = App.Instance.appConfig.ShowBenefitName,
                VerticalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Start,
            };
            cell.Children.Add(label);

            cell.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    tapCommand(item);
                })
            });

            return cell;
        }
        /// <summary>
        /// The strip shows only when ShowBenefitSection is on and ShowBenefitName or
        /// ShowBenefitImage is on; with both off the cells would be empty.
        /// </summary>
        bool ShouldShowBenefitListView()
        {
            if (!App.Instance.appConfig.ShowBenefitSection)
            {
                return false;
            }

            if (!App.Instance.appConfig.ShowBenefitName && !App.Instance.appConfig.ShowBenefitImage)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// A null or empty list hides the strip and returns before clearing, so earlier cells stay
        /// in the container but are not visible. Otherwise the cells are rebuilt, and each tap
        /// shows the benefit popup and records "Name(Code)" as a membership card access.
        /// </summary>
        public void UpdateBenefitList(IList<BenifitModel> benefitItems)
        {
            if (benefitItems == null || benefitItems.Count == 0)
            {
                if (benefitScrollView != null)
                {
                    benefitScrollView.IsVisible = false;
                }
                return;
            }

            benefitsContainer.Children.Clear();
            foreach (var item in benefitItems)
            {
                benefitsContainer.Children.Add(CreateBenefitCell(item, (bItem) =>
                {
                    HeaderPage.ShowPopupMessage(bItem.Description, null, null, "", "", bItem.Name);
                    TrackingManager.GetInstance().Access_My_MembershipCard(bItem.Name + "(" + bItem.Code + ")");
                }));
            }
            // The layout is forced so the horizontal scroll view measures the newly added cells.
            benefitScrollView.ForceLayout();
        }

        CustomLabel pointsSubHeaderLabel;
        /// <summary>
        /// Builds the sub header label that UpdateData later fills with the point balance and
        /// current tier. BuildSubviews always adds it above every configured section.
        /// </summary>
        void BuildPointsSubHeader()
        {
            pointsSubHeaderLabel = new CustomLabel("PointsSubHeaderLabel", pageId);
            var layout = new CustomStackLayout("PointsSubHeaderLayout", pageId);
            layout.Children.Add(pointsSubHeaderLabel);

            contentContainer.Children.Add(layout);
        }

        /// <summary>
        /// Inserts an empty spacer of the given height before a section. For example, 12 adds a
        /// 12-high stack, while zero or negative adds nothing.
        /// </summary>
        void CreatePaddingTopView(int paddingTop)
        {
            if (paddingTop <= 0)
            {
                return;
            }
            var layout = new StackLayout { Spacing = 0, HeightRequest = paddingTop };

            contentContainer.Children.Add(layout);
        }

        /// <summary>
        /// True only after BuildActionsGroup has run and the "MyNotificationsLayout" control is
        /// configured as visible; LoadNotifications uses it to decide whether to update the
        /// notification row.
        /// </summary>
        public bool IsShowNotificationMenu()
        {
            if (!isShow_SubMenu)
            {
                return false;
            }
            CustomAbsoluteLayout myNotificationsLayout = new CustomAbsoluteLayout("MyNotificationsLayout", pageId);
            return myNotificationsLayout.IsVisible;
        }

        protected void BuildSubviews()
        {
            BuildPointsSubHeader();
            GetListSections();
        }
        /// <summary>
        /// Builds each configured section in the order GetListOrderedSections returns, each one
        /// after its own top spacer. Because every builder appends to contentContainer, the screen
        /// order follows that configured order. Unknown section kinds still get their spacer but
        /// add nothing else.
        /// </summary>
        void GetListSections()
        {
            var listSections = App.Instance.appConfig.MyAccountSubTabConfig.GetListOrderedSections();
            foreach (var csection in listSections)
            {
                CreatePaddingTopView(csection.SectionPaddingTop);
                switch (csection.SectionEnum)
                {
                    case SectionEnum.MemberProgressBarSection:
                        BuildGlobalProgressBar();
                        break;
                    case SectionEnum.MemberVirtualCardSection:
                        // The expiry row is built before the card, so when it is shown it appears
                        // above the card.
                        BuildMemberExpiryLayout();
                        BuildMemberCard();
                        break;
                    case SectionEnum.BenefitMiniCardSection:
                        BuildMiniCards();
                        break;
                    case SectionEnum.BenefitSummarySection:
                        BuildBenefitList();
                        break;
                    case SectionEnum.MemberPointChancesSection:
                        // This one section builds three groups in a row: points and chances, total
                        // points, and total points with expiry date.
                        BuildPointsChancesGroup();
                        BuildTotalPointGroup();
                        BuildTotalPointAndExpiryDateGroup();
                        break;
                    case SectionEnum.MemberSubMenuSection:
                        BuildActionsGroup();
                        break;
                    case SectionEnum.MemberPointVoucherSection:
                        BuildMemberPointVoucherSection();
                        break;
                    case SectionEnum.MemberCarouselSubMenuSection:
                        BuildMemberCarouselSubMenuSection();
                        break;
                    case SectionEnum.MemberDynamicSectionCardSection:
                        BuildMemberDynamicSectionCardSection();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a horizontal "Title:" and value pair in size-14 text, with the title bold. Both
        /// parts share textColor, which falls back to black passed through
        /// ThemeManager.ConvertBlackToGreenColor.
        /// </summary>
        StackLayout createTitleAndContentLayout(string title, string content, string textColor, bool alignLeft = true)
        {
            var stackLayout = new StackLayout();
            stackLayout.Orientation = StackOrientation.Horizontal;
            stackLayout.HorizontalOptions = alignLeft ? LayoutOptions.Start : LayoutOptions.End;
            var labelTitle = new Label()
            {
                Text = title + ":",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = parseColor(textColor, Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))),
                FontAttributes = FontAttributes.Bold

            };
            stackLayout.Children.Add(labelTitle);
            var labelContent = new Label()
            {
                Text = content,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = parseColor(textColor, Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")))
            };
            stackLayout.Children.Add(labelContent);
            return stackLayout;
        }

        /// <summary>
        /// Reads configured text through a label built with the given control id. When that text is
        /// null or empty the default is used, so "SectionPointVoucher_PointsLabel" shows "Points"
        /// unless the page config gives it text.
        /// </summary>
        string getString(string controlID, string defaultVal)
        {
            var CustomLabel = new CustomLabel(controlID, pageId);
            if (string.IsNullOrEmpty(CustomLabel.Text))
            {
                return defaultVal;
            }
            return CustomLabel.Text;
        }
        /// <summary>
        /// Formats a date with the default format, except that any year of 9999 or later is shown
        /// as Message.Never.
        /// </summary>
        string ConvertExpiryText(DateTime date)
        {
            var text = date.ToString(DateTimeExtension.DefaultDateTimeFormat);
            if (date.Year >= 9999)
            {
                text = Message.Never;
            }
            return text;
        }
        /// <summary>
        /// Fills the points and vouchers card with a 2x2 grid: points and their expiry on the first
        /// row, and the voucher count and earliest voucher expiry on the second. It returns at once
        /// when the section was never built. The caller only reaches it with a non-null
        /// MembershipSummary.
        /// </summary>
        public void UpdateDataForMemberPointvouchersSection(MemberInfoResponse info)
        {
            if (contentLayout_PointVouchers == null)
            {
                return;
            }
            // The grid is rebuilt on every call, so repeated updates replace the old values
            // instead of adding to them.
            contentLayout_PointVouchers.Children.Clear();
            var textColor = App.Instance.appConfig.MyAccountSubTabConfig.MemberPointVoucherSection.TextColor;
            Grid grid = new Grid();
            grid.ColumnSpacing = 0;
            grid.RowSpacing = 0;

            // The left column takes the remaining width and the right column sizes to its content,
            // so the expiry pairs sit at the right edge.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            contentLayout_PointVouchers.Children.Add(grid);
            // The voucher count stays 0 when there is no voucher summary. The format string
            // defaults to "{0} Available", so 3 active records show "3 Available".
            int totalVouchers = 0;
            if (info.MembershipSummary.MembershipVoucherSummary != null)
            {
                totalVouchers = info.MembershipSummary.MembershipVoucherSummary.ActiveRecords;
            }
            var vouchersDataString = getString("SectionPointVoucher_VouchersData", "{0} Available");
            var vouchersAvail = string.Format(vouchersDataString, totalVouchers);

            var balance = CommonUtils.ConvertNumber(info.MembershipSummary.AccountSummary.balance);
            string expiry = "";
            // Point expiry uses the first entry of PointExpiries. Only when that list is null or
            // empty does it fall back to the membership expiry date, and it shows nothing when
            // that date is also missing.
            if (info.MembershipSummary.PointExpiries == null || info.MembershipSummary.PointExpiries?.Count == 0)
            {
                expiry = info.MembershipSummary.ExpiryDate.HasValue ? ConvertExpiryText(info.MembershipSummary.ExpiryDate.Value) : "";
            }
            else
            {
                expiry = ConvertExpiryText(info.MembershipSummary.PointExpiries[0].Expiry.Value);
            }
            // Without a voucher summary a default date is formatted first and then replaced by an
            // empty string, so the voucher expiry cell is blank.
            string expiryVoucher = ConvertExpiryText(info.MembershipSummary.MembershipVoucherSummary?.ActiveEarliestExpiry ?? default);
            if (info.MembershipSummary.MembershipVoucherSummary == null)
            {
                expiryVoucher = "";
            }

            grid.Children.Add(
                createTitleAndContentLayout(getString("SectionPointVoucher_PointsLabel", "Points"), balance, textColor), 0, 0);
            grid.Children.Add(
                createTitleAndContentLayout(getString("SectionPointVoucher_ExpiryLabel", "Expiry"), expiry, textColor), 1, 0);
            grid.Children.Add(
               createTitleAndContentLayout(getString("SectionPointVoucher_VouchersLabel", "Vouchers"), vouchersAvail, textColor), 0, 1);
            grid.Children.Add(
                createTitleAndContentLayout(getString("SectionPointVoucher_ExpiryLabel", "Expiry"), expiryVoucher, textColor), 1, 1);
        }
        StackLayout contentLayout_PointVouchers;
        /// <summary>
        /// Builds the empty bordered card for points and vouchers with the same two-frame border
        /// method as the mini cards. It keeps its inner stack in contentLayout_PointVouchers for
        /// UpdateDataForMemberPointvouchersSection to fill.
        /// </summary>
        void BuildMemberPointVoucherSection()
        {
            var layoutRoot = new CustomStackLayout
            {
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 0
            };
            contentContainer.Children.Add(layoutRoot);

            int cellMargin = 0;

            var layoutStackHorz = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(cellMargin, 0),
                Spacing = 0,
            };
            layoutRoot.Children.Add(layoutStackHorz);

            var model = App.Instance.appConfig.MyAccountSubTabConfig.MemberPointVoucherSection;
            var cardBorderRadius = model.CardBorderRadius;
            var cardBorderColor = model.CardBorderColor;
            var cardBorderWidth = model.CardBorderWidth;
            var cardBackgroundColor = model.CardBackgroundColor;
            var cardContentPadding = model.CardContentPadding;
            var textColor = model.TextColor;
            var cardBorderColorClr = parseColor(cardBorderColor, Color.White);
            // With no border width the outer frame is transparent. A transparent or missing card
            // colour then falls back to the container background.
            if (cardBorderWidth <= 0)
            {
                cardBorderColorClr = Color.Transparent;
            }
            var frame1 = new Frame()
            {
                Padding = 0,
                BackgroundColor = cardBorderColorClr,
                CornerRadius = cardBorderRadius,
                HasShadow = false,
            };

            layoutStackHorz.Children.Add(frame1);

            var cardBackgroundColorClr = parseColor(cardBackgroundColor, Color.Transparent);
            if (cardBackgroundColorClr == Color.Transparent)
            {
                cardBackgroundColorClr = contentContainer.BackgroundColor;
            }
            var frame2 = new Frame()
            {
                Margin = cardBorderWidth,
                BackgroundColor = cardBackgroundColorClr,
                CornerRadius = cardBorderRadius >= 2 ? cardBorderRadius - 2 : 0,
                HasShadow = false,
                Padding = 0,
                IsClippedToBounds = true
            };

            frame1.Content = frame2;

            var contentLayout = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            {
                contentLayout_PointVouchers = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(cardContentPadding, cardContentPadding),
                    Spacing = 0
                };
                contentLayout.Children.Add(contentLayout_PointVouchers, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);
                frame2.Content = contentLayout;
            }
        }
        /// <summary>
        /// Builds one carousel item: a bordered icon box with the item name below it, which calls
        /// tapCommand with the item when tapped. All sizes and colours come from the carousel
        /// sub-menu configuration.
        /// </summary>
        CustomStackLayout CreateSubMenuCell(MenuItem item, Action<MenuItem> tapCommand)
        {
            MemberCarouselSubMenuSection SubMenuSectionConfig = App.Instance.appConfig.MyAccountSubTabConfig.MemberCarouselSubMenuSection;
            var cardBorderRadius = SubMenuSectionConfig.ItemBorderRadius;
            var cardBorderColor = SubMenuSectionConfig.ItemBorderColor;
            var cardBorderWidth = SubMenuSectionConfig.ItemBorderWidth;
            var cardBackgroundColor = SubMenuSectionConfig.ItemBackgroundColor;
            var textColor = SubMenuSectionConfig.ItemTextColor;
            var cardContentPadding = SubMenuSectionConfig.ItemPadding;
            var itemBoundaryWidth = SubMenuSectionConfig.ItemBoundaryWidth;
            var imageWidth = SubMenuSectionConfig.ItemWidth;
            var imageHeight = SubMenuSectionConfig.ItemHeight;


            // The outer box is sized to hold the icon, its padding and the border on both sides.
            // For example, a 40-wide icon with padding 8 and border 1 gives 40 + 16 + 2 = 58.
            var bgLayoutWidth = imageWidth + cardContentPadding * 2 + cardBorderWidth * 2;
            var bgLayoutHeight = imageHeight + cardContentPadding * 2 + cardBorderWidth * 2;


            var item_layout = new CustomStackLayout()
            {
                Spacing = 5
            };

            var itemColor = parseColor(cardBackgroundColor, Color.Transparent);

            var itemBorderRadius = cardBorderRadius;
            var cardBorderColorClr = parseColor(cardBorderColor, Color.Transparent);
            // Unlike the section card, an unset item border colour here defaults to transparent,
            // and a zero or negative width also forces it transparent. The item background
            // likewise stays transparent instead of taking the container colour.
            if (cardBorderWidth <= 0)
            {
                cardBorderColorClr = Color.Transparent;
            }
            var frame1 = new Frame()
            {
                Padding = 0,
                BackgroundColor = cardBorderColorClr,
                CornerRadius = itemBorderRadius,
                HasShadow = false,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = bgLayoutWidth,
                HeightRequest = bgLayoutHeight

            };
            item_layout.Children.Add(frame1);

            var frame2 = new Frame()
            {
                Margin = cardBorderWidth,
                BackgroundColor = itemColor,
                CornerRadius = itemBorderRadius >= 2 ? itemBorderRadius - 2 : 0,
                HasShadow = false,
                Padding = 0,
                IsClippedToBounds = true
            };

            frame1.Content = frame2;

            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(cardContentPadding, cardContentPadding),
                Spacing = 0
            };
            var iconImg = new CachedImage()
            {
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0, 0),
                Source = item.IconName,
                WidthRequest = imageWidth,
                HeightRequest = imageHeight
            };

            layout.Children.Add(iconImg);

            frame2.Content = layout;

            // The caption is bold, size 12 and centred, and its width is set by ItemBoundaryWidth,
            // which spaces the items along the strip.
            var label = new Label()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = item.Name,
                VerticalTextAlignment = TextAlignment.Start,
                FontSize = 12,
                TextColor = parseColor(textColor, Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))),
                FontAttributes = FontAttributes.Bold,
                WidthRequest = itemBoundaryWidth
            };

            item_layout.Children.Add(label);


            item_layout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    tapCommand(item);
                })
            });
            return item_layout;
        }
        /// <summary>
        /// Builds the horizontally scrolling card of sub-menu icons from App.Instance.SubMenuItems
        /// as they are when this runs; items added later are not shown until the view is rebuilt.
        /// </summary>
        void BuildMemberCarouselSubMenuSection()
        {
            var layoutRoot = new CustomStackLayout
            {
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 5
            };
            contentContainer.Children.Add(layoutRoot);

            int cellMargin = 0;

            var layoutStackHorz = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(cellMargin, 0),
                Spacing = 0,
            };
            layoutRoot.Children.Add(layoutStackHorz);

            var model = App.Instance.appConfig.MyAccountSubTabConfig.MemberCarouselSubMenuSection;
            var cardBorderRadius = model.BorderRadius;
            var cardBorderColor = model.BorderColor;
            var cardBorderWidth = model.BorderWidth;
            var cardBackgroundColor = model.BackgroundColor;
            var cardContentPadding = model.ContentPadding;
            var cardBorderColorClr = parseColor(cardBorderColor, Color.White);
            if (cardBorderWidth <= 0)
            {
                cardBorderColorClr = Color.Transparent;
            }
            var frame1 = new Frame()
            {
                Padding = 0,
                BackgroundColor = cardBorderColorClr,
                CornerRadius = cardBorderRadius,
                HasShadow = false,
            };

            layoutStackHorz.Children.Add(frame1);

            var cardBackgroundColorClr = parseColor(cardBackgroundColor, Color.Transparent);
            if (cardBackgroundColorClr == Color.Transparent)
            {
                cardBackgroundColorClr = contentContainer.BackgroundColor;
            }
            var frame2 = new Frame()
            {
                Margin = cardBorderWidth,
                BackgroundColor = cardBackgroundColorClr,
                CornerRadius = cardBorderRadius >= 2 ? cardBorderRadius - 2 : 0,
                HasShadow = false,
                Padding = 0,
                IsClippedToBounds = true
            };

            frame1.Content = frame2;

            var items = App.Instance.SubMenuItems;
            var contentLayout = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand

            };
            {
                CustomScrollView scroll_horz = new CustomScrollView()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = ScrollOrientation.Horizontal,
                    Padding = new Thickness(cardContentPadding, cardContentPadding),
                };
                contentLayout.Children.Add(scroll_horz, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);
                frame2.Content = contentLayout;
                CustomStackLayout horz_layout = new CustomStackLayout()
                {
                    Orientation = StackOrientation.Horizontal
                };
                scroll_horz.Content = horz_layout;


                #region UPDATE ITEM MENU
                horz_layout.Children.Clear();
                foreach (var item in items)
                {
                    horz_layout.Children.Add(CreateSubMenuCell(item, (bItem) =>
                    {
                        // IsOpenSubMenu is true only while OnSubMenuAction runs, so code reached
                        // from that action can tell it was opened from this carousel.
                        TapManager.GetInstance().AllowOneShortDuration(() =>
                        {
                            App.Instance.IsOpenSubMenu = true;
                            App.Instance.MainContentPage.OnSubMenuAction(bItem);
                            App.Instance.IsOpenSubMenu = false;
                        });
                    }));
                }
                horz_layout.ForceLayout();
                #endregion
            }
        }

        /// <summary>
        /// Adds a stack that builds its dynamic content only once it has a real width, since
        /// DynamicHomeView needs that width when it is constructed.
        /// </summary>
        void BuildMemberDynamicSectionCardSection()
        {
            CustomStackLayout stack = new CustomStackLayout()
            {
                Margin = new Thickness(0, 0, 0, 0),
                Spacing = 0
            };
            contentContainer.Children.Add(stack);
            // SizeChanged can fire several times. The didBuildUI_DynamicHome flag makes only the
            // first time with configured sections build the view, and nothing is built while
            // GetListSections_MyAccount returns null.
            stack.SizeChanged += (object sender, EventArgs e) =>
            {
                if (!didBuildUI_DynamicHome
                    && App.Instance.appConfig.GetListSections_MyAccount() != null)
                {
                    // this event will be raised more than 1-time
                    double viewWidth = stack.Width;
                    // UI interactions inside the dynamic view are sent to tracking with only their
                    // interaction code, and load errors are shown through the header page.
                    Action<InteractionCode> onUIInteracted = (InteractionCode code) =>
                    {
                        TrackingManager.GetInstance().Tracking(code, null, null);
                    };

                    DynamicHomeView dynamicHome = new DynamicHomeView(viewWidth, onUIInteracted, err =>
                    {
                        HeaderPage.DisplayLoadError(err);
                    }, null);
                    dynamicHome.UpdateCarouselView(App.Instance.appConfig.GetListSections_MyAccount());
                    stack.Children.Add(dynamicHome);

                    // update flag
                    didBuildUI_DynamicHome = true;
                }
            };
        }

        #region Member expiry

        /// <summary>
        /// Adds a grey separator followed by a 50-high row with the point expiry caption on the
        /// left and a 120-wide button on the right that opens the voucher list.
        /// </summary>
        protected void BuildPointExpiryGroup()
        {

            var separator = new BoxView() { Color = Color.FromHex("bebebe") };
            separator.HeightRequest = 1;
            separator.Margin = new Thickness(marginValue, 5);
            separator.HorizontalOptions = LayoutOptions.Fill;
            contentContainer.Children.Add(separator);

            var PointExpiryLayout = new CustomStackLayout("PointExpiryLayout", pageId)
            {
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = 0,
                Padding = 0
            };

            contentContainer.Children.Add(PointExpiryLayout);

            var lbPointExpiry = new CustomLabel("PointExpiryLabel", pageId)
            {
                Margin = new Thickness(marginValue, 0),
                VerticalOptions = LayoutOptions.Center
            };
            PointExpiryLayout.Children.Add(lbPointExpiry);

            var btnMyPointExpiry = new CustomButton("Button_Submit_Id", pageId, null)
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 0, marginValue, 0),
                FontAttributes = FontAttributes.Bold,
                WidthRequest = 120
            };

            btnMyPointExpiry.Clicked += BtnUsePoints_Clicked;

            PointExpiryLayout.Children.Add(btnMyPointExpiry);
        }

        /// <summary>
        /// Opens the voucher list page through the app instance; the sender and arguments are not
        /// read.
        /// </summary>
        private void BtnUsePoints_Clicked(object sender, EventArgs eventArgs)
        {
            App.Instance.ShowVoucherListPage();
        }

        /// <summary>
        /// Builds the membership card only when its control is configured visible. The card spans
        /// the view width minus both page margins, for example 375 - 36 = 339 with the default
        /// margin, and the "ShowBackImage" label's visibility decides whether it gets a back image.
        /// </summary>
        protected void BuildMemberCard()
        {
            var isMembershipCardViewVisible = new CustomAbsoluteLayout("MembershipCardView", pageId).IsVisible;
            if (isMembershipCardViewVisible)
            {
                var ShowBackImage = new CustomLabel("ShowBackImage", pageId);
                var imgWidth = App.Instance.ViewWidth - marginValue * 2;
                var cardImageRatio = App.Instance.appConfig.MyAccountSubTabConfig.MemberVirtualCardSection.CardImageHeightWidthRatioAspect;
                membershipCardView = new MembershipCardView(cardImageRatio, "MembershipCardView", pageId, ShowBackImage.IsVisible, imgWidth);
                contentContainer.Children.Add(membershipCardView);
            }
        }

        /// <summary>
        /// Adds a caption and value row for membership expiry, unless the expiry is already shown
        /// on the card or the layout is configured hidden. In either of those cases
        /// MembershipExpiryValueLabel stays null.
        /// </summary>
        void BuildMemberExpiryLayout()
        {
            if (App.Instance.IsMemberExpiryDisplayedOnCard)
            {
                return;
            }
            CustomStackLayout memberExpiryLayout = new CustomStackLayout("MemberExpiryLayout", pageId);
            if (memberExpiryLayout.IsVisible)
            {
                CustomLabel MembershipExpiryDateLabel = new CustomLabel("MembershipExpiryDateLabel", pageId);
                MembershipExpiryValueLabel = new CustomLabel("MembershipExpiryDateValueLabel", pageId);
                memberExpiryLayout.Children.Add(MembershipExpiryDateLabel);
                memberExpiryLayout.Children.Add(MembershipExpiryValueLabel);

                contentContainer.Children.Add(memberExpiryLayout);
            }
        }
        #endregion
        /// <summary>
        /// Both progress layouts stay null until BuildGlobalProgressBar runs for a configured
        /// progress section; the update methods return early while they are null.
        /// </summary>
        public MembershipProgressLayout ProgressLayout;
        public MembershipProgressLayout RenewalProgressLayout;

        CustomStackLayout layoutProgressBar;
        CustomStackLayout layoutRenewalProgressBar;
        CustomStackLayout layoutGlobalProgressBar;
        /// <summary>
        /// Set once the dynamic home view has been added, so later SizeChanged events do not add a
        /// second one.
        /// </summary>
        private Boolean didBuildUI_DynamicHome;
        /// <summary>
        /// Becomes true only when BuildActionsGroup runs; IsShowNotificationMenu returns false
        /// until then.
        /// </summary>
        private Boolean isShow_SubMenu;

        /// <summary>
        /// Creates the hidden membership progress bar inside its own wrapper, which copies the
        /// bar's background, and appends it to layoutGlobalProgressBar. It relies on
        /// BuildGlobalProgressBar having created that container first.
        /// </summary>
        public virtual void BuildProgressLayout()
        {
            ProgressLayout = new MembershipProgressLayout(60, pageId);
            ProgressLayout.VerticalOptions = LayoutOptions.Start;
            ProgressLayout.IsVisible = false;

            layoutProgressBar = new CustomStackLayout("LayoutProgressBar", pageId)
            {
                BackgroundColor = ProgressLayout.BackgroundColor
            };
            layoutProgressBar.Children.Add(ProgressLayout);
            layoutGlobalProgressBar.Children.Add(layoutProgressBar);
        }




        /// <summary>
        /// Same as BuildProgressLayout but for the renewal bar. It is added after the membership
        /// bar, so it sits below it unless UpdateData moves it up.
        /// </summary>
        public virtual void BuildRenewalProgressLayout()
        {
            RenewalProgressLayout = new MembershipProgressLayout(60, pageId);
            RenewalProgressLayout.VerticalOptions = LayoutOptions.Start;
            RenewalProgressLayout.IsVisible = false;

            layoutRenewalProgressBar = new CustomStackLayout("LayoutRenewalProgressBar", pageId)
            {
                BackgroundColor = RenewalProgressLayout.BackgroundColor
            };
            layoutRenewalProgressBar.Children.Add(RenewalProgressLayout);
            layoutGlobalProgressBar.Children.Add(layoutRenewalProgressBar);
        }




        /// <summary>
        /// Creates the shared container before the two bar builders, which append to it. The
        /// membership bar is added first and the renewal bar second.
        /// </summary>
        void BuildGlobalProgressBar()
        {
            layoutGlobalProgressBar = new CustomStackLayout() { Spacing = 0 };
            contentContainer.Children.Add(layoutGlobalProgressBar);
            BuildProgressLayout();
            BuildRenewalProgressLayout();
        }



        #region Total Point Group

        /// <summary>
        /// Builds centred placeholder labels reading "0 Points" and "0 Chances"; UpdateData
        /// replaces them with values from the header bar. The points label is created in every case
        /// but only added when summary points are visible.
        /// </summary>
        protected void BuildPointsChancesGroup()
        {
            var layout = new CustomStackLayout("MyAccount_PointsChancesLayout", pageId)
            {
                Padding = new Thickness(0, 0),
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0
            };

            PointsLabel = new CustomLabel("MyAccount_PointsChancesLabel", pageId)
            {
                Text = "0 Points",
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            ChancesLabel = new CustomLabel("MyAccount_ChancesLabel", pageId)
            {
                Text = "0 Chances",
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            if (App.Instance.IsSummaryPointVisible)
            {
                layout.Children.Add(PointsLabel);
            }

            layout.Children.Add(ChancesLabel);
            contentContainer.Children.Add(layout);
        }

        /// <summary>
        /// Null until their builders run, and UpdateData checks each one before writing to it.
        /// </summary>
        protected CustomLabel PointsLabel { get; set; }
        protected CustomLabel ChancesLabel { get; set; }
        CustomLabel totalPointValueLb, totalPointValueLb2;
        CustomLabel expDateValueLb;
        /// <summary>
        /// Adds a centred caption with the total point value under it; UpdateData writes the
        /// formatted point balance into totalPointValueLb.
        /// </summary>
        void BuildTotalPointGroup()
        {
            var layout = new CustomStackLayout("PointUnderMembershipCard", pageId)
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 0)
            };
            contentContainer.Children.Add(layout);

            var totalPointLb = new CustomLabel("TotalPointLabel", pageId)
            {
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1)
            };
            layout.Children.Add(totalPointLb);

            totalPointValueLb = new CustomLabel("TotalPointValueLabel", pageId)
            {
                HeightRequest = 42,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(0.84f)
            };
            layout.Children.Add(totalPointValueLb);
        }

        /// <summary>
        /// Builds a two-column row with total points on the left and the latest expiry on the
        /// right, each half of the card width. It does nothing unless the
        /// "PointAndExpiryUnderMembershipCard" control exists for this page.
        /// </summary>
        void BuildTotalPointAndExpiryDateGroup()
        {
            if (!App.Instance.IsExistControlID("PointAndExpiryUnderMembershipCard", pageId))
            {
                return;
            }

            var imgWidth = App.Instance.ViewWidth - marginValue * 2;
            var layout = new CustomStackLayout("PointAndExpiryUnderMembershipCard", pageId)
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Horizontal,
                WidthRequest = imgWidth
            };
            contentContainer.Children.Add(layout);
            {
                var layoutLeftGroup = new CustomStackLayout()
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0,
                    WidthRequest = imgWidth / 2
                };

                layout.Children.Add(layoutLeftGroup);
                {
                    var totalPointLb = new CustomLabel("TotalPointLabel", pageId)
                    {
                        CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1)
                    };
                    layoutLeftGroup.Children.Add(totalPointLb);

                    totalPointValueLb2 = new CustomLabel("TotalPointValueLabel", pageId)
                    {
                        HeightRequest = 42,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(0.84f)
                    };
                    layoutLeftGroup.Children.Add(totalPointValueLb2);
                }

                var layoutRightGroup = new CustomStackLayout()
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0,
                    WidthRequest = imgWidth / 2
                };

                layout.Children.Add(layoutRightGroup);
                {
                    var totalPointLb = new CustomLabel("LatestExpiryLabel", pageId)
                    {
                        CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1)
                    };
                    layoutRightGroup.Children.Add(totalPointLb);

                    // The expiry value reuses the "TotalPointValueLabel" id, so it is styled like
                    // the point value; UpdateData fills it with a point expiry date.
                    expDateValueLb = new CustomLabel("TotalPointValueLabel", pageId)
                    {
                        HeightRequest = 42,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(0.84f)
                    };
                    layoutRightGroup.Children.Add(expDateValueLb);
                }
            }
        }

        #endregion

        /// <summary>
        /// Stores the current UTC time as the last prompt time. It runs before the popup is shown,
        /// so the reminder interval starts counting whether the user accepts or cancels.
        /// </summary>
        public void TrackingLastNotificationCheckingTime()
        {
            Preferences.Set(LastNotificationCheckingTime, DateTime.UtcNow);
        }

        /// <summary>
        /// Returns DateTime.MinValue when nothing has been stored, which ShowNotificationCheckPopup
        /// reads as never prompted.
        /// </summary>
        DateTime GetLastNotificationCheckingTime()
        {
            return Preferences.Get(LastNotificationCheckingTime, DateTime.MinValue);
        }

        /// <summary>
        /// Reads the number of days between prompts from the configured label text. Text that does
        /// not parse as an integer is caught and gives 0, which stops any prompt after the first.
        /// </summary>
        int getRemindDaysConfig()
        {
            int remindDays = 0;

            try
            {
                remindDays = int.Parse(new CustomLabel("NotificationCheck_Popup_DaysBetweenPopup", pageId).Text);
            }
            catch (Exception)
            {
            }

            return remindDays;
        }

        /// <summary>
        /// Decides whether to ask the user to enable app notifications, and if so records the time
        /// and shows a popup whose OK button opens the notification settings.
        /// </summary>
        void ShowNotificationCheckPopup()
        {
            // The prompt only runs when the page config has a "NotificationCheck_Popup_Enabled"
            // element marked visible for this pageId.
            var model = App.Instance.appConfig.PageConfigs.Where(item => item.PageId == pageId).FirstOrDefault().Elements.Where(item => item.ControlId == "NotificationCheck_Popup_Enabled").FirstOrDefault();
            if (model == null || !model.IsVisible)
            {
                return;
            }

            var deviceDependency = DependencyService.Get<IDevice>();

            // When the device dependency reports notifications as enabled, no prompt is shown and
            // no time is stored.
            var isAppSettingsNotificationEnabled = deviceDependency.GetApplicationNotificationSettings();
            if (isAppSettingsNotificationEnabled)
            {
                return;
            }

            var lastCheckTime = GetLastNotificationCheckingTime();

            // A first prompt is shown no matter what the day setting is. After that, a day setting
            // of zero or less means the prompt never shows again.
            if (lastCheckTime != DateTime.MinValue)
            {
                var remindDays = getRemindDaysConfig();
                if (remindDays <= 0)
                {
                    return;
                }

                // The remaining time is the configured days minus the days since the last prompt.
                // With 7 days configured, 3 days elapsed leaves 4 and skips the prompt, while 7.2
                // days elapsed leaves -0.2 and shows it.
                var timeSpan = DateTime.UtcNow - lastCheckTime;
                var remindDaysRemainSpan = remindDays - timeSpan.TotalDays;
                if (remindDaysRemainSpan >= 1)
                {
                    return;
                }
                // With less than one day left, for example 0.6, the prompt is still skipped if the
                // last prompt fell on the same day of the month as today in UTC. Only the day
                // number is compared, not the month.
                if (remindDaysRemainSpan > 0 && remindDaysRemainSpan < 1 && lastCheckTime.Day == DateTime.UtcNow.Day)
                {
                    return;
                }
            }

            var popupTitle = new CustomLabel("NotificationCheck_Popup_Header", pageId).Text;
            var popupText = new CustomLabel("NotificationCheck_Popup_Description", pageId).Text;
            var popupOkText = new CustomLabel("NotificationCheck_Popup_ButtonSetting", pageId).Text;
            var popupCancelText = new CustomLabel("NotificationCheck_Popup_ButtonCancel", pageId).Text;

            TrackingLastNotificationCheckingTime();
            ShowPopupMessage(popupText, () =>
            {
                deviceDependency.OpenAppNotificationSettings();
            }, () => { }, popupOkText, popupCancelText, popupTitle);
        }

        /// <summary>
        /// Every popup from this view is routed to the parent page's ShowPopupMessage_V2 with a
        /// final true flag. When there is no parent page nothing is shown.
        /// </summary>
        public override void ShowPopupMessage(string msg, Action callbackOK = null, Action callbackCancel = null, string okString = "", string cancelString = "", string title = null)
        {
            parentPage?.ShowPopupMessage_V2(msg, callbackOK, callbackCancel, okString, cancelString, title, true);
        }

        /// <summary>
        /// Each time the page appears: preload the profile if it is not cached, reload user info,
        /// refresh the unread count, mark this menu as selected, and check the notification prompt.
        /// </summary>
        public override void Appearing()
        {
            if (!WalletExtension.DataCachedWithKey("ProfileInfo"))
            {
                // The profile preload is started on the main thread and not awaited, so the user
                // info load below starts without waiting for it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ViewModel.PreloadProfileInfoAsync();
                });
            }

            // Same load as ReloadData but without a spinner to stop, and with false as the last
            // argument.
            HeaderPage.LoadData("UserInfo",
               async () =>
               {
                   return await ViewModel.LoadUserInfoAsync("Loading data...");
               },
               (data) =>
               {
                   ViewModel.FinishLoadData(data);
               }, false
           );
            App.Instance.GetNumberUnreadMsgAndUpdateUI();
            App.Instance.SelectedMenuId = menuID_Parent;

            ShowNotificationCheckPopup();
        }

        /// <summary>
        /// The selected menu id is cleared only if it still belongs to this page, so a selection
        /// already made by another page is left alone.
        /// </summary>
        public override void Disappearing()
        {
            base.Disappearing();
            if (App.Instance.SelectedMenuId != null && App.Instance.SelectedMenuId.Equals(menuID_Parent))
            {
                App.Instance.SelectedMenuId = null;
            }
        }

        CustomLabel _lbNotificaitons;

        /// <summary>
        /// Writes the notification row text as the configured label text, or "Notifications" when
        /// that is empty, adding the unread count in brackets when it is positive. For example, 3
        /// unread gives "Notifications (3)". It does nothing when the notification menu is not
        /// shown or its label was never created.
        /// </summary>
        public void LoadNotifications()
        {
            if (!IsShowNotificationMenu())
            {
                return;
            }

            if (_lbNotificaitons != null)
            {
                _lbNotificaitons.Text = "";

                var count = App.Instance.Number_UnReadMessage;
                var lb = new CustomLabel("MyNotificationsLabel", pageId);
                string defaultNotification = "Notifications";
                if (!string.IsNullOrEmpty(lb.Text))
                {
                    defaultNotification = lb.Text;
                }

                if (count <= 0)
                {
                    _lbNotificaitons.Text = defaultNotification;
                }
                else
                {
                    _lbNotificaitons.Text = defaultNotification + " (" + count.ToString() + ")";
                }
            }
        }

        /// <summary>
        /// Builds the vertical list of action rows in a fixed order, from points down to log out;
        /// each row is hidden when its configured label text is empty. It also turns on
        /// isShow_SubMenu.
        /// </summary>
        void BuildActionsGroup()
        {
            isShow_SubMenu = true;

            var contentLayout = new CustomStackLayout
            {
                Padding = new Thickness(marginValue, 0, marginValue, 0),
                Spacing = 0
            };

            var myPointsLayout = CreateLabelGroup("MyPointsLayout", "MyPointsLabel", ViewModel.HandleMyPointsTap);
            contentLayout.Children.Add(myPointsLayout);

            MenuItem menuRow1 = null;
            // The rewards row is added only when the app menu has an item whose Id is
            // "menu_vouchers".
            WalletExtension.TryGetValue(App.Instance.MenuItems, "Id", "menu_vouchers", out menuRow1);

            if (menuRow1 != null)
            {
                var myRewardsLayout = CreateLabelGroup("MyRewardLayout", "MyRewardLabel", ViewModel.HandleMyRewardsTap);
                contentLayout.Children.Add(myRewardsLayout);
            }

            var myBenifitLayout = CreateLabelGroup("MyBenifitLayout", "MyBenifitLabel", ViewModel.HandleMyBenifitTap);
            contentLayout.Children.Add(myBenifitLayout);

            var tierBenifitLayout = CreateLabelGroup("TierBenifitLayout", "TierBenifitLabel", async () =>
            {
                await ViewModel.HandleTierBenifitTap();
            });
            contentLayout.Children.Add(tierBenifitLayout);

            var myPurchaseLayout = CreateLabelGroup("MyPurchasesLayout", "MyPurchasesLabel", ViewModel.HandleMyPurchasesTap);
            contentLayout.Children.Add(myPurchaseLayout);


            StoredValueAccountSection StoredValueAccountConfig = App.Instance.appConfig.MyAccountSubTabConfig.StoredValueAccountSection;
            // An empty container for stored value accounts is inserted between purchases and
            // notifications when that section is configured; UpdateData fills it with one row per
            // account name.
            if (StoredValueAccountConfig != null && StoredValueAccountConfig.listAccounts.ShowSection)
            {
                _layoutStoredValueAccount = new CustomStackLayout() { Spacing = 0 };
                contentLayout.Children.Add(_layoutStoredValueAccount);
            }
            var myMessagesLayout = CreateLabelGroup("MyNotificationsLayout", "MyNotificationsLabel", ViewModel.HandleMyMessagesTap);
            contentLayout.Children.Add(myMessagesLayout);

            var myProfileLayout = CreateLabelGroup("MyProfileLayout", "MyProfileLabel", ViewModel.HandleMyProfileTap);
            contentLayout.Children.Add(myProfileLayout);


            var myPrefLayout = CreateLabelGroup("MyPrefLayout", "MyPrefLabel", ViewModel.HandleMyPrefTap);
            contentLayout.Children.Add(myPrefLayout);


            var myMemershipInfoLayout = CreateLabelGroup("MembershipInfoLayout", "MembershipInfoLabel", async () =>
            {
                await ViewModel.HandleAboutMembershipTap();
            });
            contentLayout.Children.Add(myMemershipInfoLayout);

            var contactUsLayout = CreateLabelGroup("ContactUsLayout", "ContactUsLabel", ViewModel.HandleContactUsTap);
            contentLayout.Children.Add(contactUsLayout);
            var FAQLayout = CreateLabelGroup("FAQLayout", "FAQLabel", async () =>
           {
               await ViewModel.HandleFAQTap();
           });
            contentLayout.Children.Add(FAQLayout);
            var privacyPolicyLayout = CreateLabelGroup("PrivacyPolicyLayout", "PrivacyPolicyLabel", async () =>
            {
                await ViewModel.HandlePrivacyPolicyTap();
            });
            contentLayout.Children.Add(privacyPolicyLayout);
            var termsOfUseLayout = CreateLabelGroup("TermsOfUseLayout", "TermsOfUseLabel", async () =>
            {
                await ViewModel.HandleTermsOfUseTap();
            });
            contentLayout.Children.Add(termsOfUseLayout);

            var logoutLayout = CreateLabelGroup("LogOutLayout", "LogOutLabel", ViewModel.HandleLogOut, true);
            contentLayout.Children.Add(logoutLayout);

            contentContainer.Children.Add(contentLayout);
        }
        /// <summary>
        /// Lets other code open the messages screen through the same view model handler the
        /// notifications row uses.
        /// </summary>
        public void gotoMyNotificationLayout()
        {
            ViewModel.HandleMyMessagesTap();
        }
        public void gotoMyProfileLayout()
        {
            ViewModel.HandleMyProfileTap();
        }
        #region Stored value account
        CustomStackLayout _layoutStoredValueAccount;
        /// <summary>
        /// Masks an account number by keeping its last 8 characters behind a "*". For example,
        /// "1234567890" gives "*34567890", while numbers of 8 characters or fewer are returned
        /// unchanged.
        /// </summary>
        string convertAccountNumberText(string accNumber)
        {
            var NumberOfVisibleDigits = 8;
            if (accNumber.Length <= NumberOfVisibleDigits)
            {
                return accNumber;
            }
            var result = accNumber.Substring(accNumber.Length - NumberOfVisibleDigits);
            return "*" + result;
        }
        /// <summary>
        /// Builds one action-style row for a single stored value account, showing "Name: " followed
        /// by the amount in bold. Tapping sets the next header title to the label text and passes
        /// the account to the view model.
        /// </summary>
        CustomAbsoluteLayout CreateLabelGroupForStoredValueAccount(MemberStoredValueAccount item)
        {
            CustomAbsoluteLayout storedValueAccountLayout = new CustomAbsoluteLayout("StoredValueAccountLayout", pageId);

            var storedValueAccountLabel = new CustomLabel("StoredValueAccountLabel", pageId)
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))
            };
            FormattedString accountInfoString = new FormattedString();
            accountInfoString.Spans.Add(new Span { Text = item.Name + ": ", FontFamily = storedValueAccountLabel.FontFamily, FontSize = storedValueAccountLabel.FontSize, ForegroundColor = storedValueAccountLabel.TextColor });
            // The amount always has two decimals and a dot, whatever the device culture, so 12.5
            // shows as "12.50" after the currency.
            accountInfoString.Spans.Add(new Span { Text = item.Currency + " " + item.Amount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), FontFamily = "OpenSans-SemiBold".DeviceFontFamilyValue(), FontSize = storedValueAccountLabel.FontSize, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold });
            storedValueAccountLabel.FormattedText = accountInfoString;
            // The separator is a full-width line pinned to the bottom edge: the y of 1 and the
            // width are proportional, while the height of 1 is absolute.
            storedValueAccountLayout.Children.Add(new CustomBoxView("ActionSeparator", pageId), new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);

            var rightArrow = new Image()
            {
                Source = "right_arrow.png".ImageResourceForImageName(),
                Aspect = Aspect.AspectFit
            };

            // The arrow size depends on the package, 30x15 for the two checked package names and
            // 24x24 otherwise, and it is pinned to the right edge, vertically centred.
            string packageName = Hardware.GetPackageName();
            if (packageName.Equals("com.example.loyalty.uat") || packageName.Equals("com.example.loyalty"))
            {
                storedValueAccountLayout.Children.Add(rightArrow, new Rectangle(1.0, 0.5, 30, 15), AbsoluteLayoutFlags.PositionProportional);
            }
            else
            {
                storedValueAccountLayout.Children.Add(rightArrow, new Rectangle(1.0, 0.5, 24, 24), AbsoluteLayoutFlags.PositionProportional);
            }
            storedValueAccountLayout.Children.Add(storedValueAccountLabel, new Rectangle(0, 0.5, 1, 1), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.SizeProportional);

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                TapManager.GetInstance().AllowOneShortDuration(() =>
                {
                    App.Instance.NextHeaderTitle = storedValueAccountLabel.Text;
                    ViewModel.HandleStoredValueAccountTap(item);
                });
            };
            storedValueAccountLabel.GestureRecognizers.Add(tapGestureRecognizer);

            return storedValueAccountLayout;
        }

        /// <summary>
        /// Builds one taller row for several accounts that share a name: the name as a header, then
        /// a sub-row for each account with its masked number, amount and an arrow.
        /// </summary>
        CustomAbsoluteLayout CreateLabelGroupForStoredValueAccount_WithManyItems(IGrouping<string, MemberStoredValueAccount> group)
        {
            // Every member of a GroupBy group has the group's key as its name, so this equals the
            // number of accounts in the group.
            var manyItemsCount = group.Count(i => i.Name == group.Key);
            CustomAbsoluteLayout storedValueAccountLayout = new CustomAbsoluteLayout("StoredValueAccountLayout", pageId);

            // The configured row height grows by 30 for each account. For example, a base of 50
            // with 3 accounts gives 140.
            storedValueAccountLayout.HeightRequest = (storedValueAccountLayout.HeightRequest) + 30 * manyItemsCount;

            storedValueAccountLayout.Children.Add(new CustomBoxView("ActionSeparator", pageId), new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);

            var innerStackLayout = new CustomStackLayout()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            storedValueAccountLayout.Children.Add(innerStackLayout, new Rectangle(0, 0.5, 1, 1), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.SizeProportional);

            var storedValueAccountLabel = new CustomLabel("StoredValueAccountLabel", pageId)
            {
                VerticalTextAlignment = TextAlignment.Center,
                Text = group.Key + ":",
                Margin = new Thickness(0, 0, 0, 5)
            };
            innerStackLayout.Children.Add(storedValueAccountLabel);

            foreach (var item in group)
            {
                var childLayout = new CustomStackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 4), HorizontalOptions = LayoutOptions.FillAndExpand };
                innerStackLayout.Children.Add(childLayout);

                var subStackLayout = new CustomLabel("StoredValueAccountLabel", pageId)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                    Padding = new Thickness(40, 0, 0, 0)
                };
                FormattedString accountInfoString = new FormattedString();
                // Tabs separate the masked number from the amount, and the amount uses the same
                // invariant two-decimal format as single rows.
                accountInfoString.Spans.Add(new Span { Text = convertAccountNumberText(item.AccountNumber) + " \t\t\t\t", FontFamily = subStackLayout.FontFamily, FontSize = subStackLayout.FontSize, ForegroundColor = subStackLayout.TextColor });
                accountInfoString.Spans.Add(new Span { Text = item.Currency + " " + item.Amount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), FontFamily = "OpenSans-SemiBold".DeviceFontFamilyValue(), FontSize = subStackLayout.FontSize, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold });
                subStackLayout.FormattedText = accountInfoString;
                childLayout.Children.Add(subStackLayout);

                var rightArrow = new Image()
                {
                    Source = "right_arrow.png".ImageResourceForImageName(),
                    Aspect = Aspect.AspectFit,
                    WidthRequest = 24,
                    HeightRequest = 24

                };
                childLayout.Children.Add(rightArrow);

                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                // Each sub-row is tapped on its own and passes only its own account, without
                // setting the next header title.
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    TapManager.GetInstance().AllowOneShortDuration(() =>
                    {
                        ViewModel.HandleStoredValueAccountTap(item);
                    });
                };
                childLayout.GestureRecognizers.Add(tapGestureRecognizer);
            }
            return storedValueAccountLayout;
        }
        #endregion

        /// <summary>
        /// Builds one action row: the configured label filling the row, a right arrow and a bottom
        /// separator. Its tap sets the next header title to the label text before running the
        /// action.
        /// </summary>
        CustomAbsoluteLayout CreateLabelGroup(string containerId, string labelId, Action labelTapAction, bool isLastRow = false)
        {
            CustomAbsoluteLayout rootLayout = new CustomAbsoluteLayout(containerId, pageId);

            var contentLabel = new CustomLabel(labelId, pageId)
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))
            };


            rootLayout.Children.Add(new CustomBoxView("ActionSeparator", pageId), new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);

            var rightArrow = new Image()
            {
                Source = "right_arrow.png".ImageResourceForImageName(),
                Aspect = Aspect.AspectFit
            };
            string packageName = Hardware.GetPackageName();
            if (packageName.Equals("com.example.loyalty.uat") || packageName.Equals("com.example.loyalty"))
            {
                rootLayout.Children.Add(rightArrow, new Rectangle(1.0, 0.5, 30, 15), AbsoluteLayoutFlags.PositionProportional);
            }
            else
            {
                rootLayout.Children.Add(rightArrow, new Rectangle(1.0, 0.5, 24, 24), AbsoluteLayoutFlags.PositionProportional);
            }

            // The label is added last and fills the whole row through its proportional size, so
            // taps anywhere on it reach the recognizer below.
            rootLayout.Children.Add(contentLabel, new Rectangle(0, 0.5, 1, 1), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.SizeProportional);

            // A null action leaves the row with nothing to run on tap.
            if (labelTapAction != null)
            {
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    TapManager.GetInstance().AllowOneShortDuration(() =>
                    {
                        App.Instance.NextHeaderTitle = contentLabel.Text;
                        labelTapAction();
                    });
                };

                contentLabel.GestureRecognizers.Add(tapGestureRecognizer);
            }

            // A row whose configured label text is empty is hidden, which is how individual
            // actions are turned off through configuration.
            if (string.IsNullOrEmpty(contentLabel.Text))
            {
                rootLayout.IsVisible = false;
            }

            // The notifications label is kept so LoadNotifications can later add the unread count
            // to its text.
            if (labelId.Equals("MyNotificationsLabel"))
            {
                _lbNotificaitons = contentLabel;
            }

            return rootLayout;
        }

        /// <summary>
        /// Root stack for every section. Builders only append to it, so the order in which they run
        /// is the order on screen.
        /// </summary>
        protected CustomStackLayout contentContainer = new CustomStackLayout()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 0
        };

        protected ListView ExpiryListView { get; set; }

        /// <summary>
        /// The default of 18 is replaced in the constructor depending on the package name.
        /// </summary>
        protected int marginValue = 18;
        protected string pageId = "MyAccountPage";
        string menuID_Parent = "";

        /// <summary>
        /// Fills the membership card with the member's name, a QR value, the tier caption, the
        /// background image and text colours. Any exception inside the try is caught and dropped,
        /// which can leave the card partly updated.
        /// </summary>
        void UpdateCardView(string currentMembership, ProfileSummary profileSummary, MembershipSummary membership)
        {
            membershipCardView.UserName = profileSummary?.FirstName + " " + profileSummary?.LastName;
            membershipCardView.QRCodeValue = membershipCardView.getQRCodeData(AppSettings.Instance.CustomerNumber, membership?.MemberNo);
            try
            {
                // The resource is chosen by matching the membership type without regard to case.
                // When no resource matches, the first configured resource is used.
                var membershipResource = MobileSetting.Instance.MembershipResources?
                    .Where(x => membership.Type.Equals(x.MembershipType, StringComparison.CurrentCultureIgnoreCase))
                    .FirstOrDefault();
                if (membershipResource == null)
                {
                    membershipResource = MobileSetting.Instance.MembershipResources.ElementAt(0);
                }

                var captionLabel = new CustomLabel("MembershipCaption", pageId);
                var caption = captionLabel.Text;
                // The caption template's "{Tier}" placeholder is replaced with the resource's
                // membership type, so "{Tier} Member" can become "Gold Member".
                caption = caption?.Replace("{Tier}", membershipResource?.MembershipType);
                if (membershipCardView.lbMembership != null)
                {
                    membershipCardView.lbMembership.Text = caption;
                }

                membershipCardView.FrontCustomerNumberLabel.Text = AppSettings.Instance.CustomerNumber;
                membershipCardView.layoutCustomerNumber.IsVisible = true;

                var imageUrl = membershipResource?.MembershipImageURL;
                // A "Premium" membership with an image URL switches the front labels and the name
                // to white.
                if (imageUrl != null && "Premium".Equals(membership.Type, StringComparison.CurrentCultureIgnoreCase))
                {
                    membershipCardView.LeftFrontLabel.TextColor = Color.White;
                    membershipCardView.RightFrontLabel.TextColor = Color.White;
                    membershipCardView.NameLabel.TextColor = Color.White;
                }
                membershipCardView.BackgroundImage.Source = imageUrl;
                membershipCardView.BackgroundBackImage.Source = imageUrl;
                membershipCardView.BackgroundImage.Opacity = 1;

                membershipCardView.ApplyTextColorCustomerName(membershipResource?.NameDisplayColor, membershipResource.NameDisplayFontSize);
                membershipCardView.ApplyTextColorCustomerNumber(membershipResource?.CustomerNoDisplayColor, membershipResource.CustomerNoDisplayFontSize, membershipResource?.CustomerNoCaptionDisplayColor, membershipResource.CustomerNoCaptionDisplayFontSize);
                membershipCardView.ApplyTextColorMemberExpiry(membershipResource?.ExpiryDisplayColor, membershipResource.ExpiryDisplayFontSize, membershipResource?.ExpiryCaptionDisplayColor, membershipResource.ExpiryCaptionDisplayFontSize);
                membershipCardView.ApplyTextColorMemberTier(membershipResource?.TierDisplayColor, membershipResource.TierDisplayFontSize, membershipResource?.TierCaptionDisplayColor, membershipResource.TierCaptionDisplayFontSize, membershipResource?.MembershipType);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes a member info response into every built control, skipping any that are null. The
        /// membership-dependent parts run only when MembershipSummary is present; stored value
        /// accounts and the two progress bars are updated in every call.
        /// </summary>
        public virtual void UpdateData(MemberInfoResponse response, HeaderLayout headerBarLayout)
        {
            var ProfileInfo = response.ProfileSummary;
            var MembershipInfo = response.MembershipSummary;
            var QualificationInfo = response.QualificationInfo;
            var RenewalInfo = response.RenewalQualificationInfo;


            var storedValueAccounts = response.MemberStoredValueAccounts;
            var membershipVoucherSummary = response.MembershipSummary?.MembershipVoucherSummary;
            if (MembershipInfo != null)
            {
                headerBarLayout.UpdateUI();
                UpdateDataForMemberPointvouchersSection(response);
                if (pointsSubHeaderLabel != null)
                {
                    // The sub header reads the points with a thousands separator, for example
                    // 12345 as "12,345 Points" under an English culture, followed by " | " and the
                    // current tier when one is known.
                    var basicFormat = string.Format("{0:n0}", AppSettings.Instance.UserPoints);
                    var balanceText = basicFormat + " Points";
                    pointsSubHeaderLabel.Text = balanceText;
                    if (!string.IsNullOrEmpty(QualificationInfo?.CurrentMembership))
                    {
                        pointsSubHeaderLabel.Text += " | " + QualificationInfo.CurrentMembership;
                    }
                }

                if (totalPointValueLb != null)
                {
                    totalPointValueLb.Text = CommonUtils.ConvertNumber(AppSettings.Instance.UserPoints);
                }

                if (totalPointValueLb2 != null)
                {
                    totalPointValueLb2.Text = CommonUtils.ConvertNumber(AppSettings.Instance.UserPoints);
                }

                if (expDateValueLb != null)
                {
                    var dateFormat = App.Instance.MemberExpiryTextSetting.DateFormatString ?? DateTimeExtension.DefaultDateTimeFormat;

                    // When the "LatestExpiryLabel_ReverseEarliest" control is visible the first
                    // point expiry is shown, otherwise the last one. A missing list or date leaves
                    // the text empty.
                    var showLetestExpiryLabel = new CustomLabel("LatestExpiryLabel_ReverseEarliest", pageId)?.IsVisible ?? false;
                    if (showLetestExpiryLabel)
                    {
                        expDateValueLb.Text = MembershipInfo?.PointExpiries?.FirstOrDefault()?.Expiry?.ToString(dateFormat) ?? "";
                    }
                    else
                    {
                        expDateValueLb.Text = MembershipInfo?.PointExpiries?.LastOrDefault()?.Expiry?.ToString(dateFormat) ?? "";
                    }
                }

                if (PointsLabel != null)
                {
                    // "D" formatting prints the whole number without separators, so 1500 shows as
                    // "1500 Points".
                    PointsLabel.Text = headerBarLayout.PointBalance.ToString("D") + " Points";
                }
                if (ChancesLabel != null)
                {
                    ChancesLabel.Text = headerBarLayout.Chances.ToString("D") + " Chances";
                }

                if (MemberNumberValueLabel != null)
                {
                    MemberNumberValueLabel.Text = MembershipInfo.MemberNo;
                }
                if (JoinDateValueLabel != null
                        && ProfileInfo != null && ProfileInfo.JoinDate != null)
                {
                    JoinDateValueLabel.Text = ProfileInfo?.JoinDate.Value.ToString(DateTimeExtension.DefaultDateTimeFormat);
                }

                // Dates in year 9999 or later are shown as Message.Never instead of a date.
                if (MembershipExpiryValueLabel != null
                        && MembershipInfo != null && MembershipInfo.ExpiryDate != null)
                {

                    var membershipExpiryDate = MembershipInfo?.ExpiryDate?.ToString(DateTimeExtension.DefaultDateTimeFormat);
                    if (MembershipInfo != null && MembershipInfo.ExpiryDate.Value.Year >= 9999)
                    {
                        membershipExpiryDate = Message.Never;
                    }
                    MembershipExpiryValueLabel.Text = membershipExpiryDate;
                }

                // The card's expiry text is the "CardMemberExpiryLabel" caption joined directly to
                // the date in the configured member expiry format, or to Message.Never. The card's
                // expiry and tier rows are made visible only here.
                if (membershipCardView?.MemberExpiryLabel != null
                        && MembershipInfo != null && MembershipInfo.ExpiryDate != null)
                {

                    var dateFormat = App.Instance.MemberExpiryTextSetting.DateFormatString ?? DateTimeExtension.DefaultDateTimeFormat;


                    var membershipExpiryDate = MembershipInfo?.ExpiryDate?.ToString(dateFormat);
                    if (MembershipInfo != null && MembershipInfo.ExpiryDate.Value.Year >= 9999)
                    {
                        membershipExpiryDate = Message.Never;
                    }
                    var sectionLblWidth = new CustomLabel("CardMemberExpiryLabel", pageId);
                    var memberExpiryLblText = sectionLblWidth.Text + membershipExpiryDate;
                    membershipCardView.MemberExpiryLabel.Text = memberExpiryLblText;

                    membershipCardView.memberExpiryLayout.IsVisible = true;
                }
                if (membershipCardView?.MemberTierLabel != null)
                {
                    membershipCardView.memberTierLayout.IsVisible = true;
                }


                if (ExpiryListView != null)
                {
                    ExpiryListView.ItemsSource = ViewModel.PointExpiries;
                }

                if (membershipCardView != null)
                {
                    UpdateCardView(QualificationInfo?.CurrentMembership, ProfileInfo, MembershipInfo);
                }
            }

            if (storedValueAccounts != null
                && storedValueAccounts.Count > 0
                && _layoutStoredValueAccount != null)
            {
                _layoutStoredValueAccount.Children.Clear();
                // Accounts are grouped by name. A name with one account gets a simple row, and a
                // shared name gets one combined row listing all its accounts. The container is
                // cleared first, so updates do not duplicate rows.
                var lstGroup = storedValueAccounts.GroupBy(x => x.Name);
                foreach (var group in lstGroup)
                {
                    var manyItemsCount = group.Count(i => i.Name == group.Key);
                    if (manyItemsCount == 1)
                    {
                        var actionLayout = CreateLabelGroupForStoredValueAccount(group.FirstOrDefault());
                        _layoutStoredValueAccount.Children.Add(actionLayout);
                    }
                    else
                    {
                        var actionLayout = CreateLabelGroupForStoredValueAccount_WithManyItems(group);
                        _layoutStoredValueAccount.Children.Add(actionLayout);
                    }
                }
            }

            UpdateMembershipProgressGroup(QualificationInfo);
            UpdateRenewalProgressGroup(RenewalInfo);


            // When "ShowRenewalProgressBarOnTop" is visible, LowerChild moves the renewal bar to
            // the start of the container's children, so the stack lays it out above the membership
            // bar.
            CustomStackLayout ShowRenewalProgressBarOnTop = new CustomStackLayout("ShowRenewalProgressBarOnTop", pageId);

            if (ShowRenewalProgressBarOnTop.IsVisible && layoutGlobalProgressBar != null && layoutRenewalProgressBar != null)
                layoutGlobalProgressBar.LowerChild(layoutRenewalProgressBar);
        }

        /// <summary>
        /// Shows the renewal progress bar from RenewalInfo. It returns at once when the bar was
        /// never built or is already hidden, and hides it when renewal bars are turned off or no
        /// info is given.
        /// </summary>
        protected void UpdateRenewalProgressGroup(QualificationCriteria RenewalInfo)
        {
            if (RenewalProgressLayout == null || !layoutRenewalProgressBar.IsVisible)
            {
                return;
            }
            if (!App.Instance.appConfig.DisplayRenewalMemberProgressBar)
            {
                RenewalProgressLayout.IsVisible = false;
                layoutRenewalProgressBar.IsVisible = false;
                return;
            }
            if (RenewalInfo == null)
            {
                RenewalProgressLayout.IsVisible = false;
                layoutRenewalProgressBar.IsVisible = false;
                return;
            }

            // Progress is set only when both amounts are present and spending is not negative. A
            // zero sum leaves the bar as it was, and any other failing case hides it.
            if (RenewalInfo.AmountRequired != null
                && RenewalInfo.TotalSpending != null && RenewalInfo.TotalSpending >= 0)
            {
                if ((RenewalInfo.TotalSpending + RenewalInfo.AmountRequired) != 0)
                {
                    // progress is the part still required, so the bar shows spending as a share of
                    // the total. For example, spending 300 with 700 required gives 0.7, and the
                    // bar is set to 30.
                    var progress = RenewalInfo.AmountRequired / (RenewalInfo.TotalSpending + RenewalInfo.AmountRequired);

                    {
                        var _RenewalProgressLayoutLogic_NextTargetOverwrittenContentFormat = new CustomLabel("LayoutRenewalProgressBar_NextTargetOverwrittenContentFormat", pageId);
                        // A visible override control replaces the bar's status text format with
                        // the override control's text.
                        if (_RenewalProgressLayoutLogic_NextTargetOverwrittenContentFormat?.IsVisible == true)
                        {
                            RenewalProgressLayout.MembershipStatusTextFormat = _RenewalProgressLayoutLogic_NextTargetOverwrittenContentFormat?.Text;
                        }
                    }

                    RenewalProgressLayout.Progress = (1 - (double)progress) * 100;
                    // AmountRequired is never null in this branch, so NeededBalance is always the
                    // required amount.
                    RenewalProgressLayout.NeededBalance = (double)(RenewalInfo.AmountRequired != null ? RenewalInfo.AmountRequired : 999);

                    RenewalProgressLayout.CurrencyString = RenewalInfo.QualificationCurrency;

                    RenewalProgressLayout.IsVisible = true;
                    layoutRenewalProgressBar.IsVisible = true;
                }
            }
            else
            {
                RenewalProgressLayout.IsVisible = false;
                layoutRenewalProgressBar.IsVisible = false;
            }

            // Tier names are set even when the bar is hidden, with "Silver" and "Gold" used for
            // empty values.
            RenewalProgressLayout.CurrentLevel = string.IsNullOrEmpty(RenewalInfo.CurrentMembership) ? "Silver" : RenewalInfo.CurrentMembership;
            RenewalProgressLayout.NextLevel = string.IsNullOrEmpty(RenewalInfo.TargetMembership) ? "Gold" : RenewalInfo.TargetMembership;
        }

        /// <summary>
        /// Same rules as UpdateRenewalProgressGroup, applied to the membership bar with
        /// DisplayMemberProgressBar and QualificationInfo.
        /// </summary>
        protected void UpdateMembershipProgressGroup(QualificationCriteria QualificationInfo)
        {
            if (ProgressLayout == null || !layoutProgressBar.IsVisible)
            {
                return;
            }
            if (!App.Instance.appConfig.DisplayMemberProgressBar)
            {
                ProgressLayout.IsVisible = false;
                layoutProgressBar.IsVisible = false;
                return;
            }
            if (QualificationInfo == null)
            {
                ProgressLayout.IsVisible = false;
                layoutProgressBar.IsVisible = false;
                return;
            }

            if (QualificationInfo.AmountRequired != null
                && QualificationInfo.TotalSpending != null && QualificationInfo.TotalSpending >= 0)
            {
                if ((QualificationInfo.TotalSpending + QualificationInfo.AmountRequired) != 0)
                {
                    // For example, spending 450 with 50 still required gives progress 0.1 and a
                    // bar value of 90.
                    var progress = QualificationInfo.AmountRequired / (QualificationInfo.TotalSpending + QualificationInfo.AmountRequired);
                    {
                        var _ProgressLayoutLogic_NextTargetOverwrittenContentFormat = new CustomLabel("LayoutProgressBar_NextTargetOverwrittenContentFormat", pageId);
                        if (_ProgressLayoutLogic_NextTargetOverwrittenContentFormat?.IsVisible == true)
                        {
                            ProgressLayout.MembershipStatusTextFormat = _ProgressLayoutLogic_NextTargetOverwrittenContentFormat?.Text;
                        }
                    }
                    ProgressLayout.Progress = (1 - (double)progress) * 100;
                    ProgressLayout.NeededBalance = (double)(QualificationInfo.AmountRequired != null ? QualificationInfo.AmountRequired : 999);
                    ProgressLayout.CurrencyString = QualificationInfo.QualificationCurrency;
                    ProgressLayout.IsVisible = true;
                    layoutProgressBar.IsVisible = true;
                }
            }
            else
            {
                ProgressLayout.IsVisible = false;
                layoutProgressBar.IsVisible = false;
            }

            ProgressLayout.CurrentLevel = string.IsNullOrEmpty(QualificationInfo.CurrentMembership) ? "Silver" : QualificationInfo.CurrentMembership;
            ProgressLayout.NextLevel = string.IsNullOrEmpty(QualificationInfo.TargetMembership) ? "Gold" : QualificationInfo.TargetMembership;
        }
    }
}
