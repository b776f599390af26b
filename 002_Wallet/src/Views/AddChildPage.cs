/*
 * Builds a form page with first-name, last-name and date-of-birth inputs, and passes a new
 * ChildrenPerson to the AddedChild callback when Done passes validation. BuildContentContainer
 * creates the controls and wires the date picker's selection into SetDateOfBirth. It also stacks
 * an error overlay above the form inside one AbsoluteLayout. Tapping Done goes through TapManager,
 * validates with Fields_OrderOnDataValidation, invokes AddedChild, then closes the page through
 * the view model's back handler. The chosen date lives in selectedDoBTime, and validation compares
 * it with default(DateTime) to tell whether a date was ever picked.
 */
using Wallet.Views.Custom;
using System;
using Plugin.SimpleLogger;
using Xamarin.Forms;
using Wallet.Models.Network.Responses;
using Wallet.Models;
using Wallet.ViewModels;
using FFImageLoading.Forms;
using CarouselView.FormsPlugin.Abstractions;
using Wallet.Models.Network;
using Wallet.Helpers;
using Wallet.Views.CustomLayout;
using Wallet.Utils;
using Wallet.Models.Network.Requests;
using Plugin.CrossPlatformTintedImage.Abstractions;
using Xamarin.Forms.Maps;
using Wallet.Views.ViewCells;

namespace Wallet.Views
{
    /// <summary>
    /// AddChildPage
    /// </summary>
    public class AddChildPage : HeaderBasePage<IHeaderBasePageView, HeaderBasePageViewModel<IHeaderBasePageView>>, IHeaderBasePageView
    {
        #region Data

        /// <summary>
        /// Reading gives the label text trimmed, or "" when the label text is null; writing goes
        /// through string interpolation, so a null value is stored as "".
        /// </summary>
        string fldBirthdayDisplay
        {
            get
            {
                return lblBirthDate.Text?.Trim() ?? "";
            }
            set
            {
                lblBirthDate.Text = $"{value}";
            }
        }
        /// <summary>
        /// This stays at DateTime's default (year 1) until a date is picked, and validation
        /// rejects that default.
        /// </summary>
        DateTime selectedDoBTime = new DateTime();

        #endregion Data

        #region Overrides

        /// <summary>
        /// Returns false, so the header base page gets no top-right button for this page.
        /// </summary>
        protected override bool ShouldShowTopRightButton()
        {
            return false;
        }
        public override IHeaderBasePageView GetMvvmView()
        {
            return this;
        }

        #endregion Overrides

        #region Init UI

        CustomEntryEx entryFN;
        CustomEntryEx entryLN;
        DatePicker datePickerDoB;
        CustomLabel lblBirthDate;
        CustomStackLayout boxBirthDate;

        CustomErrorLayout layoutError;

        /// <summary>
        /// Must be assigned by whoever opens the page; it is invoked with ?., so when it is null a
        /// valid submit still closes the page but hands the child to nobody.
        /// </summary>
        public Action<ChildrenPerson> AddedChild = null;

        protected override void BuildContentContainer()
        {
            var pageMyAccount = "MyAccountPage";

            entryFN = UserEntryCell.BuildEntry("First Name", null, "FirstNameEntry", pageMyAccount);
            entryLN = UserEntryCell.BuildEntry("Last Name", null, "LastNameEntry", pageMyAccount);

            // Shared by the picker's selection callback and the Unfocused fallback below: it
            // stores and shows the date, clears any error on the birth-date box, and flags the app
            // profile as changed.
            var dobSelectedAction = new Action<DateTime>((newDate) =>
            {
                SetDateOfBirth(newDate);
                layoutError.HideErrorWithChange(boxBirthDate);
                App.Instance.Profile_HasChange = true;
            });

            // The two out arguments assign datePickerDoB and lblBirthDate; the tap action on the
            // box only focuses the picker, which opens it.
            boxBirthDate = UserEntryCell.BuildBirthDateEntry(out datePickerDoB, out lblBirthDate, "DOBBox", dobSelectedAction, new Action(() =>
            {
                datePickerDoB.Focus();
            }), labelId: "DOBLabel", pageId: pageMyAccount);

            // If the label does not hold a parseable date when the picker loses focus (for
            // example, it is still empty), the picker's current Date is applied. Closing the
            // picker without scrolling therefore still records a date.
            datePickerDoB.Unfocused += (sender, e) =>
            {
                // set default if error parse
                if (!DateTime.TryParse(lblBirthDate.Text, out DateTime newDate))
                {
                    dobSelectedAction.Invoke(datePickerDoB.Date);
                }
            };

            var btnDone = new CustomButton("SubmitButton", pageMyAccount, null)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 15, 0, 0),
                Text = "Done",
                FontAttributes = FontAttributes.Bold
            };
            btnDone.Clicked += BtnSubmit_Clicked;

