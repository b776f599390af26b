using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Utils;

namespace Wallet.Views.Custom
{
    public class HeaderLayout : CustomStackLayout
    {
        private enum PointsConfigs {
            None = 0x00,
            PointBalance = 0x01,
            Chance = 0x02,
            PointExpiring = 0x04
        }

        public static readonly BindableProperty PointProperty =
            BindableProperty.Create("PointBalance", typeof(int), typeof(HeaderLayout), 0, BindingMode.TwoWay);
            
        public static readonly BindableProperty ChancesProperty =
            BindableProperty.Create("Chances", typeof(int), typeof(HeaderLayout), 0, BindingMode.TwoWay);


        private static double topPadding = App.SafeAreaTop;

        public static double FixedHeight {
            get {
                return Device.RuntimePlatform == Device.iOS ? 60 + topPadding : 60;
            }
        }
        private CustomLabel numberUnreadMsgLb;
        private Frame numberUnreadMsgFrame;
        private int pointsConfigs = 0;//config point balance,Chance,Point Expiring
        public enum ComponentAlign {
            Left = 0,
            Center = 1,
            Right = 2
        }
        private EventHandler menuButtonClickedHandler;
        private EventHandler rightButtonClickedHandler;
        private Command pointClickedCommand;
        private Action notifyAction;
        private const int IconHeight = 25;
        private const int TitleTopMargin = 5;

        public void UpdateMenuButton(string imageName) {
            menuButton.Source = ThemeHelper.ImageResourceForImageName(imageName);
        }

        public DateTime ExpiryDate {
            get {
                return expiryDate;
            }
            set {
                expiryDate = value;
                PopulateExpiryLabel();
            }
        }

        public int ExpiryPoints {
            get {
                return expiryPoints;
            }
            set {
                expiryPoints = value;
                PopulateExpiryLabel();
            }
        }

        public CustomLabel TitleLabel {
            get;
            set;
        }

