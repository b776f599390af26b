/*
 * Applies theme styling to custom controls by reading style definitions from the app's current
 * theme and setting matching control properties through reflection. ApplyTheme resolves up to
 * three layers for a control and applies them in order, so later layers overwrite properties set
 * by earlier ones: the style for its control type, a class style, and the style for that control
 * on its page. GetSpecificStyle finds that last style through the theme's page configs, and
 * ApplyThemetoControl converts each property's string value to the target property's type. Colors
 * written as "*name" are resolved against the theme's named colors. The remaining helpers map a
 * package name to splash-screen colors and an image resource folder, and resolve image names to
 * embedded resources, falling back to a default images path.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using Wallet.Models;
using System.Reflection;
using Wallet.Views.Custom;
using System.Globalization;
using Wallet.Models.Network.Requests;

namespace Wallet.Helpers
{
    public static class ThemeHelper
    {
        /// <summary>
        /// Gates every debug log call in this class; while it is false, none of the log strings are
        /// built.
        /// </summary>
        private static bool shouldPrintLog = false;

        //Theme & StyleConfig : StyleConfig holds configuration for particular page that will be later reference by controls using PageId
        public static void ApplyTheme(this ICustomControl control)
        {
            // Without a loaded theme or its type styles no styling happens at all, not even the
            // page-specific layer.
            if (App.Instance.AppTheme == null || App.Instance.AppTheme.TypeStyles == null)
            {
                return;
            }

            IList<StyleConfig> allStyleConfigs = App.Instance.AppTheme.StyleConfigs;

            IList<StyleElement> allTypeStyles = App.Instance.AppTheme.TypeStyles;
            IList<StyleElement> allClassStyles = App.Instance.AppTheme.StyleClasses;

            // Resolved first because its IsCommonStyleSkipped flag decides whether the type style
            // below is applied.
            StyleElement specificStyle = GetSpecificStyle(control);
            if (shouldPrintLog) LogHelper.Log(typeof(ThemeHelper), "Specific Style: " + specificStyle, LogHelper.Level.DEBUG);

            // The type style is found by the control's ControlType and forms the lowest layer.
            if (allTypeStyles.TryGetValue(control.ControlType, out StyleElement typeStyleElement))
            {
                if (shouldPrintLog) LogHelper.Log(typeof(ThemeHelper), " Style config is not specific - skip element", LogHelper.Level.DEBUG);

                // A control with an id can opt out of the type style through its specific style; a
                // control with a null id always receives the type style.
                if (control.ControlId != null)
                {
                    // The type style is applied when there is no specific style or when that style
                    // does not set IsCommonStyleSkipped.
                    if (specificStyle == null || (specificStyle != null && !specificStyle.IsCommonStyleSkipped))
                    {
                        ApplyThemetoControl(control, typeStyleElement);
                    }
                }
                else
                {
                    ApplyThemetoControl(control, typeStyleElement);
                }
            }

            // Class and specific layers are only considered when the control has an entry in its
            // page's config.
            if (specificStyle != null)
            {
                //#2 Check if there is a Theme Class defined for this typeControl
                StyleElement styleClassForControl = null;
                // A RunTimeStyleClass set on the control takes precedence over the class named in
                // the specific style.
                string classKey = control.RunTimeStyleClass != null ? control.RunTimeStyleClass : specificStyle.StyleClass;

                // Every "*" is removed, so "*Header" becomes "Header"; the null-conditional keeps
                // a null key from throwing and lets it reach the empty check below.
                if (classKey?.Contains("*") == true)
                {
                    classKey = classKey.Replace("*", "");
                }

                // With no class key only the specific style is applied, and the method returns
                // before the class lookups.
                if (String.IsNullOrEmpty(classKey))
                {
                    if (shouldPrintLog) LogHelper.Log(typeof(ThemeHelper), "StyleElement for control " + control.ControlId + " : " + control.ControlType + " : " + classKey);
                    ApplyThemetoControl(control, specificStyle);
                    return;
                }

                // An id-qualified key such as "Header#LoginButton" for control id "LoginButton"
                // lets a single control have its own variant of a class. It is tried first and the
                // plain key is the fallback, so at most one class style is applied before the
                // specific style.
                string classkeyWithId = classKey + "#" + control.ControlId;
                if (allClassStyles.TryGetValue("Name", classkeyWithId, out styleClassForControl))
                {
                    if (shouldPrintLog) LogHelper.Log(typeof(ThemeHelper), "StyleElement for control " + control.ControlId + " : " + control.ControlType + " : " + classKey);
                    ApplyThemetoControl(control, styleClassForControl);
                }
                else if (allClassStyles.TryGetValue("Name", classKey, out styleClassForControl))
                {
                    if (shouldPrintLog) LogHelper.Log(typeof(ThemeHelper), "StyleElement for control " + control.ControlId + " : " + control.ControlType + " : " + classKey);
                    ApplyThemetoControl(control, styleClassForControl);
                }

                //#3 Check Specific Configuration for the control
                ApplyThemetoControl(control, specificStyle);
            }
        }

        /// <summary>
        /// Returns the element whose "Name" equals the control's ControlId inside the style config
        /// whose "PageId" equals the control's PageId, or null when either lookup misses.
        /// </summary>
        private static StyleElement GetSpecificStyle(ICustomControl control)
        {
            StyleConfig pageConfig = null;
            if (App.Instance.AppTheme.StyleConfigs.TryGetValue("PageId", control.PageId, out pageConfig))
            {
                StyleElement controlStyle = null;
                if (pageConfig.Elements.TryGetValue("Name", control.ControlId, out controlStyle))
                {
                    return controlStyle;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the Value of the pair whose "Theme" field equals key, or null when the list is
        /// null or holds no match.
        /// </summary>
        private static string ColorValueFrom(IList<ThemeValuePair> themeValueList, string key)
        {
            String themeValue = null;
            if (themeValueList == null) return null;

            themeValueList.TryGetValue("Theme", key, out ThemeValuePair themeValuePair);
            themeValue = themeValuePair?.Value;

            return themeValue;
        }

        /// <summary>
        /// Resolves a "*name" reference against the theme's Colors by dropping the leading "*"; for
        /// example "*Primary" looks up "Primary" and parses its stored hex string.
        /// </summary>
        public static Color ColorForColorKey(string colorKey)
        {
            if (colorKey.StartsWith("*", StringComparison.Ordinal))
            {
                App.Instance.AppTheme.Colors.TryGetValue(colorKey.Substring(1), out KeyVal val);
                var hexValue = val?.Value as string;

                if (!String.IsNullOrEmpty(hexValue))
                {
                    if (shouldPrintLog) LogHelper.Log(typeof(ThemeHelper), "Color value for color key" + colorKey + " and hex code " + hexValue);
                    return Color.FromHex(hexValue);
                }
            }
            // Red is returned whenever the key lacks the "*" prefix, is not found, or its value is
            // empty or not a string.
            return Color.Red;
        }

        /// <summary>
        /// Returns null for a null or empty list, otherwise the pair whose "Theme" field equals
        /// key, or null if none matches.
        /// </summary>
        private static ThemePropertiesPair GetThemePropertiesPairFrom(IList<ThemePropertiesPair> themePropertiesPairs, string key)
        {
            if (themePropertiesPairs == null || themePropertiesPairs.Count == 0) return null;

            themePropertiesPairs.TryGetValue("Theme", key, out ThemePropertiesPair themeValuePair);

            return themeValuePair;
        }

        /// <summary>
        /// Scans every page config with the given PageId and returns true once any of its elements
        /// has the given ControlId; a page with a matching id but no matching element does not stop
        /// the search.
        /// </summary>
        public static bool IsHaveControlInPageConfig(string controlID, string pageID)
        {
            foreach (PageConfig pageConfigItem in App.Instance.PageConfigs)
            {
                if (pageConfigItem.PageId.Equals(pageID))
                {
                    foreach (UIElement uiElement in pageConfigItem.Elements)
                    {
                        if (uiElement.ControlId.Equals(controlID))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each style property is matched by name to a public property on the control's runtime
        /// type, and names with no match are skipped. The try sits inside the loop, so a value that
        /// fails to convert is reported and the remaining properties still get applied.
        /// </summary>
        private static void ApplyThemetoControl(ICustomControl control, StyleElement e)
        {
            IList<Property> properties = e.Properties;

            if (properties == null)
            {
                return;
            }

            foreach (Property p in properties)
            {
                PropertyInfo prop = control.GetType().GetRuntimeProperty(p.Name);

                if (prop != null)
                {
                    try
                    {
                        if (shouldPrintLog) LogHelper.Log(typeof(ThemeHelper), "Applying configuration for " + control.ControlId + " : " + p.Name, LogHelper.Level.INFO);

                        // Conversion is chosen by the target property's type; a property of any
                        // type not listed below is left untouched.
                        if (prop.PropertyType == typeof(string))
                        {
                            // Font family names pass through WalletExtension.DeviceFontFamilyValue
                            // before assignment, while other strings are set verbatim.
                            if (prop.Name == "FontFamily")
                            {
                                string fontVale = "";
                                fontVale = WalletExtension.DeviceFontFamilyValue(p.Value);
                                prop.SetValue(control, fontVale);
                            }
                            else
                            {
                                prop.SetValue(control, p.Value);
                            }
                        }
                        else if (prop.PropertyType == typeof(Color))
                        {
                            string stringForColor = p.Value;
                            // A leading "*" marks a named theme color; anything else is parsed
                            // directly as a hex color.
                            if (stringForColor.StartsWith("*", StringComparison.Ordinal))
                            {
                                prop.SetValue(control, ColorForColorKey(stringForColor));
                            }
                            else
                            {
                                prop.SetValue(control, Color.FromHex(stringForColor));
                            }
                        }
                        else if (prop.PropertyType == typeof(int))
                        {
                            // A non-numeric value makes Convert throw, which the outer catch
                            // reports.
                            prop.SetValue(control, Convert.ToInt32(p.Value));
                        }
                        else if (prop.PropertyType == typeof(double))
                        {
                            // The invariant culture keeps "1.5" parsing as one and a half on
                            // devices whose locale uses a comma as decimal separator.
                            prop.SetValue(control, Convert.ToDouble(p.Value, CultureInfo.InvariantCulture));
                        }
                        else if (prop.PropertyType == typeof(ImageSource))
                        {
                            try
                            {
                                // The theme's own images path is tried first; if the assembly
                                // embeds no resource by that name, the default images path is used
                                // without a further existence check.
                                Assembly assembly = typeof(ThemeHelper).GetTypeInfo().Assembly;
                                string resourceName = App.Instance.AppTheme.ImagesPath() + p.Value;
                                if (assembly.GetManifestResourceStream(resourceName) == null)
                                {
                                    resourceName = Theme.DefaultImagesPath() + p.Value;
                                }

                                ImageSource fis = ImageSource.FromResource(resourceName);

                                // The same resource name is kept on CustomImage controls as
                                // ImageSourcePath, so the chosen path can be read back later.
                                prop.SetValue(control, fis);

                                if (control is CustomImage)
                                {
                                    ((CustomImage)control).ImageSourcePath = resourceName;
                                }
                            }
                            catch (Exception pException)
                            {
                                // Image failures are reported here with the same report fields as
                                // the outer catch, and the remaining properties continue.
                                App.Instance.ExceptionReportModel.StackTrace = pException.StackTrace;
                                App.Instance.ExceptionReportModel.ExceptionMessage = pException.Message;
                                App.Instance.SendExceptionReport();
                            }
                        }
                        else if (prop.PropertyType == typeof(StackOrientation))
                        {
                            // The configured value is the enum's integer value, cast directly.
                            StackOrientation alignment = (StackOrientation)Convert.ToInt32(p.Value);
                            prop.SetValue(control, alignment);
                        }
                        else if (prop.PropertyType == typeof(LayoutOptions))
                        {
                            // One integer encodes both alignment and expansion: 0 to 3 are the
                            // LayoutAlignment values without expansion, 4 and above subtract 4 and
                            // set Expands. For example 5 gives Center with expand, while 2 gives
                            // End without it.
                            int intOptions = Convert.ToInt32(p.Value);
                            LayoutAlignment layoutAlignment = (LayoutAlignment)(intOptions < 4 ? intOptions : intOptions - 4);

                            LayoutOptions alignment = new LayoutOptions(layoutAlignment, intOptions >= 4);
                            prop.SetValue(control, alignment);
                        }
                        else if (prop.PropertyType == typeof(TextAlignment))
                        {
                            TextAlignment textAlignment = (TextAlignment)Convert.ToInt32(p.Value);
                            prop.SetValue(control, textAlignment);
                        }
                        else if (prop.PropertyType == typeof(TextDecorations))
                        {
                            // TextDecorations is a flags enum, so the integer may combine values;
                            // 3 sets both Underline and Strikethrough.
                            TextDecorations textDecorations = (TextDecorations)Convert.ToInt32(p.Value);
                            prop.SetValue(control, textDecorations);
                        }
                        else if (prop.PropertyType == typeof(Thickness))
                        {
                            // Expects four comma-separated integers in left, top, right, bottom
                            // order, so "8,4,8,4" gives left 8 and top 4. Any other count, even a
                            // single "10", yields a zero thickness rather than a uniform one.
                            string[] parts = p.Value.Split(',');
                            int left, top, right, bottom;

                            if (parts.Length == 4)
                            {
                                left = Convert.ToInt32(parts[0]);
                                top = Convert.ToInt32(parts[1]);
                                right = Convert.ToInt32(parts[2]);
                                bottom = Convert.ToInt32(parts[3]);
                            }
                            else
                            {
                                left = top = right = bottom = 0;
                            }

                            prop.SetValue(control, new Thickness(left, top, right, bottom));
                        }
                        else if (prop.PropertyType == typeof(bool))
                        {
                            // Convert.ToBoolean accepts "true" or "false" in any letter case;
                            // other text throws and is reported below.
                            prop.SetValue(control, Convert.ToBoolean(p.Value));
                        }
                    }
                    catch (Exception ex)
                    {
                        // One report is sent per failing property, and the loop moves on to the
                        // next one.
                        App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                        App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                        App.Instance.SendExceptionReport();
                    }
                }
            }
        }

        /// <summary>
        /// Picks a splash background hex string by matching the package name against fixed groups
        /// of one or more names; each branch returns at once.
        /// </summary>
        public static string GetBackgroundColorForSplashScene(string packageName)
        {
            // This default is also what any package outside every listed group receives.
            string ClearColor = "#17294A";
            if (packageName.Equals("com.velridex.cylebex.buddy") || packageName.Equals("com.velridex.cylebex.uat"))
            {
                ClearColor = "#e6cecc";
                return ClearColor;
            }
            else if (packageName.Equals("com.velridex.test") || packageName.Equals("com.velridex.retail") || packageName.Equals("com.velridex.dev") || "com.velridex.wallet".Equals(packageName) || packageName.Equals("com.velridex.dev2"))
            {
                ClearColor = "#17294A";
                return ClearColor;
            }
            else if (packageName.Equals("com.velridex.altemex.uat") || packageName.Equals("com.velridex.altemex"))
            {
                ClearColor = "#ffffff";
                return ClearColor;
            }
            else if (packageName.Equals("com.velridex.ixlatro.uat") || packageName.Equals("com.velridex.ixlatro"))
            {
                ClearColor = "#ffffff";
                return ClearColor;
            }
            else if (packageName.Equals("com.velridex.lorretia.uat") || packageName.Equals("com.velridex.lorretia"))
            {
                ClearColor = "#ffffff";
                return ClearColor;
            }
            else if (packageName.Equals("com.velridex.dalvilixsg.uat") || packageName.Equals("com.velridex.dalvilix"))
            {
                ClearColor = "#FFFBF5";
                return ClearColor;
            }
            else if (packageName.Equals("com.velridex.zendevan") || packageName.Equals("com.velridex.zendevan.uat"))
            {
                ClearColor = "#f3f4f4";
                return ClearColor;
            }
            else if (packageName.Equals("com.velridex.tap.uat") || packageName.Equals("com.velridex.calverio"))
            {
                ClearColor = "#FCF7E6";
                return ClearColor;
            }
            return ClearColor;
        }

        /// <summary>
        /// Mirrors the background method: White for the second group and for any unlisted package,
        /// Black for every other listed group.
        /// </summary>
        public static Color GetLoadingTextColorForSplashScene(string packageName)
        {
            Color ClearColor = Color.White;
            if (packageName.Equals("com.velridex.cylebex.buddy") || packageName.Equals("com.velridex.cylebex.uat"))
            {
                ClearColor = Color.Black;
                return ClearColor;
            }
            else if (packageName.Equals("com.velridex.test") || packageName.Equals("com.velridex.retail") || packageName.Equals("com.velridex.dev") || "com.velridex.wallet".Equals(packageName) || packageName.Equals("com.velridex.dev2"))
            {
                ClearColor = Color.White;
                return ClearColor;
            }
            else if (packageName.Equals("com.velridex.altemex.uat") || packageName.Equals("com.velridex.altemex"))
            {
                ClearColor = Color.Black;
                return ClearColor;
            }
            else if (packageName.Equals("com.velridex.ixlatro.uat") || packageName.Equals("com.velridex.ixlatro"))
            {
                ClearColor = Color.Black;
                return ClearColor;
            }
            else if (packageName.Equals("com.velridex.lorretia.uat") || packageName.Equals("com.velridex.lorretia"))
            {
                ClearColor = Color.Black;
                return ClearColor;
            }
            else if (packageName.Equals("com.velridex.dalvilixsg.uat") || packageName.Equals("com.velridex.dalvilix"))
            {
                ClearColor = Color.Black;
                return ClearColor;
            }
            else if (packageName.Equals("com.velridex.zendevan") || packageName.Equals("com.velridex.zendevan.uat"))
            {
                ClearColor = Color.Black;
                return ClearColor;
            }
            else if (packageName.Equals("com.velridex.tap.uat") || packageName.Equals("com.velridex.calverio"))
            {
                ClearColor = Color.Black;
                return ClearColor;
            }
            return ClearColor;
        }

        /// <summary>
        /// Maps a package name to a theme folder and builds an embedded resource name from it; with
        /// the default folder, "logo.png" becomes "Wallet.Resources.Themes.Retail.Images.logo.png".
        /// Unlike ImageResourceForImageName, it does not check whether the resource exists.
        /// </summary>
        public static ImageSource ImageResourceForImageNameWithPackage(string packageName, string imageName)
        {
            // Unmatched packages use the same folder as the two explicit branches that also pick
            // it.
            string themeFileName = "Retail";
            if (packageName.Equals("com.velridex.cylebex.buddy") || packageName.Equals("com.velridex.cylebex.uat"))
            {
                themeFileName = "CYLEBEX";
            }
            else if (packageName.Equals("com.velridex.test") || packageName.Equals("com.velridex.dev") || "com.velridex.wallet".Equals(packageName) || packageName.Equals("com.velridex.dev2"))
            {
                themeFileName = "Retail";
            }
            else if (packageName.Equals("com.velridex.retail"))
            {
                themeFileName = "Retail";
            }
            else if (packageName.Equals("com.velridex.altemex.uat") || packageName.Equals("com.velridex.altemex"))
            {
                themeFileName = "ALTEMEX";
            }
            else if (packageName.Equals("com.velridex.ixlatro.uat") || packageName.Equals("com.velridex.ixlatro"))
            {
                themeFileName = "IXLATRO";
            }
            else if (packageName.Equals("com.velridex.lorretia.uat") || packageName.Equals("com.velridex.lorretia"))
            {
                themeFileName = "Lorretia";
            }
            else if (packageName.Equals("com.velridex.dalvilixsg.uat") || packageName.Equals("com.velridex.dalvilix"))
            {
                themeFileName = "dalviLix";
            }
            else if (packageName.Equals("com.velridex.zendevan") || packageName.Equals("com.velridex.zendevan.uat"))
            {
                themeFileName = "Triple";
            }
            else if (packageName.Equals("com.velridex.tap.uat") || packageName.Equals("com.velridex.calverio"))
            {
                themeFileName = "TAP";
            }
            return ImageSource.FromResource("Wallet.Resources.Themes." + themeFileName + ".Images." + imageName);
        }

        /// <summary>
        /// String extension that applies the same two-step lookup as the image branch of
        /// ApplyThemetoControl, falling back to the default images path when the current theme does
        /// not embed the image.
        /// </summary>
        public static ImageSource ImageResourceForImageName(this string imageName)
        {
            Assembly assembly = typeof(ThemeHelper).GetTypeInfo().Assembly;
            string resourceName = App.Instance.AppTheme.ImagesPath() + imageName;
            if (assembly.GetManifestResourceStream(resourceName) == null)
            {
                resourceName = Theme.DefaultImagesPath() + imageName;
            }
            return ImageSource.FromResource(resourceName);
        }
    }
}
