/*
 * Builds the feedback email model from the user's message, first name and email, tagging it with
 * the device's manufacturer, model and the Android platform.
 */
using Android.OS;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;

namespace Wallet.Droid.Services
{
	public class FeedbackBuilderService : IFeedbackBuilder
	{
	    public EmailModel Build(string message, UserAttributes currentUser)
	    {
			// Manufacturer and model joined by a single space.
			var device = string.Format("{0} {1}", Android.OS.Build.Manufacturer, Android.OS.Build.Model);
			var model = new EmailModel
			{
				Name = currentUser.FirstName,
				AppVersion = "1",
				FeedbackText = message,
				DeviceModelName = device,
				DevicePlatform = "Android",
				EmailAddress = currentUser.Email
			};

			return model;
	    }
	}
}