        string MyPageID {
            get;
            set;
        }
        Wallet.Models.MenuItem MenuItem {
            get;
            set;
        }
        public HeaderLayout(
            EventHandler menuClickedHandler = null, 
            EventHandler rightButtonClickedHandler = null, 
            Command pointClickedCommand = null, 
            bool showTopRightButton = true,
            HeaderPointPageName pageName = HeaderPointPageName.Wallet,
            string myPageID = "",
            Wallet.Models.MenuItem menuItem = null,
            Action notifyAction = null) : base ("Home_Header", "CommonPage")
        {
            MenuItem = menuItem;
            MyPageID = myPageID;
            this.pageName = pageName;
            this.pointClickedCommand = pointClickedCommand;
            this.notifyAction = notifyAction;
            shouldShowTopRightButton = showTopRightButton;

            Orientation = StackOrientation.Horizontal;
            Spacing = 0;
            if (Device.RuntimePlatform == Device.iOS) {
                Padding = new Thickness(0, topPadding, 0, 0);
            }
            HorizontalOptions = LayoutOptions.FillAndExpand;

            this.rightButtonClickedHandler = rightButtonClickedHandler;

            mainLayout = new Xamarin.Forms.AbsoluteLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            Children.Add (mainLayout);

            menuButton = CreateMenuButton ();
            if (App.Instance.HasMessage) {
                UpdateMenuButton ("menu_badge.png");
            }
            var backBtn = CreateBackButton ();

            var menuLayout = new CustomStackLayout ("MenuIcon", "CommonPage");
            var menuLayout_RTL = new CustomStackLayout ("MenuIcon_RTL", "CommonPage");

            if (menuLayout.IsVisible) {
                var percent = menuLayout_RTL.IsVisible ? 1 : 0;
                mainLayout.Children.Add (menuButton, new Rectangle (percent, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
            }

            backBtnLayout = new CustomStackLayout (null, null) { 
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Spacing=0
            };
            backBtnLayout.Children.Add (backBtn);

            backBtnLb = new CustomLabel("BackLabel","CommonPage", null, null){
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };
            backBtnLayout.Children.Add (backBtnLb);

            mainLayout.Children.Add (backBtnLayout, 
                new Rectangle (0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional); 

            MenuButtonClickedHandler = menuClickedHandler;

            ComponentAlign alignInfo= GetComponentAlign("HeaderInfo_Align", ComponentAlign.Center);
            float posX = GetPosX(alignInfo);

            BuildPointsGroup();
            mainLayout.Children.Add (pointsGroup, 
                new Rectangle (posX, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);

            BuildAppIconGroup ();
            mainLayout.Children.Add (appIconGroup, new Rectangle (posX, 0.5, 1, 1), AbsoluteLayoutFlags.All);

            AddEndGroup ();

            IsShowMenu = false;

            UpdateUI(); 
            BuildIconBell ();
            ShowHeaderInfo ();

            //add grey line
            var lineHeader = new CustomBoxView ("HeaderBottomLine", "CommonPage");
            mainLayout.Children.Add (lineHeader, new Rectangle (0, 1, 1, 1), AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);

        }

        public AbsoluteLayout getLayout() {
            return mainLayout;
        }

        CustomAbsoluteLayout CreateIconBell(){
            imgIconBell = new CustomImage () {
                Source = ThemeHelper.ImageResourceForImageName ("icon_bell_normal.png"),
                WidthRequest = 35,
                HeightRequest = 35,
                IsVisible = true,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };

            TapGestureRecognizer tapBell = new TapGestureRecognizer () {
                Command = new Command ((obj) => {
                    if(App.Instance.SelectedMenuId == "menu_messages")
                    {
                        //Reload to clear all latest notify
                        notifyAction?.Invoke();
                    }
                    else
                    {
                        App.Instance.ShowMessagePage();
                    }
                })
            };
            imgIconBell.GestureRecognizers.Add (tapBell);

            return new CustomAbsoluteLayout () {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children = { 
                    { imgIconBell, new Rectangle (0, 0.5, 1, 1), AbsoluteLayoutFlags.All}
                }
            }; 
        }

        void BuildIconBell(){
            imgIconBell = new CustomImage () {
                Source = ThemeHelper.ImageResourceForImageName ("icon_bell_normal.png"),
                WidthRequest = 40,
                HeightRequest = 35,
                IsVisible = true,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            TapGestureRecognizer tapBell = new TapGestureRecognizer () {
                Command = new Command ((obj) => {
                    if(App.Instance.SelectedMenuId == "menu_messages")
                    {
                        //Reload to clear all latest notify
                        notifyAction?.Invoke();
                    }
                    else
                    {
                        App.Instance.ShowMessagePage();
                    } 
                })
            };
            imgIconBell.GestureRecognizers.Add (tapBell);

            bellIconGroupContainer.Children.Add (imgIconBell, new Rectangle (0, 0.5, 1, 1), AbsoluteLayoutFlags.All);

            //create Frame number
            numberUnreadMsgLb = new CustomLabel(){
                TextColor = Color.White,
                MaxLines = 1,
                FontSize = 11,
                HeightRequest = 14,
                WidthRequest = 14,
                HorizontalTextAlignment = TextAlignment.Center
            };
            numberUnreadMsgFrame = new Frame() {
                Padding = 3,
                BackgroundColor = Color.Red,
                CornerRadius = 8,
                HasShadow = false,
                Content = numberUnreadMsgLb,
                Margin = new Thickness(0,5,0,32)
            };

            bellIconGroupContainer.Children.Add (numberUnreadMsgFrame, new Rectangle (0.75, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);



        }


        public enum HeaderInfoType{
            IconApp = 0,
            Title = 1,
            Nothing = 2,
            Points = 3,
            Hidden = 4,
        }

        public void ShowHeaderWithType(HeaderInfoType _type){
            imgIconApp.IsVisible = false;
            pointsGroup.IsVisible = false;
            TitleLabel.IsVisible = false;
            appIconGroup.IsVisible = true;
            switch (_type) {
            case HeaderInfoType.IconApp:
                {
                    imgIconApp.IsVisible = true;
                }
                break;
            case HeaderInfoType.Title:
                {
                    TitleLabel.IsVisible = true;
                    if (!string.IsNullOrEmpty(App.Instance.NextHeaderTitle)) {//set next before navigate
                        TitleLabel.Text = App.Instance.NextHeaderTitle;
                    } else if (ThemeHelper.IsHaveControlInPageConfig ("HeaderTitleLabel", MyPageID)) {
                        var control = new CustomLabel ("HeaderTitleLabel", MyPageID);
                        TitleLabel.Text = control.Text;
                    } else if (MenuItem != null ) {
                        TitleLabel.Text = MenuItem.Name;
                    }
                }
                break;
            case HeaderInfoType.Points:
                {
                    appIconGroup.IsVisible = false;
                    pointsGroup.IsVisible = true;
                }
                break;
            case HeaderInfoType.Hidden:
                {
                    imgIconApp.IsVisible = false;
                    pointsGroup.IsVisible = false;
                    TitleLabel.IsVisible = false;
                    appIconGroup.IsVisible = false;
                }
                break;
            case HeaderInfoType.Nothing:
                break;
            default:
                {
                    imgIconApp.IsVisible = true;
                }
                break;
            }
            App.Instance.NextHeaderTitle="";
        }
        public void UpdateUI_NumberUnreadMsg(){
            if (bellIconGroupContainer != null) 
            {
                bellIconGroupContainer.IsVisible = true;
                if (App.Instance.Number_UnReadMessage > 0) 
                {
                    string numberMess = CommonUtils.ConvertNumber (App.Instance.Number_UnReadMessage);
                    numberUnreadMsgLb.Text = numberMess;
                    numberUnreadMsgFrame.IsVisible = true;
                    int defaultWidth = 14;

                    if (numberMess.Length>2)
                    {
                        numberUnreadMsgLb.WidthRequest = defaultWidth + (numberMess.Length-2) * 5;
                    }
                    else                    
                    {
                        numberUnreadMsgLb.WidthRequest = defaultWidth;
                    }
                }else{
                    numberUnreadMsgLb.Text = "";
                    numberUnreadMsgFrame.IsVisible = false;
                }
            }
        }
        void ShowHeaderInfo(){
            UpdateUI_NumberUnreadMsg ();
            CustomLabel config = new CustomLabel ("HeaderInfo", MyPageID);//0 is app icon, 1 is _title
            HeaderInfoType _infoType = HeaderInfoType.IconApp;
            try{
                if (!string.IsNullOrEmpty (config.Text)) {
                    _infoType = (HeaderInfoType)int.Parse (config.Text);
                }
            }catch(Exception){
                _infoType = HeaderInfoType.IconApp;
            }
            if (_infoType == HeaderInfoType.Points) {
                if (pageName == HeaderPointPageName.Other) {
                    ShowHeaderWithType (HeaderInfoType.IconApp);
                } else {
                    ShowHeaderWithType (HeaderInfoType.Points);
                }
                return;
            }
            ShowHeaderWithType (_infoType);
        }

        public void RebuildEndGroup(){
            rightGroupContainer.Children.Clear ();

            if (shouldShowTopRightButton && !App.Instance.AppSettings.IsUserLoggedIn()) {
                rightGroup = CreateRightGroupLogin();
                rightGroupContainer.Children.Add (rightGroup, new Rectangle (0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);
            }
            if (App.Instance.AppSettings.IsUserLoggedIn ()) {
                bellIconGroupContainer.IsVisible = true;
                rightGroupContainer.IsVisible = false;
            } else {
                bellIconGroupContainer.IsVisible = false;
                rightGroupContainer.IsVisible = true;
            }
        }
        void AddEndGroup()
        {
            var endGroup = new CustomAbsoluteLayout ("HeaderEndLayout", "CommonPage") {
                WidthRequest = 40,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.End
            };

            var alignInfo= ComponentAlign.Right;
            float posX = GetPosX(alignInfo);
            if(App.Instance.AppSettings.IsUserLoggedIn()){
                alignInfo= GetComponentAlign("BellIcon_Align", ComponentAlign.Right);
                posX = GetPosX(alignInfo);
            }else{
                alignInfo= GetComponentAlign("LoginIcon_Align", ComponentAlign.Right);
                posX = GetPosX(alignInfo);
            }
            mainLayout.Children.Add (endGroup, new Rectangle (posX, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);

            rightGroupContainer = new AbsoluteLayout(){
                WidthRequest = 40,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.End
            }; //create node child 
            endGroup.Children.Add(rightGroupContainer, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);

            // Create Bell Icon
            bellIconGroupContainer = new CustomAbsoluteLayout ("BellIcon", "CommonPage") { 
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,

            };

            if(bellIconGroupContainer.IsVisible && App.Instance.isShowBellIcon()){
                endGroup.Children.Add (bellIconGroupContainer, new Rectangle (0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);
            }
            RebuildEndGroup ();
            if(App.Instance.AppSettings.IsUserLoggedIn()){
                if(!bellIconGroupContainer.IsVisible){
                    endGroup.IsVisible = false;
                }
            }else{
                var loginButton = new CustomStackLayout ("LoginIcon", "CommonPage");
                if (!loginButton.IsVisible) {
                    endGroup.IsVisible = false;
                }
            }
        }

        void ConfigPointsDisplay (HeaderPointConfig config, bool isShow, bool shouldShowSeparator) {
            //add Separator
            if (shouldShowSeparator && isShow) {
                pointsGroup.Children.Add (CreateSeparator ()); 
            }
            if ("Point Balance".Equals (config.TabName)) {
                var group = CreateHeaderInfoLayout (Message.HeaderPointBalanceText, 0, out pointLabel, pointViewId, pointClickedCommand);
                group.WidthRequest = 80;
                pointsGroup.Children.Add (group);
                group.IsVisible = isShow;
                pointsConfigs |= isShow ? (int)PointsConfigs.PointBalance : (int)PointsConfigs.None;
            } else if ("Chances".Equals (config.TabName)) {
                string msg = DateTimeExtension.GetStringHeaderChances ();
                var group = CreateHeaderInfoLayout (msg, 0, out chancesLabel, chancesViewId); 
                group.WidthRequest = 130;
                if (App.ScreenWidth < 375) {
                    group.WidthRequest = 75;
                }
                pointsGroup.Children.Add (group);
                group.IsVisible = isShow;
                pointsConfigs |= isShow ? (int)PointsConfigs.Chance : (int)PointsConfigs.None;
            } else if ("Point Expiring".Equals (config.TabName)) {
                expiryLayout = CreateHeaderInfoLayout_PointExpired (out expiryLabel, pointClickedCommand);
                pointsGroup.Children.Add (expiryLayout);
                expiryLayout.IsVisible = isShow;
                pointsConfigs |= isShow ? (int)PointsConfigs.PointExpiring : (int)PointsConfigs.None;
            }
        }

        void BuildPointsGroup(){
            pointsGroup = new CustomStackLayout (){
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            IList<HeaderPointConfig> configs = App.Instance.HeaderPointConfigs;
            for (int i = 0; i < configs.Count; i++) {
                var config = configs [i];
                PropertyInfo prop = config.GetType().GetRuntimeProperty (pageName.ToString ());
                if (prop != null) {
                    bool isShow = (bool)prop.GetValue (config);
                    ConfigPointsDisplay (config, isShow, i > 0);
                }
            }
        }

        void PopulateExpiryLabel() {
            if (expiryLabel == null) {
                return;
            }
            var fs = new FormattedString (); 
            fs.Spans.Add (new Span { 
                Text = expiryPoints.ToString ("D"), 
                FontFamily = WalletExtension.DeviceFontFamilyValue ("OpenSans-SemiBold"),
                FontSize = 12,
                ForegroundColor = Color.White
            });
            fs.Spans.Add (new Span { 
                Text = Message.HeaderPointExpiryText+expiryDate.ToString (DateTimeExtension.DefaultDateTimeFormat), 
                FontFamily = WalletExtension.DeviceFontFamilyValue ("OpenSans-Regular"),
                FontSize = 12,
                ForegroundColor = Color.White
            });

            expiryLabel.FormattedText = fs;
        }
        void BuildAppIconGroup(){

            appIconGroup = new CustomAbsoluteLayout (){ 
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = true,
                HeightRequest = 60,
                WidthRequest = 160,
            };

            imgIconApp = new CustomImage ("Header_Icon", PageId) {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit,
            };
            var pkgName = Hardware.GetPackageName ();
            if (!pkgName.Equals("com.velridex.zendevan.uat") && !pkgName.Equals("com.velridex.zendevan")) {
                imgIconApp.HeightRequest = 45;
                imgIconApp.Margin = new Thickness(0, 5);
            }
            appIconGroup.Children.Add (imgIconApp, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);

            TitleLabel = new CustomLabel ("TopTitle", PageId) { 
                Text = "",
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = false
            };

            appIconGroup.Children.Add (TitleLabel, 
                new Rectangle (0.5, 0.5, TitleLabel.Width, TitleLabel.Height), AbsoluteLayoutFlags.PositionProportional);
            
        }
        CustomImage CreateMenuButton(){

            CustomImage imgStack = new CustomImage ("Home_MenuButton",PageId) {
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Start,
            };
            return imgStack;
        }
        CustomImage CreateBackButton(){

            CustomImage imgStack = null;
            var pkgName = Hardware.GetPackageName ();
            if (pkgName.Equals("com.velridex.zendevan.uat") || pkgName.Equals("com.velridex.zendevan")) {
				imgStack = new CustomImage("Back_MenuButton", PageId)
				{
					WidthRequest = 45,
					HeightRequest = 35,
					Aspect = Aspect.AspectFit,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Start,
					Margin = new Thickness(0, 8, 0, 8)
				};
			}else{
				imgStack = new CustomImage("Back_MenuButton", PageId)
				{
					WidthRequest = 23,
					HeightRequest = 20,
					Aspect = Aspect.AspectFit,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Start,
					Margin = new Thickness(13.5, 8, 0, 8)
				};
			}

            return imgStack;
        }

        CustomImage CreateRightButton(string id, EventHandler eventHandler)
        {
            var rightButton = new CustomImage(id, PageId)
            {             
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            if (eventHandler != null)
            {
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += eventHandler;
                rightButton.GestureRecognizers.Add(tapGestureRecognizer);
            }
            return rightButton;
        }

        CustomAbsoluteLayout CreateHeaderInfoLayout(string title, int number, out CustomLabel label, string id=null, Command touchCommand = null)
        {
            CustomAbsoluteLayout numberView = new CustomAbsoluteLayout(id, PageId)
            {                
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            numberView.Margin = new Thickness(0,5,0,3);

            var numberValueStack = new CustomStackLayout (null, null) {                 
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            numberValueStack.Children.Add (new CustomLabel ("Home_HeaderTitle",PageId) 
            {
                Text = title,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start
            });

            label = new CustomLabel ("Home_HeaderValue",PageId) {
                Text = number.ToString("D"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End
            };
            if (App.ScreenWidth < 375) {
                label.FontSize = 14;
            }

            numberValueStack.Children.Add(label);
            numberView.Children.Add(numberValueStack, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            if (touchCommand != null)
            {
                var touchOverlayView = new BoxView() { Color = Color.Transparent };
                touchOverlayView.GestureRecognizers.Add(new TapGestureRecognizer() { Command = touchCommand });
                numberView.Children.Add(touchOverlayView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            }

            return numberView;
        }

        FormattedString PointExpiryFormattedString(){
            var expiryLabel = new CustomLabel ("Home_HeaderExpiry",PageId) {
                HorizontalTextAlignment = TextAlignment.Center
            };
            var fs = new FormattedString (); 
            fs.Spans.Add (new Span { 
                Text = expiryPoints.ToString ("D"), 
                FontFamily = WalletExtension.DeviceFontFamilyValue ("OpenSans-SemiBold"),
                FontSize = 12,
                ForegroundColor = expiryLabel.TextColor
            });
            Span span1 = new Span(){ 
                Text = Message.HeaderPointExpiryText, 
                FontFamily = WalletExtension.DeviceFontFamilyValue ("OpenSans-Regular"),
                FontSize = 10,
                ForegroundColor = expiryLabel.TextColor
            };
            fs.Spans.Add (span1);
            Span span2 = new Span(){ 
                Text = expiryDate.ToString (DateTimeExtension.DefaultDateTimeFormat), 
                FontFamily = WalletExtension.DeviceFontFamilyValue ("OpenSans-Regular"),
                FontSize = 10,
                ForegroundColor = expiryLabel.TextColor
            };
            fs.Spans.Add (span2);
            return fs;
        }

        CustomAbsoluteLayout CreateHeaderInfoLayout_PointExpired( out CustomLabel expiryLabel, Command touchCommand = null)
        {
            var expiryLayout = new CustomAbsoluteLayout ("Home_Expiry",null) {
                Margin = new Thickness(0,5,0,5),
                WidthRequest = 120,
            };
            expiryLabel = new CustomLabel ("Home_HeaderExpiry",null) {
                HorizontalTextAlignment = TextAlignment.Center
            };
            expiryLabel.FormattedText = PointExpiryFormattedString ();
            expiryLayout.Children.Add(expiryLabel, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            if (touchCommand != null)
            {
                var touchOverlayView = new BoxView() { Color = Color.Transparent };
                touchOverlayView.GestureRecognizers.Add(new TapGestureRecognizer() { Command = touchCommand});
                expiryLayout.Children.Add(touchOverlayView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            }

            return expiryLayout;
        }

        CustomBoxView CreateSeparator(string id="Home_HeaderSeparator")
        {
            return WalletExtension.CreateSeparator(Device.RuntimePlatform == Device.iOS? HeightRequest - topPadding: HeightRequest, id, PageId);
        }

        protected override void OnBindingContextChanged(){
            base.OnBindingContextChanged();
            if (pointLabel == null || chancesLabel == null) {
                return;
            }
            if (BindingContext != null) {

                pointLabel.Text = PointBalance.ToString ("D");
                chancesLabel.Text = Chances.ToString ("D");
            }
        }

        protected override void OnPropertyChanged(string propertyName = null){
            base.OnPropertyChanged(propertyName);
            if (pointLabel == null || chancesLabel == null) {
                return;
            }
            if (propertyName == "PointBalance")
            {
                pointLabel.Text = PointBalance.ToString("D");
            }
            else if (propertyName == "Chances")
            {
                chancesLabel.Text = Chances.ToString("D");
            }
        }
        public void ShowPointsGroup(bool show)
        {
        }

        void UpdatePointExpiry()
        {
            if (expiryLayout == null) {
                return;
            }
            if (AppSettings.Instance.NearestPointExpiry == null) { 
                expiryLayout.IsVisible = false;
                return;
            }
            expiryLayout.IsVisible = (pointsConfigs & (int)PointsConfigs.PointExpiring) == (int)PointsConfigs.PointExpiring;
            expiryLabel.FormattedText = PointExpiryFormattedString ();
        }
        public int PointBalance {   
            get { return (int)GetValue(PointProperty); }
            set { SetValue(PointProperty, value); }
        }

        public int Chances
        {
            get { return (int)GetValue(ChancesProperty); }
            set { SetValue(ChancesProperty, value); }
        }

        public void UpdateUI()
        {
            PointBalance = (int)AppSettings.Instance.UserPoints;
            Chances = (int)AppSettings.Instance.UserChances;
            UpdatePointExpiry();

        }

        #region HeaderItem

        public enum HeaderPointPageName {
            Wallet,
            Profile,
            Voucher,
            RedeempVoucher,
            Other,
        }

        private DateTime expiryDate = new DateTime (9999, 12, 31);

        public bool IsShowMenu {
            get {
                return menuButton.IsVisible;
            }
            set {                
                menuButton.IsVisible = value;
                backBtnLayout.IsVisible = !value;
                if (rightGroup != null) {
                    rightGroup.IsVisible = value;
                }
            }
        }

        public float GetPosX(ComponentAlign align)
        {
            switch (align) 
            {
            case ComponentAlign.Left: return 0f;
            case ComponentAlign.Center: return 0.5f;
            case ComponentAlign.Right: return 1;
            default:
                return 0f;
            }
        }

        public EventHandler MenuButtonClickedHandler {
            set {
                menuButtonClickedHandler = value;

                if (menuButtonClickedHandler != null) {
                    var menuButtonTapped = new TapGestureRecognizer ();
                    menuButtonTapped.Tapped += menuButtonClickedHandler;
                    menuButton.GestureRecognizers.Clear ();
                    backBtnLayout.GestureRecognizers.Clear ();
                    if (menuButton.IsVisible){
                        menuButton.GestureRecognizers.Add (menuButtonTapped); 
                    } 
                    if (backBtnLayout.IsVisible){
                        backBtnLayout.GestureRecognizers.Add (menuButtonTapped);
                    }
                }
            }
        }
        public Layout rightGroup;

        public HeaderLayout.ComponentAlign GetComponentAlign(string controlID, HeaderLayout.ComponentAlign defautValue)
        {
            CustomLabel label = new CustomLabel (controlID, "CommonPage");
            if (string.IsNullOrEmpty (label.Text)) {
                return defautValue;
            }
            ComponentAlign align = defautValue;
            try{
                align = (HeaderLayout.ComponentAlign)int.Parse(label.Text);
            }catch(Exception){
            } 
            return align;
        }

        CustomAbsoluteLayout CreateRightGroupInfo()
        {
            var group = new CustomAbsoluteLayout() { 
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            CustomBoxView separator = CreateSeparator ();
            group.Children.Add(separator, new Rectangle(0, 0.5, 1, 0.8), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);

            CustomImage rightButton = CreateRightButton("Home_InfoButton", rightButtonClickedHandler);
            group.Children.Add(rightButton, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);

            return group;
        }

        CustomAbsoluteLayout CreateRightGroupLogin()
        {
            var group = new CustomAbsoluteLayout() { 
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center, 
                        Padding = new Thickness(0,0,10,0)
            };

            CustomImage rightButton = CreateRightButton("Home_LoginButton", null);
            rightButton.HeightRequest = 25;
            group.Children.Add(rightButton, new Rectangle(0, 0, 1, 0.7), AbsoluteLayoutFlags.All);
            CustomLabel label = new CustomLabel("HeaderLoginLabel", "CommonPage") {
                Text = Message.HeaderLoginText,
                HorizontalOptions = LayoutOptions.Fill,
                WidthRequest = 100,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End
            };

            group.Children.Add(label, new Rectangle(0.5, 1f, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);

            // add event onClick
            BoxView touchOverlayView = new BoxView() {
                Color = Color.Transparent, 
                IsEnabled = true
            };

            TapGestureRecognizer tapRight = new TapGestureRecognizer (){
                Command = new Command ((o) => {
                    rightButtonClickedHandler?.Invoke(null,null);
                })
            };
            touchOverlayView.GestureRecognizers.Add (tapRight);

            var loginButton = new CustomStackLayout ("LoginIcon", "CommonPage");
            rightButton.IsVisible = loginButton.IsVisible;
            label.IsVisible = loginButton.IsVisible;

            if (loginButton.IsVisible) {
                group.Children.Add(touchOverlayView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            } 
            return group;
        }
        #endregion

        AbsoluteLayout mainLayout;
        CustomLabel pointLabel;//number point 
        CustomLabel chancesLabel;//number for challenge 
        CustomStackLayout pointsGroup;
        CustomAbsoluteLayout appIconGroup;
        public CustomImage imgIconApp;

        CustomImage imgIconBell;
        AbsoluteLayout rightGroupContainer;
        CustomAbsoluteLayout bellIconGroupContainer;
        CustomImage menuButton;

        public CustomStackLayout backBtnLayout;
        public CustomLabel backBtnLb;

        string pointViewId      = "Home_Point";
        string chancesViewId    = "Home_Chances";

        #region Expiry Layout

        int expiryPoints = 0;
        bool shouldShowTopRightButton;
        #endregion
        CustomLabel expiryLabel;
        CustomAbsoluteLayout expiryLayout;

        HeaderPointPageName pageName;
    }
}
