/*
 * Maps the item type onto the cs.items table so that three stock quantities read from differently
 * named columns, one property stays unmapped, and every other property is matched by name; its
 * connection setting is inherited by RimRepository and TireRepository.
 */
using DapperExtensions.Mapper;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Repositories;

namespace CustomerShop.Domain.Areas.Products.Repositories
{
    public class ItemRepository : Repository
    {
        protected override string ConnectionStringSettingName
        {
            get
            {
                return "connection-webcache";
            }
        }

        public sealed class ItemMapper : ClassMapper<Item>
        {
            public ItemMapper()
            {
                Table("cs.items");
                this.Map(f => f.SortOrder).Ignore();
                this.Map(f => f.QuantityInRemote).Column("QtyRemote");
                this.Map(f => f.QuantityInStock).Column("QtyOnStock");
                this.Map(f => f.QuantityInRS).Column("QtyRS");
                this.AutoMap();
            }
        }
    }
}
