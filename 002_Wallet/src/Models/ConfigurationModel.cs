namespace Wallet.Models
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Threading.Tasks;
    using Newtonsoft.Json;

    /// <summary>
    /// Class MenuConfig.
    /// </summary>
    public class MenuConfig
    {
        /// <summary>
        /// Gets or sets the color public.
        /// </summary>
        /// <value>The color public.</value>
        public string colorPublic { get; set; }

        /// <summary>
        /// Gets or sets the color private.
        /// </summary>
        /// <value>The color private.</value>
        public string colorPrivate { get; set; }

        /// <summary>
        /// Gets or sets the color header.
        /// </summary>
        /// <value>The color header.</value>
        public string colorHeader { get; set; }

        /// <summary>
        /// Gets or sets the list pattern.
        /// </summary>
        /// <value>The list pattern.</value>
        [JsonProperty("DefaultPattern")]
        public IList<DefaultPattern> ListPattern { get; set; }

        /// <summary>
        /// Debugs the get color public.
        /// </summary>
        /// <returns>System.String.</returns>
        public string DEBUG_getColorPublic()
        {

            // The first pattern whose Theme equals the current AppTheme name supplies the colour.
            // The comparison is case-sensitive, and with no match the top-level value is used.
            // ListPattern and each pattern's Theme must be non-null, since both are dereferenced.
            foreach (DefaultPattern pattern in this.ListPattern)
            {
                if (pattern.Theme.Equals(App.Instance.AppTheme.Name))
                {
                    return pattern.colorPublic;
                }
            }

            return this.colorPublic;
        }

        /// <summary>
        /// Debugs the get color private.
        /// </summary>
        /// <returns>System.String.</returns>
        public string DEBUG_getColorPrivate()
        {

            // Same theme lookup and fallback as DEBUG_getColorPublic, for the private colour.
            foreach (DefaultPattern pattern in this.ListPattern)
            {
                if (pattern.Theme.Equals(App.Instance.AppTheme.Name))
                {
                    return pattern.colorPrivate;
                }
            }

            return this.colorPrivate;
        }

        /// <summary>
        /// Debugs the get color header.
        /// </summary>
        /// <returns>System.String.</returns>
        public string DEBUG_getColorHeader()
        {

            // Same theme lookup and fallback as DEBUG_getColorPublic, for the header colour.
            foreach (DefaultPattern pattern in this.ListPattern)
            {
                if (pattern.Theme.Equals(App.Instance.AppTheme.Name))
                {
                    return pattern.colorHeader;
                }
            }

            return this.colorHeader;
        }
    }

    /// <summary>
    /// Class DefaultPattern.
    /// </summary>
    public class DefaultPattern
    {
        /// <summary>
        /// Gets or sets the theme.
        /// </summary>
        /// <value>The theme.</value>
        public string Theme { get; set; }

        /// <summary>
        /// Gets or sets the color public.
        /// </summary>
        /// <value>The color public.</value>
        public string colorPublic { get; set; }

        /// <summary>
        /// Gets or sets the color private.
        /// </summary>
        /// <value>The color private.</value>
        public string colorPrivate { get; set; }

        /// <summary>
        /// Gets or sets the color header.
        /// </summary>
        /// <value>The color header.</value>
        public string colorHeader { get; set; }
    }

    /// <summary>
    /// Class KeyVal.
    /// </summary>
    public class KeyVal
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KeyVal" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public KeyVal(string key, object value)
        {
            // This is the only constructor, so Json.NET passes in the "key" and "value" JSON
            // fields by parameter name. ListValue is set afterwards through its setter.
            this.Key = key;
            this.Value = value;
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets the value of the lang.
        /// </summary>
        /// <value>The value of the lang.</value>
        public IList<ThemeValuePair> ListValue { get; set; }
    }

    /// <summary>
    /// Class KeyValLang.
    /// </summary>
    public class KeyValLang
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KeyValLang" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public KeyValLang(string key, object value)
        {
            // Same constructor binding as KeyVal. ValueLang is filled through its setter after
            // construction.
            this.Key = key;
            this.Value = value;
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets the value lang.
        /// </summary>
        /// <value>The value lang.</value>
        public IList<LangValuePair> ValueLang { get; set; }
    }

    /// <summary>
    /// Class ThemeValuePair.
    /// </summary>
    public class ThemeValuePair
    {
        /// <summary>
        /// Gets or sets the theme.
        /// </summary>
        /// <value>The theme.</value>
        public string Theme { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public string Value { get; set; }
    }

    /// <summary>
    /// Class HeaderPointConfig.
    /// </summary>
    public class HeaderPointConfig
    {
        /// <summary>
        /// Gets or sets the name of the tab.
        /// </summary>
        /// <value>The name of the tab.</value>
        public string TabName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="HeaderPointConfig" /> is wallet.
        /// </summary>
        /// <value><c>true</c> if wallet; otherwise, <c>false</c>.</value>
        public bool Wallet { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="HeaderPointConfig" /> is profile.
        /// </summary>
        /// <value><c>true</c> if profile; otherwise, <c>false</c>.</value>
        public bool Profile { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="HeaderPointConfig" /> is voucher.
        /// </summary>
        /// <value><c>true</c> if voucher; otherwise, <c>false</c>.</value>
        public bool Voucher { get; set; }

        /// <summary>
        /// Gets or sets the order.
        /// </summary>
        /// <value>The order.</value>
        public int Order { get; set; }
    }

    /// <summary>
    /// Class ReceiptConfig.
    /// </summary>
    public class ReceiptConfig
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is pick local.
        /// </summary>
        /// <value><c>true</c> if this instance is pick local; otherwise, <c>false</c>.</value>
        public bool IsPickLocal { get; set; }

        /// <summary>
        /// Gets or sets the maximum period days.
        /// </summary>
        /// <value>The maximum period days.</value>
        public int MaxPeriodDays { get; set; }
    }

    /// <summary>
    /// Class VoucherDisplayConfig.
    /// </summary>
    public class VoucherDisplayConfig
    {
        /// <summary>
        /// Gets or sets a value indicating whether [display short description].
        /// </summary>
        /// <value><c>true</c> if [display short description]; otherwise, <c>false</c>.</value>
        public bool DisplayShortDescription { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [display heading row in the bottom full width mode].
        /// </summary>
        /// <value><c>true</c> if [display heading row in the bottom full width mode]; otherwise, <c>false</c>.</value>
        public bool DisplayHeadingRowInTheBottom_FullWidthMode { get; set; }
    }

    /// <summary>
    /// Class UISetting.
    /// </summary>
    public class UISetting
    {
        /// <summary>
        /// Gets or sets the height of the my voucher card fixed.
        /// </summary>
        /// <value>The height of the my voucher card fixed.</value>
        public int MyVoucherCardFixedHeight { get; set; }
    }

    /// <summary>
    /// Class ConfigurationLoader.
    /// </summary>
    public class ConfigurationLoader
    {
        /// <summary>
        /// Reads the content file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>System.String.</returns>
        public static string ReadContentFile(string fileName)
        {
            // An empty name and a missing resource both return "". Callers cannot tell either case
            // apart from an empty file.
            if (string.IsNullOrEmpty(fileName))
            {
                return "";
            }
            var _assembly = typeof(ConfigurationLoader).GetTypeInfo().Assembly;

            // The name must be the full manifest resource name in this type's assembly. That name
            // starts with the default namespace and uses dots in place of folder separators.
            var _stream = _assembly.GetManifestResourceStream(fileName);
            if (_stream == null)
            {
                return "";
            }

            // Disposing the reader also closes the resource stream.
            using (var _reader = new StreamReader(_stream))
            {
                return _reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Reads the file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>System.String.</returns>
        protected static async Task<string> ReadFile(string fileName)
        {
            // Async counterpart of ReadContentFile, with the same empty-string results.
            if (string.IsNullOrEmpty(fileName))
            {
                return "";
            }
            var _assembly = typeof(ConfigurationLoader).GetTypeInfo().Assembly;

            var _stream = _assembly.GetManifestResourceStream(fileName);
            if (_stream == null)
            {
                return "";
            }

            using (var _reader = new StreamReader(_stream))
            {
                return await _reader.ReadToEndAsync();
            }
        }


        /// <summary>
        /// Loads the json model from file.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>Task&lt;T&gt;.</returns>
        public static async Task<T> LoadJsonModelFromFile<T>(string fileName)
        {

            T jsonobject = default(T);
            // A missing resource reaches the deserializer as an empty string rather than failing
            // here.
            var stringFromFile = await ReadFile(fileName);

            try
            {
                // Any deserialization error is reported and then swallowed. Callers get
                // default(T), which is null for classes, and must check for it.
                jsonobject = JsonConvert.DeserializeObject<T>(stringFromFile);
            }
            catch (Exception e)
            {
                // The shared report model is filled before sending, so the report carries this
                // exception.
                App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                App.Instance.SendExceptionReport();
            }

            return jsonobject;
        }
    }

    /// <summary>
    /// Class UIElement.
    /// </summary>
    public class UIElement
    {
        /// <summary>
        /// Gets or sets the control identifier.
        /// </summary>
        /// <value>The control identifier.</value>
        public string ControlId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="UIElement" /> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets the text content.
        /// </summary>
        /// <value>The text content.</value>
        public TextDef TextContent { get; set; }
    }
}
