/*
 * Applies something to an entity; contravariance lets a base-type applier serve derived entities.
 */
namespace CustomerShop.Domain.Areas.Basket.Model.OrderEvents
{
    public interface IAppliable<in TEntity>
    {
        void Apply(TEntity entity);
    }
}
