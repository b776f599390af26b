/*
 * Runs the home screen of a wallet app: a membership card and progress bar above a pull-to-refresh
 * voucher list whose transparent header lies over the card, so taps there reach the card. Each
 * time the page appears, it loads member info through the view model and fills the screen through
 * the IHomeView methods DisplayUserInfo and DisplayMemberVoucher. Voucher cells report flips
 * through a callback that keeps one voucher at most on its back side, tracked by focus_index and
 * CurrentCell_1, and turns the card to its front. Tapping the card does the reverse. A scan flag
 * set before the scanner opens is used up on the next appearance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Wallet.Models;
using System.Threading.Tasks;
using Wallet.Models.Settings;
using Wallet.Utils;
using Wallet.Views.Custom;
using Wallet.ViewModels;
using Wallet.Views.CustomControl;
using Wallet.Helpers;
using Wallet.Models.Network;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using FFImageLoading.Forms;
using CarouselView.FormsPlugin.Abstractions;

namespace Wallet.Views
{

	public class HomePage : HeaderBasePage<IHomeView, HomeViewModel>, IHomeView
	{
		protected override string pageId
		{
			get
			{
				return "HomePage";
			}
		}

		/// <summary>
		/// Set in OnAppearing and cleared in OnDisappearing, so load results that arrive after the
		/// page has left are not applied.
		/// </summary>
		protected bool viewIsVisible;
		protected FlipperVoucherViewCell CurrentCell;
		/// <summary>
		/// The cell whose voucher the flip callback last focused on its back side; it receives
		/// scanned QR data and is told to flip back when another voucher or the card takes focus.
		/// </summary>
		protected FlipperVoucherViewCell CurrentCell_1;
		/// <summary>
		/// DisplayMemberVoucher and DisplayEmpty replace this list rather than editing it, and
		/// reset focus_index so the index always points into the current list.
		/// </summary>
		public IList<MemberVoucher> ListMemberVouchers = new List<MemberVoucher>();

		protected ScrollListView voucherListView;
		/// <summary>
		/// The card height is this share of the page width; the list header covers it minus the
		/// list's top margin, e.g. width 400 gives 0.58*400-60 = 172.
		/// </summary>
		const double membershipCardHeightRatio = 0.58;
		const int listViewTopMargin = 60;
		private MembershipProgressLayout membershipProgressLayout;
		private MembershipCardView membershipCardView;

		private BoxView header;

		protected bool scanQrCode;
		protected bool isVoucherDetailFull;

		/// <summary>
		/// focus_index -1 means no voucher is focused; ticks holds the time of the last flip on the
		/// focused voucher and feeds the 300 ms debounce in the flip callback.
		/// </summary>
		private int focus_index = -1;
		private long ticks = -1;

		public HomePage() : this(true)
		{
		}

		public HomePage(bool shouldShowTabBar = true):base(shouldShowTabBar)
		{
			
		}

		/// <summary>
		/// Returns silently when offline; otherwise passes the base LoadData the key "UserInfo", a
		/// fetch through the view model and a completion that runs only while the page is visible.
		/// </summary>
		protected virtual void LoadData(bool forceLoad = false)
		{
			if(!WalletService.CheckNetworkConnectivity())
			{
				return;
			}

			LoadData<MemberInfoResponse>("UserInfo", async () =>
			{
					return await viewModel.LoadData();
			}, async (data) =>
			{
				if (viewIsVisible)
				{
					await viewModel.FinishLoadData(data);
				}
			}, forceLoad);
		}

		protected override bool ShouldShowMenuButton()
		{
			return true;
		}

		protected override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			viewIsVisible = false;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			viewIsVisible = true;

			// After returning from a full-screen voucher page, a forced reload happens only when
			// the app flag asks for one; otherwise a normal, unforced load runs.
			if (isVoucherDetailFull)
			{
				if (App.Instance.IsReloadVoucher)
				{
					LoadData(true);
				}
			}
			else
			{
				LoadData(false);
			}
			// The scan result is handed over once on the main thread, then the flag and the shared
			// QR data are cleared so a later appearance does not deliver it again.
			if(scanQrCode && CurrentCell_1 != null)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					CurrentCell_1.CallbackScanQrCode(App.Instance.QrCodeData);
					scanQrCode = false;
					App.Instance.QrCodeData = "";
				});
			}

		}
		/// <summary>
		/// Builds the list with a fixed row height and RetainElement caching; pull-to-refresh
		/// forces a reload.
		/// </summary>
		protected virtual void BuildListView()
		{
			var itemTemplate = CreateDataTemplateForListView();
			voucherListView = new ScrollListView(ListViewCachingStrategy.RetainElement)
			{
				BackgroundColor = Color.Transparent,
				IsPullToRefreshEnabled = true,
				RowHeight = 172,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.Fill,
				ItemTemplate = itemTemplate,
				Margin = new Thickness(0, listViewTopMargin, 0, 0),
				SeparatorVisibility = SeparatorVisibility.None,
			};

			voucherListView.Refreshing += (sender, e) =>
			{
				LoadData(true);
			};

			voucherListView.ItemTapped += (object sender, ItemTappedEventArgs e) =>
			{
				// Clearing the selection stops the row from staying highlighted and lets the same
				// row be tapped again.
				if (e.Item == null) return;
				((ListView)sender).SelectedItem = null;
			};
		}

		protected override void BuildContentContainer()
		{
			base.BuildContentContainer();

			// Width is usually not laid out yet when the header is created, so this handler gives
			// it its real height once the page has a size.
			SizeChanged += (sender, e) =>
			{
				header.HeightRequest = membershipCardHeightRatio * Width - listViewTopMargin;
			};
			contentContainer.ControlId = "ContentContainer";
			contentContainer.PageId = pageId;
			ThemeHelper.ApplyTheme(contentContainer);
			mainContainerLayout.BackgroundColor = contentContainer.BackgroundColor;

			headerBarLayout.ShowPointsGroup(true);

			// Placeholder values stay until DisplayUserInfo supplies real qualification data.
			membershipProgressLayout = new MembershipProgressLayout(50, pageId);
			membershipProgressLayout.Progress = 0;
			membershipProgressLayout.NextLevel = "Gold";
			membershipProgressLayout.NeededBalance = 1;

			contentContainer.Children.Add(membershipProgressLayout);
			// This is checked only at build time, so hiding the progress layout later leaves the
			// divider line in place.
			if (membershipProgressLayout.IsVisible)
			{
				CustomBoxView membershipProgressBottomLine = new CustomBoxView("MembershipProgressBottomLine", pageId)
				{
					HorizontalOptions = LayoutOptions.Fill,
					HeightRequest = 1
				};
				contentContainer.Children.Add(membershipProgressBottomLine);
			}

			AbsoluteLayout vouchersContainerLayout = new AbsoluteLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.Fill
			};


			membershipCardView = new MembershipCardView(membershipCardHeightRatio, "MembershipCardView", pageId);
			CustomStackLayout membershipCardContainer = new CustomStackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// The card and the list fill the same absolute bounds; the list is added later and
			// draws on top, and its transparent header shows the card beneath.
			vouchersContainerLayout.Children.Add(membershipCardContainer, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			membershipCardContainer.Children.Add(membershipCardView);

			// Existing recognizers are removed first so that taps on either face or the flip view
			// itself run only TappedMembership.
			membershipCardView.FlipView.BackView.GestureRecognizers.Clear();
			membershipCardView.FlipView.FrontView.GestureRecognizers.Clear();
			membershipCardView.FlipView.GestureRecognizers.Clear();
			membershipCardView.FlipView.BackView.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(TappedMembership)
			});
			membershipCardView.FlipView.FrontView.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(TappedMembership)
			});
			membershipCardView.FlipView.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(TappedMembership)
			});


			BuildListView();

			vouchersContainerLayout.Children.Add(voucherListView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			header = new BoxView { Color = Color.Transparent, HeightRequest= membershipCardHeightRatio * Width - listViewTopMargin };

			header.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(TappedMembership)
			});
			voucherListView.Header = header;

			contentContainer.Children.Add(vouchersContainerLayout);

			ShowLoadingScreen(true, Message.LoadingHome);
		}

		CustomImage CreateHeaderImage(string imgPath, int w, int h, string id = null)
		{
			return new CustomImage(id, pageId)
			{
				Source = ImageSource.FromResource(imgPath),
				WidthRequest = w,
				HeightRequest = h,
				Aspect = Aspect.Fill,
			};

		}

		/// <summary>
		/// Turns every voucher except the one in CurrentCell to its front side.
		/// </summary>
		public void ResetStatusForVoucher()
		{
			foreach (object itemSource in voucherListView.ItemsSource)
			{
				if (CurrentCell != null && itemSource == CurrentCell.MemberVoucherItem) continue;
				if (itemSource is MemberVoucher memberVoucher)
				{
					memberVoucher.IsBackView = false;
				}
			}
		}

		/// <summary>
		/// With camera access denied, the user is offered app settings; when it is granted, the
		/// flag is set before pushing the scanner so OnAppearing can deliver the result on return.
		/// </summary>
		public async Task ShowScanQRScreen()
		{
			var isGranted = await WalletExtension.CheckPermission(Permission.Camera);
			if (!isGranted)
			{
				var permissionName = "\n";
				permissionName += isGranted ? "" : Message.Camera;
				ShowPopupMessage(Message.MustGrantPermissions + permissionName, () =>
				{
					CrossPermissions.Current.OpenAppSettings();
				}, () =>
				{

				}, Message.OpenAppSettings, Message.Cancel);
			}
			else
			{
				scanQrCode = true;
				await App.Instance.MainPage.Navigation.PushAsync(new CustomScanPage());
			}
		}

		/// <summary>
		/// Each cell gets callbacks for reloading, scanning, opening full screen and flipping; its
		/// IsBackView is bound to the voucher's IsBackView.
		/// </summary>
		protected DataTemplate CreateDataTemplateForListView()
		{
			var dataType = new DataTemplate(()=> {
				var itemTemplate = new FlipperVoucherViewCell(App.Instance.appConfig.VoucherInfoDisplayMode, viewModel, pageId)
				{
					ReloadVoucherCallBack = () =>
					{
						LoadData(true);
					},
					ScanPrepareCallBack = async () =>
					{
						await ShowScanQRScreen();

					},
					VoucherFullScreenCallback = memberVoucherItem => {
						ShowVoucherDetailFullScreen(memberVoucherItem);
					},
					FippingCallback = (FlipperVoucherViewCell cell, bool isBackView) =>
					{
						// A flip on a new voucher moves focus and resets ticks. On the same
						// voucher, a flip within 300 ms of the last one is ignored: with ticks at
						// -1, the second flip always passes, and a third flip 200 ms later returns
						// here.
						int index = ListMemberVouchers.IndexOf(cell.MemberVoucherItem);
						if(focus_index != index)
						{
							focus_index = index;
							ticks = -1;
						}
						else
                        {
							long previousTicks = ticks;
							ticks = DateTime.Now.Ticks;
							if ((ticks - previousTicks) / TimeSpan.TicksPerMillisecond < 300)
							{
								return;
							}
						}
						bool isFocus = false;
						// Only the entry that matches both the cell's voucher number and the
						// focused index takes the new side. Any other entry showing its back is
						// turned to the front, and the tracked cell is marked tapped.
						for (int i = 0; i < ListMemberVouchers.Count; i++)
						{
							MemberVoucher memberVoucher = ListMemberVouchers[i];
							if (memberVoucher != null)
							{
								if (memberVoucher.VoucherNumber == cell.MemberVoucherItem.VoucherNumber && i == focus_index)
								{
									memberVoucher.IsBackView = isBackView;
									isFocus = true;
								}
								else if (memberVoucher.IsBackView)
								{
									memberVoucher.IsBackView = false;
									if (CurrentCell_1 != null)
									{
										CurrentCell_1.IsTapped = true;
									}
								}
							}
						}
						if (isFocus)
						{
							// The focused cell is kept if the same cell flips again; otherwise the
							// flipping cell replaces it.
							CurrentCell_1 = (cell != null && !cell.Equals(CurrentCell_1)) ? cell : CurrentCell_1;
						}
						else
						{
							CurrentCell_1 = null;
						}

						// A focused voucher turns a back-facing membership card to its front, so
						// only one back side is visible at a time.
						if (CurrentCell_1 != null)
						{
							if(membershipCardView !=null)
							{
								if (membershipCardView.FlipView.FlipState.Equals(FlipState.Back))
								{
									membershipCardView.FlipView.OnTapped();
								}
							}
						}
						else
						{
							focus_index = -1;
						}
					}
				};
				return itemTemplate;
			});
			dataType.SetBinding(FlipperVoucherViewCell.IsBackViewProperty, "IsBackView");
			return dataType;
		}

		public virtual void DisplayUserInfo(ProfileSummary profileSummary, MembershipSummary membership, QualificationCriteria QualificationInfo)
		{
			headerBarLayout.UpdateUI();
			UpdateMembershipProgressGroup(QualificationInfo);
			UpdateCardView(QualificationInfo?.CurrentMembership, profileSummary, membership);
		}

		/// <summary>
		/// The bar is hidden when the config turns it off, when there is no data, or when the
		/// amounts are null or RuleAmount is negative. When RuleAmount is 0 the numbers are left
		/// unchanged and the bar stays visible.
		/// </summary>
		private void UpdateMembershipProgressGroup(QualificationCriteria QualificationInfo)
		{
			if (App.Instance.appConfig.DisplayMemberProgressBar)
			{
				if (QualificationInfo != null)
				{
					if (QualificationInfo.AmountRequired != null && QualificationInfo.RuleAmount != null 
						&& QualificationInfo.RuleAmount >= 0)
					{
						if (QualificationInfo.RuleAmount != 0)
						{
							// Gives the share of the rule amount already reached: RuleAmount 1000
							// with 250 still needed gives (1000-250)/1000 = 0.75, shown as 75.
							var value = (QualificationInfo.RuleAmount - QualificationInfo.AmountRequired) / QualificationInfo.RuleAmount;
							membershipProgressLayout.Progress = (value ?? 0) * 100;
							membershipProgressLayout.NeededBalance = (double)QualificationInfo.AmountRequired;
							membershipProgressLayout.CurrencyString = QualificationInfo.QualificationCurrency;
						}
					}
					else
					{
						membershipProgressLayout.IsVisible = false;
					}
					// Empty level names fall back to "Silver" for the current level and "Gold" for
					// the target.
					membershipProgressLayout.CurrentLevel = string.IsNullOrEmpty(QualificationInfo.CurrentMembership) ? "Silver" : QualificationInfo.CurrentMembership;
					membershipProgressLayout.NextLevel = string.IsNullOrEmpty(QualificationInfo.TargetMembership) ? "Gold" : QualificationInfo.TargetMembership;
				}
				else
				{
					membershipProgressLayout.IsVisible = false;
				}
			}
			else
			{
				membershipProgressLayout.IsVisible = false;
			}
		}

		/// <summary>
		/// Without a current membership level the progress bar is hidden, but the card still gets
		/// the name and QR data.
		/// </summary>
		private void UpdateCardView(string currentMembership, ProfileSummary profileSummary, MembershipSummary membership)
		{
			if (string.IsNullOrEmpty(currentMembership))
			{
				membershipProgressLayout.IsVisible = false;
			}

			membershipCardView.UserName = $"{profileSummary?.FirstName} {profileSummary?.LastName}";
			membershipCardView.QRCodeValue = membershipCardView.getQRCodeData(Models.AppSettings.Instance.CustomerNumber, membership?.MemberNo);

			try
			{
				// A null membership or Type ends in the catch below, leaving the card's background
				// as it was; a "Premium" card with an image gets white text.
				var imageUrl = MobileSetting.Instance.MembershipResources?.Where(x => membership.Type.Equals(x.MembershipType, System.StringComparison.CurrentCultureIgnoreCase))?.FirstOrDefault()?.MembershipImageURL;
				if (imageUrl != null && "Premium".Equals(membership.Type, System.StringComparison.CurrentCultureIgnoreCase))
				{
					membershipCardView.LeftFrontLabel.TextColor = Color.White;
					membershipCardView.RightFrontLabel.TextColor = Color.White;
					membershipCardView.NameLabel.TextColor = Color.White;
				}
				membershipCardView.BackgroundImage.Source = imageUrl;
			}
			catch (Exception ex) {
				ex.ToString();
			}
		}

		/// <summary>
		/// When ScrollToTop reports true, the tap is used up and does not flip the card. Before the
		/// card turns from front to back, any voucher showing its back is turned to its front.
		/// </summary>
		public void TappedMembership()
		{
			if (voucherListView.ScrollToTop())
			{
				return;
			}
			if (membershipCardView.FlipView.FlipState.Equals(FlipState.Front))
			{
				if (CurrentCell != null)
				{
					CurrentCell.TapBackView();
					CurrentCell = null;
					ResetStatusForVoucher();
				}
				if(CurrentCell_1 != null && focus_index !=-1)
				{
					ListMemberVouchers[focus_index].IsBackView = false;
					CurrentCell_1.IsTapped = true;
					focus_index = -1;
				}
			}
			membershipCardView.FlipView.OnTapped();
		}

		/// <summary>
		/// Orders vouchers as recently used, then active, then redeemable by ascending CostValue. A
		/// voucher that matches more than one check appears more than once, and one that matches
		/// none is left out.
		/// </summary>
		public virtual void DisplayMemberVoucher(IList<MemberVoucher> MemberVouchers)
		{
			var recently = MemberVouchers.Where(voucher => voucher.isRecentlyUsedVoucher())?.ToList();
			var active = MemberVouchers.Where(voucher => voucher.isActiveStatus())?.ToList();
			var redeem = MemberVouchers.Where(voucher => voucher.isRedeemStatus())?.OrderBy(voucher => voucher.CostValue)?.ToList();

			ListMemberVouchers.Clear();
			ListMemberVouchers = ListMemberVouchers.Concat(recently).ToList();
			ListMemberVouchers = ListMemberVouchers.Concat(active).ToList();
			ListMemberVouchers = ListMemberVouchers.Concat(redeem).ToList();
			focus_index = -1;
			if (ListMemberVouchers.Count>0)
			{
				voucherListView.IsVisible = true;
				voucherListView.Footer = null;
				voucherListView.ItemsSource = ListMemberVouchers;
				CurrentCell = null;
				// The scroll is posted to the main thread after the new items are set; any
				// exception it throws is ignored.
				Device.BeginInvokeOnMainThread(() =>
				{
					try
					{
						voucherListView.ScrollToTop();
					}
					catch (Exception)
					{
					}
				});
			}
			else
			{
				DisplayEmpty();
			}
			viewModel.HideLoadingScreen();
			headerBarLayout.UpdateUI();
		}

		public void ShowPullToRefresh(bool isShow)
		{
			voucherListView.IsRefreshing = isShow;
		}

		public override IHomeView GetMvvmView()
		{
			return this;
		}

		public void UseVoucherFinished(bool isSuccessful)
		{
		}

		/// <summary>
		/// Confirming the popup shows the loading screen and forces a reload.
		/// </summary>
		public void DisplayNoMoreAvailableQuanlity()
		{
			ShowPopupMessage_V2(Message.NoMoreAvailableQuantityText, () =>
			{
				ShowLoadingScreen(true, Message.LoadingVouchers);
				LoadData(true);
			}, null, "", "");
		}

		/// <summary>
		/// Installs a fresh empty list and clears focus, so no index from the old list survives.
		/// </summary>
		public virtual void DisplayEmpty()
		{
			ListMemberVouchers = new List<MemberVoucher>();
			focus_index = -1;
			voucherListView.ItemsSource = ListMemberVouchers;
			viewModel.HideLoadingScreen();
		}

		/// <summary>
		/// Setting isVoucherDetailFull before the detail page opens makes OnAppearing skip the
		/// normal reload when the user returns.
		/// </summary>
		protected async void ShowVoucherDetailFullScreen(MemberVoucher memberVoucher)
		{
			await TapManager.GetInstance().AllowOneAsync(async () =>
			{
				isVoucherDetailFull = true;
				VoucherDetailPage voucherDetailPage = new VoucherDetailPage();
				voucherDetailPage.setupLayout(memberVoucher);
				await OpenPageAsync(voucherDetailPage);
			});
		}

		/// <summary>
		/// Same as ShowVoucherDetailFullScreen, except the page's layout setup is awaited before
		/// the page is opened.
		/// </summary>
		protected async Task ShowVoucherDetailFullScreen_SquareVoucherAsync(MemberVoucher memberVoucher)
		{
			await TapManager.GetInstance().AllowOneAsync(async () =>
			{
				isVoucherDetailFull = true;
				VoucherDetailPageV2 page = new VoucherDetailPageV2();
				await page.setupLayoutAsync(memberVoucher);

				await OpenPageAsync(page);
			});
		}
	}
}
