// Does the desktop gadget's part, which cannot run here: creates StatusHelper and prints what it reports.
using System;

namespace IndexerGadgetHelper.Example
{
    static class Program
    {
        static void Main()
        {
            IStatusHelper helper = new StatusHelper();
            Console.WriteLine("Windows Search version: " + helper.GetWindowsSearchMajorVersion());
            Console.WriteLine("Items indexed: " + helper.GetTotalItemsIndexed());
            Console.WriteLine("Items pending: " + helper.GetPendingCount());
            Console.WriteLine("Paused: " + helper.IsIndexerPaused());
            Console.WriteLine("Backed off: " + helper.IsIndexerBackedOff());
            Console.WriteLine("Gadget version: " + helper.GetGadgetVersion());
        }
    }
}
