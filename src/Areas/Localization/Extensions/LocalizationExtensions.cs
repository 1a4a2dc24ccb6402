/*
 * Extension helpers that turn the current debtor's language into localized text, a culture and
 * currency-marked amounts. Localize without a debtor context fetches one from DebtorService and
 * passes it to the overload that takes one. That overload works out an area from the calling view,
 * controller or model, then asks LocalizationService for text in the debtor's language.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Localization.Service;
using log4net;
using RazorEngine.Text;

namespace CustomerShop.Domain.Areas.Localization.Extensions {
	public static class LocalizationExtensions {

		private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public static string Localize(this object context, DebtorContext debtorContext, string defaultText, string key = null, string area = null) {
			// An explicit area skips the route and model lookup, and it is resolved even when the
			// null check below returns nothing.
			string areaName = area ?? GetAreaName(context);

			// Without a debtor context there is no language to look up, so the result is null
			// rather than the default text.
			if(debtorContext == null) {
				return null;
			}
			// When no key is given, the default text itself is used as the key.
			return LocalizationService.Instance(debtorContext.Language).Localized(defaultText, areaName, key ?? defaultText);
		}

		public static CultureInfo CurrentCulture(this DebtorContext debtorContext) {
			var culture = debtorContext.Language;
			// A non-blank Override-Locale app setting replaces the debtor's language; an unknown
			// culture name makes the CultureInfo constructor throw.
			string overrideLocales = ConfigurationManager.AppSettings["Override-Locale"];
			if (!string.IsNullOrWhiteSpace(overrideLocales)) {
				culture = new CultureInfo(overrideLocales);
			}
			return culture;
		}

		public static object Money(this string value, Compability compability = Compability.Html5, bool postSpace = true, DebtorContext debtorContext = null) {
			debtorContext = debtorContext ?? DebtorService.Instance.Context();
			// Mail output puts its styling inline instead of using a class; for example "100,00"
			// with sv-SE and postSpace gives SEK&nbsp;100,00 in a small font.
			if (compability == Compability.Mail) {
				switch (debtorContext.Language.Name)
				{
					case "nb-NO": return new RawString("<span style='font-size:10px'>NOK</span>" + (postSpace ? "&nbsp;" : "") + value);
					case "da-DK":
						return new RawString("<span style='font-size:10px'>DKK</span>" + (postSpace ? "&nbsp;" : "") + value);
					case "sv-SE":
						return new RawString("<span style='font-size:10px'>SEK</span>" + (postSpace ? "&nbsp;" : "") + value);
					default:
						return new RawString(value);
				}
			}

			string lang = "da-DK";
			if (debtorContext != null) {
				lang = debtorContext.Language.Name;
			}
			// Any other language gets the bare amount, with no currency mark and no amount span.
			switch (lang)
			{
				case "nb-NO":
					return new HtmlString(string.Format("<span class=currencySymbol>NOK</span>{0}<span name=amount>{1}</span>", postSpace ? "&nbsp;" : "" ,value));
				case "da-DK":
					return new HtmlString(string.Format("<span class=currencySymbol>DKK</span>{0}<span name=amount>{1}</span>", postSpace ? "&nbsp;" : "" ,value));
				case "sv-SE":
					return new HtmlString(string.Format("<span class=currencySymbol>SEK</span>{0}<span name=amount>{1}</span>", postSpace ? "&nbsp;" : "", value));
				default:
					return new HtmlString(value);
			}
		}

		public static string Localize(this object context, string defaultText, string key = null, string area = null) {
			DebtorContext debtorContext = DebtorService.Instance.Context();
			return Localize(context, debtorContext, defaultText, key, area);
		}

		private static string GetAreaName(object context) {

			string areaName = "global";
			RouteData routeData = null;

			// A view takes its area only from its route data, while other contexts may also take
			// it from a Model.Area property.
			if (context is WebViewPage) {
				WebViewPage view = context as WebViewPage;
				routeData = view.ViewContext.RouteData;
			} else {
				if (context is Controller) {
					Controller controller = context as Controller;
					routeData = controller.RouteData;
				}

				dynamic dynamicContext = context;
				if (dynamicContext.GetType().GetProperty("Model") != null) {
					// Model.Area is read dynamically, so a model without that member throws at run
					// time; the error is logged and the area stays as it was.
					try {
						if (!string.IsNullOrWhiteSpace(dynamicContext.Model.Area)) {
							areaName = dynamicContext.Model.Area;
						}
					} catch(Exception e) {
						Log.Error(e);
					}
				}
			}

			// A route area, lower-cased, overrides any area taken from the model; with neither,
			// the result stays "global".
			if (routeData != null && routeData.DataTokens["area"] != null) {
				var area = routeData.DataTokens["area"];
				if (area != null)
					areaName = area.ToString().ToLowerInvariant();
			}
			return areaName;
		}


	}
}
