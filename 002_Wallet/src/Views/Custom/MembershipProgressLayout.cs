/*
 * Builds a horizontal membership strip: on the left, a progress bar above current-level and
 * next-level labels, closed by a separator; on the right, a line saying how much more balance
 * reaches the next level. The constructor builds both groups, which creates the bar and the three
 * labels. Setters for NeededBalance, NextLevel and CurrentLevel store the value and refresh the
 * matching labels when they exist. Progress keeps no value of its own, so it reads 0 and drops
 * writes until the bar exists.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Wallet.Helpers;

namespace Wallet.Views.Custom
{
    public class MembershipProgressLayout : CustomStackLayout
    {
        CustomProgressBarView progressBar;
        /// <summary>
        /// Defaults shown until callers set the level and balance properties.
        /// </summary>
        string nextLevel = "Gold";
        string currentLevel = "Silver";
        double neededBalance = 1.0f;
        public string MembershipStatusTextFormat { get; set; }
        public string CurrencyString { get; set; }
        /// <summary>
        /// Without a format, the amount is cast to uint, so 250.7 with no currency and next level
        /// Gold gives "250 SGD to Gold". A custom format may hold {currency}, {nextlevel} and
        /// {amount...}; the {amount prefix becomes {0 so a format spec survives, e.g. "{amount:N0}
        /// {currency} to {nextlevel}" with 1500 gives "1,500 SGD to Gold" in an English culture.
        /// </summary>
        string membershipStatusString
        {
            get
            {
                if (string.IsNullOrEmpty(MembershipStatusTextFormat))
                {
                    return $"{(uint)NeededBalance:D} {CurrencyString ?? "SGD"} to {NextLevel}";
                }
                string s = MembershipStatusTextFormat;
                s = s.Replace("{currency}", CurrencyString ?? "SGD");
                s = s.Replace("{nextlevel}", NextLevel);
                if (s.Contains("{amount"))
                {
                    s = s.Replace("{amount", "{0");
                    // Only this branch runs string.Format, so any other brace left in the format
                    // must be valid format syntax or this throws.
                    s = string.Format(s, NeededBalance);
                }
                return s;
            }
        }
        public double NeededBalance
        {
            get => neededBalance;
            set
            {
                neededBalance = value;
                if(membershipStatus!=null)
                {
                    membershipStatus.Text = membershipStatusString;
                }
            }
        }
        public string NextLevel
        {
            get => nextLevel; set
            {
                nextLevel = value;
                if(membershipStatus!= null)
                {
                    membershipStatus.Text = membershipStatusString;
                }
                if(nextLevelLabel!=null)
                {
                    nextLevelLabel.Text = value;
                }
            }
        }
        public string CurrentLevel
        {
            get => currentLevel; set
            {
                currentLevel = value;
                if(currentLevelLabel!=null)
                {
                    currentLevelLabel.Text = value;
                }
            }
        }
        public double Progress
        {
            get => progressBar == null ? 0 : progressBar.Progress;
            set
            {
                if(progressBar!=null)
                {
                    progressBar.Progress = value;
                }
            }
        }
        CustomLabel membershipStatus;
        CustomLabel currentLevelLabel;
        CustomLabel nextLevelLabel;

        /// <summary>
        /// HeightRequest is set before the groups are built because the separator in
        /// CreateProgressBarGroup takes its height from it.
        /// </summary>
        public MembershipProgressLayout(int height = 50, string pageId = "CommonPage") : base("Home_Membership", pageId)
        {
            Orientation = StackOrientation.Horizontal;
            HeightRequest = height;
            Spacing = 0;
            Padding = new Thickness(0, 0);
            Children.Add(CreateProgressBarGroup());
            Children.Add(CreatePointStatusGroup());
        }

        void SetupProgressBar(CustomAbsoluteLayout containter)
        {
            // Progress = Progress reads this layout's getter while progressBar is still null, so
            // the bar starts at 0 rather than the inner default of 10.
            progressBar = new CustomProgressBarView("Membership_ProgressBar", PageId)
            {
                CornerRadius = 6f / 2f,
                HeightRequest = 6 - 1.5f,
                HasShadow = false,
                Progress = Progress
            };
            // Full container width (proportional) and 8 units tall, pinned to the top-left.
            containter.Children.Add(progressBar, new Rectangle(0, 0, 1.0f, 8), AbsoluteLayoutFlags.WidthProportional);
        }
        void SetupProgressLabels(CustomAbsoluteLayout containter)
        {
            currentLevelLabel = new CustomLabel("Membership_Progess", PageId)
            {
                Text = CurrentLevel
            };
            nextLevelLabel = new CustomLabel("Membership_Progess", PageId)
            {
                Text = NextLevel,
                HorizontalTextAlignment = TextAlignment.End
            };
            // Position is proportional: x 0 and 1 put the labels at the left and right edges, y 1
            // at the bottom, each half the width and 20 units tall.
            containter.Children.Add(currentLevelLabel, new Rectangle(0, 1, 0.5, 20), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            containter.Children.Add(nextLevelLabel, new Rectangle(1, 1, 0.5, 20), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
        }

        CustomStackLayout CreateProgressBarGroup()
        {
            CustomStackLayout rootContainer = new CustomStackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                WidthRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand

            };
            CustomAbsoluteLayout progressBarContainer = new CustomAbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(15, 8)
            };

            SetupProgressBar(progressBarContainer);
            SetupProgressLabels(progressBarContainer);

            rootContainer.Children.Add(progressBarContainer);

            // The separator takes this layout's HeightRequest and sits at the end of the left
            // group, next to the status group.
            CustomBoxView separator = WalletExtension.CreateSeparator(HeightRequest, "Membership_Separator", "CommonPage");

            separator.HorizontalOptions = LayoutOptions.End;

            rootContainer.Children.Add(separator);
            return rootContainer;
        }
        CustomStackLayout CreatePointStatusGroup()
        {
            CustomStackLayout rootContainer = new CustomStackLayout()
            {
                Padding = new Thickness(15, 0),
                HorizontalOptions = LayoutOptions.End
            };
            // membershipStatus is first assigned here; from then on the NeededBalance and
            // NextLevel setters rewrite its text.
            membershipStatus = new CustomLabel("Membership_NextLevel", PageId)
            {
                Text = membershipStatusString,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            rootContainer.Children.Add(membershipStatus);
            return rootContainer;

        }
    }
}
