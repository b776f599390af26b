// Stand-in for the phone's screen: starts Wallet.App, shows the current page as text, runs taps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Wallet;
using Wallet.Helpers;
using Wallet.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    public static class Phone
    {
        public const double Width = 360, Height = 640;

        public static MainLoop Loop { get; private set; }
        public static App App { get; private set; }

        static readonly List<Action<string>> actions = new List<Action<string>>();
        static AlertArguments alert;
        static Picker openPicker;
        static readonly HashSet<Picker> pickers = new HashSet<Picker>();
        static Page shownPage;
        static Page underDrawer;

        /// <summary>
        /// Sets up the platform on a new main loop: services, device, screen metrics.
        /// </summary>
        public static void Setup()
        {
            Loop = new MainLoop();
            Device.PlatformServices = new PhonePlatformServices(Loop);
            // Animations tick on this loop: a ticker made for an earlier loop is replaced.
            typeof(Ticker).GetProperty("Default").GetSetMethod(true).Invoke(null, new object[] { Device.PlatformServices.CreateTicker() });
            // A new phone starts the app afresh: its tap guard waits on no timer of an earlier loop.
            typeof(Wallet.Utils.TapManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.SetValue(null, null);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDevice, PhoneDevice>();
            DependencyService.Register<IFileHelper, PhoneFileHelper>();
            DependencyService.Register<IFirebaseAnalytics, PhoneAnalytics>();
            DependencyService.Register<IReCaptchaService, PhoneReCaptcha>();

            App.ScreenWidth = (int)Width;
            App.ScreenHeight = Height;
            App.ContentWidth = Width;
            App.ContentHeight = Height - 24;
            App.SafeAreaTop = 24;
            App.SafeAreaBottom = 0;
            App.ScaleFactor = 2;

            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Phone), Page.AlertSignalName, (page, args) => alert = args);
        }

        /// <summary>
        /// Creates the app with its base URL taken from WALLET_API_URL, then starts it.
        /// </summary>
        public static App Start()
        {
            App = new App();
            App.DescendantAdded += (sender, e) => LoadWebViews(e.Element);
            App.ConfigModel.BASE_URL = Environment.GetEnvironmentVariable("WALLET_API_URL") ?? "http://127.0.0.1:5080";
            App.SendStart();
            Refresh();
            return App;
        }

        /// <summary>
        /// A web view's renderer loads each source it is given: the page hears it navigate there.
        /// </summary>
        static void LoadWebViews(Element element)
        {
            if (!(element is WebView web))
                return;
            if (web.Source != null)
                Device.BeginInvokeOnMainThread(() => Navigate(web));
            web.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName && web.Source != null)
                    Device.BeginInvokeOnMainThread(() => Navigate(web));
            };
        }

        static void Navigate(WebView web)
        {
            var source = web.Source;
            var url = (source as UrlWebViewSource)?.Url ?? "about:blank";
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            ((IWebViewController)web).SendNavigating(navigating);
            if (!navigating.Cancel)
                ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
        }

        /// <summary>
        /// The page on screen: the top of the navigation stack, a flyout's detail (or its menu when
        /// open), a tab's current page.
        /// </summary>
        public static Page CurrentPage
        {
            get
            {
                Page page = Application.Current?.MainPage;
                // A page pushed modally covers the rest.
                var modals = page?.Navigation.ModalStack;
                if (modals != null && modals.Count > 0)
                    page = modals[modals.Count - 1];
                while (true)
                {
                    if (page is NavigationPage nav)
                        page = nav.CurrentPage;
                    else if (page is FlyoutPage flyout)
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                    else if (page is TabbedPage tabs)
                        page = tabs.CurrentPage;
                    else
                        return page;
                }
            }
        }

        /// <summary>
        /// Tells pages they appear or disappear, as a phone's renderer does when the screen changes;
        /// true when the page on screen changed.
        /// </summary>
        public static bool Refresh()
        {
            var page = CurrentPage;
            // A phone's renderer enables each page it puts on screen; alerts wait for that.
            for (Element e = page; e != null; e = e.Parent)
                if (e is Page shown)
                    shown.IsPlatformEnabled = true;
            // It renders each view of the page too, and lays the page out at the screen's size
            // (dp), which raises the views' SizeChanged.
            if (page != null && (Enable(page) || page != shownPage))
            {
                if (page.Bounds.Width > 0)
                    page.ForceLayout();
                else
                    page.Layout(new Rectangle(0, 0, Width, Height));
            }
            if (page == shownPage)
                return false;
            var old = shownPage;
            shownPage = page;
            // A side menu slides over its page and back: neither leaves the screen, unless the menu
            // put another page in its place.
            if (old?.Parent is FlyoutPage drawer && page?.Parent == drawer)
            {
                if (page == drawer.Flyout)
                {
                    underDrawer = old;
                    return true;
                }
                old = underDrawer;
                underDrawer = null;
                if (page == old)
                    return true;
            }
            old?.SendDisappearing();
            Application.Current?.MainPage?.SendAppearing();
            page?.SendAppearing();
            return true;
        }

        /// <summary>
        /// Enables the element and the views inside it; true when one was not enabled yet.
        /// </summary>
        static bool Enable(Element element)
        {
            bool changed = false;
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
                changed = true;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                changed |= Enable(child);
            return changed;
        }

        /// <summary>
        /// The screen as text: the title, then each label, entry, button and list row numbered.
        /// </summary>
        public static string Show()
        {
            actions.Clear();
            var text = new StringBuilder();
            var page = CurrentPage;
            if (page == null)
                return "(no page)\n";
            text.AppendLine("== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title) + " ==");
            HookPickers(page);
            Walk(page, text);
            if (alert != null)
            {
                var shown = alert;
                text.AppendLine("!! " + shown.Title + ": " + shown.Message);
                if (shown.Accept != null)
                    Item(text, "[button] " + shown.Accept, _ => Answer(shown, true));
                if (shown.Cancel != null)
                    Item(text, "[button] " + shown.Cancel, _ => Answer(shown, false));
            }
            else if (openPicker != null)
            {
                // A picker that the app opens (a tap on the label beside it) shows its list.
                var shown = openPicker;
                text.AppendLine("?? " + shown.Title);
                for (int i = 0; i < shown.Items.Count; i++)
                {
                    int index = i;
                    Item(text, "[choice] " + shown.Items[i], _ => { openPicker = null; shown.SelectedIndex = index; });
                }
            }
            return text.ToString();
        }

        static void HookPickers(Element element)
        {
            if (element is Picker picker && pickers.Add(picker))
                picker.FocusChangeRequested += (sender, args) =>
                {
                    openPicker = args.Focus ? picker : null;
                    args.Result = true;
                };
            foreach (var child in ((IElementController)element).LogicalChildren)
                HookPickers(child);
        }

        static void Answer(AlertArguments args, bool result)
        {
            alert = null;
            args.SetResult(result);
        }

        static void Item(StringBuilder text, string line, Action<string> action)
        {
            actions.Add(action);
            text.AppendLine(actions.Count + ". " + line);
        }

        static void Walk(Element element, StringBuilder text)
        {
            // A hidden picker opens from the label beside it on a phone: it stays listed to be chosen.
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity == 0) && !(element is Picker))
                return;
            if (element is PhotoViewerTest.PhotoView photo)
            {
                var files = DependencyService.Get<Wallet.Helpers.IFileHelper>();
                var shownFile = string.IsNullOrEmpty(photo.ImageName) ? null : files?.GetPictureFilePath(photo.ImageName);
                Item(text, "[photo] " + (shownFile != null && System.IO.File.Exists(shownFile) ? shownFile + " (" + new System.IO.FileInfo(shownFile).Length + " bytes)" : "(none)"), null);
                return;
            }
            var view = element as View;
            var taps = view?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (taps != null && taps.Count > 0 && !(element is Button))
            {
                var caption = Texts(element);
                Item(text, "[tap] " + (caption != "" ? caption : "(" + ControlName(element) + ")"), _ => taps.ForEach(t => t.SendTapped(view)));
                return;
            }

            switch (element)
            {
                case Label label:
                    var labelText = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(labelText))
                        Item(text, labelText.Trim(), null);
                    return;
                case Button button:
                    Item(text, "[button] " + button.Text, _ =>
                    {
                        // A finger presses and releases before the click, as on a phone.
                        button.SendPressed();
                        button.SendReleased();
                        button.SendClicked();
                    });
                    return;
                case Entry entry:
                    Item(text, "[entry] " + entry.Placeholder + ": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text), value => entry.Text = value);
                    return;
                case Editor editor:
                    Item(text, "[entry] " + editor.Placeholder + ": " + editor.Text, value => editor.Text = value);
                    return;
                case Switch toggle:
                    Item(text, "[switch] " + (toggle.IsToggled ? "on" : "off"), _ => toggle.IsToggled = !toggle.IsToggled);
                    return;
                case Picker picker:
                    Item(text, "[picker] " + picker.Title + ": " + picker.SelectedItem, value => picker.SelectedIndex = int.TryParse(value, out var i) ? i : picker.SelectedIndex);
                    return;
                case ZXing.Net.Mobile.Forms.ZXingBarcodeImageView code:
                    Item(text, "[code] " + code.BarcodeValue, null);
                    return;
                case ZXing.Net.Mobile.Forms.ZXingScannerView scanner:
                    Item(text, "[camera] type the code it sees", value => ZXing.Net.Mobile.Forms.ZXingScannerView.PendingScanText = value);
                    return;
                case CocosSharp.CocosSharpView game:
                    foreach (var (label, tap) in game.GameView?.VisibleLabels().ToList() ?? new List<(string, CocosSharp.CCPoint?)>())
                        Item(text, "[game] " + label, tap == null ? null : (Action<string>)(_ => game.GameView.DispatchTouch(tap.Value)));
                    return;
                case WebView web:
                    Item(text, "[web] " + ((web.Source as UrlWebViewSource)?.Url ?? (web.Source as HtmlWebViewSource)?.Html), null);
                    return;
                case Xamarin.Forms.Maps.Map map:
                    var centre = map.VisibleRegion?.Center;
                    Item(text, "[map] centre " + (centre == null ? "-" : centre.Value.Latitude + "," + centre.Value.Longitude), null);
                    foreach (var pin in map.Pins)
                        Item(text, "[pin] " + pin.Label + " | " + pin.Address + " (" + pin.Position.Latitude + "," + pin.Position.Longitude + ")", null);
                    return;
                case ListView list:
                    var cells = list.TemplatedItems;
                    for (int i = 0; i < cells.Count; i++)
                    {
                        int index = i;
                        var cell = cells[i];
                        // A tap recognizer on the row's view takes the touch before the list does.
                        var rowTaps = ((cell as ViewCell)?.View?.GestureRecognizers.OfType<TapGestureRecognizer>() ?? Enumerable.Empty<TapGestureRecognizer>()).ToList();
                        Item(text, "[row] " + Texts(cell), _ =>
                        {
                            if (rowTaps.Count > 0)
                                rowTaps.ForEach(t => t.SendTapped(((ViewCell)cell).View));
                            else
                                list.NotifyRowTapped(index, cell);
                        });
                        // A button or link inside the row takes its own taps.
                        if ((cell as ViewCell)?.View != null)
                            RowButtons(((ViewCell)cell).View, text);
                        // A switch in a row is toggled on its own.
                        if (cell is ViewCell viewCell && viewCell.View != null)
                            foreach (var toggle in Descendants(viewCell.View).OfType<Switch>().Where(t => t.IsVisible))
                                Item(text, "  [switch] " + (toggle.IsToggled ? "on" : "off"), _ => toggle.IsToggled = !toggle.IsToggled);
                    }
                    return;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, text);
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var inner in Descendants(child))
                    yield return inner;
            }
        }

        static void RowButtons(Element element, StringBuilder text)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is Wallet.Views.CustomControl.CustomSpannableLabel span && span.SpannableOnClickedDelegate != null
                && !string.IsNullOrEmpty(span.HighLightText) && (span.Text ?? "").Contains(span.HighLightText))
            {
                // The phone's label renderer makes the highlighted words a link.
                Item(text, "  [link] " + span.Text, _ => span.SpannableOnClickedDelegate(span));
                return;
            }
            if (element is Button button)
            {
                Item(text, "  [button] " + button.Text, _ =>
                {
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                });
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                var taps = (child as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps != null && taps.Count > 0 && !(child is VisualElement hidden && !hidden.IsVisible))
                {
                    Item(text, "  [tap] " + Texts(child), _ => taps.ForEach(t => t.SendTapped((View)child)));
                    // A tap target inside it (a card's confirm button) takes its own taps.
                    RowButtons(child, text);
                }
                else
                    RowButtons(child, text);
            }
        }

        /// <summary>
        /// The theme id of an icon-only control, or of the first control inside it that has one.
        /// </summary>
        static string ControlName(Element element)
        {
            if (element is Wallet.Views.Custom.ICustomControl control && !string.IsNullOrEmpty(control.ControlId))
                return control.ControlId;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                var name = ControlName(child);
                if (name != element.GetType().Name && name != child.GetType().Name)
                    return name;
            }
            return element.GetType().Name;
        }

        static string Texts(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return "";
            var own = (element as Label)?.FormattedText?.ToString() ?? (element as Label)?.Text ?? (element as Button)?.Text ?? (element as TextCell)?.Text
                ?? (element as ZXing.Net.Mobile.Forms.ZXingBarcodeImageView)?.BarcodeValue;
            var parts = new List<string>();
            if (!string.IsNullOrWhiteSpace(own))
                parts.Add(own.Trim());
            foreach (var child in ((IElementController)element).LogicalChildren)
                parts.Add(Texts(child));
            return string.Join(" ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));
        }

        /// <summary>
        /// Runs one command: tap N, type N text, back, show, quit. Gives the reply to print.
        /// </summary>
        public static string Command(string line)
        {
            var words = (line ?? "").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";
            switch (words[0])
            {
                case "show":
                    return Show();
                case "quit":
                    Loop.Stop();
                    return "";
                case "back":
                    if (alert != null)
                        Answer(alert, false);
                    else if (openPicker != null)
                        openPicker = null;
                    else if (!Application.Current.MainPage.SendBackButtonPressed())
                        return "(nothing to go back to)\n";
                    return "";
                case "push":
                    // A push notification or deep link tapped: its data, "Action=FindUs StoreCode=S001".
                    var data = new Dictionary<string, string>();
                    foreach (var pair in line.Trim().Substring(4).Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    {
                        var kv = pair.Split('=', 2);
                        data[kv[0]] = kv.Length > 1 ? kv[1] : "";
                    }
                    Wallet.ActionsHandler.ExternalActionsHandler.getInstance().OnProcess(data);
                    return "";
                case "tap":
                case "type":
                    if (words.Length < 2 || !int.TryParse(words[1], out int n) || n < 1 || n > actions.Count || actions[n - 1] == null)
                        return "(no such item)\n";
                    actions[n - 1](words.Length > 2 ? words[2] : "");
                    return "";
                default:
                    return "(commands: tap N, type N text, back, push Key=Value ..., show, quit)\n";
            }
        }
    }
}
