/*
 * Prefetches the server's recording data for the two generic launches, RECORD and PLAY with task
 * and scenario 0, so a later request can pick up a response that is already under way.
 * switchProject records the active context. When that context differs from the cached one, it
 * closes the pending requests, clears the cache and starts new asynchronous fetches.
 * getRecordingData blocks on the pending request for its mode, then starts a fresh fetch for that
 * mode so the next call also finds one waiting. When the response carries a reissued uid, it
 * notifies the server that the application is running. There is one shared instance, and the
 * requests are held in a ConcurrentDictionary keyed by mode, task and scenario.
 */
using NLog;
using WeltaRa.Api.Ifc;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using WeltaRa.WebSite;
using WeltaRa.WebSite.ResponseXml;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Cyvovel.Player.WebSite
{
    public class LaunchInfoCache
    {
        /// <summary>
        /// Value-type key: two keys are equal when mode, task id and scenario id all match. The
        /// hash is built from the same three fields, so equal keys always hash alike.
        /// </summary>
        private class LaunchInfoCacheKey
        {
            private readonly LaunchMode mode;
            private readonly int taskId;
            private readonly int scenarioId;
            public LaunchInfoCacheKey(LaunchMode mode, int taskId, int scenarioId)
            {
                this.mode = mode;
                this.scenarioId = scenarioId;
                this.taskId = taskId;
            }
            public override bool Equals(object obj)
            {
                if (obj == null || this.GetType() != obj.GetType())
                {
                    return false;
                }
                LaunchInfoCacheKey other = (LaunchInfoCacheKey)obj;
                return this.mode == other.mode && this.scenarioId == other.scenarioId && this.taskId == other.taskId;
            }
            public override int GetHashCode()
            {
                // The 17/31 combination may overflow; unchecked makes it wrap around instead of
                // throwing even in a checked build.
                unchecked
                {
                    int hash = 17;
                    hash = hash * 31 + mode.GetHashCode();
                    hash = hash * 31 + taskId;
                    hash = hash * 31 + scenarioId;
                    return hash;
                }
            }
        }

        /// <summary>
        /// Only logs that the server accepted the RUNNING status for the given uid; the response
        /// content is not used.
        /// </summary>
        private class UpdateApplicationRunningCallback : IWebSiteCallback
        {
            private string uid;
            public UpdateApplicationRunningCallback(string uid)
            {
                this.uid = uid;
            }
            public void onServerResponseReady(AppBaseResponse resp)
            {
                logger.Info("application status updated to RUNNING on server, uid = " + uid);
            }
        }

        const int SYNC_WAIT_TIMEOUT_MILLIS = 45000;
        static Logger logger = LogManager.GetCurrentClassLogger();
        static LaunchInfoCache instance = new LaunchInfoCache();

        IMyTestInitContext cacheContext;
        /// <summary>
        /// Stored by switchProject and passed to every prefetch. It is updated on each switch, even
        /// when the context is unchanged.
        /// </summary>
        LaunchBy launchBy;
        ConcurrentDictionary<LaunchInfoCacheKey, IWebSiteAsyncResult> cache;

        private LaunchInfoCache()
        {
            cache = new ConcurrentDictionary<LaunchInfoCacheKey, IWebSiteAsyncResult>();
        }

        public static LaunchInfoCache Instance { get { return instance; } }

        public void switchProject(LaunchBy launchBy, IMyTestInitContext myTestContext)
        {
            this.launchBy = launchBy;

            // isNewContext also returns true when either context is null or invalid. Switching
            // from no context therefore always clears the cache, and loadCacheAsync then fetches
            // nothing if the new context is invalid.
            if (isNewContext(cacheContext, myTestContext))
            {
                cacheContext = myTestContext;
                clearCache();
                loadCacheAsync();
            }
            else
            {
                // Same context: only the reference is replaced, and the pending fetches are kept.
                cacheContext = myTestContext;
            }
        }

        private void loadCacheAsync()
        {
            if (isValidContext(cacheContext))
            {
                logger.Info("loading launch info cache asynchronously. context = " + cacheContext?.ToString());
                createGenericLaunchInfoAsync(LaunchMode.RECORD);
                createGenericLaunchInfoAsync(LaunchMode.PLAY);
            }
        }

        private void createGenericLaunchInfoAsync(LaunchMode mode)
        {
            LaunchInfoCacheKey key = new LaunchInfoCacheKey(mode, 0, 0);
            IWebSiteAsyncResult asyncRequest = null;
            // Any existing entry for the key is removed first, because TryAdd does not overwrite.
            // The removed request's wait handle is not closed here.
            cache.TryRemove(key, out asyncRequest);
            IWebSiteAsyncResult asyncResult = PlayerWebSiteFacade.GetInstance().FetchRecordingDataAsync(launchBy, mode, cacheContext, null);
            cache.TryAdd(key, asyncResult);
        }

        private void clearCache()
        {
            foreach (KeyValuePair<LaunchInfoCacheKey, IWebSiteAsyncResult> entry in cache)
            {
                // Each pending request's wait handle is closed before its entry is dropped.
                entry.Value.AsyncResult.AsyncWaitHandle.Close();
            }
            cache.Clear();
        }

        public DownloadRecordingDataResponse getRecordingData(LaunchMode mode, IMyTestInitContext myTestContext)
        {
            // Only generic requests are served, meaning RECORD or PLAY with TaskId 0; for example,
            // PLAY with TaskId 5 returns null. ScenarioId is not checked, and the lookup key
            // always uses 0 for it.
            if (mode != LaunchMode.RECORD || myTestContext.TaskId != 0)
            {
                if (mode != LaunchMode.PLAY || myTestContext.TaskId != 0)
                {
                    return null;
                }
            }

            if (!isValidContext(cacheContext))
            {
                logger.Warn("launch info cache context is invalid");
                return null;
            }

            // The cached data belongs to cacheContext, so a caller whose context is different or
            // invalid gets null instead of data for another context.
            if (isNewContext(myTestContext, cacheContext))
            {
                logger.Warn("given myTest context isn't the same as launch info cache context");
                return null;
            }

            DownloadRecordingDataResponse response = null;

            LaunchInfoCacheKey key = new LaunchInfoCacheKey(mode, 0, 0);
            try
            {
                if (cache.ContainsKey(key))
                {
                    IWebSiteAsyncResult asyncResult = cache[key];
                    if (asyncResult != null)
                    {
                        logger.Info("read (block if needed) recording response from server. mode = " + mode.ToString());
                        // endServerRequest blocks until the prefetch completes, so a call made
                        // soon after switchProject may wait on the network.
                        response = (DownloadRecordingDataResponse)asyncResult.endServerRequest();
                        logger.Info("recording response returned from server. mode = " + mode.ToString());
                    }
                }
                // This runs even when no entry was found; response is then null and nothing is
                // sent.
                updateApplicationIsRunningAsync(response);
            }
            catch (Exception e)
            {
                logger.ErrorException("Error retireving recroding data from cache.", e);
            }
            finally
            {
                // A cached response is handed out only once. A new fetch for the mode is started
                // even after an exception, so the next call still has a request to wait on.
                createGenericLaunchInfoAsync(mode);
            }
            return response;
        }

        private void updateApplicationIsRunningAsync(DownloadRecordingDataResponse response)
        {
            if (response != null)
            {
                string uid = response.newReissuedUid;
                if (!System.String.IsNullOrEmpty(uid))
                {
                    UpdateApplicationRunningCallback callback = new UpdateApplicationRunningCallback(uid);
                    PlayerWebSiteFacade.GetInstance().UpdateApplicationRunningAsync(uid, callback);
                }
            }
        }

        /// <summary>
        /// Either side being null or invalid counts as new; otherwise the result rests on the
        /// context's own Equals.
        /// </summary>
        private static bool isNewContext(IMyTestInitContext context1, IMyTestInitContext context2)
        {
            if (!isValidContext(context1) || !isValidContext(context2))
            {
                return true;
            }
            return !context1.Equals(context2);
        }

        private static bool isValidContext(IMyTestInitContext context)
        {
            if (context == null)
            {
                return false;
            }
            return context.IsValidContext();
        }
    }
}
