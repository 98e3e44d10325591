/*
 * Runs the workshop panel: a home page of top-rated pools, paged browsing by keywords or by one
 * user's uploads, a details page with review state and paged comments, downloading into local
 * pools, and uploading local pools with their resources. _viewingUid, _keywords, _sortIndex and
 * _page describe the current browse query. _pool is the pool on the details page and is null on
 * browse pages, which onReturnClick uses to decide where to go back. List reads go through load,
 * which updates the loading state; actions go through run, which shows an error dialog and returns
 * false on failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using MongoDB.Bson;
using NitoriNetwork.Common;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using UI;
using Game;

namespace Controllers
{
    /// <summary>
    /// 创意工坊Controller（WorkshopPanel）：浏览、查看、评论、下载与上传卡池。
    /// </summary>
    internal class WorkshopCtrl : GameObjectCtrl<MainSceneCtrl>
    {
        /// <summary>
        /// 排序方式：服务器的排序名与显示名
        /// </summary>
        private static readonly (string sorting, string name)[] sortings = { ("time", "最新"), ("rating", "好评"), ("name", "名称") };
        /// <summary>
        /// Browsing asks for PAGE_SIZE + 1 pools so it can tell whether a next page exists.
        /// </summary>
        private const int PAGE_SIZE = 12;
        /// <summary>
        /// The home page shows the first HOT_COUNT pools sorted by "rating".
        /// </summary>
        private const int HOT_COUNT = 6;
        /// <summary>
        /// Comment pages use the same one-extra trick as PAGE_SIZE.
        /// </summary>
        private const int COMMENT_PAGE_SIZE = 10;

        [SerializeField]
        private WorkshopPanel _ui;
        /// <summary>
        /// Index into sortings; it picks the server sort name used by browse.
        /// </summary>
        private int _sortIndex;
        private string _keywords = string.Empty;
        /// <summary>
        /// Zero-based; the page label shows _page + 1.
        /// </summary>
        private int _page;
        /// <summary>
        /// 正在查看的用户，0为浏览全部
        /// </summary>
        private int _viewingUid;
        /// <summary>
        /// Item click indices index into this array and _browsePools, and each load replaces them.
        /// </summary>
        private WorkshopCardPoolInfo[] _hotPools = Array.Empty<WorkshopCardPoolInfo>();
        private WorkshopCardPoolInfo[] _browsePools = Array.Empty<WorkshopCardPoolInfo>();
        /// <summary>
        /// Null on browse pages; onReturnClick relies on this to choose between going back to
        /// browsing and going back to the main menu.
        /// </summary>
        private WorkshopCardPoolInfo _pool;
        /// <summary>
        /// Zero-based page of comments for _pool.
        /// </summary>
        private int _commentPage;
        /// <summary>
        /// Item click indices on the upload selection panel index into this array.
        /// </summary>
        private CardPoolInfo[] _uploadablePools = Array.Empty<CardPoolInfo>();
        /// <summary>
        /// The pool chosen on the upload panel; upload reads it when confirmed.
        /// </summary>
        private CardPoolInfo _uploadingPool;

        /// <summary>
        /// 显示创意工坊首页。
        /// </summary>
        public async Task display()
        {
            gameObject.SetActive(true);
            game.ui.mainUI.display(game.ui.mainUI.workshop);
            _ui.setSortItems(sortings.Select(s => game.lang._(s.name)).ToArray());
            _ui.setSelectUploadPoolPanelVisible(false);
            _ui.setUploadPoolPanelVisible(false);
            _ui.hideCommentDialog();
            // The panel always opens on the home page.
            await showHome();
        }

        protected void Awake()
        {
            _ui.onReturnClick += onReturnClick;
            _ui.onHomeClicked += async () => await showHome();
            _ui.onViewMineClicked += async () =>
            {
                _viewingUid = game.network.logic.UserInfo.UID;
                _ui.setViewingUserLabel(game.network.logic.UserInfo.Name);
                await browse(0);
            };
            _ui.onSortChanged += async index =>
            {
                // A new sort restarts at the first page.
                _sortIndex = index;
                await browse(0);
            };
            _ui.onSearchFilterChanged += async keywords =>
            {
                _keywords = keywords;
                // Clearing the search while no user is being viewed goes back to home. While a
                // user is viewed, browse lists that user's pools and the keywords are not sent.
                if (string.IsNullOrEmpty(keywords) && _viewingUid == 0)
                    await showHome();
                else
                    await browse(0);
            };
            _ui.onRefreshClicked += async () => await browse(_page);
            // Page buttons step by one, and browse clamps the result at 0.
            _ui.onPageButtonClicked += async next => await browse(_page + (next ? 1 : -1));
            // The clicked index refers to the list from the last load.
            _ui.onHotCardPoolItemClick += async index => await showPool(_hotPools[index]);
            _ui.onBrowseCardPoolItemClick += async index => await showPool(_browsePools[index]);

            _ui.onCardPoolDetailsTabClick += async page =>
            {
                _ui.setCardPoolDetailsPage(page);
                // Comments are fetched only when the comments tab is opened, starting from the
                // first page.
                if (page == WorkshopPanel.CardPoolDetailPage.Comments)
                    await showComments(0);
            };
            _ui.onCardPoolDetailsCommentPageButtonClick += async next => await showComments(_commentPage + (next ? 1 : -1));
            _ui.onCardPoolDetailsCommentButtonClick += () => _ui.showCommentDialog();
            _ui.onCommentDialogClose += () => _ui.hideCommentDialog();
            _ui.onSubmitComment += async (comment, positive) => await submitComment(comment, positive);
            _ui.onCardPoolDetailsCreatorClicked += async () =>
            {
                // Browses every pool by this pool's author, starting from page 0.
                _viewingUid = _pool.AuthorUID;
                _ui.setViewingUserLabel(_pool.AuthorName);
                await browse(0);
            };
            _ui.onCardPoolDetailsDeleteClicked += () => game.ui.dialog.ShowQuestion(game.lang._("警告"), game.lang._("确定要从创意工坊删除这个卡池吗？"), async () =>
            {
                // Deletes the shown version. On success, reloading the current browse page also
                // clears _pool.
                if (await run(() => game.network.deleteWorkshopCardPool(_pool.CardPoolId, _pool.Version)))
                    await browse(_page);
            });
            _ui.onCardPoolDetailsDownloadClick += async () => await download(_pool);

            _ui.onUploadClick += showUploadablePools;
            _ui.onUploadPanelSelectCardPoolCloseButtonClick += () => _ui.setSelectUploadPoolPanelVisible(false);
            _ui.onUploadPanelCardPoolItemClick += async index => await showUploadPanel(_uploadablePools[index]);
            _ui.onUploadPanelCloseButtonClick += () => _ui.setUploadPoolPanelVisible(false);
            _ui.onClickWorkshopRuleViewButton += async () => _ui.showWorkshopRule(await game.network.getWorkshopEULA());
            _ui.onUploadPanelConfirmButtonClick += async (desc, agree) => await upload(desc, agree);
        }

        private void onReturnClick()
        {
            // The panel is deactivated first and turned back on only when going back to browsing.
            // In that case the last loaded lists are shown without a reload.
            gameObject.SetActive(false);
            // 在卡池详情中返回浏览页，在浏览页中返回主菜单
            if (_pool != null)
            {
                _pool = null;
                gameObject.SetActive(true);
                _ui.setWorkshopPage(WorkshopPanel.WorkshopPage.Browse);
                _ui.switchUploadOrDownloadButton(false);
                return;
            }
            game.ui.mainUI.display(game.ui.mainUI.MainMenu);
            scene.menu.display();
        }

        #region 浏览
        private async Task showHome()
        {
            // Home resets the query, so later paging searches without keywords or a user.
            _viewingUid = 0;
            _keywords = string.Empty;
            _pool = null;
            _ui.setViewingUser(false);
            _ui.setWorkshopPage(WorkshopPanel.WorkshopPage.Browse);
            _ui.switchUploadOrDownloadButton(false);
            await load(async () =>
            {
                // The home list needs no keywords and always uses the "rating" sort.
                _hotPools = await game.network.searchWorkshopPageCardPools(0, HOT_COUNT, string.Empty, "rating");
                _ui.updateHotCardPools(await getItemViewDatas(_hotPools, true));
            });
        }

        private async Task browse(int page)
        {
            // Negative pages are clamped to 0.
            _page = Math.Max(0, page);
            _pool = null;
            _ui.setViewingUser(_viewingUid != 0);
            _ui.setWorkshopPage(WorkshopPanel.WorkshopPage.Browse);
            _ui.switchUploadOrDownloadButton(false);
            var sorting = sortings[_sortIndex].sorting;
            await load(async () =>
            {
                // 多取一个，以知道是否有下一页
                var pools = _viewingUid != 0 ?
                    await game.network.getWorkshopUserCardPools(_viewingUid, _page * PAGE_SIZE, PAGE_SIZE + 1, sorting) :
                    await game.network.searchWorkshopPageCardPools(_page * PAGE_SIZE, PAGE_SIZE + 1, _keywords, sorting);
                // With PAGE_SIZE 12, page index 1 asks for 13 pools starting at offset 12. If 13
                // come back, 12 are shown and the next button is enabled.
                _browsePools = pools.Take(PAGE_SIZE).ToArray();
                _ui.updateBrowseCardPools(await getItemViewDatas(_browsePools, false));
                _ui.setPageText((_page + 1).ToString());
                _ui.setPageButtonInteractable(_page > 0, pools.Length > PAGE_SIZE);
            });
        }

        /// <summary>
        /// 加载列表，出错时显示警告。
        /// </summary>
        private async Task load(Func<Task> loading)
        {
            // Browse controls are disabled while loading and enabled again whether the load
            // succeeded or failed. Exceptions are logged as warnings and shown only as the Warning
            // loading state.
            _ui.setBrowseComponentsInteractable(false);
            _ui.setLoadingState(WorkshopPanel.LoadingState.Loading);
            try
            {
                await loading();
                _ui.setLoadingState(WorkshopPanel.LoadingState.Normal);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
                _ui.setLoadingState(WorkshopPanel.LoadingState.Warning);
            }
            _ui.setBrowseComponentsInteractable(true);
        }

        private async Task<WorkshopCardPoolItemViewData[]> getItemViewDatas(WorkshopCardPoolInfo[] pools, bool numbered)
        {
            var viewDatas = new WorkshopCardPoolItemViewData[pools.Length];
            for (int i = 0; i < pools.Length; i++)
            {
                viewDatas[i] = new WorkshopCardPoolItemViewData
                {
                    name = pools[i].Name,
                    image = await loadImage(pools[i]),
                    numberVisible = numbered,
                    number = i + 1,
                    rating = pools[i].PositiveRating - pools[i].NegativeRating,
                    author = pools[i].AuthorName,
                };
            }
            return viewDatas;
        }

        /// <summary>
        /// 卡池的缩略图，没有时为默认图片。
        /// </summary>
        private async Task<Sprite> loadImage(WorkshopCardPoolInfo pool)
        {
            // A pool with no image name, or whose image fails to download or decode, gets the
            // default sprite.
            if (string.IsNullOrEmpty(pool.Image))
                return game.card.getDefaultSprite();
            try
            {
                // The 2x2 size is only a starting size: Texture2D.LoadImage resizes the texture to
                // the decoded image.
                var texture = new Texture2D(2, 2);
                texture.LoadImage(await game.network.getWorkshopResource(ResourceTypeHelper.GetString(ResourceType.Texture), pool.Image));
                // The sprite covers the whole texture, with its pivot at the centre.
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
                return game.card.getDefaultSprite();
            }
        }
        #endregion

        #region 卡池详情
        private async Task showPool(WorkshopCardPoolInfo pool)
        {
            _pool = pool;
            // The pool counts as mine only when a user is logged in and their UID matches the
            // author.
            bool mine = game.network.logic.UserInfo != null && pool.AuthorUID == game.network.logic.UserInfo.UID;
            _ui.setWorkshopPage(WorkshopPanel.WorkshopPage.CardPoolDetails);
            _ui.setCardPoolDetailsPage(WorkshopPanel.CardPoolDetailPage.Info);
            _ui.switchUploadOrDownloadButton(true);
            _ui.setDownloadProgressVisible(false);
            _ui.setDownloadButtonInteractable(true);
            // If the pool is already stored locally, the button offers a redownload.
            _ui.setDownloadButtonText(game.lang._(game.card.getLocalCardPoolInfo(pool.CardPoolId) != null ? "重新下载" : "下载"));
            _ui.setCardPoolDetails(new DeckListItemViewData
            {
                name = pool.Name,
                image = await loadImage(pool),
                mode = mine ? DeckListItem.Mode.CanDelete : DeckListItem.Mode.Default,
            }, new WorkshopCardPoolDetailsViewData
            {
                creator = pool.AuthorName,
                creationTime = DateTimeOffset.FromUnixTimeMilliseconds(pool.UploadTime).LocalDateTime.ToString("g"),
                cardCount = pool.CardCount.ToString(),
                description = pool.Description,
                version = pool.Version.ToString(),
                dependencies = string.Join(", ", (pool.Dependencies ?? Array.Empty<CardPoolReference>()).Select(d => d.ToString())),
                positiveRating = pool.PositiveRating.ToString(),
                negativeRating = pool.NegativeRating.ToString(),
            });
            // 作者可以看到审核结果
            _ui.setCardPoolDetailsStateVisible(mine);
            // Review details stay hidden unless the review fetch below finds a failed review.
            _ui.setReviewsVisible(false);
            if (mine)
            {
                try
                {
                    // Only the first review returned for this version is used. No review counts as
                    // not passed, but the review text panel opens only when a review exists and
                    // has failed.
                    var review = (await game.network.getWorkshopCardPoolReviews(pool.CardPoolId, pool.Version)).FirstOrDefault();
                    bool passed = review != null && review.Passed;
                    _ui.setCardPoolDetailsState(passed ? Color.green : Color.red, game.lang._(passed ? "审核通过" : "审核未通过"));
                    _ui.setReviewsVisible(!passed && review != null);
                    _ui.setReviewsText(review?.Message ?? string.Empty);
                }
                catch (Exception e)
                {
                    // A failed review fetch is only logged, and the state set above stays as it
                    // is.
                    Debug.LogWarning(e);
                }
            }
        }

        private async Task showComments(int page)
        {
            _commentPage = Math.Max(0, page);
            try
            {
                // Asks for one comment more than a page so the next button can be enabled only
                // when more comments exist.
                var comments = await game.network.getWorkshopCardPoolComments(_pool.CardPoolId, _commentPage * COMMENT_PAGE_SIZE, COMMENT_PAGE_SIZE + 1);
                _ui.setCardPoolComments(comments.Take(COMMENT_PAGE_SIZE).Select(c => new WorkshopCommentViewData
                {
                    userName = c.UserName,
                    comment = c.Comment,
                    time = DateTimeOffset.FromUnixTimeMilliseconds(c.Time).LocalDateTime.ToString("g"),
                    rating = c.Rating,
                }).ToArray(), false);
                _ui.setCardPoolCommentPageText((_commentPage + 1).ToString());
                _ui.setCardPoolCommentPageButtonInteractable(_commentPage > 0, comments.Length > COMMENT_PAGE_SIZE);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
                // On failure, an empty list is shown with the second argument set to true, whereas
                // success passes false.
                _ui.setCardPoolComments(Array.Empty<WorkshopCommentViewData>(), true);
            }
        }

        private async Task submitComment(string comment, bool positive)
        {
            // After a successful post, the dialog closes and the first comment page is reloaded to
            // show the new comment.
            if (await run(() => game.network.postWorkshopCardPoolComment(_pool.CardPoolId, comment, positive)))
            {
                _ui.hideCommentDialog();
                await showComments(0);
            }
        }

        /// <summary>
        /// 下载卡池文件与它的资源，作为本地卡池保存。
        /// </summary>
        private async Task download(WorkshopCardPoolInfo pool)
        {
            // The button stays disabled during the whole download. Because run catches every
            // exception, the lines after it always restore the button and hide the progress.
            _ui.setDownloadButtonInteractable(false);
            _ui.setDownloadProgressVisible(true);
            _ui.setDownloadProgress(0);
            var ok = await run(async () =>
            {
                // The pool file is fetched by the resource ID built from the pool id and version.
                var bytes = await game.network.getWorkshopResource(ResourceTypeHelper.GetString(ResourceType.CardPool), CardPoolReference.GetResourceID(pool.CardPoolId, pool.Version));
                // The bytes must parse as a card pool before anything is written; otherwise the
                // exception raised here is shown by run.
                if (!game.card.tryParseCardPoolBytes(bytes, out var info, out _))
                    throw new InvalidDataException(game.lang._("卡池文件已损坏"));
                // The local path comes from the parsed info, not from the workshop record.
                var path = game.card.allocCardPoolPathById(info);
                await game.fileManager.saveFile(path, bytes);
                await game.card.loadLocalCardPoolInfoAsync(path);
                var resources = pool.Resources ?? Array.Empty<string>();
                for (int i = 0; i < resources.Length; i++)
                {
                    // Each entry has the form "type/id", the same form upload builds for
                    // Resources. Anything other than the sound type is treated as a texture and
                    // saved with a jpg extension; sounds get ogg.
                    var parts = resources[i].Split('/');
                    var type = parts[0] == ResourceTypeHelper.GetString(ResourceType.Sound) ? ResourceType.Sound : ResourceType.Texture;
                    var data = await game.network.getWorkshopResource(parts[0], parts[1]);
                    await game.card.saveResourceBytes(info.cardPoolId, data, type, parts[1], type == ResourceType.Sound ? "ogg" : "jpg");
                    // Progress is the share of resources done; for example, after 3 of 4 it is
                    // 0.75. With no resources the loop never runs and the bar stays at 0.
                    _ui.setDownloadProgress((i + 1f) / resources.Length);
                }
            });
            _ui.setDownloadProgressVisible(false);
            _ui.setDownloadButtonInteractable(true);
            if (ok)
                _ui.showHintMessage(game.lang._("卡池已下载"));
        }
        #endregion

        #region 上传
        private void showUploadablePools()
        {
            // 标准卡池不能上传
            _uploadablePools = game.card.getLocalCardPoolInfos().Where(p => !game.card.isInnateCardPool(p.cardPoolId)).ToArray();
            _ui.setSelectingUploadPools(_uploadablePools.Select(p => new DeckListItemViewData { name = game.card.getCardPoolName(p) }).ToArray());
            _ui.setSelectUploadPoolPanelVisible(true);
        }

        private async Task showUploadPanel(CardPoolInfo info)
        {
            _uploadingPool = info;
            // If the pool does not load, the card count shown falls back to 0.
            var (_, pool) = await game.card.getOrLoadCardPool(info.ToReference(), true);
            _ui.setSelectUploadPoolPanelVisible(false);
            _ui.setUploadingPool(new DeckListItemViewData { name = game.card.getCardPoolName(info), image = await game.card.loadCardPoolImage(info) },
                pool?.cardDefineList.Count ?? 0, await getNextVersion(info.cardPoolId),
                string.Join(", ", (info.dependencyRefs ?? Array.Empty<CardPoolReference>()).Select(d => game.card.getCardPoolName(d))));
            _ui.setUploadPoolPanelVisible(true);
        }

        private async Task<int> getNextVersion(long cardPoolId)
        {
            try
            {
                // The next version is one above the Version the server returns for this pool; any
                // exception yields 1.
                return (await game.network.getWorkshopCardPool(cardPoolId, 0)).Version + 1;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        /// <summary>
        /// 上传卡池文件，再上传服务器上还没有的资源。
        /// </summary>
        private async Task upload(string desc, bool agree)
        {
            // Nothing is sent until the workshop rules are accepted.
            if (!agree)
            {
                _ui.showHintMessage(game.lang._("请先阅读并同意创意工坊规则"));
                return;
            }
            // Copies the chosen pool so that the whole upload keeps working on it.
            var info = _uploadingPool;
            var ok = await run(async () =>
            {
                var (_, pool) = await game.card.getOrLoadCardPool(info.ToReference(), true);
                // Each resource becomes its type, its local path, and an id made from the file
                // name without extension.
                var resources = CardManager.getCardPoolResources(info, pool)
                    .Select(r => (type: r.Item1, path: r.Item2, id: Path.GetFileNameWithoutExtension(r.Item2))).ToArray();
                var image = info.getCardPoolImagePath(null);
                var workshopInfo = new WorkshopCardPoolInfo
                {
                    CardPoolId = info.cardPoolId,
                    Version = await getNextVersion(info.cardPoolId),
                    Name = game.card.getCardPoolName(info),
                    Description = desc,
                    Image = string.IsNullOrEmpty(image) ? null : Path.GetFileNameWithoutExtension(image),
                    CardCount = pool.cardDefineList.Count,
                    Dependencies = info.dependencyRefs,
                    Resources = resources.Select(r => $"{ResourceTypeHelper.GetString(r.type)}/{r.id}").Distinct().ToArray(),
                };
                var data = await game.fileManager.readBinaryFile(game.card.getCardPoolPath(info));
                // The pool record and file go up first; the server answers with the "type/id" keys
                // it lacks, and only those resources are uploaded.
                var missing = await game.network.uploadWorkshopCardPool(workshopInfo.ToJson(), data);
                foreach (var r in resources.Where(r => missing.Contains($"{ResourceTypeHelper.GetString(r.type)}/{r.id}")))
                {
                    // Sounds are read through SoundPlan and everything else as a picture file,
                    // then each is uploaded under its type and id.
                    ResourcePlan plan = r.type == ResourceType.Sound ? (ResourcePlan)new SoundPlan(r.path) : new PictureFilePlan(r.path);
                    await game.network.uploadWorkshopResource(ResourceTypeHelper.GetString(r.type), r.id, await plan.GetBytes(game));
                }
            });
            if (ok)
            {
                _ui.setUploadPoolPanelVisible(false);
                _ui.showHintMessage(game.lang._("卡池已上传"));
            }
        }
        #endregion

        /// <summary>
        /// 执行网络操作，出错时显示错误。
        /// </summary>
        private async Task<bool> run(Func<Task> action)
        {
            try
            {
                await action();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
                game.ui.dialog.ShowConfirm(game.lang._("错误"), game.network.translateNetErrorMessage(e));
                return false;
            }
        }
    }
}
