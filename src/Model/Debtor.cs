/*
 * Maps a debtor row that links an Id and DebtorNo to a CustomerId, and only the first two have
 * column attributes.
 */
using System.Data.Linq.Mapping;

namespace CustomerShop.Domain.Model
{
    [Table]
    public class Debtor
    {
        [Column(Name = "Id")]
        public int Id { get; set; }

        [Column(Name = "DebtorNo")]
        public string DebtorNo { get; set; }

        public int CustomerId { get; set; }
    }
}
