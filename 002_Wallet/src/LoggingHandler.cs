/*
 * Sits in the HTTP pipeline, stamping each outgoing request with auth, culture and client headers.
 * It also records the request, a masked body and the response on
 * App.Instance.ExceptionReportModel. That model is shared, so each call overwrites the previous
 * values and a later report describes the most recent call through this handler. Only a
 * Refit.ApiException triggers SendExceptionReport here; other exceptions are rethrown without a
 * report.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Wallet.Models;

namespace Wallet
{
    public class LoggingHandler : DelegatingHandler
    {
        private int maxCharsCount = 1000;
        private bool shouldTrimLog;
        private bool shouldLog;

        public string SvcAuth { get; set; }
        public string SecretKey { get; set; }

        public LoggingHandler(HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
        }

        protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The SvcAuth and secret-key headers are added only when their properties are
            // non-empty. They are read on every request, so setting them affects later calls.
            if (!string.IsNullOrEmpty(SvcAuth))
            {
                request.Headers.Add("SvcAuth", SvcAuth);
            }
            if (!string.IsNullOrEmpty(SecretKey))
            {
                request.Headers.Add("secret-key", SecretKey);

            }
            request.Headers.Add("User-Agent", "VelridexCRM-CustomerMobileApp");
            // Culture falls back to en-US when no language code is set.
            request.Headers.Add("Culture", AppSettings.Instance.CurrentLanguageCode ?? "en-US");
            App.Instance.ExceptionReportModel.RequestApi = request + "";
            if (request.Content != null)
            {
                // The body is read before sending and masked before it is stored on the report
                // model.
                App.Instance.ExceptionReportModel.BodyApi = MaskSecrets(await request.Content.ReadAsStringAsync());
            }

            HttpResponseMessage response;
            try
            {
                response = await base.SendAsync(request, cancellationToken);

                App.Instance.ExceptionReportModel.ResponseApi = response + "";

                if (response.Content != null && shouldLog)
                {
                    var jsonResult = await response.Content.ReadAsStringAsync();
                }

            }
            catch (Refit.ApiException ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
                throw ex;
            }
            catch (HttpRequestException ex){
                throw ex;
            }
            catch (TaskCanceledException ex){
                throw ex;
            }
            catch (Exception ex){
                throw ex;
            }
            return response;
        }

        /// <summary>
        /// Masks values whose key contains "pass" in any letter case, in two forms. JSON:
        /// {"oldPassword":"abc"} becomes {"oldPassword":"***"}, with escaped quotes inside the
        /// value included in the masked span. Form-encoded: password=abc&amp;x=1 becomes
        /// password=***&amp;x=1. Null or empty bodies are returned as they are.
        /// </summary>
        private static string MaskSecrets(string body)
        {
            if (string.IsNullOrEmpty(body))
            {
                return body;
            }
            body = Regex.Replace(body, @"(""[^""]*pass[^""]*""\s*:\s*"")(?:\\.|[^""\\])*", "$1***", RegexOptions.IgnoreCase);
            return Regex.Replace(body, @"(\b\w*pass\w*=)[^&]*", "$1***", RegexOptions.IgnoreCase);
        }
    }
}
