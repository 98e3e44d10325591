/*
 * Boots the client as the central manager: on awake it moves data left in an older persistent
 * folder into the current one, sets up the player key and ID generator, and initializes the
 * database, cache, deck and language managers. Start then brings up networking and loads
 * animations, card pools, preset decks and config before switching the UI from the loading screen
 * to the main menu. Sub-managers are looked up on each property access. When Steam integration is
 * disabled, Start launches a version query that Update polls each frame and turns into an update
 * dialog.
 */
using BJSYGameCore;
using BJSYGameCore.UI;

using Controllers;
using Game.PVE;
using UI;
using MukioI18n;
using NitoriNetwork.Common;
using System;
using System.IO;
using System.Threading.Tasks;

using UnityEngine;
using UnityEngine.Events;

namespace Game {

	public class MainManager : Manager {


		/// <summary>
		/// These names are checked and migrated by checkOldPersistentData, relative to both the old
		/// and the current persistent data folders.
		/// </summary>
		private static readonly string[] importantPersistentFolders = { "cache", "CardPools", "pve", "replay", "Textures" };
		private static readonly string[] importantPersistentFiles = { "token", "data.db" };

		public UIManager ui => getManager<UIManager>();
		public NetworkingManager network => getManager<NetworkingManager>();
		public GameManager game => getManager<GameManager>();
		public EventManager eventManager => getManager<EventManager>();
		public SEManager seManager => getManager<SEManager>();
		public ConfigManager config => getManager<ConfigManager>();
		public ReplayManager replays => getManager<ReplayManager>();
		/// <summary>
		/// Unlike the other properties, this builds a new FileManager on every access, so no state
		/// carries across calls.
		/// </summary>
		public FileManager fileManager => new FileManager();
		public TutorialManager tutorial => getManager<TutorialManager>();
		public SteamManager steam => getManager<SteamManager>();
		public LangManager lang => getManager<LangManager>();
		public ITranslationProvider i18n => lang;
		public ILanguageManager langManager => getManager<LangManager>();
		public CardManager card => getManager<CardManager>();
		public DatabaseManager database => getManager<DatabaseManager>();
		public DeckManager deck => getManager<DeckManager>();
		public BGMManager bgm => getManager<BGMManager>();
		public CacheManager cache => getManager<CacheManager>();
		public AnimationManager anims => getManager<AnimationManager>();
		public EditorManager editor => _editor;
		public PVEManager pve => getManager<PVEManager>();
		public Camera camera => _camera;
		public int playerKey => _playerKey;

		[TranslateMsg]
		private const string MMANAGE_GAME_FAIL_LOAD = "游戏资源加载失败！请重新启动游戏";
		private UI.Main mainUI => ui.getObject<UI.Main>();

		[SerializeField]
		private UnityEngine.Camera _camera;
		[SerializeField]
		private EditorManager _editor;
		[SerializeField]
		private MainSceneCtrl _mainSceneCtrl;
		[SerializeField]
		private UnityEvent onLoadingFinish;

		/// <summary>
		/// Set only by Start, when Steam is disabled and the cookie initialized; Update polls it
		/// and sets it back to null once it has been handled.
		/// </summary>
		private Task<ClientUpdateInfo> _getNewVersionTask;
		private int _playerKey;
		private SnowflakeGenerator _snowflakeGen;

		[TranslateMsg]
		private const string MMANGGE_MYSELF = "自己";

		/// <summary>
		/// Throws NullReferenceException if called before onAwake has run InitPlayerKey.
		/// </summary>
		public long NewSnowflakeId() {
			return _snowflakeGen.NewId();
		}

		protected override void onAwake() {
			base.onAwake();
			// Runs ahead of every other step, so migrated files are already in place before the
			// managers below initialize.
			checkOldPersistentData();
			
			JsonHelper.init();
			GraphTypeHelper.init();
			TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

			if (ui != null) {
				var main = ui.getObject<UI.Main>();
				main.display(main.Loading);
			}

			InitPlayerKey();
			
			database.init();
			cache.init();
			deck.init();
			lang.loadAll();
		}

		/// <summary>
		/// Declared async void, so Unity does not wait for it and an exception here reaches no
		/// caller; the awaits keep the loading steps in order, and the scene menu stays hidden
		/// until they finish.
		/// </summary>
		protected async void Start() {
			if (_mainSceneCtrl == null) {
				_mainSceneCtrl = TransformHelper.findComponentInAllScenes<MainSceneCtrl>();
			}

			if (_mainSceneCtrl != null) {
				_mainSceneCtrl.menu.hide();
			}

			bool cookieInited = network.initCookie();
			await network.start();

			anims.loadBuiltinAnimations();
			await card.loadAllCardPoolInfosAsync();
			await deck.checkPresetDecks();
			config.loadConfig();
			

			var mainUI = getManager<UIManager>().getObject<UI.Main>();
			mainUI.display(mainUI.MainMenu);
			onLoadingFinish?.Invoke();

			// The version check and Steam initialization run only when initCookie succeeded.
			if (cookieInited) {
				if (SteamManager.disableSteamWorks) {
					_getNewVersionTask = network.getLatestVersion();

				} else {
					steam.initialize();
				}
			}
			
			if (_mainSceneCtrl != null) {
				_mainSceneCtrl.menu.display();
			}

		}


