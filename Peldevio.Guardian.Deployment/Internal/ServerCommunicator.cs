/*
 * Talks to the update server over HTTP. It fetches and parses the deployment manifest, downloads
 * single files into memory or to disk, and can poll hourly for a newer version. Every request gets
 * its own WebClient from GetWebClient, rooted at the base URI with caching and proxying turned
 * off. Polling runs PollNow on an Rx interval timer plus one immediate thread-pool call. PollNow
 * compares the manifest's version with the running one and raises UpdateAvailable when the
 * server's is higher. The update lock keeps polls from overlapping, and IsPolling reports whether
 * a subscription token is held between BeginPolling and StopPolling.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Reactive.Linq;
using System.Threading;
using Common.Logging;
using Peldevio.Guardian.Deployment.Manifest;
using Peldevio.Infrastructure;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Guardian.Deployment.Internal
{
    internal sealed class ServerCommunicator
    {
        #region Private Static Fields

        private static readonly ILog __logger = LogManager.GetLogger(typeof(ServerCommunicator));

        /// <summary>
        /// The time between timer-driven polls. Observable.Interval fires its first tick only after
        /// one full period, which is why BeginPolling also queues a poll straight away.
        /// </summary>
        private static readonly TimeSpan __pollingInterval = 1.Hours();

        #endregion

        #region Private Fields

        /// <summary>
        /// PollNow holds this lock for the whole poll. Because it uses TryEnter, a tick that
        /// arrives while a poll is still running is dropped, not queued.
        /// </summary>
        private readonly object _updateLock = new object();

        private readonly Uri _baseUri;
        private readonly string _manifestName;
        /// <summary>
        /// The subscription from Observable.Interval. It is non-null while polling, and disposing
        /// it stops further ticks.
        /// </summary>
        private IDisposable _pollingTaskToken;
        /// <summary>
        /// Starts as an empty delegate so PollNow can invoke it when there are no subscribers.
        /// Subscribers cannot remove it because they never hold a reference to that instance.
        /// </summary>
        private Action<Version> _updateAvailable = delegate { };

        #endregion

        #region Constructor(s)

        public ServerCommunicator(Uri baseUri, string manifestName)
        {
            _baseUri = baseUri;
            _manifestName = manifestName;
        }

        #endregion

        #region Events

        /// <summary>
        /// Adds and removes handlers with a compare-and-swap loop instead of a lock. Each pass
        /// reads the current delegate and builds the new one, then retries if another thread
        /// replaced the field in between, so no concurrent add or remove is lost.
        /// </summary>
        public event Action<Version> UpdateAvailable
        {
            add
            {
                Action<Version> snapshot;
                Action<Version> processed;
                do
                {
                    snapshot = _updateAvailable;
                    processed = (Action<Version>) Delegate.Combine(snapshot, value);
                } while (snapshot != Interlocked.CompareExchange(ref _updateAvailable, processed, snapshot));
            }
            remove
            {
                Action<Version> snapshot;
                Action<Version> processed;
                do
                {
                    snapshot = _updateAvailable;
                    processed = (Action<Version>) Delegate.Remove(snapshot, value);
                } while (snapshot != Interlocked.CompareExchange(ref _updateAvailable, processed, snapshot));
            }
        }

        #endregion

        #region Public Properties

        public bool IsPolling
        {
            get { return _pollingTaskToken != null; }
        }

        #endregion

        #region Private Methods

        private WebClient GetWebClient()
        {
            return new WebClient
                   {
                       BaseAddress = _baseUri + "/",
                       CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore),
                       Credentials = CredentialCache.DefaultCredentials,
                       Proxy = null
                   };
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Network and XML parse errors propagate to the caller.
        /// </summary>
        public DeploymentManifest FetchUpdateManifest()
        {
            using (var webClient = GetWebClient())
            {
                var xml = webClient.DownloadString(_manifestName);
                return DeploymentManifest.FromString(xml);
            }
        }

        /// <summary>
        /// Each call is a full manifest download, even though only the version is read.
        /// </summary>
        public Version FetchLatestVersion()
        {
            return FetchUpdateManifest().Deployment.Version;
        }

        /// <summary>
        /// Reads the whole file into memory and wraps the array in a read-only stream. The stream
        /// does not expose its buffer through GetBuffer.
        /// </summary>
        public MemoryStream StreamFile(Uri relativeUri)
        {
            using (var webClient = GetWebClient())
            {
                var bytes = webClient.DownloadData(relativeUri);
                return new MemoryStream(bytes, 0, bytes.Length, false, false);
            }
        }

        public void DownloadFile(Uri relativeUri, string localPath)
        {
            using (var webClient = GetWebClient())
            {
                webClient.DownloadFile(relativeUri, localPath);
            }
        }

        /// <summary>
        /// Both the timer ticks and the queued call go through PollNow, which serialises them with
        /// the update lock.
        /// </summary>
        public void BeginPolling()
        {
            _pollingTaskToken = Observable.Interval(__pollingInterval)
                                          .Subscribe(_ => PollNow());

            // Immediately prompt a poll, off the caller's thread
            ThreadPool.QueueUserWorkItem(_ => PollNow());
        }

        private void PollNow()
        {
            // Non-blocking: if the first thread-pool poll and a timer tick overlap, the later one
            // returns at once instead of waiting.
            if (!Monitor.TryEnter(_updateLock))
                return;

            try
            {
                Version latest = FetchLatestVersion();
                Version current = ApplicationDeployment.Current.CurrentVersion;
                if (latest > current)
                {
                    // Handler exceptions are caught here and logged as Fatal, so they are not
                    // reported as a failure to check for updates.
                    try
                    {
                        _updateAvailable(latest);
                    }
                    catch (Exception e)
                    {
                        __logger.Fatal("An unhandled error occurred whilst processing an available update.", e);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures in fetching or parsing the manifest or in reading the current version
                // are only logged here. The next tick tries again.
                __logger.Error("An error occurred whilst determining the availability of updates.", e);
            }
            finally
            {
                // This point is reached only after TryEnter succeeded, so every exit matches a
                // lock that was acquired.
                Monitor.Exit(_updateLock);
            }
        }

        public void StopPolling()
        {
            _pollingTaskToken.SafeDispose();
            // Clearing the token makes IsPolling report false afterwards.
            _pollingTaskToken = null;
        }

        #endregion
    }
}
