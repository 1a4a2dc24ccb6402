/*
 * Internal step given the lookup context; it returns nothing, so any result goes through the
 * context.
 */
namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers
{
    internal interface IReducer
    {
        void Reduce(LookupContext context);
    }
}
