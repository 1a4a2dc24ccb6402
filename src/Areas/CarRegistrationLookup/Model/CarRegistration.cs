/*
 * Holds the result of looking up a car by registration number, with the persisted properties
 * mapped to a table through LINQ to SQL attributes. Instances come from
 * TryParseRegistrationNumber, which returns either a lowercased registration or an instance
 * carrying only an error message. Lookup code then fills the public setters and appends errors
 * through AddError. The two static type approval parsers share one regex, so "e13-2" splits into
 * the approval number "e13" and the sub number 2. IsSuccess judges the filled fields.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model
{
    [Table]
    public class CarRegistration
    {
        /// <summary>
        /// Used only by InitialRegistrationDate; ToString with no provider takes day and month
        /// names from the current culture.
        /// </summary>
        private const string DateFormat = "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'zzzz";
        /// <summary>
        /// Not anchored, so Match finds the first letter anywhere in the input; number and
        /// subnumber may both be empty, as in "e" or "e-".
        /// </summary>
        private static readonly Regex TypeApprovalNumberRegex = new Regex(@"(?<letter>[a-zA-Z])(?<number>\d*)(-(?<subnumber>\d*))?", RegexOptions.Compiled);
        private readonly List<string> errors = new List<string>();

        /// <summary>
        /// Marked obsolete as an error so code can't call it, while reflection-based materializers
        /// still can.
        /// </summary>
        [Obsolete("Persistance only", true)]
        public CarRegistration()
        {
        }

        /// <summary>
        /// Builds a failed result: RegistrationNumber and TypeApprovalNumber stay null, so
        /// IsSuccess is false unless EFTypeApprovalNumber is set later.
        /// </summary>
        private CarRegistration(IEnumerable<string> newErrors)
        {
            errors.AddRange(newErrors);
        }

        private CarRegistration(string registrationNumber)
        {
            RegistrationNumber = registrationNumber;
            TypeApprovalNumber = "";
        }

        public DateTime? LastUpdated { get; set; }

        public bool IsSaved()
        {
            return LastUpdated.HasValue;
        }

        [Column]
        public string Brand { get; internal set; }

        [Column]
        public string Series { get; internal set; }

        public string RawResponse { get; set; }
        public string Log { get; set; }

        [Column]
        public string RegistrationNumber { get; private set; }

        [Column]
        public string TypeApprovalNumber { get; set; }

        /// <summary>
        /// Skipped by JavaScriptSerializer; clients get the formatted InitialRegistrationDate
        /// string instead, which is empty when this is null.
        /// </summary>
        [Column]
        [ScriptIgnore]
        public DateTime? InitialRegistration { get; set; }

        [Column]
        public int TypeApprovalSubNumber { get; set; }

        [Column]
        public string EFTypeApprovalNumber { get; set; }

        public string InitialRegistrationDate
        {
            get { return InitialRegistration.HasValue ? InitialRegistration.Value.ToString(DateFormat) : string.Empty; }
        }

        [Column]
        public string Description { get; set; }

        public IEnumerable<string> Errors
        {
            get { return errors; }
        }

        public static bool TryParseTypeApprovalNumber(string source, out string typeApprovalNumber)
        {
            typeApprovalNumber = string.Empty;
            if (string.IsNullOrWhiteSpace(source))
                return false;

            Match match = TypeApprovalNumberRegex.Match(source.Trim());
            if (!match.Success)
                return false;

            // The number group may be empty, as in "A" or "A-3", which gives false; a number drops
            // its leading zeros, so "e013" gives "e13".
            int number;
            if (!int.TryParse(match.Groups["number"].Value, out number))
                return false;
            typeApprovalNumber = match.Groups["letter"].Value + number;
            return true;
        }

        public CarRegistration AddError(string errorMessage)
        {
            errors.Add(errorMessage);
            return this;
        }

        /// <summary>
        /// EFTypeApprovalNumber alone is enough; otherwise both TypeApprovalNumber and
        /// RegistrationNumber must be non-blank. Errors are not consulted, so an instance can hold
        /// errors and still succeed.
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(EFTypeApprovalNumber))
                    return true;
                if (string.IsNullOrWhiteSpace(TypeApprovalNumber))
                    return false;
                if (string.IsNullOrWhiteSpace(RegistrationNumber))
                    return false;
                return true;
            }
        }

        public int? Car { get; set; }
        public int Quality { get; set; }
        public DateTime? ModelYear { get; set; }
        public bool? HasPCDVariance { get; set; }
        public int? EngineSize { get; set; }
        public string RawResponseTab1 { get; set; }

        /// <summary>
        /// Fails on a blank value or one longer than ten characters, counted before any trimming,
        /// and result is then an error instance, never null; valid input is lowercased, so
        /// "AB12345" is stored as "ab12345".
        /// </summary>
        public static bool TryParseRegistrationNumber(string registrationNumber, out CarRegistration result)
        {
            if (string.IsNullOrWhiteSpace(registrationNumber) || registrationNumber.Length > 10)
            {
                result = Error("Invalid registration number");
                return false;
            }
            result = new CarRegistration(registrationNumber.ToLowerInvariant());
            return true;
        }

        private static CarRegistration Error(string message)
        {
            return new CarRegistration(new[] { message });
        }

        public static bool TryParseTypeApprovalSubNumber(string source, out int typeApprovalSubNumber)
        {
            typeApprovalSubNumber = 0;
            if (string.IsNullOrWhiteSpace(source))
                return false;

            var match = TypeApprovalNumberRegex.Match(source.Trim());
            if (!match.Success)
                return false;

            // Without a "-digits" part the subnumber group is empty, so "e13" gives false with 0,
            // while "e13-2" gives true with 2.
            return int.TryParse(match.Groups["subnumber"].Value, out typeApprovalSubNumber);
        }
    }
}
