/*
 * Pairs a region with the VAT group code that applies to customers there; CountryService builds
 * one per supported country and looks them up by two-letter code.
 */
using CustomerShop.Domain.Areas.VAT.Models;
using System.Globalization;

namespace CustomerShop.Domain.Areas.Delivery.Model
{
    public class CountrySpecification
    {
        public RegionInfo RegionInfo { get; set; }

        public CustomerVATGroupCode VATGroupCode { get; set; }

        public CountrySpecification(RegionInfo regionInfo, CustomerVATGroupCode vatGroupCode)
        {
            RegionInfo = regionInfo;
            VATGroupCode = vatGroupCode;
        }
    }
}
