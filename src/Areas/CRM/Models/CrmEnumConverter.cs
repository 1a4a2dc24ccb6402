/*
 * Translates the CRM visit-type and visit-purpose enums to and from Danish display labels, and
 * builds lookup lists from them. Each enum has an IntToString method, a StringToInt method that
 * reverses it, and a List method that turns every enum member into a number-to-label dictionary.
 * The string parsers lowercase their input before matching, so matching ignores case. Unknown text
 * parses to the Na member, and any unmapped enum value, Na included, displays as "-". The methods
 * share no state and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CustomerShop.Domain.Areas.CRM.Models
{
    public class CrmEnumConverter
    {
        #region visittype converters
        /// <summary>
        /// Na and any value without its own case fall to the default and show as "-", so this label
        /// is never empty.
        /// </summary>
        public static string VisitTypeIntToString(VisitTypes visitType)
        {
            switch (visitType)
            {
                case VisitTypes.Scheduled:
                    return "Aftalt";
                case VisitTypes.Unscheduled:
                    return "Uanmeldt";
                case VisitTypes.Phone:
                    return "Telefon";
                default:
                    return "-";
            }
        }

        /// <summary>
        /// The input is lowercased first, so "Aftalt" and "AFTALT" both match. The words "aftalt",
        /// "planlagt" and "anmeldt" all map to Scheduled, so converting Scheduled to a label and
        /// back gives Scheduled again. A null argument throws on ToLower, and unmatched text
        /// returns Na.
        /// </summary>
        public static VisitTypes VisitTypeStringToInt(string visitType)
        {
            switch (visitType.ToLower())
            {
                case "aftalt":
                case "planlagt":
                case "anmeldt":
                    return VisitTypes.Scheduled;
                case "uanmeldt":
                    return VisitTypes.Unscheduled;
                case "telefon":
                    return VisitTypes.Phone;
                default:
                    return VisitTypes.Na;
            }
        }

        /// <summary>
        /// The dictionary is keyed by each member's numeric value and holds the same label
        /// VisitTypeIntToString gives. ToDictionary throws if two enum names share one number, and
        /// Na appears with the label "-".
        /// </summary>
        public static Dictionary<int, string> VisitTypeList()
        {
            return EnumUtil.GetValues<VisitTypes>().ToDictionary(v => (int)v, VisitTypeIntToString);
        }
        #endregion visittype converters

        #region visitpurpose converters
        /// <summary>
        /// Works like VisitTypeIntToString: every named purpose except Na has a label, and anything
        /// else gives "-".
        /// </summary>
        public static string VisitPurposeIntToString(Purposes visitPurpose)
        {
            switch (visitPurpose)
            {
                case Purposes.Counselling:
                    return "Undervisning";
                case Purposes.Exhibit:
                    return "Udstilling";
                case Purposes.Sales:
                    return "Salg";
                case Purposes.Advice:
                    return "Rådgivning";
                case Purposes.Fair:
                    return "Messe";
                case Purposes.ConstructionSite:
                    return "Byggeplads";
                case Purposes.MorningMeeting:
                    return "Morgenmøde";
                case Purposes.Other:
                    return "Andet";
                default:
                    return "-";
            }
        }

        /// <summary>
        /// Throws on null input.
        /// </summary>
        public static Purposes VisitPurposeStringToInt(string visitPurpose)
        {
            // The lowercased input is compared with all-lowercase labels, including the letters å
            // and ø, so "Rådgivning" matches "rådgivning". Text matching no label returns Na.
            switch (visitPurpose.ToLower())
            {
                case "undervisning":
                    return Purposes.Counselling;
                case "udstilling":
                    return Purposes.Exhibit;
                case "salg":
                    return Purposes.Sales;
                case "rådgivning":
                    return Purposes.Advice;
                case "messe":
                    return Purposes.Fair;
                case "byggeplads":
                    return Purposes.ConstructionSite;
                case "morgenmøde":
                    return Purposes.MorningMeeting;
                case "andet":
                    return Purposes.Other;
                default:
                    return Purposes.Na;
            }
        }

        /// <summary>
        /// Builds the same kind of number-to-label map as VisitTypeList, with Na showing as "-".
        /// </summary>
        public static Dictionary<int, string> PurposeList()
        {
            return EnumUtil.GetValues<Purposes>().ToDictionary(v => (int)v, VisitPurposeIntToString);
        }
        #endregion
        /// <summary>
        /// Enum.GetValues returns each defined member of T, and Cast converts the items to T. T has
        /// no enum constraint, so a type that is not an enum throws ArgumentException at runtime.
        /// </summary>
        public static class EnumUtil
        {
            public static IEnumerable<T> GetValues<T>()
            {
                return Enum.GetValues(typeof(T)).Cast<T>();
            }
        }
    }
}
