namespace CustomerShop.Domain.Tasks
{
    /// <summary>
    /// Work that the domain hands a value to, such as a mail to send.
    /// </summary>
    public abstract class DomainTask<T>
    {
        public abstract void Execute(T subject);
    }
}
