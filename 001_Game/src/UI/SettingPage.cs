/*
 * Drives the settings screen. Awake wires each slider, toggle, dropdown and button so that a
 * change writes straight into ConfigManager's Config, refreshes the labels and calls MarkChange.
 * onDisplay copies the stored Config back into the controls before the page is shown, and the back
 * button saves the config and returns to the main menu. Page tabs are built from pageNames and map
 * by index onto _pageContents, with _selectedPage shared between setPage and updatePageTabs to
 * mark the active tab. The cache slider has its own scale: 20 stands for unlimited, and any other
 * value is twice the stored size.
 */
using System;
using System.Collections.Generic;
using BJSYGameCore;
using BJSYGameCore.UI;
using Game;
using MukioI18n;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SettingPage : UIObject
    {
        /// <summary>
        /// Shown on the cache slider when CacheSize is negative. CACHE_SIZE below formats a finite
        /// size, so 3.5 reads as "3.5G".
        /// </summary>
        [TranslateMsg("设置-最大缓存大小-无限制")] private const string OPTIONS_CACHE_UNLIMITED = "无限制";

        [TranslateMsg("缓存大小单位")] private const string CACHE_SIZE = "{0}G";

        [TranslateMsg("设置界面-删除缓存前提示")]
        private const string SETTING_CLEAR_CACHE_WARNING = "你确定要清除所有的卡池缓存文件吗？";

        [TranslateMsg("设置界面-删除缓存前提示")]
        private const string SETTING_CLEAR_CACHE_WARNING_2 = "清除之后需要重新下载来自网络的卡池文件";

        /// <summary>
        /// Takes the cache size already divided down to megabytes and prints it with two decimals.
        /// </summary>
        [TranslateMsg("设置界面-删除缓存前提示（{0}是当前缓存的大小（单位为MB））")]
        private const string SETTING_CLEAR_CACHE_SIZE = "当前缓存大小：{0:0.00}MB";

        [TranslateMsg("设置界面-删除缓存后提示")] private const string SETTING_CACHE_CLEARED = "缓存文件已清除";

        /// <summary>
        /// Serves both as the TranslateMsg context of the page names and as the _p context when the
        /// tabs are named, so the two uses must match.
        /// </summary>
        private const string CONTEXT_SETTING_PAGE = "设置面板的页面";
        [TranslateMsg("设置界面-页面名称", CONTEXT_SETTING_PAGE)] private const string SETTING_PAGE_NAME_SYSTEM = "系统";
        [TranslateMsg("设置界面-页面名称", CONTEXT_SETTING_PAGE)] private const string SETTING_PAGE_NAME_AUDIO = "音频";
        [TranslateMsg("设置界面-页面名称", CONTEXT_SETTING_PAGE)] private const string SETTING_PAGE_NAME_EDITOR = "编辑器";

        /// <summary>
        /// Order matters because tab i selects _pageContents[i], so this array must list the pages
        /// in the same order as the content objects.
        /// </summary>
        private static readonly string[] pageNames =
        {
            SETTING_PAGE_NAME_SYSTEM,
            SETTING_PAGE_NAME_AUDIO,
            SETTING_PAGE_NAME_EDITOR
        };

        #region 页面
        /// <summary>
        /// True while onDisplay pushes Config into the controls. The full-screen and node-snap
        /// handlers return early while it is set, so those assignments are not written back.
        /// </summary>
        private bool _isUpdating;
        /// <summary>
        /// Index of the visible page, which updatePageTabs reads to highlight the matching tab.
        /// </summary>
        private int _selectedPage;

        [SerializeField] private GameOptionItemDropdown _LanguageGameOptionItemDropdown;

        [SerializeField] private GameOptionItemSlider _VolumeGameOptionItemSlider;

        [SerializeField] private GameOptionItemSlider _BGMGameOptionItemSlider;

        [SerializeField] private GameOptionItemSlider _SEGameOptionItemSlider;

        [SerializeField] private GameOptionItemSlider _customSEGameOptionItemSlider;

        [SerializeField] private GameOptionItemToggle _FullScreenGameOptionItemToggle;

        [SerializeField] private ButtonBlack _BackButtonBlack;

        [SerializeField] private GameOptionItemSlider _cacheSlider;

        [SerializeField] private Button _clearCacheButton;

        [SerializeField] private GameOptionItemToggle _nodeSnapToggle;

        [Header("Pages")] [SerializeField] private GameObject[] _pageContents;
        [SerializeField] private ElementList _pageTabs;

        #endregion
        /// <summary>
        /// These three properties look the managers up through InstanceFinder on every access
        /// instead of caching them.
        /// </summary>
        private MainManager main => InstanceFinder.findInstance<MainManager>(this);

        private ConfigManager config => InstanceFinder.findInstance<ConfigManager>(this);

        private LangManager lang => InstanceFinder.findInstance<LangManager>(this);

        private Dropdown langDropdown => _LanguageGameOptionItemDropdown.DropdownLight.asDropdown;

        /// <summary>
        /// Holds the culture names in the same order as the dropdown options, so dropdown index i
        /// maps to langItemList[i]. The options show NativeName, while Config stores Name.
        /// </summary>
        private List<string> langItemList = new List<string>();

        protected override void Awake()
        {
            base.Awake();
            _VolumeGameOptionItemSlider.Slider.onValueChanged.AddListener((float vol) =>
            {
                config.Config.Volume = vol;
                updateLabels();
                config.MarkChange();
            });
            _BGMGameOptionItemSlider.Slider.onValueChanged.AddListener((float vol) =>
            {
                config.Config.BGM = vol;
                updateLabels();
                config.MarkChange();
            });
            _SEGameOptionItemSlider.Slider.onValueChanged.AddListener((float vol) =>
            {
                config.Config.SE = vol;
                updateLabels();
                config.MarkChange();
            });
            _customSEGameOptionItemSlider.Slider.onValueChanged.AddListener((float vol) =>
            {
                config.Config.CustomSE = vol;
                updateLabels();
                config.MarkChange();
            });
            _cacheSlider.Slider.onValueChanged.AddListener((float cache) =>
            {
                // Slider value 20 means unlimited and is stored as -1. Any other value is halved,
                // so 7 becomes a limit of 3.5, and onDisplay doubles it back.
                if (cache == 20)
                {
                    config.Config.CacheSize = -1;
                }
                else
                {
                    config.Config.CacheSize = cache / 2f;
                }

                updateLabels();
                config.MarkChange();
            });
            _BackButtonBlack.asButton.onClick.AddListener(() =>
            {
                config.SaveConfig();
                // Main is looked up among this object's parents, so the page must sit under it in
                // the hierarchy.
                var realMain = GetComponentInParent<Main>();
                realMain.display(realMain.MainMenu);
            });
            _FullScreenGameOptionItemToggle.Toggle.onValueChanged.AddListener(onFullScreenToggleValueChange);
            langDropdown.onValueChanged.AddListener((int val) =>
            {
                config.Config.Language = langItemList[val];
                config.MarkChange();
                // Rebuilds the tabs so their names are looked up again after the language changes.
                updatePageTabs();
            });
            // The options are rebuilt once here from lang.Cultures, in step with langItemList.
            langDropdown.ClearOptions();
            langItemList.Clear();
            foreach (var languageCenterCulture in lang.Cultures)
            {
                langItemList.Add(languageCenterCulture.Name);
                langDropdown.options.Add(new Dropdown.OptionData(languageCenterCulture.NativeName));
            }
            langDropdown.RefreshShownValue();

            _clearCacheButton.onClick.AddListener(() =>
            {
                // Example: a GetCacheSize result of 5,242,880 is divided by 1024 twice and shows
                // as 5.00MB.
                var warning = main.lang._(SETTING_CLEAR_CACHE_WARNING) + "\n"
                              + main.lang._(SETTING_CLEAR_CACHE_SIZE, main.cache.GetCacheSize() / 1024.0 / 1024.0) +
                              "\n"
                              + main.lang._(SETTING_CLEAR_CACHE_WARNING_2);
                main.ui.dialog.ShowQuestion(main.lang._("警告"), warning, () =>
                {
                    // Passed as the question dialog's callback. It clears the cache files and the
                    // card manager's cached pools before showing the confirmation.
                    main.cache.ClearCache();
                    main.card.clearCachedCardPools();
                    main.ui.dialog.ShowConfirm(main.lang._("提示"), main.lang._(SETTING_CACHE_CLEARED), null);
                });
            });

            _nodeSnapToggle.Toggle.onValueChanged.AddListener(onNodeSnapToggleValueChanged);
        }


        protected override void onDisplay()
        {
            // The flag stays raised through every assignment, so setting Toggle.isOn here does not
            // mark the config changed through the toggle handlers.
            _isUpdating = true;
            _VolumeGameOptionItemSlider.Slider.value = config.Config.Volume;
            _BGMGameOptionItemSlider.Slider.value = config.Config.BGM;
            _SEGameOptionItemSlider.Slider.value = config.Config.SE;
            _customSEGameOptionItemSlider.Slider.value = config.Config.CustomSE;
            _FullScreenGameOptionItemToggle.Toggle.isOn = config.Config.FullScreen;
            // Reverses the slider listener: a negative size maps to 20, and any other size is
            // doubled, so 3.5 gives 7.
            if (config.Config.CacheSize < 0)
                _cacheSlider.Slider.value = 20;
            else
                _cacheSlider.Slider.value = config.Config.CacheSize * 2;
            // If no culture name equals Config.Language, the dropdown keeps its previous value.
            for (int i = 0; i < langItemList.Count; i++)
            {
                if (config.Config.Language == langItemList[i])
                {
                    langDropdown.value = i;
                    break;
                }
            }

            _nodeSnapToggle.Toggle.isOn = config.Config.NodeSnap;
            updateLabels();
            resetPage();
            _isUpdating = false;
        }

        private void onFullScreenToggleValueChange(bool value)
        {
            if (_isUpdating) return;
            config.Config.FullScreen = value;
            config.MarkChange();
        }

        private void onNodeSnapToggleValueChanged(bool value)
        {
            if (_isUpdating) return;
            config.Config.NodeSnap = value;
            config.MarkChange();
        }

        private void onPageTabClickCallback(SettingPageTab tab)
        {
            // The tab's position in the list is its page index, which setPage uses for both the
            // highlight and the visible content.
            var index = _pageTabs.indexOf(tab);
            setPage(index);
        }

        private void updatePageTabs()
        {
            // Creates one tab per page name. The first callback names and highlights a tab, and
            // the other two attach and detach onPageTabClickCallback on that tab's onClick.
            _pageTabs.updateList(pageNames.Length, (i, rect) =>
            {
                var comp = rect.GetComponent<SettingPageTab>();
                comp.setName(main.lang._p(CONTEXT_SETTING_PAGE, pageNames[i]));
                comp.setSelected(i == _selectedPage);
            }, rect => { rect.GetComponent<SettingPageTab>().onClick += onPageTabClickCallback; },
                rect => { rect.GetComponent<SettingPageTab>().onClick -= onPageTabClickCallback; });
        }

        private void resetPage()
        {
            setPage(0);
        }

        private void setPage(int index)
        {
            // Stored before updatePageTabs because the tab callback compares each index with
            // _selectedPage.
            _selectedPage = index;
            updatePageTabs();
            // Every content object other than the one at the chosen index is deactivated.
            for (int i = 0; i < _pageContents.Length; i++)
            {
                _pageContents[i].SetActive(i == index);
            }
        }

        private void updateLabels()
        {
            // Volumes are fractions shown as floored percentages, so 0.755 reads as 75%.
            _VolumeGameOptionItemSlider.DescText.text =
                string.Format("{0}%", Math.Floor(config.Config.Volume * 100));
            _BGMGameOptionItemSlider.DescText.text =
                string.Format("{0}%", Math.Floor(config.Config.BGM * 100));
            _SEGameOptionItemSlider.DescText.text =
                string.Format("{0}%", Math.Floor(config.Config.SE * 100));
            _customSEGameOptionItemSlider.DescText.text =
                string.Format("{0}%", Math.Floor(config.Config.CustomSE * 100));
            // Reads the stored CacheSize rather than the slider, so a negative value shows the
            // unlimited text.
            if (config.Config.CacheSize < 0)
                _cacheSlider.DescText.text = lang._(OPTIONS_CACHE_UNLIMITED);
            else
                _cacheSlider.DescText.text = lang._(CACHE_SIZE, config.Config.CacheSize);
        }
    }
}
