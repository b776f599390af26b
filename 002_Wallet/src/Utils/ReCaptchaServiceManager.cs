/*
 * Runs a reCAPTCHA check before an action, but only on pages whose remote configuration turns the
 * check on. A caller sets the current page ID on the shared instance, then calls Excute or
 * ExcuteWithAsync. These call Perform, which gets a token from the platform IReCaptchaService and
 * then validates it. The page ID is kept on the singleton, so it applies to every later call until
 * ClearPageConfig or another SetPageConfig replaces it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Wallet.Helpers;
using Wallet.Utils;
using Xamarin.Forms;

namespace Wallet.Utils
{
    public class ReCaptchaServiceManager
    {
        static private ReCaptchaServiceManager instance = null;

        private IReCaptchaService _reCaptcha;

        /// <summary>
        /// An empty page ID means the check is off, whatever the configuration says.
        /// </summary>
        string pageID = "";
        /// <summary>
        /// The element ID looked up inside the page's configuration to find the on/off switch.
        /// </summary>
        string controlID = "IsReCaptChaEnabled";

        public ReCaptchaServiceManager()
        {
            if(_reCaptcha==null)
            {
                // Resolves the platform-specific implementation registered with Xamarin.Forms
                // DependencyService.
                _reCaptcha = DependencyService.Get<IReCaptchaService>();
            }
        }

        public static ReCaptchaServiceManager GetInstance()
        {
            if (instance == null)
            {
                instance = new ReCaptchaServiceManager();
            }
            return instance;
        }

        public void SetPageConfig(string _pageID)
        {
            pageID = _pageID;
        }

        public void ClearPageConfig()
        {
            pageID = "";
        }

        /// <summary>
        /// Returns true only if App.Instance.appConfig has a page matching pageID and that page has
        /// an element with ControlId "IsReCaptChaEnabled" whose IsVisible is true. A missing page,
        /// missing element list or missing element all give false.
        /// </summary>
        public bool IsReCaptChaEnabled()
        {
            if (string.IsNullOrEmpty(pageID))
                return false;

            var pageConfig = App.Instance.appConfig.PageConfigs.Where(item => item.PageId == pageID).FirstOrDefault();

            var elementConfig = pageConfig?.Elements?.Where(item => item.ControlId == controlID)?.FirstOrDefault();

            if (elementConfig == null)
                return false;

            return elementConfig.IsVisible;
        }
        /// <summary>
        /// Returns normally when the check is off or when it passes. It throws if the site key is
        /// empty, no token comes back, or validation fails, so the caller's action must only run
        /// after this returns without error.
        /// </summary>
        async Task Perform()
        {
            if (!IsReCaptChaEnabled())
            {
                return;
            }
            if (string.IsNullOrEmpty(Constants.ReCaptchaSiteKey))
            {
                throw new Exception("ReCaptcha Site Key is empty");
            }
            var token = await _reCaptcha.Verify(Constants.ReCaptchaSiteKey, "https://localhost");
            if (token == null)
            {
                throw new Exception("Unable to retrieve reCaptcha Token");
            }
            var isverified= await _reCaptcha.Validate(token);
            if (!isverified)
            {
                throw new Exception("reCaptcha token validation failed.");
            }
        }

        /// <summary>
        /// Runs on the main thread without being awaited, so it returns before the check finishes.
        /// Any exception from Perform is only written to debug output, and the action is then
        /// skipped without notice.
        /// </summary>
        public void Excute(Action action)
        {
            Device.BeginInvokeOnMainThread( async () => {
                try
                {
                    await Perform();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.Message);
                    return;
                }
                if (action != null)
                {
                    action.Invoke();
                }
            });
        }

        /// <summary>
        /// Unlike Excute, failures from Perform reach the caller, and the awaited action runs only
        /// after a passing or disabled check.
        /// </summary>
        public async Task ExcuteWithAsync(Func<Task> action)
        {
            await Perform();
            if (action != null)
            {
                await action.Invoke();
            }
        }
    }
}
