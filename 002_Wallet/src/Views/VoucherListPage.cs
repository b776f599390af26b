/*
 * Shows the member's vouchers as a tabbed list: a row of status tabs (redeem, active, collect,
 * used, expired), a list of voucher cells, and an empty-state panel that sits over the same area.
 * BuildContentContainer builds the tabs, list and empty panel in that order, and then wires the
 * tab taps. A tap calls SelectedTab, which sets Status, restyles the tabs and calls LoadData.
 * LoadData maps Status to a server voucher type and asks the view model for that data. The view
 * model answers through DisplayMemberVoucher or DisplayEmpty. OnAppearing picks the first
 * configured tab when no status has been chosen yet.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Wallet.Models;
using Wallet.Views.ViewCells;
using Wallet.Views.Custom;
using System.Linq;
using Wallet.Utils;
using Wallet.Helpers;
using Wallet.Models.Network;

namespace Wallet.Views
{
    public class VoucherListPage : HomePage
    {
        /// <summary>
        /// Key passed to every styled control and to page analytics, so the labels, colours and
        /// visibility flags looked up below are the ones configured for this page.
        /// </summary>
        protected override string pageId
        {
            get
            {
                return "VoucherListPage";
            }
        }

        /// <summary>
        /// Last voucher list handed over by the view model; FilterVoucher reads it each time the
        /// list is redrawn.
        /// </summary>
        public IList<MemberVoucher> memberVouchers;
        public IList<MemberVoucher> MemberVouchers
        {
            get
            {
                return memberVouchers;
            }
            set
            {
                memberVouchers = value;
            }
        }

        /// <summary>
        /// True until the first LoadData call has been made. It is passed as the force-load flag
        /// and to the view model, so only the first fetch (or the one after a detail-screen reload)
        /// is forced.
        /// </summary>
        private bool isTheFirst = true;

        /// <summary>
        /// NONE means no tab has been chosen yet. OnAppearing relies on this to decide whether to
        /// auto-select a default tab or keep the current one.
        /// </summary>
        private VoucherStatus status = VoucherStatus.NONE;
        public VoucherStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }

        StackLayout headerView;
        /// <summary>
        /// Redeem tab and its underline are only created when the redeem tab is configured. The
        /// other four are always created, even when hidden, so they are never null.
        /// </summary>
        CustomLabel activeTab, usedTab, expiredTab, redeemTab, collectTab;
        CustomBoxView activeTabLine, usedTabLine, expiredTabLine, redeemTabLine, collectTabLine;

        public VoucherListPage() : base(true)
        {
        }

        /// <summary>
        /// When the app flag is set, the visibility of the "QuickMenu_SubLevel" styled layout
        /// decides whether the tab bar shows. The flag is then cleared, so this override applies to
        /// one build only.
        /// </summary>
        protected override void AddTabBar()
        {
            if (App.Instance.IsVoucherListPageWOTab)
            {
                CustomStackLayout tabBar = new CustomStackLayout("QuickMenu_SubLevel", pageId);
                ShouldShowTabBar = tabBar.IsVisible;
                App.Instance.IsVoucherListPageWOTab = false;
            }

            base.AddTabBar();
        }

        /// <summary>
        /// Order matters here: BuildListView must run before CreateEmptyLabel, which places
        /// voucherListView in its layout. All tab labels must exist before setClickedEvent attaches
        /// tap handlers to them.
        /// </summary>
        protected override void BuildContentContainer()
        {
            headerBarLayout.ShowPointsGroup(true);

            contentContainer.Spacing = 0;
            headerView = new StackLayout
            {
                HeightRequest = 46,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = 0,
                Padding = 0
            };
            //add tab
            bool is_add_divide = true;
            // When redeem is shown it becomes the leftmost tab and the default selection, so the
            // active tab is styled as selected only when redeem is absent.
            bool DisplayVoucherRedeemTab = false;
            DisplayVoucherRedeemTab = App.Instance.appConfig.DisplayVoucherRedeemTab;
            if (DisplayVoucherRedeemTab)
            {
                AddTab(out this.redeemTab, out this.redeemTabLine, false, "RedeemTab",
                       DisplayVoucherRedeemTab, DisplayVoucherRedeemTab);
            }
            // Every tab except the last one passes true to get a vertical divider after it.
            // Whether a tab appears at all comes from its config flag.
            AddTab(out this.activeTab, out this.activeTabLine, !DisplayVoucherRedeemTab, "ActiveTab", App.Instance.appConfig.DisplayVoucherActiveTab, is_add_divide);
            AddTab(out this.collectTab, out this.collectTabLine, false, "CollectTab", App.Instance.appConfig.DisplayVoucherCollectTab, is_add_divide);
            AddTab(out this.usedTab, out this.usedTabLine, false, "UsedTab", App.Instance.appConfig.DisplayVoucherUsedTab, is_add_divide);
            // The expired tab is last and never gets a trailing divider. Its visibility flag is
            // read from App.Instance rather than appConfig.
            AddTab(out this.expiredTab, out this.expiredTabLine, false, "ExpiredTab", App.Instance.DisplayVoucherExpiredTab, false);
            contentContainer.Children.Add(headerView);
            // Horizontal line under the whole tab row.
            contentContainer.Children.Add(new CustomBoxView("Line", pageId));

            BuildListView();
            CreateEmptyLabel();
            setClickedEvent();
        }


        protected CustomLabel emptyLabel;
        protected CustomLabel descEmptyLb;
        protected CustomStackLayout emptyLayout;
        /// <summary>
        /// Puts the list and the empty-state panel in the same absolute layout, both at
        /// proportional bounds (0,0,1,1), so each fills the whole area. DisplayVoucher and
        /// DisplayEmpty then toggle which one is visible.
        /// </summary>
        protected void CreateEmptyLabel()
        {
            #region :setting UI:
            CustomAbsoluteLayout absoluteEmpty = new CustomAbsoluteLayout("HomeBackground", pageId)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            contentContainer.Children.Add(absoluteEmpty);
            // voucherListView must already exist here, which is why BuildListView is called first.
            absoluteEmpty.Children.Add(voucherListView, new Rectangle(0, 0, 1, 1),
                                        AbsoluteLayoutFlags.All);

            emptyLayout = new CustomStackLayout(null, null)
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            absoluteEmpty.Children.Add(emptyLayout,
                new Rectangle(0, 0, 1, 1),
                AbsoluteLayoutFlags.All);


            // Main empty message. Its text is set later by DisplayEmpty from the "NoVoucherText"
            // label, formatted with the current status.
            emptyLabel = new CustomLabel("EmptyLabel", pageId)
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(2.4),
            };
            emptyLayout.Children.Add(emptyLabel);

            // The secondary description label shares the "EmptyLabel" style key but overrides its
            // colour, font and size locally.
            descEmptyLb = new CustomLabel("EmptyLabel", pageId)
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Opacity = 0.8,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                FontSize = 16,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                Margin = new Thickness(16, 5, 16, 0)
            };
            emptyLayout.Children.Add(descEmptyLb);

            // This label is never added to the page. It is only read for its configured text and
            // visibility, which the button below copies.
            CustomLabel lblViewAllRewardBtn = new CustomLabel("ViewAllRewardBtn", pageId);
            CustomButton buttonViewAllRewards = new CustomButton("SignInButton", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(16, 25, 16, 0),
                Text = lblViewAllRewardBtn.Text?.ToUpper(),
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1),
                IsVisible = lblViewAllRewardBtn.IsVisible
            };
            emptyLayout.Children.Add(buttonViewAllRewards);
            #endregion

            #region :action:
            // With a redeem tab, the button switches to that tab in place. Without one, it asks
            // the app to show all rewards. Both actions go through TapManager's
            // AllowOneShortDuration.
            if (App.Instance.appConfig.DisplayVoucherRedeemTab)
            {
                buttonViewAllRewards.Clicked += (s, e) =>
                {
                    TapManager.GetInstance().AllowOneShortDuration(() =>
                    {
                        this.SelectedTab(VoucherStatus.REDEEM);
                    });
                };
            }
            else
            {
                buttonViewAllRewards.Clicked += (s,e) =>
                {
                    TapManager.GetInstance().AllowOneShortDuration(() =>
                    {
                        App.Instance.ShowAllRewards();
                    });
                };
            }
            #endregion
        }

        /// <summary>
        /// Builds a throwaway label keyed by title only to read its configured text, then returns a
        /// new label styled by control_id and the runtime style class with that text.
        /// </summary>
        CustomLabel CreateTab(string control_id, string title, string runtimeStyleClass)
        {
            CustomLabel _lbTitle = new CustomLabel(title, pageId);

            return new CustomLabel(control_id, pageId, null, runtimeStyleClass)
            {
                Text = _lbTitle.Text,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1),
                FontSize = 13,
            };
        }

        /// <summary>
        /// Vertical one-pixel divider placed between tabs in the header row.
        /// </summary>
        CustomBoxView CreateDivier()
        {
            return new CustomBoxView("SegmentedDivider", pageId)
            {
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.Fill
            };
        }

        /// <summary>
        /// Underline shown under the selected tab; it starts hidden and EnableTabAction toggles it.
        /// </summary>
        CustomBoxView CreateBottomDivier()
        {
            return new CustomBoxView("SegmentedDivider", pageId)
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                Color = Color.FromHex(ThemeManager.ConvertBlackToGreenColorV3("#0f3a61")),
                IsVisible = false
            };
        }

        /// <summary>
        /// Both out values are always assigned, even when is_show is false, so later code can
        /// restyle hidden tabs without null checks. A hidden tab is simply never added to
        /// headerView, so it cannot be seen or tapped.
        /// </summary>
        void AddTab(out CustomLabel ui_tab, out CustomBoxView bottomLine, bool isSelected, string text, bool is_show = true, bool is_add_divider = true)
        {
            // Selected and unselected tabs differ only by runtime style class; EnableTabAction
            // swaps the same two classes later.
            ui_tab = CreateTab("SegmentedLabel", text, isSelected ? "sc_myAccSegmentSelectedText" : "sc_myAccSegmentText");
            ui_tab.HeightRequest = 45;
            CustomStackLayout tab_layout = new CustomStackLayout(null, null)
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 46,
                Spacing = 0
            };
            tab_layout.Children.Add(ui_tab);

            bottomLine = CreateBottomDivier();
            tab_layout.Children.Add(bottomLine);

            // The divider is always created but only added when the tab is shown and a divider is
            // requested.
            CustomBoxView d = CreateDivier();

            if (is_show) {
                headerView.Children.Add(tab_layout);
                if (is_add_divider)
                {
                    headerView.Children.Add(d);
                }
            }
        }

        /// <summary>
        /// Each full-width cell gets the precomputed image height, so every row matches the
        /// RowHeight set in BuildListView.
        /// </summary>
        DataTemplate CreateFullWidthVoucherTemplate(int hImage)
        {
            return new DataTemplate(() =>
            {
                VoucherDisplayMode DisplayMode = App.Instance.appConfig.VoucherInfoDisplayMode;
                FullWidthVoucherCell _cell = new FullWidthVoucherCell(DisplayMode, viewModel, hImage, pageId);
                // Cells report a request for the full-screen voucher view back to the page through
                // this callback.
                _cell.VoucherFullScreenCallback = (MemberVoucher memberVoucherItem) =>
                {
                    this.ShowVoucherDetailFullScreen(memberVoucherItem);
                };
                return _cell;
            });
        }

        /// <summary>
        /// Square cells get no image height; their row height comes from MyVoucherCardFixedHeight
        /// or SquareVoucherCell.VoucherHeight.
        /// </summary>
        DataTemplate CreateSquareVoucherTemplate()
        {
            return new DataTemplate(() =>
            {
                VoucherDisplayMode DisplayMode = App.Instance.appConfig.VoucherInfoDisplayMode;
                SquareVoucherCell _cell = new SquareVoucherCell(DisplayMode, viewModel, pageId);
                _cell.VoucherFullScreenCallback = (MemberVoucher memberVoucherItem) =>
                {
                    this.ShowVoucherDetailFullScreen(memberVoucherItem);
                };
                return _cell;
            });
        }

        /// <summary>
        /// Picks the cell template and fixed row height from the configured display mode, then
        /// builds the list with element recycling. Any mode other than FULL_WIDTH or SQUARE_V2
        /// keeps the default template from CreateDataTemplateForListView and a row height of 172.
        /// </summary>
        protected override void BuildListView()
        {
            var voucherListViewTemplate = CreateDataTemplateForListView();
            int height = 172;
            CustomStackLayout backgroundView = new CustomStackLayout("HomeBackground", pageId);
            // A configured card height of zero or less falls back to the square cell's own height.
            // This value is only used in SQUARE_V2 mode.
            int newHeight = App.Instance.appConfig.UISetting.MyVoucherCardFixedHeight;
            if (newHeight <= 0)
            {
                newHeight = SquareVoucherCell.VoucherHeight;
            }
            if (App.Instance.appConfig.VoucherInfoDisplayMode == VoucherDisplayMode.FULL_WIDTH)
            {
                double wstack = App.Instance.MainPageWidth;
                double hstack = App.Instance.MainPageHeight;
                float ratio = App.Instance.appConfig.VoucherImageWidthHeightAspectRatio;
                // The image fills the page width minus a margin on each side, at the configured
                // width/height ratio. For example, with a width of 375, a margin of 16 and a ratio
                // of 1.5, the result is (375 - 32) / 1.5 = 228.67, truncated to 228.
                int imgHeight = (int)(((int)wstack - (2 * FullWidthVoucherCell.Margin)) / ratio);
                // Row height is the image plus a fixed info block, which is taller when the short
                // description is displayed.
                float voucherInfoHeight = (App.Instance.appConfig.VoucherLayoutConfig.DisplayShortDescription) ? FullWidthVoucherCell.VoucherInfoWithShortDesc : FullWidthVoucherCell.VoucherInfoWithNoShortDesc;
                int cellHeight = (int)(imgHeight + voucherInfoHeight);
                voucherListViewTemplate = this.CreateFullWidthVoucherTemplate(imgHeight);
                height = cellHeight;
            }
            else if (App.Instance.appConfig.VoucherInfoDisplayMode == VoucherDisplayMode.SQUARE_V2)
            {
                voucherListViewTemplate = this.CreateSquareVoucherTemplate();
                height = newHeight;
                // This white is overwritten by the theme check below in every case.
                backgroundView.BackgroundColor = Color.White;
            }

            // This runs after the display-mode branch, so the theme decides the background in
            // every mode. Triple and dalviLix get their own tints, and all other themes get white.
            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix") && !App.Instance.appConfig.ThemeName.Equals("Triple"))
            {
                backgroundView.BackgroundColor = Color.FromHex("#ffffff");
            }
            else if (App.Instance.appConfig.ThemeName.Equals("Triple"))
            {
                backgroundView.BackgroundColor = Color.FromHex("#E6E6E6");
            }
            else
            {
                backgroundView.BackgroundColor = Color.FromHex("#FFFBF5");
            }
            // RecycleElement reuses cell instances, which is why DisplayVoucher resets each
            // voucher's state when new items are bound.
            this.voucherListView = new CustomControl.ScrollListView(ListViewCachingStrategy.RecycleElement)
            {
                IsPullToRefreshEnabled = true,
                ItemTemplate = voucherListViewTemplate,
                RowHeight = height,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
            };
            this.voucherListView.SeparatorVisibility = SeparatorVisibility.None;
            // The list takes the background chosen above; backgroundView itself is never added to
            // the page.
            this.voucherListView.BackgroundColor = backgroundView.BackgroundColor;
            voucherListView.ItemSelected += VoucherListView_ItemSelected;
            // Pull-to-refresh ends right away without a network connection. Otherwise it forces a
            // reload of the current tab.
            voucherListView.Refreshing += (object sender, System.EventArgs e) =>
            {
                if (!WalletService.CheckNetworkConnectivity())
                {
                    ShowPullToRefresh(false);
                    return;
                }
                LoadData(true);
            };
        }

        protected void VoucherListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            e = null;
        }

        /// <summary>
        /// Tapping a tab only routes to SelectedTab with the matching status. The redeem tab uses
        /// ?. because it exists only when that tab is configured.
        /// </summary>
        private void setClickedEvent()
        {
            activeTab.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(new Action(() =>
                {
                    TappedActiveTab();
                }))
            });
            usedTab.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(new Action(() =>
                {
                    TappedUsedTab();
                }))
            });
            expiredTab.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(new Action(() =>
                {
                    TappedExpiredTab();
                }))
            });
            redeemTab?.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(new Action(() =>
                {
                    TappedRedeemTab();
                }))
            });
            collectTab.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(new Action(() =>
                {
                    TappedCollectTab();
                }))
            });
        }

        /// <summary>
        /// Redraws the list from MemberVouchers. A non-empty result shows the list with a footer; a
        /// null or empty result shows the empty panel. The loading screen is hidden on both paths.
        /// </summary>
        protected virtual void DisplayVoucher()
        {
            ListMemberVouchers = FilterVoucher();
            if (ListMemberVouchers != null && ListMemberVouchers.Count > 0)
            {
                // Clears the cell reference kept for QR-scan callbacks, since the old cells no
                // longer match the new items.
                CurrentCell = null;
                voucherListView.IsVisible = true;
                emptyLayout.IsVisible = false;
                voucherListView.ItemsSource = ListMemberVouchers;
                voucherListView.Footer = this.CreateFooter();
                // Each bound voucher is reset so that state left over from an earlier binding or a
                // recycled cell does not carry over.
                foreach (object item in voucherListView.ItemsSource)
                {
                    MemberVoucher _member = item as MemberVoucher;
                    if (_member != null)
                    {
                        _member.Reset();
                    }
                }
            }
            else
            {
                DisplayEmpty();
            }
            viewModel.HideLoadingScreen();
        }

        /// <summary>
        /// Server-side type string for the current tab. LoadData sets it, and the fetch lambda
        /// reads it.
        /// </summary>
        private string currentVoucherType;

        /// <summary>
        /// Builds the help card shown under the list. For USED, EXPIRED and APPROVED, the
        /// visibility of a per-tab styled layout can turn the footer off, and null then means no
        /// footer. REDEEM, PRINTED and NONE always get one.
        /// </summary>
        StackLayout CreateFooter()
        {
            switch (this.Status)
            {
                case VoucherStatus.USED:
                    if (!new CustomStackLayout("UsedTabFooter", pageId).IsVisible)
                    {
                        return null;
                    }
                    break;
                case VoucherStatus.EXPIRED:
                    if (!new CustomStackLayout("ExpiredTabFooter", pageId).IsVisible)
                    {
                        return null;
                    }
                    break;
                case VoucherStatus.APPROVED:
                    if (!new CustomStackLayout("ActiveTabFooter", pageId).IsVisible)
                    {
                        return null;
                    }
                    break;
                default:
                    break;
            }
            CustomFrame frame = new CustomFrame(null, null)
            {
                CornerRadius = 5,
                BorderColor = Color.FromRgb(231, 231, 231),
                Margin = new Thickness(16, 32),
                HasShadow = false,
                BackgroundColor = Color.White
            };
            // The background set in the initializer is replaced here by theme: a warm tint for one
            // theme, white for all others.
            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
            {
                frame.BackgroundColor = Color.FromHex("#ffffff");
            }
            else
            {
                frame.BackgroundColor = Color.FromHex("#FFFBF5");
            }

            StackLayout layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 4
            };
            frame.Content = layout;

            CustomLabel front = new CustomLabel("FooterTitle", pageId)
            {
				TextColor = Color.FromHex("#323232"),
                FontSize = 11,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
            };
            layout.Children.Add(front);
            // A configured title is used if present, otherwise a built-in default; either way it
            // is upper-cased.
            front.Text = String.IsNullOrEmpty(front.Text) ? "Need help with your rewards?".ToUpper() : front.Text?.ToUpper();
            CustomLabel back = new CustomLabel(null, null)
            {
				TextColor = Color.Black,
                FontSize = 15
            };
            layout.Children.Add(back);

            FormattedString str = new FormattedString();
            CustomLabel footerContent = new CustomLabel("FooterContent", pageId);
            CustomLabel footerBoldContent = new CustomLabel("FooterBoldContent", pageId);
            // Body text and the comma-separated list of phrases to emphasise both come from
            // configured labels, with built-in defaults when empty.
            string backText = String.IsNullOrEmpty(footerContent.Text) ? "Speak to one of our ambassadors by heading over to our Contact Us page by tapping on My Account tab below." : footerContent.Text;
            var boldStringsRaw = String.IsNullOrEmpty(footerBoldContent.Text) ? "Contact Us,My Account" : footerBoldContent.Text;
            var boldStrings = boldStringsRaw.Split(',');
            // Each emphasised phrase is wrapped as "#[b]phrase#". For example, "...our Contact Us
            // page by tapping on My Account tab below." becomes "...our #[b]Contact Us# page by
            // tapping on #[b]My Account# tab below.".
            for (int i = 0; i < boldStrings.Length; i++)
            {
                backText = backText.Replace(boldStrings[i], "#[b]" + boldStrings[i] + "#");
            }

            // Splitting on '#' alternates plain and marked pieces. The example gives five pieces,
            // and the two starting with "[b]" are emphasised. Any '#' already in the text also
            // splits it.
            var inputArray = backText.Split('#');
            for (int i = 0; i < inputArray.Length; i++)
            {
                // Marked pieces drop the "[b]" tag and get the demi font with darker text. All
                // other pieces get the book font with grey text.
                if (inputArray[i].Contains("[b]"))
                {
                    Span sNomal = new Span()
                    {
						FontSize = 15,
                        FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                        Text = inputArray[i].Replace("[b]", ""),
                        TextColor = Color.FromRgb(33, 33, 33)
                    };
                    str.Spans.Add(sNomal);
                }
                else
                {
                    Span sBold = new Span()
                    {
                        FontSize = 15,
                        FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                        Text = inputArray[i],
                        TextColor = Color.FromRgb(92, 92, 92)
                    };
                    str.Spans.Add(sBold);
                }
            }
            back.FormattedText = str;
            StackLayout layout_1 = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The footer wrapper has a fixed 180 height request around the framed card.
            layout_1.HeightRequest = 180;
            layout_1.Children.Add(frame);
            return layout_1;

        }

        /// <summary>
        /// Restyles one tab as selected or unselected and shows its underline only when selected. A
        /// null tab, such as a redeem tab that was never created, is ignored.
        /// </summary>
        private void EnableTabAction(CustomLabel tab, CustomBoxView line, bool is_enable)
        {
            if (tab == null) return;
            tab.RunTimeStyleClass = is_enable ? "sc_myAccSegmentSelectedText" : "sc_myAccSegmentText";
			ThemeHelper.ApplyTheme(tab);
            line.IsVisible = is_enable;
            // For four specific application package names the underline is always hidden, so the
            // selected tab is marked only by its text style.
            string packageName = Hardware.GetPackageName();
            if (packageName.Equals("com.velridex.zendevan.uat") || packageName.Equals("com.velridex.zendevan") || packageName.Equals("com.velridex.ixlatro") || packageName.Equals("com.velridex.ixlatro.uat"))
            {
                line.IsVisible = false;
            }
        }

        /// <summary>
        /// Central tab switch: sets Status, marks exactly one tab as selected, records an access
        /// event for analytics, then loads data for the new status. NONE or any unlisted status
        /// leaves the tab styles unchanged but still calls LoadData.
        /// </summary>
        private void SelectedTab(VoucherStatus _status)
        {
            Status = _status;
            switch (_status)
            {
                // APPROVED is the status behind the "Active" tab.
                case VoucherStatus.APPROVED:
                    this.EnableTabAction(this.redeemTab, this.redeemTabLine, false);
                    this.EnableTabAction(this.activeTab, this.activeTabLine, true);
                    this.EnableTabAction(this.usedTab, this.usedTabLine, false);
                    this.EnableTabAction(this.expiredTab, this.expiredTabLine, false);
                    this.EnableTabAction(this.collectTab, this.collectTabLine, false);
                    //... Track
                    TrackingManager.GetInstance().Access_Voucher("Active");
                    break;
                case VoucherStatus.USED:
                    this.EnableTabAction(this.redeemTab, this.redeemTabLine, false);
                    this.EnableTabAction(this.activeTab, this.activeTabLine, false);
                    this.EnableTabAction(this.usedTab, this.usedTabLine, true);
                    this.EnableTabAction(this.expiredTab, this.expiredTabLine, false);
                    this.EnableTabAction(this.collectTab, this.collectTabLine, false);
                    //... Track
                    TrackingManager.GetInstance().Access_Voucher("Used");
                    break;
                case VoucherStatus.EXPIRED:
                    this.EnableTabAction(this.redeemTab, this.redeemTabLine, false);
                    this.EnableTabAction(this.activeTab, this.activeTabLine, false);
                    this.EnableTabAction(this.usedTab, this.usedTabLine, false);
                    this.EnableTabAction(this.expiredTab, this.expiredTabLine, true);
                    this.EnableTabAction(this.collectTab, this.collectTabLine, false);
                    //... Track
                    TrackingManager.GetInstance().Access_Voucher("Expired");
                    break;
                case VoucherStatus.REDEEM:
                    this.EnableTabAction(this.redeemTab, this.redeemTabLine, true);
                    this.EnableTabAction(this.activeTab, this.activeTabLine, false);
                    this.EnableTabAction(this.usedTab, this.usedTabLine, false);
                    this.EnableTabAction(this.expiredTab, this.expiredTabLine, false);
                    this.EnableTabAction(this.collectTab, this.collectTabLine, false);
                    //... Track
                    TrackingManager.GetInstance().Access_Voucher("Redeem");
                    break;
                // PRINTED is the status behind the "Collect" tab and is tracked as "Collected".
                case VoucherStatus.PRINTED:
                    this.EnableTabAction(this.redeemTab, this.redeemTabLine, false);
                    this.EnableTabAction(this.activeTab, this.activeTabLine, false);
                    this.EnableTabAction(this.usedTab, this.usedTabLine, false);
                    this.EnableTabAction(this.expiredTab, this.expiredTabLine, false);
                    this.EnableTabAction(this.collectTab, this.collectTabLine, true);
                    //... Track
                    TrackingManager.GetInstance().Access_Voucher("Collected");
                    break;
                default:
                    break;
            }
			// Loading is forced only while isTheFirst is still true, which is on the first tab
			// selection or after a detail-screen reload.
			LoadData(isTheFirst);
        }
        private void TappedActiveTab()
        {
            this.SelectedTab(VoucherStatus.APPROVED);
        }

        private void TappedUsedTab()
        {
			this.SelectedTab(VoucherStatus.USED);
        }

        private void TappedExpiredTab()
        {
            this.SelectedTab(VoucherStatus.EXPIRED);
        }
        private void TappedRedeemTab()
        {
            this.SelectedTab(VoucherStatus.REDEEM);
        }

        private void TappedCollectTab()
        {
            this.SelectedTab(VoucherStatus.PRINTED);
        }

        /// <summary>
        /// Fetches vouchers for the current Status through the base loader, and does nothing when
        /// offline. With Status NONE, the type and loading key stay empty strings.
        /// </summary>
        protected override void LoadData(bool forceLoad = false)
        {
            if (!WalletService.CheckNetworkConnectivity())
            {
                return;
            }
            currentVoucherType = "";
            string loadingKey = "";
            switch (status)
            {
                case VoucherStatus.APPROVED:
                    currentVoucherType = "ACTIVE";
                    loadingKey = "ActiveVouchers";
                    break;
                case VoucherStatus.USED:
                    currentVoucherType = "USED";
                    loadingKey = "UsedVouchers";
                    break;
                case VoucherStatus.EXPIRED:
                    currentVoucherType = "EXPIRED";
                    loadingKey = "ExpiredVouchers";
                    break;
                case VoucherStatus.REDEEM:
                    currentVoucherType = "REDEEM";
                    loadingKey = "RedeemableVouchers";
                    break;
                case VoucherStatus.PRINTED:
                    currentVoucherType = "COLLECTED";
                    loadingKey = "CollectedVouchers";
                    break;
            }

            // A static value shared with MemberVoucher. It stays set while the page is shown and
            // is reset to "NONE" in OnDisappearing.
            MemberVoucher.CurrentVoucherType = currentVoucherType;
            // The first lambda fetches vouchers of currentVoucherType from the view model. The
            // second passes the result to FinishLoadVouchers, which leads to DisplayMemberVoucher
            // or DisplayEmpty.
            this.LoadData<IList<MemberVoucher>>(loadingKey, async () =>
            {
                return await viewModel.GetVouchersWithStatus(currentVoucherType, null, isTheFirst);
            }, async data =>
            {
                await viewModel.FinishLoadVouchers(data);
            }, forceLoad);

            // Cleared once the first load has been started, so later tab switches do not force
            // reloads.
            if (isTheFirst)
            {
                isTheFirst = false;
            }

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MemberVoucher.CurrentVoucherType = "NONE";
        }

        /// <summary>
        /// Either finishes a pending QR scan for the current cell, or refreshes cached member info
        /// and decides whether a tab needs selecting. Existing tab state is kept when returning to
        /// the page.
        /// </summary>
        protected override void OnAppearing()
        {
            MyAnalyticsManager.TrackingPage(pageId);
            viewIsVisible = true;
            this.emptyLayout.IsVisible = false;
            if (this.scanQrCode && this.CurrentCell != null)
            {
                viewModel.HideLoadingScreen();

                // The scan result is handed to the cell on the main thread, and the pending flag
                // and stored data are cleared so the result is delivered once.
                Device.BeginInvokeOnMainThread(() =>
                {
                    CurrentCell.CallbackScanQrCode(App.Instance.QrCodeData);
                    this.scanQrCode = false;
                    App.Instance.QrCodeData = "";
                });
            }
            else
            {
                //cache
                MemberInfoResponse lastInfo = (MemberInfoResponse)WalletExtension.GetMemCachedDataFromKey("UserInfo");
                // Missing cached info or missing nested parts fall back to zero points and
                // chances, and to null for the nearest expiry.
                AppSettings.Instance.UserPoints = lastInfo?.MembershipSummary?.AccountSummary?.balance ?? 0;
                AppSettings.Instance.UserChances = lastInfo?.MembershipSummary?.ChanceSummary?.Balance ?? 0;
                AppSettings.Instance.NearestPointExpiry = lastInfo?.MembershipSummary?.PointExpiries?.FirstOrDefault();
                DisplayUserInfo(lastInfo?.ProfileSummary, lastInfo?.MembershipSummary, lastInfo?.QualificationInfo);
                // When returning from the full-screen voucher view, data reloads with forced
                // loading only if the app asked for it. Either way no default tab is picked.
                if (this.isVoucherDetailFull)
                {
                    if (App.Instance.IsReloadVoucher)
                    {
                        this.isTheFirst = true;
                        this.isVoucherDetailFull = false;
                        this.LoadData(true);
                    }
                    return;
                }
                if (this.Status != VoucherStatus.NONE)
                {
                    return;
                }
                // On first appearance the first configured tab is picked, in the same
                // left-to-right order as the header: redeem, active, collect, used, expired. If
                // none is configured, nothing loads.
                if (App.Instance.appConfig.DisplayVoucherRedeemTab)
                {
                    this.TappedRedeemTab();
                    return;
                }
                if (App.Instance.appConfig.DisplayVoucherActiveTab)
                {
                    this.TappedActiveTab();
                    return;
                }
                if (App.Instance.appConfig.DisplayVoucherCollectTab)
                {
                    this.TappedCollectTab();
                    return;
                }
                if (App.Instance.appConfig.DisplayVoucherUsedTab)
                {
                    this.TappedUsedTab();
                    return;
                }
                if (App.Instance.appConfig.DisplayVoucherExpiredTab)
                {
                    this.TappedExpiredTab();
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the stored list as is, except on the redeem tab, where a new list sorted by
        /// ascending CostValue is returned. Returns null when no list has been stored.
        /// </summary>
        private IList<MemberVoucher> FilterVoucher()
        {
            if (this.MemberVouchers != null)
            {
                IList<MemberVoucher> memberVouchers = this.MemberVouchers;
                if (this.Status.Equals(VoucherStatus.REDEEM))
                {
                    memberVouchers = this.MemberVouchers.OrderBy(voucher => voucher.CostValue).ToList();
                }
                return memberVouchers;
            }
            return null;
        }

        /// <summary>
        /// The parameters are not used; only the header bar is refreshed, from whatever state it
        /// reads itself.
        /// </summary>
        public override void DisplayUserInfo(ProfileSummary profileSummary, MembershipSummary membership, QualificationCriteria QualificationInfo)
        {
            this.headerBarLayout.UpdateUI();
        }

        /// <summary>
        /// View-model callback with fetched vouchers; stores them and redraws through
        /// DisplayVoucher, which still falls back to the empty panel for an empty list.
        /// </summary>
        public override void DisplayMemberVoucher(IList<MemberVoucher> memberVouchers)
        {
            voucherListView.IsVisible = true;
            this.emptyLayout.IsVisible = false;
            MemberVouchers = memberVouchers;
            CurrentCell = null;
            DisplayVoucher();
        }

        /// <summary>
        /// Shows the empty panel with a status-specific message and clears the list rows, header
        /// and footer. The configured "NoVoucherText" is used as a format string with the status
        /// word as {0}; with Status NONE it is used unformatted.
        /// </summary>
        public override void DisplayEmpty()
        {
            voucherListView.Footer = null;
            voucherListView.Header = null;
            emptyLayout.IsVisible = true;
            CustomLabel noVoucher = new CustomLabel("NoVoucherText", pageId);
            string text = noVoucher.Text?.ToUpper();
            switch (this.Status)
            {
                case VoucherStatus.APPROVED:
                    text = string.Format(text, "ACTIVE");
                    break;
                case VoucherStatus.USED:
                    text = string.Format(text, "USED");
                    break;
                case VoucherStatus.EXPIRED:
                    text = string.Format(text, "EXPIRED");
                    break;
                case VoucherStatus.REDEEM:
                    text = string.Format(text, "REDEEM");
                    break;
                case VoucherStatus.PRINTED:
                    text = string.Format(text, "COLLECT");
                    break;
                default:
                    break;
            }
            this.emptyLabel.Text = text;
            this.emptyLabel.IsVisible = noVoucher.IsVisible;
            // An empty list replaces the old items so that no stale vouchers stay behind the empty
            // panel.
            voucherListView.ItemsSource = new List<MemberVoucher>();
            voucherListView.Footer = null;
            viewModel.HideLoadingScreen();
        }

        /// <summary>
        /// QR-code close actions are passed to the base HandleAction.
        /// </summary>
        public override void OnShowQrCodeCloseAction()
        {
            this.HandleAction();
        }
    }
}
