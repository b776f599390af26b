/*
 * Holds the app's reCAPTCHA constants: the server-side verification URL template, an HTML page
 * that runs an invisible reCAPTCHA widget inside a web view and reports its progress to native
 * code, and per-platform site and secret keys. The keys are chosen once, when the class is first
 * used, from the platform Xamarin.Essentials reports.
 */
using Xamarin.Essentials;

namespace Wallet.Utils
{
    public class Constants
    {
        /// <summary>
        /// Composite format string for string.Format: {0} takes the secret key and {1} takes the
        /// token the widget returned.
        /// </summary>
        public const string ReCaptchaVerificationUrl = "https://www.google.com/recaptcha/api/siteverify?secret={0}&response={1}";

        /// <summary>
        /// The page posts every result through the webkit message handler named recaptcha. It posts
        /// the token on success, DidLoad once a named iframe is added to the body or after a reset,
        /// and ShowReCaptchaChallenge when the fourth div's style changes. It also posts error
        /// codes for setup failure, expiry and render failure. The ${siteKey} and ${language}
        /// markers sit inside plain quoted strings, not template literals, so they reach the page
        /// unchanged unless replaced before loading.
        /// </summary>
        public const string ReCaptchaHtml = @"<html><head> <meta name=""viewport"" content=""width=device-width""/> <script type=""text/javascript"">const post=function(value){window.webkit.messageHandlers.recaptcha.postMessage(value);}; console.log=function(message){post(""ConsoleDebug: "" + message);}; const observers=new Array(); const observeDOM=function(element, completion){const obs=new MutationObserver(completion); obs.observe(element,{attributes: true, childList: true, subtree: true, attributeFilter: [""style""]}); observers.push(obs);}; const clearObservers=function(){observers.forEach(function(o){o.disconnect();}); observers=[];}; const execute=function(){console.log(""executing""); try{document.getElementsByTagName(""div"")[4].outerHTML="""";}catch (e){}try{observeDOM(document.getElementsByTagName(""div"")[3], function(){post(""ShowReCaptchaChallenge"");});}catch (e){post(""Error27FailedSetup"");}grecaptcha.execute();}; const reset=function(){console.log(""resetting""); grecaptcha.reset(); grecaptcha.ready(function(){post(""DidLoad"");});}; var onloadCallback=function(){grecaptcha.render(""submit"",{sitekey: ""${siteKey}"", callback: function(token){console.log(token); post(token); clearObservers();}, ""expired-callback"": function(){post(""Error28Expired""); clearObservers();}, ""error-callback"": function(){post(""Error29FailedRender""); clearObservers();}, size: ""invisible""}); grecaptcha.ready(function(){observeDOM(document.getElementById(""body""), function(mut){const success=!!mut.find(function({addedNodes}){return Array.from( addedNodes.values ? addedNodes.values() : addedNodes ).find(function({nodeName, name}){return nodeName===""IFRAME"" && !!name;});}); if (success){post(""DidLoad"");}});});}; </script></head><body id=""body""><span id=""submit"" style=""visibility: hidden;""></span><script src=""https://www.google.com/recaptcha/api.js?onload=onloadCallback&hl=${language}"" async defer></script></body></html>";

        /// <summary>
        /// Android gets the first value and every other platform gets the second.
        /// </summary>
        public static readonly string ReCaptchaSiteKey = DeviceInfo.Platform== DevicePlatform.Android
            ? ""
            : "";
        public static readonly string ReCaptchaSiteSecretKey = DeviceInfo.Platform == DevicePlatform.Android
            ? ""
            : "";
    }
}