		protected void Update() {
			if (_getNewVersionTask != null) {
				if (_getNewVersionTask.IsCompleted) {
					ClientUpdateInfo info;
					try {
						// Result rethrows a failed task's error wrapped in AggregateException; it
						// is logged and rethrown, while finally still disposes the task and clears
						// the field, so the check does not repeat next frame.
						info = _getNewVersionTask.Result;
					} catch (Exception ex) {
						Debug.LogError("获取新版本游戏失败");
						throw ex;
					} finally {
						_getNewVersionTask.Dispose();
						_getNewVersionTask = null;
					}

					// Example: build version 1.2.0 against a reported 1.3.0 compares lower, so a
					// dialog is shown; equal or newer builds show nothing.
					if (SematicTagVersion.Parse(getCurrentVersion()) < SematicTagVersion.Parse(info.Version)) {
						var compability = PlatformCompability.Current;
						string downloadURL = null;
						// Windows picks the 64- or 32-bit package by Is64Bit; unlisted platforms
						// leave downloadURL null and reach the confirm dialog instead.
						switch (compability.Platform) {
							case RuntimePlatform.WindowsPlayer:
							case RuntimePlatform.WindowsEditor:
								downloadURL = compability.Is64Bit ? info.Win64?.PackageUrl : info.Win32?.PackageUrl;
								break;
							case RuntimePlatform.Android:
								downloadURL = info.Android?.PackageUrl;
								break;
							case RuntimePlatform.LinuxPlayer:
							case RuntimePlatform.LinuxEditor:
								downloadURL = info.Linux?.PackageUrl;
								break;
						}

						var ui = getManager<UIManager>().getObject<UI.UIDialog>();
						
						if (downloadURL != null) {

							ui.ShowQuestion("提示", lang._("发现了更新版本的游戏，是否下载？"), () => {
								Application.OpenURL(downloadURL);
							}, null);

						} else {
							ui.ShowConfirm("提示", lang._("发现了更新版本的游戏，但无法获取下载链接。请访问官网手动更新游戏。"), null);
						}

					}

					
				} else if (_getNewVersionTask.IsFaulted || _getNewVersionTask.IsCanceled) {
					_getNewVersionTask.Dispose();
					_getNewVersionTask = null;
				}
			}
		}

		/// <summary>
		/// Logs an error from a faulted task that nothing observed: the single InnerException when
		/// there is one, otherwise each of InnerExceptions, otherwise the aggregate itself.
		/// </summary>
		private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e) {
			if (e.Exception != null) {
				if (e.Exception.InnerException != null) {
					Debug.LogError(e.Exception.InnerException);

				} else if (e.Exception.InnerExceptions != null) {
					foreach (var ex in e.Exception.InnerExceptions) {
						Debug.LogError(ex);
					}

				} else {
					Debug.LogError(e.Exception);
				}

			} else {
				Debug.LogError(e);
			}
		}

		private void InitPlayerKey() {
			// The key is created once and stored in PlayerPrefs, so later launches reuse the same
			// value; it then seeds the snowflake generator.
			if (PlayerPrefs.HasKey("PlayerKey")) {
				_playerKey = PlayerPrefs.GetInt("PlayerKey");

			} else {
				// Hashing a fresh Guid gives an arbitrary int, which may be negative.
				_playerKey = Guid.NewGuid().GetHashCode();
				PlayerPrefs.SetInt("PlayerKey", _playerKey);
			}

			Debug.Log($"本地玩家id：{_playerKey}");

			_snowflakeGen = new SnowflakeGenerator(_playerKey);
		}

		private string getCurrentVersion() {
			return CustomBuilder.BuildInformation.Instance.Version;
		}

		/// <summary>
		/// Moves data from a sibling folder of the persistent data path, but only when that folder
		/// exists and none of the listed folders or files exist yet in the current path. Example:
		/// if the current path already has a replay folder, nothing is moved.
		/// </summary>
		private void checkOldPersistentData() {
			string currentPersistentPath = Application.persistentDataPath;
			string gamePath = Path.Combine(Path.GetDirectoryName(currentPersistentPath), "醉梦传说");
			if (!Directory.Exists(gamePath)) {
				return;
			}

			foreach (string folder in importantPersistentFolders) {
				if (Directory.Exists(Path.Combine(currentPersistentPath, folder))) {
					return;
				}
			}
					
			foreach (string file in importantPersistentFiles) {
				if (File.Exists(Path.Combine(currentPersistentPath, file))) {
					return;
				}
			}

			foreach (string folder in importantPersistentFolders) {
				var oldFolder = Path.Combine(gamePath, folder);
				var newFolder = Path.Combine(currentPersistentPath, folder);
				if (Directory.Exists(oldFolder)) {
					// Names missing in the old folder are skipped; each one found is moved, not
					// copied.
					Directory.Move(oldFolder, newFolder);
				}
			}

			foreach (string file in importantPersistentFiles) {
				var oldFile = Path.Combine(gamePath, file);
				var newFile = Path.Combine(currentPersistentPath, file);
				if (File.Exists(oldFile)) {
					File.Move(oldFile, newFile);
				}
			}
		}

	}
}
