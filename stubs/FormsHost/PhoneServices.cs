// Stand-in for the phone project's services that the app looks up through DependencyService: files, analytics, reCAPTCHA.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Wallet.Helpers;
using Xamarin.Forms;

namespace FormsHost
{
    /// <summary>
    /// The app's files live in WALLET_FILES_DIR (default wallet-phone in the temp folder); keyed data
    /// is a JSON file a key.
    /// </summary>
    class PhoneFileHelper : IFileHelper
    {
        static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("WALLET_FILES_DIR") ?? Path.Combine(Path.GetTempPath(), "wallet-phone");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public string GetLocalFilePath(string filename) => Path.Combine(Folder, filename);
        public string GetPersonalFilePath(string fileName) => Path.Combine(Folder, fileName);
        public string GetPictureFilePath(string filename) => Path.Combine(Folder, filename);
        public void DeletePicture(string fileName) => File.Delete(GetPictureFilePath(fileName));
        public bool PictureExists(string fileName) => File.Exists(GetPictureFilePath(fileName));
        public long FileSize(string fileName) => File.Exists(GetLocalFilePath(fileName)) ? new FileInfo(GetLocalFilePath(fileName)).Length : 0;
        public bool FileExists(string filename) => File.Exists(GetLocalFilePath(filename));

        public bool SaveBinaryPicture(string fileName, Stream data)
        {
            using (var file = File.Create(GetPictureFilePath(fileName)))
                data.CopyTo(file);
            return true;
        }

        public Task SaveTextAsync(string filename, string text) => File.WriteAllTextAsync(GetLocalFilePath(filename), text);

        public async Task<string> LoadTextAsync(string filename) => FileExists(filename) ? await File.ReadAllTextAsync(GetLocalFilePath(filename)) : null;

        static string DataFile(string key) => Path.Combine(Folder, "data-" + Uri.EscapeDataString(key) + ".json");

        public Task SetData(string Key, object Value) => File.WriteAllTextAsync(DataFile(Key), JsonConvert.SerializeObject(Value));

        public async Task<T> GetData<T>(string Key) => File.Exists(DataFile(Key)) ? JsonConvert.DeserializeObject<T>(await File.ReadAllTextAsync(DataFile(Key))) : default(T);

        public Task RemoveData(string Key)
        {
            File.Delete(DataFile(Key));
            return Task.CompletedTask;
        }

        public void SendEvent(string eventId) => PhoneAnalytics.Record(eventId, null);
        public void SendEvent(string eventId, string paramName, string value) => PhoneAnalytics.Record(eventId, new Dictionary<string, string> { { paramName, value } });
        public void SendEvent(string eventId, IDictionary<string, string> parameters) => PhoneAnalytics.Record(eventId, parameters);

        public void ResetFontSystemInAndroid() { }

        public Task<bool> ShowAlert(string title, string message, string ok, string cancel) => Application.Current.MainPage.DisplayAlert(title, message, ok, cancel);
    }

    /// <summary>
    /// Analytics: sends nothing; each event is kept in Events.
    /// </summary>
    class PhoneAnalytics : IFirebaseAnalytics
    {
        public static readonly List<string> Events = new List<string>();

        public static void Record(string eventId, IDictionary<string, string> parameters) =>
            Events.Add(eventId + (parameters == null ? "" : " " + JsonConvert.SerializeObject(parameters)));

        public void SendEvent(string eventId) => Record(eventId, null);
        public void SendEvent(string eventId, string paramName, string value) => Record(eventId, new Dictionary<string, string> { { paramName, value } });
        public void SendEvent(string eventId, IDictionary<string, string> parameters) => Record(eventId, parameters);
    }

    /// <summary>
    /// reCAPTCHA: no challenge can be shown here, so there is no token and no token is valid.
    /// </summary>
    class PhoneReCaptcha : IReCaptchaService
    {
        public Task<string> Verify(string siteKey, string domainUrl = "https://localhost") => Task.FromResult<string>(null);

        public Task<bool> Validate(string captchaToken) => Task.FromResult(false);
    }
}
