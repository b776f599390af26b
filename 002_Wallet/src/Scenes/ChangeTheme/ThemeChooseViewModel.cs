/*
 * Builds the fixed list of six themes for a theme picker and marks the currently chosen one,
 * recording its position in prevIndex. The choice comes first from the app's current theme, then
 * from the app config's ThemeName; only when both are empty does the installed package name pick a
 * default. Selection lives on each ThemeChooseModel's IsSelected flag, which ThemeViewCell binds
 * its checkmark to.
 */
using System.Collections.ObjectModel;
using System;
using Wallet.ViewModels;
using Wallet.Models;
using Wallet.Helpers;

namespace Wallet.Scenes.ChangeTheme
{
	public class ThemeChooseViewModel : HeaderBasePageViewModel<IThemeChooseView>
	{
		/// <summary>
		/// Index into Themes of the selected entry, or -1 when nothing matched; the constructor
		/// sets it.
		/// </summary>
		public int prevIndex;

		//it is observable collection, so if we make changes to it, it will automatilly effect the listview
		public ObservableCollection<ThemeChooseModel> Themes { get; set; }

		public ThemeChooseViewModel() : base()
		{
			prevIndex = -1;
			//listview's own view model - the datasource
			Themes = new ObservableCollection<ThemeChooseModel>
			{
                new ThemeChooseModel("Retail","Retail","Retail"),
				new ThemeChooseModel("ALTEMEX","ALTEMEX","ALTEMEX"),
                new ThemeChooseModel("CYLEBEX", "CYLEBEX", "CYLEBEX"),
				new ThemeChooseModel("Triple","Triple","Triple"),
				new ThemeChooseModel("IXLATRO","IXLATRO","IXLATRO"),                
				new ThemeChooseModel("TAP", "TAP", "TAP"),
			};

            // A null or empty current theme falls back to the configured ThemeName before any
            // package matching is tried.
            string themeName = App.Instance.CurrentTheme;

            // Read before the branches although only the package fallback uses it; it must be
            // non-null there, because Equals is called on it.
            string packageName = Hardware.GetPackageName();
            if (string.IsNullOrEmpty(themeName)){
                themeName = App.Instance.appConfig.ThemeName;
            }
            // Package defaults: each matching branch selects a fixed index and returns, and a
            // package matching none leaves every theme unselected and prevIndex at -1.
            if (string.IsNullOrEmpty(themeName))
            {
                //CYLEBEX
                if (packageName.Equals("com.velridex.cylebex.buddy") || packageName.Equals("com.velridex.cylebex.uat"))
                {
                    Themes[2].IsSelected = true;
                    prevIndex = 2;
                    return;
                }

                //Retail
                if (packageName.Equals("com.velridex.test") || packageName.Equals("com.velridex.retail") ||
                    packageName.Equals("com.velridex.dev") ||
                    "com.velridex.wallet".Equals(packageName) || packageName.Equals("com.velridex.dev2"))
                {
                    Themes[0].IsSelected = true;
                    prevIndex = 0;
                    return;
                }

                // ALTEMEX
                if (packageName.Equals("com.velridex.altemex.uat") || packageName.Equals("com.velridex.altemex"))
                {
                    Themes[1].IsSelected = true;
                    prevIndex = 1;
                    return;
                }

                // These package pairs also map to index 1, the ALTEMEX entry, as does the next
                // block.
                if (packageName.Equals("com.velridex.lorretia.uat") || packageName.Equals("com.velridex.lorretia"))
                {
                    Themes[1].IsSelected = true;
                    prevIndex = 1;
                    return;
                }

                if (packageName.Equals("com.velridex.dalvilixsg.uat") || packageName.Equals("com.velridex.dalvilix"))
                {
                    Themes[1].IsSelected = true;
                    prevIndex = 1;
                    return;
                }

                // Triple
                if (packageName.Equals("com.velridex.zendevan") || packageName.Equals("com.velridex.zendevan.uat"))
                {
                    Themes[3].IsSelected = true;
                    prevIndex = 3;
                    return;
                }

                if (packageName.Equals("com.velridex.ixlatro.uat") || packageName.Equals("com.velridex.ixlatro"))
                {
                    Themes[4].IsSelected = true;
                    prevIndex = 4;
                    return;
                }

                // Maps to index 5, the TAP entry.
                if (packageName.Equals("com.velridex.tap.uat") || packageName.Equals("com.velridex.calverio"))
                {
                    Themes[5].IsSelected = true;
                    prevIndex = 5;
                    return;
                }
            }
            else{
                // Selects the first entry whose CodeName equals themeName exactly, case included;
                // "Triple" selects index 3, and an unknown name selects nothing and leaves
                // prevIndex at -1.
                for(var i = 0; i < Themes.Count; i++){
                    if (Themes[i].CodeName.Equals(themeName)){
                        Themes[i].IsSelected = true;
                        prevIndex = i;
                        break;
                    }
                }

            }
		}
	}

	/// <summary>
	/// IsSelected is a plain property with no change notification, so a bound cell picks up its
	/// value only when its binding context is set.
	/// </summary>
	public class ThemeChooseModel
	{
		public bool IsSelected { get; set; }
		//display on the action sheet
		public string DisplayName { get; set; }
		//display on the setting list
		public string LocalDisplayName { get; set; }
		public string CodeName { get; set; }

		public ThemeChooseModel(string displayName, string localDisplayName, string codeName = null, bool isSelected = false)
		{
			DisplayName = displayName;
			LocalDisplayName = localDisplayName;
			CodeName = codeName;
			IsSelected = isSelected;
		}
	}
}
