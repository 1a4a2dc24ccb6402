namespace CustomerShop.Domain.Repositories.Base
{
    /// <summary>
    /// A document that runs its own code before it is saved or deleted.
    /// </summary>
    public interface IWithEvents
    {
        void OnBeforeSave();
        void OnBeforeDelete();
    }
}
