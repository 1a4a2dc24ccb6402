/*
 * Holds one debtor's purchase totals, read by CustomerInfoRepository.GetCustomerPurchaseInfo from
 * a totals view. The figures come as an overall set and as one set for each product group (Alloy,
 * Steel, Style, Tyres, Processing). Each set has amount and pieces values for five periods. The
 * *Color methods compare a period with the matching earlier period and return "danger", "success"
 * or null for use as display classes. No method changes state, so the object can be read
 * repeatedly once filled.
 */
namespace CustomerShop.Domain.Areas.CRM.Models
{
    public class CustomerPurchaseTotals
    {
        /// <summary>
        /// The key the query filters on, equal to the customerNo that was passed in.
        /// </summary>
        public string DebtorNo { get; set; }
        /// <summary>
        /// The query aliases columns onto these properties. PastYear comes from PY, PastYearToDate
        /// from PYTD, CurrentYearToDate from CYTD, PreviousYear from 2PY and PreviousYearToDate
        /// from 2PYTD. Each *Pieces property comes from the matching _PCS column.
        /// </summary>
        public decimal PastYear {get; set;}
        public decimal PastYearPieces {get; set;}
        public decimal PastYearToDate {get; set;}
        public decimal PastYearToDatePieces {get; set;}
        public decimal CurrentYearToDate {get; set;}
        public decimal CurrentYearToDatePieces {get; set;}
        public decimal PreviousYear {get; set;}
        public decimal PreviousYearPieces {get; set;}
        public decimal PreviousYearToDate {get; set;}
        public decimal PreviousYearToDatePieces {get; set;}
        /// <summary>
        /// In the query, the Alloy, Steel, Style and Tyres properties read the columns prefixed 1_,
        /// 2_, 3_ and 4_. The period names follow the same pattern as the overall set.
        /// </summary>
        public decimal PastYearAlloy {get; set;}
        public decimal PastYearPiecesAlloy {get; set;}
        public decimal PastYearToDateAlloy {get; set;}
        public decimal PastYearToDatePiecesAlloy {get; set;}
        public decimal CurrentYearToDateAlloy {get; set;}
        public decimal CurrentYearToDatePiecesAlloy {get; set;}
        public decimal PreviousYearAlloy {get; set;}
        public decimal PreviousYearPiecesAlloy {get; set;}
        public decimal PreviousYearToDateAlloy {get; set;}
        public decimal PreviousYearToDatePiecesAlloy {get; set;}
        public decimal PastYearSteel {get; set;}
        public decimal PastYearPiecesSteel {get; set;}
        public decimal PastYearToDateSteel {get; set;}
        public decimal PastYearToDatePiecesSteel {get; set;}
        public decimal CurrentYearToDateSteel {get; set;}
        public decimal CurrentYearToDatePiecesSteel {get; set;}
        public decimal PreviousYearSteel {get; set;}
        public decimal PreviousYearPiecesSteel {get; set;}
        public decimal PreviousYearToDateSteel {get; set;}
        public decimal PreviousYearToDatePiecesSteel {get; set;}
        public decimal PastYearStyle {get; set;}
        public decimal PastYearPiecesStyle {get; set;}
        public decimal PastYearToDateStyle {get; set;}
        public decimal PastYearToDatePiecesStyle {get; set;}
        public decimal CurrentYearToDateStyle {get; set;}
        public decimal CurrentYearToDatePiecesStyle {get; set;}
        public decimal PreviousYearStyle {get; set;}
        public decimal PreviousYearPiecesStyle {get; set;}
        public decimal PreviousYearToDateStyle {get; set;}
        public decimal PreviousYearToDatePiecesStyle {get; set;}
        public decimal PastYearTyres {get; set;}
        public decimal PastYearPiecesTyres {get; set;}
        public decimal PastYearToDateTyres {get; set;}
        public decimal PastYearToDatePiecesTyres {get; set;}
        public decimal CurrentYearToDateTyres {get; set;}
        public decimal CurrentYearToDatePiecesTyres {get; set;}
        public decimal PreviousYearTyres {get; set;}
        public decimal PreviousYearPiecesTyres {get; set;}
        public decimal PreviousYearToDateTyres {get; set;}
        public decimal PreviousYearToDatePiecesTyres {get; set;}

        /// <summary>
        /// Processing reads the columns prefixed 8_, with the same period and pieces layout as the
        /// other groups.
        /// </summary>
        public decimal PastYearProcessing { get; set; }
        public decimal PastYearPiecesProcessing { get; set; }
        public decimal PastYearToDateProcessing { get; set; }
        public decimal PastYearToDatePiecesProcessing { get; set; }
        public decimal CurrentYearToDateProcessing { get; set; }
        public decimal CurrentYearToDatePiecesProcessing { get; set; }
        public decimal PreviousYearProcessing { get; set; }
        public decimal PreviousYearPiecesProcessing { get; set; }
        public decimal PreviousYearToDateProcessing { get; set; }
        public decimal PreviousYearToDatePiecesProcessing { get; set; }

        /// <summary>
        /// The current-year-to-date methods compare against PastYearToDate of the same group and
        /// measure, so the color reflects change over the same span one year earlier.
        /// </summary>
        public string CurrentYearToDateAlloyColor()
        {
            return GetColor(CurrentYearToDateAlloy, PastYearToDateAlloy);
        }

        public string CurrentYearToDatePiecesAlloyColor()
        {
            return GetColor(CurrentYearToDatePiecesAlloy, PastYearToDatePiecesAlloy);
        }

        public string CurrentYearToDateSteelColor()
        {
            return GetColor(CurrentYearToDateSteel, PastYearToDateSteel);
        }

