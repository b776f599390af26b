/*
 * Sits in the HTTP handler chain and adds headers to each outgoing request before passing it to
 * the inner handler. It returns the inner handler's response to the caller. Before an exception
 * propagates, it lets a Refit API error trigger a save of app data.
 */
using Xamarin.Essentials;
using Wallet.Models;
using Newtonsoft.Json;
using Refit;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Wallet
{
    public class ExceptionLoggingHandler : DelegatingHandler
    {
        public string SvcAuth { get; set; }
        public string SecretKey { get; set; }

        public ExceptionLoggingHandler(HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
        }

        protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Each credential header is added only when its value is non-empty, so a null or empty
            // value sends no header.
            if (!string.IsNullOrEmpty(SvcAuth))
            {
                request.Headers.Add("SvcAuth", SvcAuth);
            }

            if (!string.IsNullOrEmpty(SecretKey))
            {
                request.Headers.Add("secret-key", SecretKey);
            }

            request.Headers.Add("User-Agent", "VelridexCRM-CustomerMobileApp");
            // User-Agent and Culture are added to every request, and Culture falls back to en-US
            // when no language code is set.
            request.Headers.Add("Culture", AppSettings.Instance.CurrentLanguageCode ?? "en-US");

            HttpResponseMessage response;
            try
            {
                response = await base.SendAsync(request, cancellationToken);

                if (response.Content != null)
                {
                    await response.Content.ReadAsStringAsync();
                }

            }
            catch (ApiException ex)
            {
                // A Refit API error makes App.Instance save its data before the exception goes on
                // to the caller, while the other catch clauses only rethrow.
                App.Instance.SaveData();
                throw ex;
            }
            catch (HttpRequestException ex)
            {
                throw ex;
            }
            catch (TaskCanceledException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return response;
        }
    }
}
