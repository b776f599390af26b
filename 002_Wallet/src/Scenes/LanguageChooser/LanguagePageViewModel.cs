/*
 * Builds the list of selectable languages from themed "LanguageText" and marks the saved language
 * as selected. The text is read as comma-separated entries of the form name|code, for example
 * "English|en-US,Thai|th-TH". prevIndex records the selected row so the page can clear it when
 * another row is picked.
 */
using System;
using System.Collections.ObjectModel;
using Wallet.Models;
using Wallet.ViewModels;
using Wallet.Views.Custom;

namespace Wallet.Scenes.LanguageChooser
{
    public class LanguagePageViewModel : HeaderBasePageViewModel<ILanguageChooserView>
    {
        public ObservableCollection<LanguageModel> Languages { get; set; }

        /// <summary>
        /// Index of the selected row, or -1 when no row matches the saved code.
        /// </summary>
        public int prevIndex = -1;

        public LanguagePageViewModel()
        {
            // If any entry lacks a "|" part, details[1] throws and the built-in list replaces
            // whatever was already added. A null text also ends up here.
            try
            {
                this.Languages = new ObservableCollection<LanguageModel>();
                CustomLabel item = new CustomLabel("LanguageText", "MenuLanguagePage");
                var languages = item.Text.Split(',');
                foreach (var language in languages)
                {
                    var details = language.Split('|');
                    // The name from the entry is used for both the display name and the local
                    // display name.
                    this.Languages.Add(new LanguageModel(displayName: details[0], localDisplayName: details[0], codeName: details[1], isSelected: false));
                }
            }
            catch (Exception)
            {
                this.Languages = new ObservableCollection<LanguageModel>
                {
                    new LanguageModel(displayName: "English", localDisplayName: "English", codeName: "en-US", isSelected: false),
                    new LanguageModel(displayName: "Thai", localDisplayName: "Thai", codeName: "th-TH", isSelected: false),
                    new LanguageModel(displayName: "Thai", localDisplayName: "Thai", codeName: "zh-CN", isSelected: false),
                    new LanguageModel(displayName: "Viet Nam", localDisplayName: "Viet Nam", codeName: "vi-VN", isSelected: false)
                };
            }

            var currentCode = Wallet.Models.AppSettings.Instance.CurrentLanguageCode;
            // With no saved code, the first row is selected by default.
            if (currentCode == null)
            {
                this.Languages[0].IsSelected = true;
                this.prevIndex = 0;
            }
            else
            {
                // The match is an exact, case-sensitive comparison, and the first matching row
                // wins. With no match, nothing is selected and prevIndex stays -1.
                for (int i = 0; i < this.Languages.Count; i++)
                {
                    if (this.Languages[i].CodeName.Equals(currentCode))
                    {
                        this.Languages[i].IsSelected = true;
                        this.prevIndex = i;
                        break;
                    }
                }
            }
        }
    }
}
