/*
 * Coordinates moving room card pools between this client, the room server and the local cache.
 * RoomCardPoolManager keeps a queue of PlanRunner objects, starts only the first one and re-raises
 * its events. When a runner finishes, it disposes finished runners and starts the next one. Each
 * PlanRunner works through the same steps: it checks which pools need uploading or downloading,
 * uploads pool files and their picture and sound resources, then downloads missing pool files,
 * parses them to learn their resources, and downloads those. Failed passes are retried with a
 * growing delay until a retry limit throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Shared;

namespace Game
{
    /// <summary>
    /// Queues card pool transfer runners so that only one runs at a time. Its events and its
    /// running and state values always describe the runner at the head of the queue.
    /// </summary>
    public class RoomCardPoolManager
    {
        MainManager game;
        /// <summary>
        /// Runners waiting to run, in order. The head is the current runner; finished runners are
        /// removed by updateRunners.
        /// </summary>
        List<PlanRunner> _runners = new List<PlanRunner>();

        public RoomCardPoolManager(MainManager main)
        {
            game = main;
        }

        /// <summary>
        /// Creates a runner for the given pools, forwards all its events and appends it to the
        /// queue. The returned task completes at once if another runner is already running, because
        /// updateRunners only starts a head runner that is not running.
        /// </summary>
        public async Task StartPlan(CardPoolInfoPack[] pools)
        {
            var runner = new PlanRunner(game, pools);
            runner.onUploadCompleted += onUploadCompletedCallback;
            runner.onDownloadCompleted += onDownloadCompletedCallback;
            runner.onLoadStateChanged += onLoadStateChangedCallback;
            runner.onOutOfRetry += onOutOfRetryCallback;
            runner.onException += onExceptionCallback;
            runner.onProgressChanged += onProgressChangedCallback;
            runner.onFinished += onFinishedCallback;
            _runners.Add(runner);
            await updateRunners();
        }

        /// <summary>
        /// Cancels only the head runner; queued runners behind it stay pending and start when it
        /// finishes.
        /// </summary>
        public void Cancel()
        {
            _curRunner?.Cancel();
        }

        /// <summary>
        /// Cancels every queued runner and empties the queue. A running runner is not disposed
        /// here; its Start still reaches its finally block, raises onFinished, and the manager then
        /// checks whatever queue exists at that point.
        /// </summary>
        public void Reset()
        {
            foreach (var runner in _runners)
            {
                runner.Cancel();
                // Idle runners can be disposed at once, while a running runner still uses its plan
                // lists until its Start unwinds.
                if (!runner.running)
                    runner.Dispose();
            }
            _runners.Clear();
        }

        private void onUploadCompletedCallback(CardPoolPlan plan)
        {
            onUploadCompleted?.Invoke(plan);
        }

        private void onDownloadCompletedCallback(CardPoolPlan plan)
        {
            onDownloadCompleted?.Invoke(plan);
        }

        private void onLoadStateChangedCallback(PlayerLoadState state)
        {
            onLoadStateChanged?.Invoke(state);
        }

        private void onProgressChangedCallback(float progress)
        {
            onProgressChanged?.Invoke(progress);
        }

        private void onOutOfRetryCallback(Exception exception)
        {
            onOutOfRetry?.Invoke(exception);
        }

        private void onExceptionCallback(Exception exception)
        {
            onException?.Invoke(exception);
        }

        /// <summary>
        /// Runs when a runner's Start has finished, whatever the outcome, so the next queued runner
        /// can begin.
        /// </summary>
        private async void onFinishedCallback(PlanRunner runner)
        {
            await updateRunners();
        }

        /// <summary>
        /// Disposes and removes finished runners, then starts the new head runner if it is idle.
        /// With an empty queue nothing happens.
        /// </summary>
        private async Task updateRunners()
        {
            foreach (var r in _runners.Where(r => r.finished))
                r.Dispose();
            // Removing after the dispose loop keeps the list unchanged while the Where query is
            // still enumerating it.
            _runners.RemoveAll(r => r == null || r.finished);

            // The running check keeps a second StartPlan call from starting the head runner twice
            // while it is already working.
            if (_curRunner != null && !_curRunner.running)
                await _curRunner.Start();
        }

        public event Action<float> onProgressChanged;
        public event Action<PlayerLoadState> onLoadStateChanged;
        public event Action<CardPoolPlan> onUploadCompleted;
        public event Action<CardPoolPlan> onDownloadCompleted;
        public event Action<Exception> onOutOfRetry;
        public event Action<Exception> onException;

        /// <summary>
        /// The head of the queue, or null when the queue is empty.
        /// </summary>
        PlanRunner _curRunner => _runners.FirstOrDefault();

        /// <summary>
        /// Reports false and PlayerLoadState.None when no runner is queued.
        /// </summary>
        public bool running => _curRunner?.running ?? false;
        public PlayerLoadState state => _curRunner?.state ?? PlayerLoadState.None;
    }

    /// <summary>
    /// 卡池传输器
    /// </summary>
    public class PlanRunner : IDisposable
    {
        /// <summary>
        /// Number of retries allowed in one phase; the seventeenth retry in a phase throws
        /// TaskNotCompleteException.
        /// </summary>
        const int MAX_RETRY_COUNT = 16;

        public event Action<float> onProgressChanged;
        public event Action<PlayerLoadState> onLoadStateChanged;
        public event Action<CardPoolPlan> onUploadCompleted;
        public event Action<CardPoolPlan> onDownloadCompleted;
        public event Action<Exception> onOutOfRetry;
        public event Action<Exception> onException;
        public event Action<PlanRunner> onFinished;

        MainManager game;
        ILogger logger;

        /// <summary>
        /// Pools requested for this room, checked once by Start and loaded from cache at the end if
        /// still missing.
        /// </summary>
        CardPoolInfoPack[] _targetPools;

        float _progress;
        /// <summary>
        /// Progress counters, reset for each pass. Upload counts bytes, while the resource download
        /// phase counts items.
        /// </summary>
        long _transmitedSize;
        long _totalSize;
        public bool running { get; private set; }
        public bool finished { get; private set; }
        public float progress => _progress;
        public PlayerLoadState state { get; private set; }

        /// <summary>
        /// Created anew by each Start call; Cancel does nothing before the first Start.
        /// </summary>
        CancellationTokenSource _cts;

        int _retryCount;
        /// <summary>
        /// Current delay in milliseconds before the next retry. It starts at retryCooldown and
        /// doubles up to 16000 when a pass makes no progress.
        /// </summary>
        int _retryMaxTime;
        /// <summary>
        /// Base retry delay in milliseconds, copied into _retryMaxTime by ResetRetries.
        /// </summary>
        public int retryCooldown = 1000;

        /// <summary>
        /// Plans built by EvaluatePlans. Each plan's resPlans list holds the pool file plan first
        /// and then its resources; several methods rely on index 0 being the pool file.
        /// </summary>
        List<CardPoolPlan> uploadPlans = new List<CardPoolPlan>();
        List<CardPoolPlan> downloadPlans = new List<CardPoolPlan>();

        /// <summary>
        /// Resource ids of pools found on the server but not loaded locally, so later evaluations
        /// skip them.
        /// </summary>
        HashSet<string> uploadedPools = new HashSet<string>();

        public PlanRunner(MainManager game, CardPoolInfoPack[] targets)
        {
            this.game = game;
            this.logger = new TouhouHeartstone.ULogger("RoomPoolPlanRunner");
            this._targetPools = targets;
        }

        /// <summary>
        /// Runs the whole transfer in order: evaluate, upload, download, then load any requested
        /// pool that is still not in memory. Each outcome is logged and reported through its own
        /// event. The finally block always resets state and progress, marks the runner finished and
        /// raises onFinished, which the manager uses to advance its queue.
        /// </summary>
        public async Task Start()
        {
            running = true;
            _cts = new CancellationTokenSource();
            try
            {
                var token = _cts.Token;

                await EvaluatePlans(_targetPools);
                // Gives the upload phase its own retry budget and starting delay.
                ResetRetries();

                await UploadAllPlans();
                // Stops before downloading if cancellation arrived during upload.
                token.ThrowIfCancellationRequested();

                // The download phase also gets a fresh budget of retries and a delay back at
                // retryCooldown.
                ResetRetries();

                await DownloadAllPlans();

                // Pools whose info is still unknown after the transfer are loaded from the cache,
                // so they are usable once the runner reports finished.
                foreach (var pool in _targetPools.Where(p => game.card.getCardPoolInfo(p) == null))
                    await game.card.loadCachedCardPool(pool.cardPoolId, pool.version, true);
            }
            catch (OperationCanceledException)
            {
                logger.logWarn("卡池传输已取消。");
            }
            catch (TaskNotCompleteException e)
            {
                // 达到最大重试次数
                logger.logError(e.ToString());
                onOutOfRetry?.Invoke(e);
            }
            catch (Exception e)
            {
                logger.logError(string.Format("卡池传输时出现异常：{0}", e));
                onException?.Invoke(e);
            }
            finally
            {
                Clear();
                finished = true;
                onFinished?.Invoke(this);
            }
        }

        /// <summary>
        /// Sorts the given pools into upload and download lists by comparing the local copy, the
        /// cache and the room server. Built-in and innate pools, pools already planned and pools
        /// marked as uploaded are skipped. A pool can land in both lists. Cancellation is checked
        /// between steps.
        /// </summary>
        public async Task EvaluatePlans(CardPoolInfoPack[] cardPools)
        {
            var token = _cts.Token;

            ChangeLoadState(PlayerLoadState.Checking);

            var uploadPools = new List<CardPoolInfoPack>();
            var downloadPools = new List<CardPoolInfoPack>();

            foreach (var roomPool in cardPools)
            {
                try
                {
                    token.ThrowIfCancellationRequested();

                    var poolRef = roomPool.GetReference();
                    // Built-in and innate pools are skipped, so they never get a plan.
                    if (game.card.isBuiltinCardPool(roomPool.cardPoolId) || game.card.isInnateCardPool(roomPool.cardPoolId))
                        continue;

                    string id = roomPool.GetResourceID();
                    // Skipping pools that are already planned keeps repeated evaluations from
                    // adding duplicate plans.
                    if (IsCardPoolInPlan(roomPool.cardPoolId, roomPool.version) || uploadedPools.Contains(id))
                        continue;

                    bool isLocalHost = game.network.logic.isLanHost;
                    string cardPoolPath = game.card.getCardPoolPath(poolRef);
                    var localInfo = game.card.getLocalCardPoolInfo(poolRef.cardPoolId);

                    bool hasCachedPool = game.cache.FileExists(ResourceType.CardPool, id);
                    // The local copy only counts when its edit time equals the room's version, so
                    // an edited local pool is treated as missing.
                    bool hasLocalPool = localInfo != null && localInfo.editTime == roomPool.version;
                    // The LAN host serves resources itself, so the server is taken to hold a pool
                    // exactly when the host has a matching local copy.
                    bool hasRemotePool = isLocalHost ? hasLocalPool : await game.network.roomClient.ResourceExistsAsync(ResourceType.CardPool, id);

                    CardPool localCardPool = null;
                    CardPool cachedCardPool = null;
                    // A pool already in memory fills localCardPool and nothing is loaded.
                    // Otherwise the local copy wins over the cached one, and at most one of them
                    // is loaded.
                    if (!game.card.tryGetCardPool(roomPool.GetReference(), out localCardPool) && !string.IsNullOrEmpty(cardPoolPath))
                    {
                        if (hasLocalPool)
                            (_, localCardPool) = await game.card.loadLocalCardPool(cardPoolPath, true);
                        else if (hasCachedPool)
                            (_, cachedCardPool) = await game.card.loadCachedCardPool(cardPoolPath, true);
                    }
                    token.ThrowIfCancellationRequested();

                    // Only a non-host client with a matching local copy uploads. The LAN host
                    // never adds pools to the upload list.
                    if (hasLocalPool && !isLocalHost)
                    {
                        if (!hasRemotePool)
                        {
                            //上传卡池
                            uploadPools.Add(roomPool);
                        }
                        else if (localCardPool != null)
                        {
                            // Resources with an empty file name are left out of the server check,
                            // so they cannot force an upload.
                            var resInfos = new List<Tuple<ResourceType, string>>();
                            foreach (var r in GetCardPoolResourcesInfo(poolRef))
                            {
                                // 路径无效时跳过，内置卡池会出现这种情况
                                if (!string.IsNullOrEmpty(Path.GetFileNameWithoutExtension(r.Item2)))
                                    resInfos.Add(r);
                            }
                            token.ThrowIfCancellationRequested();

                            bool[] exsits = await game.network.roomClient.ResourceBatchExistsAsync(resInfos.ToArray());
                            if (exsits.Contains(false)) //如果其中一项不存在则说明有资源要上传
                            {
                                //上传资源
                                uploadPools.Add(roomPool);
                            }
                        }
                        else
                        {
                            // The server already holds the pool and its resources cannot be listed
                            // without a loaded copy, so the pool id is recorded and later
                            // evaluations skip it.
                            uploadedPools.Add(id);
                        }
                    }

                    token.ThrowIfCancellationRequested();

                    // Nothing usable on disk means the pool file must be downloaded; its resources
                    // are added after the file is parsed.
                    if (!hasLocalPool && !hasCachedPool)
                    {
                        downloadPools.Add(roomPool);
                    }
                    else if (cachedCardPool != null)
                    {
                        // The resource check runs only when the cached copy was loaded in this
                        // pass. A pool already in memory gets no resource check.
                        foreach (var r in GetCardPoolResourcesInfo(poolRef))
                        {
                            token.ThrowIfCancellationRequested();

                            string fileName = Path.GetFileNameWithoutExtension(r.Item2);
                            // The first resource missing from the cache and not present as an
                            // external file adds the pool to the download list; break stops the
                            // pool being added more than once.
                            if (!string.IsNullOrEmpty(fileName) && !game.cache.FileExists(r.Item1, fileName))
                            {
                                // 外部资源存在则不用再遍历
                                if (r.Item1 == ResourceType.CardPicture && game.card.isExternalImageExists(r.Item2))
                                    continue;
                                if (r.Item1 == ResourceType.Sound && game.card.isExternalSoundExists(r.Item2))
                                    continue;

                                downloadPools.Add(roomPool);
                                break;
                            }
                        }
                    }

                    localCardPool = null;
                    cachedCardPool = null;
                }
                catch (OperationCanceledException e)
                {
                    // Cancellation leaves the loop and reaches Start; other exceptions also leave,
                    // since this catch does not handle them.
                    throw e;
                }
            }

            // Plans are created only after every pool is checked, so IsCardPoolInPlan above sees
            // only plans from earlier evaluations.
            AddUploadPools(uploadPools.ToArray());
            AddDownloadPools(downloadPools.ToArray());
        }

        /// <summary>
        /// Builds one upload plan per pool not already planned. Its resPlans list holds the pool
        /// file plan followed by every picture and sound known for the loaded pool, each sized from
        /// the cache for byte progress.
        /// </summary>
        public void AddUploadPools(params CardPoolInfoPack[] pools)
        {
            foreach (var pool in pools)
            {
                if (!IsCardPoolInPlan(pool.cardPoolId, pool.version))
                {
                    // The pool file plan goes first, so it is sent before the resources it lists.
                    var filePlan = new CardPoolFilePlan(pool);
                    var resPlans = new List<ResourcePlan>() { filePlan };
                    foreach (var r in GetCardPoolResourcePlans(pool.GetReference()))
                    {
                        r.size = GetPlanFileSize(r);
                        resPlans.Add(r);
                    }
                    var poolPlan = new CardPoolPlan(pool, resPlans);
                    uploadPlans.Add(poolPlan);
                }
            }
        }

        /// <summary>
        /// Builds download plans that hold only the pool file. Resource plans are added later in
        /// DownloadCardPoolFilePlans, once the downloaded file shows what the pool needs. Unlike
        /// AddUploadPools, this does not check for plans that already exist.
        /// </summary>
        public void AddDownloadPools(params CardPoolInfoPack[] pools)
        {
            foreach (var pool in pools)
            {
                // The size comes from the cache, so a pool that is not cached gets 0.
                var filePlan = new CardPoolFilePlan(pool);
                filePlan.size = GetPlanFileSize(filePlan);
                var poolPlan = new CardPoolPlan(pool, filePlan);
                downloadPlans.Add(poolPlan);
            }
        }

        /// <summary>
        /// Requests cancellation; the running Start notices it at its next token check and ends
        /// through its OperationCanceledException handler.
        /// </summary>
        public void Cancel()
        {
            _cts?.Cancel();
        }

        /// <summary>
        /// Resets state and progress and forgets all plans and uploaded ids, so the runner keeps
        /// nothing from earlier evaluations.
        /// </summary>
        public void Dispose()
        {
            Clear();
            uploadPlans.Clear();
            downloadPlans.Clear();
            uploadedPools.Clear();
        }

        /// <summary>
        /// Raises onLoadStateChanged only if the state was not already None, and always raises
        /// onProgressChanged with 0.
        /// </summary>
        public void Clear()
        {
            ChangeLoadState(PlayerLoadState.None);
            ChangeProgress(0f);
            running = false;
        }

        /// <summary>
        /// A pool counts as planned when both its id and its version match a plan in either list;
        /// another version of the same pool does not count.
        /// </summary>
        public bool IsCardPoolInPlan(long cardPoolId, int version)
        {
            return uploadPlans.Any(p => p.poolPack.cardPoolId == cardPoolId && p.poolPack.version == version) ||
                downloadPlans.Any(p => p.poolPack.cardPoolId == cardPoolId && p.poolPack.version == version);
        }

        /// <summary>
        /// Lists a loaded pool's resources with all images first, then all sounds. For example, 3
        /// images and 2 sounds give 5 entries, with the sounds at indexes 3 and 4. A pool not in
        /// memory gives an empty array.
        /// </summary>
        Tuple<ResourceType, string>[] GetCardPoolResourcesInfo(CardPoolReference cardPoolRef)
        {
            if (game.card.tryGetCardPool(cardPoolRef, out CardPool cardPool))
            {
                string[] images = CardManager.getCardPoolImages(game.card.getCardPoolInfo(cardPoolRef), cardPool);
                string[] sounds = CardManager.getCardPoolSounds(cardPool);
                // One array sized for both lists; sounds are written after an offset of
                // images.Length.
                var resInfos = new Tuple<ResourceType, string>[images.Length + sounds.Length];
                for (int i = 0; i < images.Length; i++)
                {
                    resInfos[i] = new Tuple<ResourceType, string>(ResourceType.CardPicture, images[i]);
                }
                for (int i = 0; i < sounds.Length; i++)
                {
                    resInfos[i + images.Length] = new Tuple<ResourceType, string>(ResourceType.Sound, sounds[i]);
                }
                return resInfos;
            }
            return Array.Empty<Tuple<ResourceType, string>>();
        }

        /// <summary>
        /// The Where query is lazy and is re-read each time it is enumerated, so it always reflects
        /// the current completed flags.
        /// </summary>
        async Task UploadAllPlans()
        {
            var uploadList = uploadPlans.Where(p => !p.completed);
            if (uploadList.Count() > 0)
            {
                ChangeLoadState(PlayerLoadState.Upload);
                await UploadCardPoolPlans(uploadList);
            }
        }

        /// <summary>
        /// Uploads every plan in the list, then retries the plans still incomplete until none
        /// remain or StartRetry throws. A plan that succeeds raises onUploadCompleted.
        /// </summary>
        async Task UploadCardPoolPlans(IEnumerable<CardPoolPlan> uploadList)
        {
            var token = _cts.Token;

            bool allSuccess;
            do
            {
                allSuccess = true;

                // Each pass bases progress on the bytes still to send. For example, resources of
                // 100 and 300 bytes give a total of 400, and progress reads 0.25 after the first
                // and 1 after the second.
                _totalSize = uploadList.Sum(plan => plan.resPlans.Where(p => !p.completed).Sum(p => p.size));
                _transmitedSize = 0;

                foreach (var plan in uploadList)
                {
                    token.ThrowIfCancellationRequested();
                    if (!await UploadCardPoolPlan(plan))
                        allSuccess = false;
                    else
                        onUploadCompleted?.Invoke(plan);
                }
                token.ThrowIfCancellationRequested();

                if (allSuccess) break;

                // The plans still incomplete after this pass become the next pass's list.
                var newUploadList = uploadPlans.Where(p => !p.completed);

                ChangeProgress(0f);
                // Progress drops back to 0 before the wait, since the next pass recomputes its
                // totals.
                await StartRetry(uploadList, newUploadList);

                uploadList = newUploadList;
            }
            while (uploadList.Count() > 0);
        }

        /// <summary>
        /// Downloads pool files first and then their resources. Progress in the second step counts
        /// resources, not bytes.
        /// </summary>
        async Task DownloadAllPlans()
        {
            var downloadList = downloadPlans.Where(p => !p.completed);
            if (downloadPlans.Where(p => !p.completed).Count() > 0)
            {
                ChangeLoadState(PlayerLoadState.Download);
                await DownloadCardPoolFilePlans(downloadList);

                // Counts only resources not yet done. The pool file at index 0 is already complete
                // here, so a plan whose file lists 4 resources adds 4.
                _totalSize = downloadList.Sum(plan => plan.resPlans.Where(p => !p.completed).Count());
                _transmitedSize = 0;

                await DownloadCardPoolPicturePlans(downloadList);
            }
        }

        /// <summary>
        /// Downloads the pool file of each plan into the cache, loads its info and pool, and
        /// appends the pool's picture and sound plans. Plans whose file failed to download are
        /// retried. A plan whose pool then fails to load fails the pass, but it stays in the
        /// downloaded list and is not put back in the retry list.
        /// </summary>
        async Task DownloadCardPoolFilePlans(IEnumerable<CardPoolPlan> plans)
        {
            var token = _cts.Token;

            var downloadingPoolPlans = plans;
            // Kept across passes, so plans from earlier passes are loaded again on later ones.
            var downloadedPoolPlans = new List<CardPoolPlan>();

            bool allSuccess;
            do
            {
                allSuccess = true; // 上次循环是否全部下载完成
                foreach (var plan in downloadingPoolPlans)
                {
                    token.ThrowIfCancellationRequested();
                    if (await DownloadPlanCardPoolFile(plan))
                        downloadedPoolPlans.Add(plan);
                    else
                        allSuccess = false;
                }
                token.ThrowIfCancellationRequested();

                // Every pool's info is loaded from the cache before any pool itself is loaded.
                foreach (var plan in downloadedPoolPlans)
                {
                    var p = plan.resPlans[0];
                    string path = game.cache.GetCachePath(p.type, p.id);
                    await game.card.loadCachedCardPoolInfoAsync(path);
                    token.ThrowIfCancellationRequested();
                }
                foreach (var plan in downloadedPoolPlans)
                {
                    var poolRef = plan.poolPack.GetReference();
                    var (_, pool) = await game.card.loadCachedCardPool(poolRef.cardPoolId, poolRef.version, true);
                    // A downloaded file that cannot be loaded as a pool fails this pass. Because
                    // the plan still counts as downloaded, it is not retried.
                    if (pool == null)
                    {
                        allSuccess = false;
                        continue;
                    }

                    // Matching on id keeps a plan loaded again on a later pass from getting the
                    // same resources twice.
                    var newResPlans = GetCardPoolResourcePlans(poolRef).Where(p => !plan.resPlans.Any(rp => rp.id == p.id));
                    plan.resPlans.AddRange(newResPlans);

                    token.ThrowIfCancellationRequested();
                }

                if (allSuccess) break;

                // Only plans whose file did not download are retried; when this is empty the loop
                // ends after the retry wait.
                var newPoolFileList = plans.Except(downloadedPoolPlans);

                ChangeProgress(0f);
                await StartRetry(downloadingPoolPlans, newPoolFileList);

                downloadingPoolPlans = newPoolFileList;
            } while (downloadingPoolPlans.Count() > 0);
        }

        /// <summary>
        /// Downloads every plan's remaining resources, pictures and sounds alike, retrying
        /// incomplete plans. A plan that succeeds raises onDownloadCompleted.
        /// </summary>
        async Task DownloadCardPoolPicturePlans(IEnumerable<CardPoolPlan> plans)
        {
            var token = _cts.Token;

            var downloadList = plans;
            do
            {
                bool allSuccess = true;
                foreach (var plan in downloadList)
                {
                    token.ThrowIfCancellationRequested();
                    if (await DownloadPlan(plan))
                        onDownloadCompleted?.Invoke(plan);
                    else
                        allSuccess = false;
                }
                token.ThrowIfCancellationRequested();

                if (allSuccess) break;

                // Unlike the other retry loops, progress is not reset here. Items keep adding to
                // _transmitedSize across passes, and ChangeProgress caps the value at 1.
                var newDownloadList = plans.Where(p => !p.completed);

                // The count comparison inside StartRetry decides whether the delay grows.
                await StartRetry(downloadList, newDownloadList);

                downloadList = newDownloadList;
            } while (downloadList.Count() > 0);
        }

        /// <summary>
        /// Sets the retry counter to zero and the delay to retryCooldown; Start calls it before
        /// each phase.
        /// </summary>
        public void ResetRetries()
        {
            _retryCount = 0;
            _retryMaxTime = retryCooldown;
        }

        /// <summary>
        /// Counts a retry, throws once the count passes MAX_RETRY_COUNT, and waits the current
        /// delay. The wait does not take the token, so cancellation is seen at the next token check
        /// after it.
        /// </summary>
        async Task StartRetry<T>(IEnumerable<T> oldPlanList, IEnumerable<T> newPlanList)
        {
            _retryCount++;
            // The count starts at zero, so the 17th call in a phase is the one that throws.
            if (_retryCount > MAX_RETRY_COUNT) // 重试次数过多
                throw new TaskNotCompleteException("重试次数过多，下载卡池失败。");

            await Task.Delay(_retryMaxTime);
            // When this pass finished no plans, the next delay doubles up to 16000 ms. With the
            // default it goes 1000, 2000, 4000, 8000, 16000, then stays at 16000.
            if (newPlanList.Count() >= oldPlanList.Count()) // 本次没有完成任何计划
                _retryMaxTime = Math.Min(16000, _retryMaxTime * 2);
        }

        /// <summary>
        /// Raises onLoadStateChanged only on an actual change, so setting the same state again
        /// reports nothing.
        /// </summary>
        void ChangeLoadState(PlayerLoadState state)
        {
            if (this.state != state)
            {
                this.state = state;
                onLoadStateChanged?.Invoke(state);
            }
        }

        /// <summary>
        /// Only the upper bound is clamped; a ratio of 1.2 is reported as 1.
        /// </summary>
        void ChangeProgress(float value)
        {
            value = Math.Min(1f, value);
            _progress = value;
            onProgressChanged?.Invoke(value);
        }

        /// <summary>
        /// Turns the resources found by GetCardPoolResourcesInfo into picture or sound plans, in
        /// the same order, each sized from the cache.
        /// </summary>
        ResourcePlan[] GetCardPoolResourcePlans(CardPoolReference cardPoolRef)
        {
            return Array.ConvertAll(GetCardPoolResourcesInfo(cardPoolRef), r =>
            {
                ResourcePlan plan;
                if (r.Item1 == ResourceType.CardPicture)
                    plan = new PictureFilePlan(r.Item2);
                else if (r.Item1 == ResourceType.Sound)
                    plan = new SoundPlan(r.Item2);
                else
                    throw new NotImplementedException(string.Format("未知的资源类型{0}", r.Item1));
                plan.size = GetPlanFileSize(plan);
                return plan;
            });
        }

        /// <summary>
        /// Size recorded by the cache for this resource, or 0 when the cache has no entry.
        /// </summary>
        long GetPlanFileSize(ResourcePlan plan)
        {
            if (game.cache.GetResourceInfo(plan.type, plan.id, out long size))
                return size;
            return 0;
        }

        /// <summary>
        /// Sends one resource to the room server and marks it complete only when the send succeeds.
        /// Failures are logged and swallowed, so the plan stays incomplete and the caller's retry
        /// loop picks it up.
        /// </summary>
        async Task UploadResourcePlan(ResourcePlan plan)
        {
            try
            {
                var s = await plan.GetBytes(game);
                await game.network.roomClient.UploadResourceAsync(plan.type, plan.id, s);
                // Set only after the upload returns, so a failed upload leaves the plan
                // incomplete.
                plan.completed = true;
            }
            catch (FileNotFoundException)
            {
                logger.logWarn(string.Format("无法找到要上传的资源：{0}", plan));
            }
            catch (Exception e)
            {
                logger.logError(string.Format("上传资源{0}时遇到异常：{1}", plan, e.ToString()));
            }
        }

        /// <summary>
        /// Fetches one resource from the room server and marks it complete when the fetch succeeds.
        /// It returns null after logging any failure, leaving the plan incomplete.
        /// </summary>
        async Task<byte[]> DownloadResourcePlan(ResourcePlan plan)
        {
            try
            {
                var res = await game.network.roomClient.GetResourceAsync(plan.type, plan.id);
                plan.completed = true;
                return res;
            }
            catch (FileNotFoundException)
            {
                logger.logWarn(string.Format("无法找到要下载的资源：{0}", plan));
            }
            catch (Exception e)
            {
                logger.logError(string.Format("下载资源{0}时遇到异常：{1}", plan, e.ToString()));
            }
            return null;
        }

        /// <summary>
        /// Uploads a plan's incomplete resources in order and reports true only when none are left
        /// incomplete.
        /// </summary>
        async Task<bool> UploadCardPoolPlan(CardPoolPlan plan)
        {
            // The LAN host serves its own files, so everything is marked done without sending
            // anything.
            if (game.network.logic.isLanHost)
            {
                plan.completed = true;
                foreach (var r in plan.resPlans)
                    r.completed = true;
                return true;
            }

            // Lazy query; the check after the loop reads it again and sees the updated completed
            // flags.
            var notCompleted = plan.resPlans.Where(p => !p.completed);
            foreach (var resPlan in notCompleted)
            {
                _cts.Token.ThrowIfCancellationRequested();
                await UploadResourcePlan(resPlan);
                // Bytes are added even when the upload failed, so within a pass progress tracks
                // attempts, not successes.
                _transmitedSize += resPlan.size;
                if (_totalSize > 0)
                    ChangeProgress((float)((double)_transmitedSize / _totalSize));
            }
            // True when no resource of the plan is left incomplete; any failure returns false so
            // the plan is retried.
            if (!notCompleted.Any(p => !p.completed))
            {
                plan.completed = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Downloads the pool file plan at index 0 and stores it in the cache. It returns false for
        /// a plan with no resources or when the download fails.
        /// </summary>
        async Task<bool> DownloadPlanCardPoolFile(CardPoolPlan plan)
        {
            if (plan.resPlans.Count <= 0)
                return false;

            // Index 0 is always the pool file plan, as built by AddDownloadPools.
            var resPlan = plan.resPlans[0];
            _cts.Token.ThrowIfCancellationRequested();
            var s = await DownloadResourcePlan(resPlan);
            if (s == null)
                return false;
            await game.cache.SaveCache(resPlan.type, resPlan.id, s);
            return true;
        }

        /// <summary>
        /// Downloads a plan's incomplete resources that the server reports as present and saves
        /// each to the cache. Resources the server lacks are skipped and stay incomplete, so the
        /// plan fails and is retried later.
        /// </summary>
        async Task<bool> DownloadPlan(CardPoolPlan plan)
        {
            // Copied to an array so the indexes of the batch existence result line up with the
            // plans.
            var notCompleted = plan.resPlans.Where(p => !p.completed).ToArray();

            var exist = await game.network.roomClient.ResourceBatchExistsAsync(notCompleted.Select(p => new Tuple<ResourceType, string>(p.type, p.id)).ToArray());
            for (int i = 0; i < notCompleted.Length; i++)
            {
                // exist[i] refers to notCompleted[i], because both come from the same snapshot
                // array in the same order.
                if (exist[i])
                {
                    var resPlan = notCompleted[i];
                    _cts.Token.ThrowIfCancellationRequested();
                    var res = await DownloadResourcePlan(resPlan);
                    if (res != null)
                        await game.cache.SaveCache(resPlan.type, resPlan.id, res);

                    // Counts the item whether or not it downloaded; resources skipped as missing
                    // on the server add nothing.
                    _transmitedSize++;
                    if (_totalSize > 0)
                        ChangeProgress((float)((double)_transmitedSize / _totalSize));
                }
            }
            if (!notCompleted.Any(p => !p.completed))
            {
                plan.completed = true;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// One pool's transfer plan: the pool's identity, a completed flag set by the upload or
    /// download methods, and its resource plans with the pool file first.
    /// </summary>
    public class CardPoolPlan
    {
        public CardPoolInfoPack poolPack;
        public bool completed;
        public List<ResourcePlan> resPlans = new List<ResourcePlan>();

        public CardPoolPlan(CardPoolInfoPack pool, IEnumerable<ResourcePlan> plans)
        {
            this.poolPack = pool;
            resPlans.AddRange(plans);
        }

        public CardPoolPlan(CardPoolInfoPack pool, params ResourcePlan[] plans)
        {
            this.poolPack = pool;
            resPlans.AddRange(plans);
        }
    }

    /// <summary>
    /// One file to move. Subclasses supply its type, id and bytes. Size is the cached size used for
    /// progress, and completed is set by the transfer methods once the file has moved.
    /// </summary>
    public abstract class ResourcePlan
    {
        public abstract ResourceType type { get; }
        public abstract string id { get; }
        public abstract Task<byte[]> GetBytes(MainManager game);

        public long size { get; set; }

        public bool completed { get; set; }

        /// <summary>
        /// Log text showing the type in brackets, then the id and the size in bytes, used in the
        /// transfer warnings and errors.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[{0}]{1}({2} bytes)", type, id, size);
        }
    }
}
