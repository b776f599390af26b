/*
 * Sends user interaction events to the wallet backend, filtered by a server-supplied list of which
 * interaction codes may be tracked. GetMobileTransactionSettingAsync must load that list first.
 * Until it succeeds, MobileTransactionSettings is null and every Tracking call sends nothing. Each
 * named method passes one InteractionCode, plus optional data and a callback, to Tracking.
 * Tracking checks the list, picks the event time and hands the request to the main thread. App
 * close is reported with the last stored activity time, which TrackingLastActivityTime saves in
 * Preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Utils
{
    public class TrackingManager
    {
        /// <summary>
        /// Lazily created by GetInstance and shared by every caller.
        /// </summary>
        static private TrackingManager instance = null;

        // Tracking
        public void Start_App()
        {
            Tracking(InteractionCode.Start_App, null, null);
        }

        public void Close_App()
        {
            // Sent with the stored last activity time instead of the current time. Nothing is sent
            // if no activity was ever recorded.
            Tracking(InteractionCode.Close_App, null, null);
        }

        public void Member_Login(string interactionData)
        {
            Tracking(InteractionCode.Member_Login, interactionData, null);
        }

        /// <summary>
        /// The callback runs exactly once, whether tracking is skipped, the request fails, or it
        /// succeeds.
        /// </summary>
        public void Member_Logout(Action action)
        {
            Tracking(InteractionCode.Member_Logout, null, action);
        }

        public void Access_Scan_Code()
        {
            Tracking(InteractionCode.Access_Scan_Code, null, null);
        }

        public void Access_Scan_Code_History()
        {
            Tracking(InteractionCode.Access_Scan_Code_History, null, null);
        }

        public void Access_News_Promotion()
        {
            Tracking(InteractionCode.Access_News_Promotion, null, null);
        }

        public void Access_Mobile_Exclusives()
        {
            Tracking(InteractionCode.Access_Mobile_Exclusives, null, null);
        }

        public void Access_Membership()
        {
            Tracking(InteractionCode.Access_Membership, null, null);
        }

        public void Access_My_Card()
        {
            Tracking(InteractionCode.Access_My_Card, null, null);
        }

        public void Access_Profile()
        {
            Tracking(InteractionCode.Access_Profile, null, null);
        }

        public void Access_My_Points()
        {
            Tracking(InteractionCode.Access_My_Points, null, null);
        }

        public void Access_Brands()
        {
            Tracking(InteractionCode.Access_Brands, null, null);
        }

        public void Access_Store_Locator()
        {
            Tracking(InteractionCode.Access_Store_Locator, null, null);
        }

        public void Access_Feedback()
        {
            Tracking(InteractionCode.Access_Feedback, null, null);
        }

        /// <summary>
        /// interactionData is passed through unchanged as the event's extra data.
        /// </summary>
        public void Access_Voucher(string interactionData)
        {
            Tracking(InteractionCode.Access_Voucher, interactionData, null);
        }

        public void Deleted_Barcode()
        {
            Tracking(InteractionCode.Deleted_Barcode, null, null);
        }


        public void DeleteAll_Barcode()
        {
            Tracking(InteractionCode.DeleteAll_Barcode, null, null);
        }

        public void Login_Facebook()
        {
            Tracking(InteractionCode.Login_Facebook, null, null);
        }

        /// <summary>
        /// interactionData is passed through unchanged as the event's extra data.
        /// </summary>
        public void Locate_NearestTheStore(string interactionData)
        {
            Tracking(InteractionCode.Locate_NearestTheStore, interactionData, null);
        }

        public void Access_Receipt()
        {
            Tracking(InteractionCode.Access_Receipt, null, null);
        }

        public void  Access_RedemptionCatalogue(string interactionData)
        {
            Tracking(InteractionCode.Access_RedemptionCatalogue, interactionData, null);
        }

        public void  Access_FeaturedPage_TopMenu()
        {
            Tracking(InteractionCode.Access_FeaturedPage_TopMenu, null, null);
        }

        public void  Access_FeaturedPage_Image()
        {
            Tracking(InteractionCode.Access_FeaturedPage_Image, null, null);
        }

        public void  Access_FeaturedPage_Link()
        {
            Tracking(InteractionCode.Access_FeaturedPage_Link, null, null);
        }

        public void Access_CustomMenu(string interactionData)
        {
            Tracking(InteractionCode.Access_CustomMenu, interactionData, null);
        }

        public void Access_MyAccount()
        {
            Tracking(InteractionCode.Access_MyAccount, null, null);
        }

        public void  Access_VoucherInfo(string interactionData)
        {
            Tracking(InteractionCode.Access_VoucherInfo, interactionData, null);
        }

        public void Access_My_Purchases()
        {
            Tracking(InteractionCode.Access_My_Purchases, null, null);
        }

        public void Access_MembershipProgramInfo()
        {
            Tracking(InteractionCode.Access_MembershipProgramInfo, null, null);
        }

        public void Access_My_Benefits()
        {
            Tracking(InteractionCode.Access_My_Benefits, null, null);
        }

        /// <summary>
        /// Uses the same allow-list check as every other event, so it is sent only if
        /// GeoFencing_Tracking is allowed.
        /// </summary>
        public void GeoFencing_Tracking()
        {
            Tracking(InteractionCode.GeoFencing_Tracking, null, null);
        }

        public void Access_RewardDetailURL(string interactionData)
        {
            Tracking(InteractionCode.Access_RewardDetailURL, interactionData, null);
        }

        public void Access_ContactConsent()
        {
            Tracking(InteractionCode.Access_ContactConsent, null, null);
        }

        public void  Access_My_Messages()
        {
            Tracking(InteractionCode.Access_My_Messages, null, null);
        }

        /// <summary>
        /// interactionData is passed through unchanged as the event's extra data.
        /// </summary>
        public void  Access_My_MembershipCard(string interactionData)
        {
            Tracking(InteractionCode.Access_My_MembershipCard, interactionData, null);
        }

        public void  Access_My_BadgeBenefit(string interactionData)
        {
            Tracking(InteractionCode.Access_My_BadgeBenefit, interactionData, null);
        }

        public void  Access_My_MiniBenefit(string interactionData)
        {
            Tracking(InteractionCode.Access_My_MiniBenefit, interactionData, null);
        }

        public void  Access_My_Preferences()
        {
            Tracking(InteractionCode.Access_My_Preferences, null, null);
        }

        public void  Access_My_StoredValue(string interactionData)
        {
            Tracking(InteractionCode.Access_My_StoredValue, interactionData, null);
        }

        public void  Access_RewardItemInfo(string interactionData)
        {
            Tracking(InteractionCode.Access_RewardItemInfo, interactionData, null);
        }

        public void  Access_InviteFriend()
        {
            Tracking(InteractionCode.Access_InviteFriend, null, null);
        }

        /// <summary>
        /// interactionData is passed through unchanged as the event's extra data.
        /// </summary>
        public void Access_CustomHTMLMenu(string interactionData){
			Tracking(InteractionCode.Access_CustomHTMLMenu, interactionData, null);
		}

        public void  Action_UpdateProfile()
        {
            Tracking(InteractionCode.Action_UpdateProfile, null, null);
        }

        public void  Action_UpdatePreferences()
        {
            Tracking(InteractionCode.Action_UpdatePreferences, null, null);
        }

        /// <summary>
        /// No callback is taken, so the caller cannot wait for this event to be sent.
        /// </summary>
        public void  Action_DeleteAccount()
        {
            Tracking(InteractionCode.Action_DeleteAccount, null, null);
        }

        public void  Action_UtilizeVoucher(string interactionData)
        {
            Tracking(InteractionCode.Action_UtilizeVoucher, interactionData, null);
        }

        public void  Action_RedeemVoucher(string interactionData)
        {
            Tracking(InteractionCode.Action_RedeemVoucher, interactionData, null);
        }

        public void  Action_UploadReceipt()
        {
            Tracking(InteractionCode.Action_UploadReceipt, null, null);
        }

        public void  Action_ViewReceipt(string interactionData)
        {
            Tracking(InteractionCode.Action_ViewReceipt, interactionData, null);
        }

        /// <summary>
        /// interactionData is passed through unchanged as the event's extra data.
        /// </summary>
        public void  Action_ReadMessage(string interactionData)
        {
            Tracking(InteractionCode.Action_ReadMessage, interactionData, null);
        }

        public void  Action_ViewStore(string interactionData)
        {
            Tracking(InteractionCode.Action_ViewStore, interactionData, null);
        }

        public void  Action_SendFeedback(string interactionData)
        {
            Tracking(InteractionCode.Action_SendFeedback, interactionData, null);
        }

        //News
        public void  Access_NewsListing()
        {
            Tracking(InteractionCode.Access_NewsListing, null, null);
        }

        /// <summary>
        /// interactionData is passed through unchanged as the event's extra data.
        /// </summary>
        public void Access_NewsDetails(string interactionData)
        {
            Tracking(InteractionCode.Access_NewsDetails, interactionData, null);
        }

        //time tracking
        public IList<MobileTransactionSetting> MobileTransactionSettings { get; set; }
        /// <summary>
        /// Preferences key that links TrackingLastActivityTime with GetLastActivityTime.
        /// </summary>
        private readonly string LastActivityTime = "LastActivityTime";   

        //singleton constructor
        public TrackingManager()
        {
            
        }

        public static TrackingManager GetInstance()
        {
            if(instance==null)
            {
                instance = new TrackingManager();
            }
            return instance;
        }

        /// <summary>
        /// A null result keeps the previous list. Network errors (HttpRequestException) are ignored
        /// silently and leave the list as it was. Any other exception is copied into
        /// App.Instance.ExceptionReportModel and sent as an exception report.
        /// </summary>
        public async Task GetMobileTransactionSettingAsync()
        {
            try
            {
                var _mobileTransactionSettings = await WalletService.GetMobileTransactionSetting();
                if (_mobileTransactionSettings != null)
                {
                    MobileTransactionSettings = _mobileTransactionSettings;
                }
            }
            catch (HttpRequestException)
            {
            }
            catch (Exception ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
            }
        }

        /// <summary>
        /// Sends one event and swallows every exception, so a failed send is lost without retry.
        /// The callback runs in finally, so it fires after success or failure alike.
        /// </summary>
        async Task TrackingAppAsync(DateTime actionDateTime, InteractionCode code, string interactionData = null, Action action = null)
        {
            try
            {
                await WalletService.TrackingAction(actionDateTime, code, interactionData);
            }
            catch (HttpRequestException)
            {
            
            }
            catch (Exception )
            {
                           
            }
            finally
            {               
                if (action != null)
                    action();
            }
        }

        public void TrackingLastActivityTime()
        {
            // Stores the time in UTC, so it matches the UtcNow used for every other event.
            Preferences.Set(LastActivityTime, DateTime.UtcNow);            
        }

        DateTime GetLastActivityTime()
        {
            // Returns DateTime.MinValue when no activity was ever stored, and Tracking reads that
            // as "skip the close event".
            return Preferences.Get(LastActivityTime, DateTime.MinValue);
        }



        /// <summary>
        /// Example: if the loaded list holds Access_Profile with AllowTrack true and has no entry
        /// for Access_Brands, Access_Profile() posts an event and Access_Brands() only runs its
        /// callback. The same skip happens when the list itself is still null.
        /// </summary>
        public void Tracking(InteractionCode code, string interactionData = null, Action action = null)
        {
            var trackingSetting =  MobileTransactionSettings?.Where(item => item.InteractionCode == code)?.FirstOrDefault();
            // When tracking is not allowed, the callback runs synchronously on the caller's thread
            // before returning.
            if (trackingSetting == null || (trackingSetting != null && !trackingSetting.AllowTrack))
            {
                if (action != null)
                    action();
                return;
            }

            var actionDateTime = DateTime.UtcNow;
            if (code == InteractionCode.Close_App)
            {
                var lastActivityTime = GetLastActivityTime();
                // Returns here without running the callback, which only matters for codes that
                // pass one.
                if (lastActivityTime == DateTime.MinValue)
                    return;
                actionDateTime = lastActivityTime;
            }
            // Fire-and-forget: Tracking returns before the request is sent, and the callback runs
            // later on the main thread.
            Device.BeginInvokeOnMainThread(async () => {
                await TrackingAppAsync(actionDateTime, code, interactionData, action);
            });
        }
    }
}