        public string CurrentYearToDatePiecesSteelColor()
        {
            return GetColor(CurrentYearToDatePiecesSteel, PastYearToDatePiecesSteel);
        }

        public string CurrentYearToDateStyleColor()
        {
            return GetColor(CurrentYearToDateStyle, PastYearToDateStyle);
        }

        public string CurrentYearToDatePiecesStyleColor()
        {
            return GetColor(CurrentYearToDatePiecesStyle, PastYearToDatePiecesStyle);
        }

        public string CurrentYearToDateTyresColor()
        {
            return GetColor(CurrentYearToDateTyres, PastYearToDateTyres);
        }

        public string CurrentYearToDatePiecesTyresColor()
        {
            return GetColor(CurrentYearToDatePiecesTyres, PastYearToDatePiecesTyres);
        }

        public string CurrentYearToDateProcessingColor()
        {
            return GetColor(CurrentYearToDateProcessing, PastYearToDateProcessing);
        }

        public string CurrentYearToDatePiecesProcessingColor()
        {
            return GetColor(CurrentYearToDatePiecesProcessing, PastYearToDatePiecesProcessing);
        }
        /// <summary>
        /// The overall current-year-to-date colors compare the whole-customer totals without any
        /// group split.
        /// </summary>
        public string CurrentYearToDateColor()
        {
            return GetColor(CurrentYearToDate, PastYearToDate);
        }

        public string CurrentYearToDatePiecesColor()
        {
            return GetColor(CurrentYearToDatePieces, PastYearToDatePieces);
        }


        /// <summary>
        /// The past-year-to-date methods move the comparison back one step, comparing against
        /// PreviousYearToDate.
        /// </summary>
        public string PastYearToDateAlloyColor()
        {
            return GetColor(PastYearToDateAlloy, PreviousYearToDateAlloy);
        }

        public string PastYearToDatePiecesAlloyColor()
        {
            return GetColor(PastYearToDatePiecesAlloy, PreviousYearToDatePiecesAlloy);
        }

        public string PastYearToDateSteelColor()
        {
            return GetColor(PastYearToDateSteel, PreviousYearToDateSteel);
        }

        public string PastYearToDatePiecesSteelColor()
        {
            return GetColor(PastYearToDatePiecesSteel, PreviousYearToDatePiecesSteel);
        }

        public string PastYearToDateStyleColor()
        {
            return GetColor(PastYearToDateStyle, PreviousYearToDateStyle);
        }

        public string PastYearToDatePiecesStyleColor()
        {
            return GetColor(PastYearToDatePiecesStyle, PreviousYearToDatePiecesStyle);
        }

        public string PastYearToDateTyresColor()
        {
            return GetColor(PastYearToDateTyres, PreviousYearToDateTyres);
        }

        public string PastYearToDatePiecesTyresColor()
        {
            return GetColor(PastYearToDatePiecesTyres, PreviousYearToDatePiecesTyres);
        }

        public string PastYearToDateProcessingColor()
        {
            return GetColor(PastYearToDateProcessing, PreviousYearToDateProcessing);
        }

        public string PastYearToDatePiecesProcessingColor()
        {
            return GetColor(PastYearToDatePiecesProcessing, PreviousYearToDatePiecesProcessing);
        }
        public string PastYearToDateColor()
        {
            return GetColor(PastYearToDate, PreviousYearToDate);
        }

        public string PastYearToDatePiecesColor()
        {
            return GetColor(PastYearToDatePieces, PreviousYearToDatePieces);
        }
        /// <summary>
        /// The full past year is compared with the full previous year. There is no color method for
        /// the current full year.
        /// </summary>
        public string PastYearAlloyColor()
        {
            return GetColor(PastYearAlloy, PreviousYearAlloy);
        }

        public string PastYearPiecesAlloyColor()
        {
            return GetColor(PastYearPiecesAlloy, PreviousYearPiecesAlloy);
        }

        public string PastYearSteelColor()
        {
            return GetColor(PastYearSteel, PreviousYearSteel);
        }

        public string PastYearPiecesSteelColor()
        {
            return GetColor(PastYearPiecesSteel, PreviousYearPiecesSteel);
        }

        public string PastYearStyleColor()
        {
            return GetColor(PastYearStyle, PreviousYearStyle);
        }

        public string PastYearPiecesStyleColor()
        {
            return GetColor(PastYearPiecesStyle, PreviousYearPiecesStyle);
        }

        public string PastYearTyresColor()
        {
            return GetColor(PastYearTyres, PreviousYearTyres);
        }

        public string PastYearPiecesTyresColor()
        {
            return GetColor(PastYearPiecesTyres, PreviousYearPiecesTyres);
        }

        public string PastYearProcessingColor()
        {
            return GetColor(PastYearProcessing, PreviousYearProcessing);
        }

        public string PastYearPiecesProcessingColor()
        {
            return GetColor(PastYearPiecesProcessing, PreviousYearPiecesProcessing);
        }
        public string PastYearColor()
        {
            return GetColor(PastYear, PreviousYear);
        }

        public string PastYearPiecesColor()
        {
            return GetColor(PastYearPieces, PreviousYearPieces);
        }

        /// <summary>
        /// The first argument is the later period and the second the earlier one. Example:
        /// CurrentYearToDateAlloy 120 against PastYearToDateAlloy 150 gives "danger", and 150
        /// against 120 gives "success". Equal values, including both zero, give null, so a customer
        /// with no sales in either period gets no class.
        /// </summary>
        private string GetColor(decimal last, decimal first)
        {
            if (last < first) return "danger";
            else if (last > first) return "success";
            else return null;
        }

    }
}
