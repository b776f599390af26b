/*
 * Describes a spin-style game screen's setup: help and terms texts, a spin button, a list of pie
 * slices with colour and image link, icon size, header colours, a vertical position percentage and
 * a background colour. Colours are kept as strings, so whatever draws the screen must parse them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Wallet.Models
{
	public class GameConfigModel
	{
		public string HowToPlayText { get; set; }
		public string TermAndConditionText { get; set; }

		/// <summary>
		/// The JSON key is SpinButton while the property is named SpinBtn, so the attribute bridges
		/// the two names.
		/// </summary>
		[JsonProperty("SpinButton")]
		public SpinButton SpinBtn { get; set; }

		public List<Pie> Pies { get; set; }
		public int IconWidth { get; set; }
		public int IconHeight { get; set; }

		public string HeaderBackgroundColor { get; set; }
		public string HeaderTextColor { get; set; }

		public int YPositionPercent { get; set; }

		public string BackgroundColor { get; set; }
	}

	public class SpinButton
	{
		public int Style { get; set; }
		public string BackgroundColor { get; set; }

		public string Text { get; set; }
		public string TextColor { get; set; }
	}

	public class Pie
	{
		public int Index { get; set; }
		public string Color { get; set; }
		public string ImageLink { get; set; }

		public void Log()
		{
		}
	}
}
