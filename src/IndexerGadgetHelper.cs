/*
 * Reports Windows Search indexer status to COM callers through a dispatch interface. StatusHelper
 * creates a search manager and opens the "SystemIndex" catalog on first use, then caches both
 * along with the indexer's major version. Each status method calls InitCatalog first. When a
 * catalog call throws, the method clears the cached catalog so a later call reopens it, and it
 * returns a fallback value of -1 or false instead of raising the error.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Search.Interop;


namespace IndexerGadgetHelper
{
    /// <summary>
    /// Dispatch-only, so callers reach these members through late binding by name.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("0F85F48B-6676-47fb-8619-4FC7F2879B20")]
    public interface IStatusHelper
    {
        Boolean IsIndexerPaused();
        Boolean IsIndexerBackedOff();
        int GetTotalItemsIndexed();
        int GetPendingCount();
        int GetWindowsSearchMajorVersion();

        string GetGadgetVersion();
    }

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [Guid("7116EF10-DE66-4175-8790-97209D720A03")]
    public class StatusHelper : IStatusHelper 
    {
        private CSearchManager _SearchManager = null;
        private CSearchCatalogManager _Catalog = null;
        /// <summary>
        /// Holds 3 until InitCatalog reads the real major version from the indexer.
        /// </summary>
        private int _WSVersion = 3;

        /// <summary>
        /// Returns true when a catalog is already cached or was just opened. Any setup exception is
        /// swallowed and gives false, leaving _Catalog null so the next call tries again.
        /// </summary>
        private Boolean InitCatalog()
        {
            Boolean result = false;
            if (_Catalog == null)
            {
                try
                {
                    _SearchManager = new CSearchManagerClass();
                    uint major, minor;
                    _SearchManager.GetIndexerVersion(out major, out minor);
                    // Stored before GetCatalog runs, so the version is updated even if opening the
                    // catalog then fails.
                    _WSVersion = (int)major;
                    _Catalog = _SearchManager.GetCatalog("SystemIndex");
                    result = true;
                }
                catch(Exception)
                {
                }
            }
            else
            {
                result = true;
            }
            return result;

        }

        public string GetGadgetVersion()
        {
            return "1000";
        }

        public int GetWindowsSearchMajorVersion()
        {
            // The result is ignored. If initialization fails, the last known version is returned,
            // or 3 if none was ever read.
            if (_Catalog == null)
                InitCatalog();

            return _WSVersion;
        }

        public int GetPendingCount()
        {
            // -1 is the "unknown" result returned to callers. -2 is only an internal flag that
            // asks for one retry.
            int pending = -1;
            if (InitCatalog())
            {
                try
                {
                    int toBeIndexed, toBeFiltered, retryQueue;
                    _Catalog.NumberOfItemsToIndex(out toBeIndexed, out toBeFiltered, out retryQueue);
                    pending = toBeIndexed + toBeFiltered + retryQueue;
                }
                catch(Exception)
                {
                    _Catalog = null;
                    // The catalog has just been dropped, so the block below reopens it once. For
                    // example, a stale catalog throws, then a fresh one reports 5+2+0 and 7 is
                    // returned. If the retry also fails, the result is -1.
                    pending = -2;
                }
            }
            if (pending == -2)
            {
                pending = -1;
                if(InitCatalog())
                {
                    try
                    {
                        int toBeIndexed, toBeFiltered, retryQueue;
                        _Catalog.NumberOfItemsToIndex(out toBeIndexed, out toBeFiltered, out retryQueue);
                        pending = toBeIndexed + toBeFiltered + retryQueue;
                    }
                    catch(Exception)
                    {
                        _Catalog = null;
                    }
                }
            }
            return pending;
        }

        public Boolean IsIndexerBackedOff()
        {
            if (InitCatalog())
            {
                try
                {
                    _CatalogStatus status;
                    _CatalogPausedReason reason;
                    _Catalog.GetCatalogStatus(out status, out reason);
                    // Counts as backed off only when the pause is caused by user activity. Any
                    // other state or pause reason gives false.
                    if (status == _CatalogStatus.CATALOG_STATUS_PAUSED && reason == _CatalogPausedReason.CATALOG_PAUSED_REASON_USER_ACTIVE)
                        return true;
                }
                catch(Exception)
                {
                    _Catalog = null;
                }
            }
            return false;
        }

        public int GetTotalItemsIndexed()
        {
            if (InitCatalog())
            {
                try
                {
                    return _Catalog.NumberOfItems();
                }
                catch (Exception)
                {
                    _Catalog = null;
                }
            }
            return -1;
        }

        public Boolean IsIndexerPaused()
        {
            if (InitCatalog())
            {
                try
                {
                    _CatalogStatus status;
                    _CatalogPausedReason reason;
                    _Catalog.GetCatalogStatus(out status, out reason);
                    // Only an external pause counts here. A pause caused by user activity is
                    // reported by IsIndexerBackedOff instead.
                    if (status == _CatalogStatus.CATALOG_STATUS_PAUSED && reason == _CatalogPausedReason.CATALOG_PAUSED_REASON_EXTERNAL)
                        return true;
                }
                catch (Exception)
                {
                    _Catalog = null;
                }
            }
            return false;
        }


    }
}