            AbsoluteLayout abs = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#EFEFEF")
            };

            // StackContent
            var stackLayoutContent = new CustomStackLayout(null, null)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = { entryFN, entryLN,
                boxBirthDate,
                btnDone,
                datePickerDoB
                        },
                Spacing = 10,
                Padding = 20
            };

            // Both children use proportional bounds (0,0,1,1) and fill the whole layout; the error
            // layout is added second, so it draws above the form.
            abs.Children.Add(stackLayoutContent, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            abs.Children.Add(layoutError = new CustomErrorLayout(), new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            contentContainer.Children.Add(abs);

            // Must run after layoutError is assigned on the previous lines, because the
            // registration method uses that field directly.
            Fields_OrderOnRegisterErrorEvent(layoutError);

            IsShowMenu = false;
        }

        void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            Utils.TapManager.GetInstance().AllowOneShortDuration(() =>
            {
                // On failed validation nothing is created and the page stays open; the error
                // layout is left to show the messages.
                if (!Fields_OrderOnDataValidation(layoutError)) { return; }
                //New child creation
                AddedChild?.Invoke(new ChildrenPerson()
                {
                    FirstName = entryFN.Text,
                    LastName = entryLN.Text,
                    DOB = DateTime.SpecifyKind(selectedDoBTime.Date, DateTimeKind.Utc)
                });
                //Dismiss this page
                viewModel.BackButtonClickedHandler(null, null);
            });

        }

        /// <summary>
        /// Validate control data
        /// </summary>
        /// <returns><c>true</c>, if control data was validated, <c>false</c> otherwise.</returns>
        /// <param name="register">Error layout.</param>
        bool Fields_OrderOnDataValidation(CustomErrorLayout register)
        {
            var isValid = true;


            // isValid is passed into each check, and the returned value replaces it; the callback
            // lets the helper put its message on the error layout against that entry.
            isValid = ValidateHelper.ValidateControl_DataEmpty(isValid, entryFN, (msg) =>
            { register.ShowError(entryFN, msg, null); });

            isValid = ValidateHelper.ValidateControl_DataEmpty(isValid, entryLN, (msg) =>
            { register.ShowError(entryLN, msg, null); });

            // The date is checked only after both names pass. A missing date shows no message; it
            // just focuses the picker so the user can choose one.
            if (isValid && selectedDoBTime == default(DateTime))
            {
                isValid = false;
                datePickerDoB.Focus();
            }

            return isValid;
        }

        void Fields_OrderOnRegisterErrorEvent(CustomErrorLayout register)
        {
            // Uses the layoutError field rather than the register parameter; the only call shown
            // passes that same field.
            layoutError.RegisterCheckErrorEntry(entryFN);
            layoutError.RegisterCheckErrorEntry(entryLN);
        }

        void SetDateOfBirth(DateTime time)
        {
            // On submit the date part is sent as UTC midnight, so the calendar day is kept.
            selectedDoBTime = time;
            // Switches the label to the dark text colour once a real date is shown; the format
            // gives, for example, day 7 of month 3 in year 2015 as "07-03-2015".
            lblBirthDate.TextColor = Color.FromHex("#383838");
            // Set Date of Birth Text
            fldBirthdayDisplay = selectedDoBTime.ToString("dd-MM-yyyy");
        }


        #endregion Init UI

    }

}
