/*
 * Numeric codes for app interactions; every member has an explicit integer, so a cast yields that
 * number regardless of declaration order.
 */
namespace Wallet.Utils
{
    public enum InteractionCode
    {
        /// <summary>
        /// Default is -1, but an uninitialized InteractionCode is 0, which is Start_App, so Default
        /// must be assigned explicitly.
        /// </summary>
        Default                        = -1,
        Start_App                      = 0,
        Close_App                      = 1,
        Member_Login                   = 2,
        Member_Logout                  = 3,
        Access_Scan_Code               = 4,
        Access_Scan_Code_History       = 5,
        Access_News_Promotion          = 6,  
        Access_Mobile_Exclusives       = 7,  
        Access_Membership              = 8,  
        Access_My_Card                 = 9,  
        Access_Profile                 = 10, 
        /// <summary>
        /// Numbering skips 11 here, and 16, 21 and 24 are also unassigned; casting those ints
        /// yields an unnamed value for which Enum.IsDefined returns false.
        /// </summary>
        Access_My_Points               = 12, 
        Access_Brands                  = 13,
        Access_Store_Locator           = 14, 
        Access_Feedback                = 15,
        Access_Voucher                 = 17,
        /// <summary>
        /// Values are not in declaration order: 52, 53, 57 and 58 sit in this first group while 18
        /// to 51 follow below.
        /// </summary>
        Action_UploadReceipt           = 52, 
        Action_ViewReceipt             = 53, 
        Access_NewsListing             = 57,
        Access_NewsDetails             = 58,

        Deleted_Barcode                = 18,
        DeleteAll_Barcode              = 19,
        Login_Facebook                 = 20,
        Locate_NearestTheStore         = 22,
        Access_Receipt                 = 23,
        Access_RedemptionCatalogue     = 25,
        Access_FeaturedPage_TopMenu    = 26,
        Access_FeaturedPage_Image      = 27,
        Access_FeaturedPage_Link       = 28,
        Access_CustomMenu              = 29,
        Access_MyAccount               = 30,
        Access_VoucherInfo             = 31,
        Access_My_Purchases            = 32,
        Access_MembershipProgramInfo   = 33,
        Access_My_Benefits             = 34,
        GeoFencing_Tracking            = 35,
        Access_RewardDetailURL         = 36,
        Access_ContactConsent          = 37,
        Access_My_Messages             = 38,
        Access_My_MembershipCard       = 39,
        Access_My_BadgeBenefit         = 40,
        Access_My_MiniBenefit          = 41,
        Access_My_Preferences          = 42,
        Access_My_StoredValue          = 43,
        Access_RewardItemInfo          = 44,
        Access_InviteFriend            = 45,
        Access_CustomHTMLMenu          = 46,

        Action_UpdateProfile           = 47,
        Action_UpdatePreferences       = 48,
        Action_DeleteAccount           = 49,
        Action_UtilizeVoucher          = 50,
        Action_RedeemVoucher           = 51,
        Action_ReadMessage             = 54,
        Action_ViewStore               = 55,
        Action_SendFeedback            = 56
    }
}
