// Stand-in for Microsoft.Search.Interop, the Windows Search interop assembly, which only Windows has.
// It holds only what StatusHelper calls. The indexer it stands for is described by environment
// variables, read at each call: WSEARCH_VERSION "major.minor" (unset: the service is not running),
// WSEARCH_ITEMS (items in the catalog), WSEARCH_QUEUE "toBeIndexed,toBeFiltered,retryQueue" and
// WSEARCH_STATUS "status,reason" as numbers. One that is unset or unreadable makes its own call throw.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Search.Interop
{
    public enum _CatalogStatus
    {
        CATALOG_STATUS_PAUSED = 1
    }

    public enum _CatalogPausedReason
    {
        CATALOG_PAUSED_REASON_USER_ACTIVE = 8,
        CATALOG_PAUSED_REASON_EXTERNAL = 9
    }

    public interface CSearchManager
    {
        void GetIndexerVersion(out uint major, out uint minor);
        CSearchCatalogManager GetCatalog(string catalog);
    }

    public interface CSearchCatalogManager
    {
        void NumberOfItemsToIndex(out int toBeIndexed, out int toBeFiltered, out int retryQueue);
        void GetCatalogStatus(out _CatalogStatus status, out _CatalogPausedReason reason);
        int NumberOfItems();
    }

    public class CSearchManagerClass : CSearchManager
    {
        public CSearchManagerClass()
        {
            if (Environment.GetEnvironmentVariable("WSEARCH_VERSION") == null)
                throw new COMException("The Windows Search service is not running.");
        }

        public void GetIndexerVersion(out uint major, out uint minor)
        {
            int[] version = Read("WSEARCH_VERSION", '.', 2);
            major = (uint)version[0];
            minor = (uint)version[1];
        }

        public CSearchCatalogManager GetCatalog(string catalog)
        {
            return new SearchCatalogManager();
        }

        /// <summary>
        /// Reads the variable as count numbers split by separator; throws when it is unset or unreadable.
        /// </summary>
        internal static int[] Read(string name, char separator, int count)
        {
            string value = Environment.GetEnvironmentVariable(name) ?? throw new COMException(name + " is not set.");
            int[] numbers = Array.ConvertAll(value.Split(separator), int.Parse);
            if (numbers.Length != count)
                throw new COMException(name + " does not hold " + count + " numbers.");
            return numbers;
        }
    }

    class SearchCatalogManager : CSearchCatalogManager
    {
        public void NumberOfItemsToIndex(out int toBeIndexed, out int toBeFiltered, out int retryQueue)
        {
            int[] queue = CSearchManagerClass.Read("WSEARCH_QUEUE", ',', 3);
            toBeIndexed = queue[0];
            toBeFiltered = queue[1];
            retryQueue = queue[2];
        }

        public void GetCatalogStatus(out _CatalogStatus status, out _CatalogPausedReason reason)
        {
            int[] state = CSearchManagerClass.Read("WSEARCH_STATUS", ',', 2);
            status = (_CatalogStatus)state[0];
            reason = (_CatalogPausedReason)state[1];
        }

        public int NumberOfItems()
        {
            return CSearchManagerClass.Read("WSEARCH_ITEMS", ',', 1)[0];
        }
    }
}
