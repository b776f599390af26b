/*
 * Settings for a confirmation prompt: title, content, button labels defaulting to empty, outside
 * touch allowed by default, confirm and cancel callbacks, and a carried sign-up body.
 */
using System;
using Wallet.Models.Network.Requests;


namespace Wallet.Models
{
    public class ConfirmModel
    {
        public string Title { get; set; }
		public string Content { get; set; }
        public string ConfirmText { get; set; } = string.Empty;
        public string CancelText { get; set; } = string.Empty;
        public bool IsOutsideTouchable { get; set; } = true;

		public Action<object> ConfirmAction { get; set; }
		public Action<object> CancelAction { get; set; }

        public SignupBody SignUpBody { get; set; }
	}
}
