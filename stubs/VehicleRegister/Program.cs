// Entry point of the vehicle register stand-in: VehicleRegister.exe PORT vehicles.txt
using System;
using System.Threading;

namespace VehicleRegister
{
    static class Program
    {
        static void Main(string[] args)
        {
            new Server(int.Parse(args[0]), args[1]).Start();
            Console.WriteLine("VehicleRegister listening on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
