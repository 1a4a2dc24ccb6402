/*
 * Runs a background loop that mails order documents. A System.Timers.Timer raises Elapsed every 10
 * seconds, and each tick calls Process. Process walks three order-id queries in a fixed order and
 * hands each id to a new mail task. Every mail task shares the mail-sending task and item
 * repository held by the service. Errors are caught for each order and for each run, so the loop
 * keeps going; the timer does nothing until Start is called.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Threading;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Basket.Repositories;
using CustomerShop.Domain.Areas.OrderProcessor.Tasks.OrderConfirmation;
using CustomerShop.Domain.Areas.OrderProcessor.Tasks.OrderConfirmationCopy;
using CustomerShop.Domain.Areas.OrderProcessor.Tasks.OrderSummary;
using CustomerShop.Domain.Areas.Products.Repositories;
using CustomerShop.Domain.Areas.Versioning;
using CustomerShop.Domain.Tasks;
using log4net;

namespace CustomerShop.Domain.Areas.OrderProcessor
{
    public class OrderProcessingService
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private readonly OrderRepository orderRepository = new OrderRepository();

        /// <summary>
        /// Fires every 10 seconds on the thread pool; a tick that comes while a run is still going
        /// finds it busy and skips.
        /// </summary>
        private readonly System.Timers.Timer timer = new System.Timers.Timer(TimeSpan.FromSeconds(10).TotalMilliseconds)
        {
            AutoReset = true
        };

        /// <summary>
        /// Lock object used only with Monitor.TryEnter, so a second caller never waits for it.
        /// </summary>
        private readonly object processing = new object();
        private readonly bool _shouldSendMailsToDebtor;
        private readonly DomainTask<System.Net.Mail.MailMessage> mailMessageDomainTask;
        private readonly ItemRepository itemRepository;

        public OrderProcessingService() : this(new ItemRepository(), new MailMessageDomainTask(), true)
        {
        }

        public OrderProcessingService(
            ItemRepository itemRepository = null,
            DomainTask<System.Net.Mail.MailMessage> mailMessageDomainTask = null,
            bool shouldSendMailsToDebtor = true)
        {
            _shouldSendMailsToDebtor = shouldSendMailsToDebtor;
            // A null argument falls back to a new default instance, so a caller can replace just
            // one dependency.
            this.mailMessageDomainTask = mailMessageDomainTask ?? new MailMessageDomainTask();
            this.itemRepository = itemRepository ?? new ItemRepository();
            Log.Info($"Version: {Versioning.Version.Current}");
            Log.Info($"Environment: {ConfigurationManager.AppSettings["Environment"]}");
            Log.Info($"Sending mails to debtors: {_shouldSendMailsToDebtor}");
            Log.Info("Initializing");
            // Elapsed runs on a thread-pool thread, so ticks and direct calls to Process can meet;
            // the TryEnter in Process sorts that out.
            timer.Elapsed += (sender, args) => Process();
            // Each constructed instance adds this handler, so an exception that escapes any thread
            // is logged as fatal.
            AppDomain.CurrentDomain.UnhandledException +=
                (sender, args) => Log.Fatal(args.ExceptionObject);
        }


        public void Start()
        {
            Log.Info("Starting");
            // The first run comes about 10 seconds after Start, not at once.
            timer.Start();
        }

        public void Stop()
        {
            Log.Info("Stopping");
            // Stops further ticks only; a run already in progress goes on to its end.
            timer.Stop();
        }

        /// <summary>
        /// Runs three passes in order: summaries for approved orders, confirmations to customers,
        /// then optional copies to debtors. Orders are chosen by status, so a failed order is tried
        /// again on the next tick. A call while another run is going returns at once.
        /// </summary>
        public void Process()
        {
            // Returning before the try means Monitor.Exit in the finally is only reached by the
            // thread that took the lock.
            if (!Monitor.TryEnter(processing))
                return;
            try
            {
                Log.Info("Processing");
                Process(() => orderRepository.ByStatus(OrderStatus.OrderApproved),
                    orderId => new OrderSummaryMailTask(mailMessageDomainTask, itemRepository).Execute(orderId));

                Process(() => orderRepository.CustomerApprovedButNoConfirmationSentToCustomer(),
                    orderId => new OrderConfirmationMailTask(mailMessageDomainTask, itemRepository).Execute(orderId));

                if (_shouldSendMailsToDebtor)
                    Process(() => orderRepository.CustomerApprovedButNoConfirmationSentToDebtor(),
                    orderId => new OrderConfirmationCopyMailTask(mailMessageDomainTask, itemRepository).Execute(orderId));
                else
                    Log.Info("Skipping mails to debtor");

            }
            catch (Exception ex)
            {
                // Reached when an order query itself throws; the passes after it are skipped until
                // the next tick.
                Log.Error("Unable to process orders", ex);
            }
            finally
            {
                Monitor.Exit(processing);
            }
        }

        private void Process(Func<IEnumerable<Guid>> getOrdersFunc, Action<Guid> action)
        {

            // ToList reads every id before the first mail task runs.
            getOrdersFunc().ToList().ForEach(orderId => SafeExecute(orderId, action));
        }

        private static void SafeExecute(Guid orderId, Action<Guid> action)
        {
            Log.InfoFormat("Processing single item: {0} ", orderId);
            try
            {
                // The catch keeps one failing order from stopping the rest of the pass.
                action(orderId);
            }
            catch (Exception ex)
            {
                Log.Error($"Unable to execute action - orderId {orderId}", ex);
            }
        }
    }
}
