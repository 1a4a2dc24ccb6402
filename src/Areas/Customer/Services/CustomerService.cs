/*
 * Provides one process-wide service that builds a CustomerContext for the current customer from
 * two caller-supplied delegates: one yields the session id and the other loads the order.
 * Initialize must run once before Instance or Context is used, and Dispose clears the singleton so
 * Initialize can run again. Context looks up the order by session id in a static MemoryCache. On a
 * miss it calls the order delegate and caches the result for one second. CustomerContext exposes
 * that order and its VAT group code.
 */
using System;
using System.Runtime.Caching;
using System.Web;
using System.Web.Hosting;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.VAT.Models;

namespace CustomerShop.Domain.Areas.Customer.Services
{
    public class CustomerService : IDisposable
    {
        /// <summary>
        /// Called on every Context() call; it must return a non-blank id, which also serves as the
        /// cache key.
        /// </summary>
        private readonly Func<string> _customerSessionIdRetrievalStrategy;
        private readonly Func<Order> _orderRetrievalStrategy;

        
        private CustomerService(Func<string> customerSessionIdRetrievalStrategy, Func<Order> orderRetrievalStrategy)
        {
            _customerSessionIdRetrievalStrategy = customerSessionIdRetrievalStrategy;
            _orderRetrievalStrategy = orderRetrievalStrategy;
        }

        private static CustomerService _instance;
        /// <summary>
        /// Shared across the process and not cleared by Dispose; entries are keyed by session id
        /// and expire one second after insertion.
        /// </summary>
        private static readonly MemoryCache OrderCache = new MemoryCache("CustomerServiceOrder", null);

        public static CustomerService Initialize(Func<string> customerSessionIdRetrievalStrategy, Func<Order> orderRetrivalStrategy)
        {
            // A second call throws until Dispose resets _instance, so the delegates stay fixed for
            // the singleton's life.
            if (_instance != null)
                throw new AlreadyInitializedException();
            _instance = new CustomerService(customerSessionIdRetrievalStrategy, orderRetrivalStrategy);
            return _instance;
        }

        internal static bool IsInWebContext()
        {
            return HostingEnvironment.IsHosted;
        }

        /// <exception cref="NotInitializedException">CustomerService has not been initialized with Initialize()</exception>
        public static CustomerService Instance
        {
            get
            {
                if (_instance == null)
                    throw new NotInitializedException();
                return _instance;
            }
        }

      

        ///<exception cref="ApplicationException">customerSessionId and/or order do not have an appropriate value</exception>
        public CustomerContext Context()
        {

            var customerSessionId = _customerSessionIdRetrievalStrategy.Invoke();
            if (string.IsNullOrWhiteSpace(customerSessionId))
                throw new ApplicationException("customerSessionId should always be set");

            Order order = null;
            if (!string.IsNullOrWhiteSpace(customerSessionId) && OrderCache.Contains(customerSessionId))
                order = OrderCache.Get(customerSessionId) as Order;

            if (order == null)
            {
                order = _orderRetrievalStrategy.Invoke();
                if(order == null)
                    throw new ApplicationException("orderRetrivalStrategy should always return an order");
                // Absolute expiry one second ahead: calls for the same session within that window
                // get the same Order object, and later calls reload it through the strategy.
                OrderCache.Add(customerSessionId, order, DateTimeOffset.UtcNow.AddSeconds(1));
            }
               
            return new CustomerContext
            {
                CurrentOrder = order
            };
        }

        public void Dispose()
        {
            // Only the static reference is cleared; cached orders remain until they expire.
            _instance = null;
        }
    }

    public class NotInitializedException : ApplicationException
    {
        public NotInitializedException() : base()
        {
        }
    }

    public class AlreadyInitializedException : ApplicationException
    {
        public AlreadyInitializedException() : base()
        {
        }
    }

    public class CustomerContext : ICustomerVATGroupCodeProvider
    {
        public Order CurrentOrder { get; set; }

        public CustomerVATGroupCode CustomerVATGroupCode
        {
            // Reads through CurrentOrder, so CurrentOrder must be set before this property is
            // read.
            get { return CurrentOrder.CustomerVATGroupCode; }
        }
    }
}
