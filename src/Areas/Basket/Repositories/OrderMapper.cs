/*
 * DapperExtensions class maps that link Order and OrderLine to the Orders and OrderLines tables in
 * the "cs" schema. Totals, events and child line collections are ignored because they are not
 * stored columns. LastModified is read but never written. AutoMap is called last so it maps each
 * remaining property by convention, after the explicit maps.
 */
using CustomerShop.Domain.Areas.Basket.Model;
using DapperExtensions.Mapper;

namespace CustomerShop.Domain.Areas.Basket.Repositories
{
    public class OrderMapper : ClassMapper<Order>
    {
        public OrderMapper()
        {
            Schema("cs");
            Table("Orders");

            // The Order key lives in the OrderId column, not in a column named Id.
            Map(i => i.Id).Column("OrderId");
            Map(i => i.Events).Ignore();
            Map(i => i.TotalPrice).Ignore();
            Map(i => i.TotalVat).Ignore();
            Map(i => i.TotalInclVat).Ignore();

            Map(i => i.DecendingOrderLines).Ignore();

            Map(i => i.LastModified).ReadOnly();
            AutoMap();
        }
    }

    class OrderLineMapper : ClassMapper<OrderLine>
    {
        public OrderLineMapper()
        {
            Schema("cs");
            Table("OrderLines");

            // Only the Guid Id is a key, so lines are inserted, updated and deleted by OrderLineId
            // alone.
            Map(i => i.Id).Column("OrderLineId").Key(KeyType.Guid);

            // It is not possible to make multiple-column primary keys with this relationship
            // We therefore only use the OrderLine.Id primary key and ignore the OrderId
            Map(i => i.ParentId).Key(KeyType.NotAKey);
            Map(i => i.OrderId).Key(KeyType.NotAKey);
            // These id properties are stated explicitly as non-keys so they stay ordinary columns.
            Map(i => i.ItemId).Key(KeyType.NotAKey);
            Map(i => i.CarId).Key(KeyType.NotAKey);

            Map(i => i.TotalPrice).Ignore();
            Map(i => i.DecendingOrderLines).Ignore();
            Map(i => i.LastModified).ReadOnly();
            // Mapped with no options, so it is a plain column with the property's own name.
            Map(i => i.ItemVATGroupCode);
            Map(i => i.Item).Ignore();
            AutoMap();
        }
    }
}
