/*
 * Setting that holds a custom order link's text, its target URI and an enabled flag.
 */
using CustomerShop.Domain.Areas.Setup.Model;
using System;

namespace CustomerShop.Domain.Areas.CustomOrderLink
{
	public class CustomOrderLinkSetting : ISetting
	{
		public string Text { get; set; }
		public Uri Link { get; set; }
		public bool Enabled { get; set; }
	}
}
