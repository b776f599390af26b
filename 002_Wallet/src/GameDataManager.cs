/*
 * Holds the spin wheel's game configuration as a lazily created singleton. The constructor copies
 * pies, icon sizes, texts and the spin button from App.Instance.appConfig.GameConfig, and turns
 * each pie into a PieceUrlModel. The color properties read hex strings from that config or from
 * the spin button and convert them on every get, either to a Xamarin.Forms Color or to a
 * CocosSharp CCColor3B/CCColor4B through the helpers at the end. The constructor overwrites the
 * header colors with those of a styled label, so the header getters reflect that style instead of
 * the loaded values. Piece images arrive later through UpdateImageData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet
{
    public class GameDataManager
    {
        /// <summary>
        /// One entry per configured pie, in config order; the list position is the index that
        /// UpdateImageData writes to.
        /// </summary>
        private List<PieceUrlModel> listPieceUrlModel = new List<PieceUrlModel>();
        private GameConfigModel gameConfig;

        /// <summary>
        /// Created on the first GetInstance call; later calls return the same object, so the config
        /// read at that moment is what every caller sees.
        /// </summary>
        private static GameDataManager instance;

        /// <summary>
        /// Returns the live list, so a caller that changes it changes the manager's data.
        /// </summary>
        public List<PieceUrlModel> ListPieceUrlModel
        {
            get
            {
                return listPieceUrlModel;
            }
        }

        public static GameDataManager GetInstance()
        {
            if (instance == null)
            {
                instance = new GameDataManager();
            }
            return instance;
        }

        public CCColor4B HeaderBackgroundColor
        {
            get
            {
                // Converted on each read; the stored string is the label color written in the
                // constructor.
                return ConvertStringToColor4B(gameConfig.HeaderBackgroundColor);
            }
        }

        public Color AppHeaderBackgroundColor
        {
            get
            {
                return Color.FromHex(gameConfig.HeaderBackgroundColor);
            }
        }

		public Color DiaglogTitleTextColor { get; set; }

        public CCColor3B HeaderTextColor
        {
            get
            {
                return ConvertStringToColor3B(gameConfig.HeaderTextColor);
            }
        }

        public CCColor4B BackgroundColor4B
        {
            get
            {
                return ConvertStringToColor4B(gameConfig.BackgroundColor);
            }
        }

        public Color AppBackgroundColor
        {
            get
            {
                return Color.FromHex(gameConfig.BackgroundColor);
            }
        }

        public CCColor3B BackgroundColor3B
        {
            get
            {
                return ConvertStringToColor3B(gameConfig.BackgroundColor);
            }
        }

        public CCColor3B ButtonBackgroundColor3B
        {
            get
            {
                return ConvertStringToColor3B(SpinButton.BackgroundColor);
            }
        }

        public CCColor4B ButtonBackgroundColor4B
        {
            get
            {
                return ConvertStringToColor4B(SpinButton.BackgroundColor);
            }
        }

        public Color AppButtonBackgroundColor
        {
            get
            {
                return Color.FromHex(SpinButton.BackgroundColor);
            }
        }

        public CCColor3B ButtonTextColor
        {
            get
            {
                return ConvertStringToColor3B(SpinButton.TextColor);
            }
        }

        public int IconWidth { get; set; }

        public int IconHeight { get; set; }

        public int YPositionPercent { get; set; }

        public string HowToPlayText { get; set; }
        public string TermAndConditionText { get; set; }

        public SpinButton SpinButton { get; set; }

        public GameDataManager()
        {
            gameConfig = App.Instance.appConfig.GameConfig;
            if (gameConfig.Pies != null)
            {
                foreach (var obj in gameConfig.Pies)
                {
                    obj.Log();
                    // The pie's Index doubles as its WheelPieceType by casting to the enum's
                    // numeric value, so index 2 maps to whichever type has value 2.
                    listPieceUrlModel.Add(new PieceUrlModel(obj.Index, obj.ImageLink, (WheelPieceType)obj.Index, obj.Color));
                }
            }
            IconWidth = gameConfig.IconWidth;
            IconHeight = gameConfig.IconHeight;
            YPositionPercent = gameConfig.YPositionPercent;
            HowToPlayText = gameConfig.HowToPlayText;
            TermAndConditionText = gameConfig.TermAndConditionText;
            SpinButton = gameConfig.SpinBtn;
            // Sets Style on the button object taken from the config, not on a separate copy.
            SpinButton.Style = 1;
            // Header colors come from the TitleLabel style of BrandsPage and replace the config
            // strings, so the header getters above match that label.
            var titleLabel = new CustomLabel("TitleLabel", "BrandsPage");
            Color headerBackgroundColor = titleLabel.BackgroundColor;
            Color headerTextColor = titleLabel.TextColor;
            gameConfig.HeaderBackgroundColor = headerBackgroundColor.ToHexString();
            gameConfig.HeaderTextColor = headerTextColor.ToHexString();
        }

        /// <summary>
        /// Returns the first piece whose Type matches, or null when none does.
        /// </summary>
        public PieceUrlModel GetPieceUrlModelFromType(WheelPieceType type)
        {
            var list = listPieceUrlModel.Where(item => item.Type == type);
            if (list == null) return null;
            return list.FirstOrDefault();
        }

        /// <summary>
        /// Stores downloaded image bytes for the piece at that list position; an index outside the
        /// list throws ArgumentOutOfRangeException.
        /// </summary>
        public void UpdateImageData(int index, byte[] bytes)
        {
            listPieceUrlModel[index].Bytes = bytes;
        }

        /// <summary>
        /// Xamarin Color channels are doubles from 0 to 1; each is scaled by 255 and truncated, so
        /// 1.0 gives 255 and 0.5 gives 127.
        /// </summary>
        public CCColor4B ConvertStringToColor4B(string hexColor)
        {
            Color cocorFormsColor = Color.FromHex(hexColor);
            return new CCColor4B(
                           (byte)(cocorFormsColor.R * 255),
                           (byte)(cocorFormsColor.G * 255),
                           (byte)(cocorFormsColor.B * 255),
                           (byte)(cocorFormsColor.A * 255));
        }

        /// <summary>
        /// Same channel scaling as ConvertStringToColor4B, without alpha.
        /// </summary>
        public CCColor3B ConvertStringToColor3B(string hexColor)
        {
            Color cocorFormsColor = Color.FromHex(hexColor);
            return new CCColor3B(
                           (byte)(cocorFormsColor.R * 255),
                           (byte)(cocorFormsColor.G * 255),
                           (byte)(cocorFormsColor.B * 255));
        }

        /// <summary>
        /// Same scaling, starting from an existing Color instead of a hex string.
        /// </summary>
        public CCColor3B ConvertAppColorToColor3B(Color color)
        {
            return new CCColor3B(
                           (byte)(color.R * 255),
                           (byte)(color.G * 255),
                           (byte)(color.B * 255));
        }

        public CCColor4B ConvertAppColorToColor4B(Color color)
        {
            return new CCColor4B(
                           (byte)(color.R * 255),
                           (byte)(color.G * 255),
                           (byte)(color.B * 255),
                           (byte)(color.A * 255));
        }
    }
}
