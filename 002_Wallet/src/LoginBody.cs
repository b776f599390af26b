/*
 * Login request body. It carries credentials, the media code and an optional mobile number, plus
 * push-token and old-profile data built from app settings and device info when the body is
 * created. UserId, Password, MobileCountryCode, MobileNumber and MediaCode carry no JsonProperty
 * attribute, so their JSON names follow the serializer's handling of the property names.
 */
using Newtonsoft.Json;

namespace Wallet 
{
    public class LoginBody
    {
        private string userId;
        private string password;
        private string mobileCountryCode;
        private string mobileNumber;
        private string mediaCode;
     
        [JsonProperty("fbToken")]
        public string FacebookToken{ get; set; }

        public string UserId
        {
            get
            {
                return userId;
            }
            set
            {
                userId = value;
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }

        /// <summary>
        /// MobileNumber/TelephoneCountryCode
        /// </summary>
        public string MobileCountryCode
        {
            get
            {
                return mobileCountryCode;
            }
            set
            {
                mobileCountryCode = value;
            }
        }

        /// <summary>
        /// MobileNumber
        /// </summary>
        public string MobileNumber
        {
            get
            {
                return mobileNumber;
            }
            set
            {
                mobileNumber = value;
            }
        }

        public string MediaCode
        {
            get
            {
                return mediaCode;
            }
            set
            {
                mediaCode = value;
            }
        }
        /// <summary>
        /// Both nested bodies read App.Instance.AppSettings in their constructors. A LoginBody can
        /// therefore be created only once App.Instance and its settings exist, and holds a snapshot
        /// of the values at that moment.
        /// </summary>
        [JsonProperty("pushToken")]
        public PushTokenBody PushToken{ get; set; } = new PushTokenBody();

        [JsonProperty("oldProfile")]
        public OldProfileBody OldProfile{ get; set; } = new OldProfileBody();

        /// <summary>
        /// When only credentials are given, mobileCode and mobileNumber default to empty strings
        /// rather than null.
        /// </summary>
        public LoginBody(string userId, string password,string mediaCode, string mobileCode = "", string mobileNumber = "") 
        {
            this.userId = userId;
            this.password = password;
            this.mediaCode = mediaCode;
            this.mobileCountryCode = mobileCode;
            this.mobileNumber = mobileNumber;
        }
    }
}
