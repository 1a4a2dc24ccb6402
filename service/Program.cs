using System;
using System.Configuration;
using System.Reflection;
using System.Threading;
using CustomerShop.Domain.Areas.OrderProcessor;

namespace CustomerShop.Service
{
    /// <summary>
    /// Runs the order processing service until Ctrl+C or the end of its input.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            log4net.Config.BasicConfigurator.Configure();
            // Mono's HttpRuntime (the web cache the library uses) swaps ConfigurationManager's source
            // for the web one on first use, which outside ASP.NET loses App.config: take the swap now
            // and put App.config back.
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var appConfig = configSystem.GetValue(null);
            System.Web.HttpRuntime.Cache.Remove("");
            configSystem.SetValue(null, appConfig);

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stopped.Set(); };
            new Thread(() => { while (Console.In.ReadLine() != null) { } stopped.Set(); }) { IsBackground = true }.Start();

            var service = new OrderProcessingService();
            service.Start();
            stopped.WaitOne();
            service.Stop();
        }
    }
}
