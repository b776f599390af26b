/*
 * Checks the text of a CustomEntryEx against a regular expression on every text change. The result
 * is published through a read-only bindable IsValid and copied onto the entry, whose text turns
 * black or red. An optional bound command then runs with the entry as its parameter. BehaviorBase
 * supplies AssociatedObject and the context that lets Command be bound.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Models.Behaviors
{
    public class EntryValidatorBehavior : BehaviorBase<CustomEntryEx>
    {
		/// <summary>
		/// Outside code can only read IsValid: the private key is needed to set it, and it starts
		/// false.
		/// </summary>
		private static readonly BindablePropertyKey IsValidPropertyKey =
			BindableProperty.CreateReadOnly("IsValid", typeof(bool),
                                            typeof(EntryValidatorBehavior), false);

		public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

		public static readonly BindableProperty CommandProperty =
			BindableProperty.Create("Command", typeof(ICommand), 
                                    typeof(EntryValidatorBehavior), default(ICommand));

        public static readonly BindableProperty InputConverterProperty =
            BindableProperty.Create("Converter", typeof(IValueConverter), 
                                    typeof(EntryValidatorBehavior), default(IValueConverter));

		public IValueConverter Converter
		{
            get => (IValueConverter)GetValue(InputConverterProperty);
			set => SetValue(InputConverterProperty, value);
		}

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		public string RegEx { get; set; }

		public bool IsValid
		{
			get => (bool)GetValue(IsValidProperty);
			private set => SetValue(IsValidPropertyKey, value);
		}

		protected override void OnAttachedTo(CustomEntryEx bindable)
		{
			base.OnAttachedTo(bindable);
            bindable.TextChanged += HandleTextChanged;
		}

		protected override void OnDetachingFrom(CustomEntryEx bindable)
		{
			base.OnDetachingFrom(bindable);
            bindable.TextChanged -= HandleTextChanged;
		}

		private void HandleTextChanged(object sender, TextChangedEventArgs ea)
		{
			// With no pattern set, every text counts as invalid, so the text turns red.
			if (string.IsNullOrEmpty(RegEx))
			{
                IsValid = false;
			}
			else
			{
				// The match is not anchored unless the pattern anchors itself, so "\d" accepts
				// "a1". A match that runs longer than 250 ms throws RegexMatchTimeoutException.
				IsValid = Regex.IsMatch(ea.NewTextValue, RegEx,
								   RegexOptions.None, TimeSpan.FromMilliseconds(250));
			}

            (sender as CustomEntry).IsValid = IsValid;
			(sender as CustomEntry).TextColor = IsValid ? Color.Black : Color.Red;

			ExecuteCommand(AssociatedObject);
		}

		private void ExecuteCommand(CustomEntryEx entry)
		{
			if (Command == null)
				return;

			if (Command.CanExecute(entry))
				Command.Execute(entry);
		}
    }
}
