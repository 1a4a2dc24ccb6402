/*
 * A service item that always follows its parent line's quantity and is priced directly through
 * UpdatePrice. GetSize reads a two-digit size from Text2.
 */
using System;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.VAT.Models;
using CustomerShop.Domain.Extensions;
using CustomerShop.Domain.Model;
using Lds.MongoWrap;
using MongoDB.Bson.Serialization.Attributes;
using System.Data.Linq.Mapping;
using CustomerShop.Domain.Areas.Customer.Services;

namespace CustomerShop.Domain.Areas.Products.Model
{
    public class Service : Item, ISized
    {
        public override bool QuantityFollowsParent
        {
            get { return true; }
            // Assignments are ignored, so the value stays true.
            set { }
        }

        public void UpdatePrice(decimal price)
        {
            this.RetailPrice = price;
        }

        public override int SortOrder
        {
            get { return 2; }
        }

        public int? GetSize()
        {
            // Takes the two characters before the last one of the trimmed text, e.g. 'R17H' gives
            // 17. Blank text, text shorter than three characters, or a non-numeric result gives
            // null.
            if (string.IsNullOrWhiteSpace(Text2)) return null;

            var sizeString = Text2.Trim();
            if (sizeString.Length < 3) return null;

            //Remove last character
            sizeString = sizeString.Substring(0, sizeString.Length - 1);
            //Get last two
            sizeString = sizeString.Substring(sizeString.Length - 2);

            int converted;
            if (!int.TryParse(sizeString, out converted)) return null;
            return converted;
        }
    }
}
