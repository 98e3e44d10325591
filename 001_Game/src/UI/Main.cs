/*
 * Top-level page group of the menu UI. It binds its page children by name on Awake, lists them as
 * the group's pages and starts by displaying the Loading page. Six pages are found by child path,
 * while the debug page, workshop panel, background image and game manager come only from
 * serialized references. The game manager reference can also be replaced at runtime through its
 * setter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using BJSYGameCore;
using BJSYGameCore.UI;
using RectTransform = UnityEngine.RectTransform;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using MukioI18n;

namespace UI
{
	// Main
	public class Main :UIPageGroup {
		//// Awake
		[SerializeField]
		private MainMenu _MainMenu;
		[SerializeField]
		private AboutPage _AboutPage;
		[SerializeField]
		private NetworkingPage _NetworkingPage;
		[SerializeField]
		private RoomPanel _RoomPanel;
		[SerializeField]
		private SettingPage _SettingPage;
		[SerializeField]
		private Loading _Loading;
		[SerializeField]
		private Game.GameManager _game;
		[SerializeField]
		private DebugPage _debug;
		[SerializeField]
		private Image _backgroundImage;
		[SerializeField]
		private WorkshopPanel _workshop;
		/// <summary>
		/// References are bound before onAwake shows the Loading page.
		/// </summary>
		protected override void Awake() {
			base.Awake();
			autoBind();
			onAwake();
		}
		public void autoBind() {
			_MainMenu = this.transform.Find("MainMenu").GetComponent<MainMenu>();
			_AboutPage = this.transform.Find("AboutPage").GetComponent<AboutPage>();
			// The networking page is the component on a child named LobbyPanel.
			_NetworkingPage = this.transform.Find("LobbyPanel").GetComponent<NetworkingPage>();
			_RoomPanel = this.transform.Find("RoomPanel").GetComponent<RoomPanel>();
			_SettingPage = this.transform.Find("SettingPage").GetComponent<SettingPage>();
			_Loading = this.transform.Find("Loading").GetComponent<Loading>();
		}
		// Setter/Getter
		public MainMenu MainMenu {
			get {
				if(_MainMenu == null)
					_MainMenu = this.transform.Find("MainMenu").GetComponent<MainMenu>();
				return _MainMenu;
			}
		}
		public AboutPage AboutPage {
			get {
				if(_AboutPage == null)
					_AboutPage = this.transform.Find("AboutPage").GetComponent<AboutPage>();
				return _AboutPage;
			}
		}
		public NetworkingPage NetworkingPage {
			get {
				if(_NetworkingPage == null)
					_NetworkingPage = this.transform.Find("LobbyPanel").GetComponent<NetworkingPage>();
				return _NetworkingPage;
			}
		}
		public RoomPanel RoomPanel {
			get {
				if(_RoomPanel == null)
					_RoomPanel = this.transform.Find("RoomPanel").GetComponent<RoomPanel>();
				return _RoomPanel;
			}
		}
		public SettingPage SettingPage {
			get {
				if(_SettingPage == null)
					_SettingPage = this.transform.Find("SettingPage").GetComponent<SettingPage>();
				return _SettingPage;
			}
		}
		public Loading Loading {
			get {
				if(_Loading == null)
					_Loading = this.transform.Find("Loading").GetComponent<Loading>();
				return _Loading;
			}
		}
		// Public Function
		public override UIObject[] getPages() {
			return new UIObject[] {MainMenu,AboutPage, NetworkingPage,RoomPanel,SettingPage,DebugPage, Loading, workshop};
		}
		//// Logic
		void onAwake(){
			display(Loading);
		}

		/// <summary>
		/// Toggles the whole background GameObject rather than just the Image component, so its
		/// children hide along with it.
		/// </summary>
		public void setBackgroundVisible(bool visible)
		{
			BackgroundImage.gameObject.SetActive(visible);
		}

        public DebugPage DebugPage
        {
			get { return _debug; }
        }

        public Image BackgroundImage
        {
            get
            {
                return _backgroundImage;

            }
        }

        public WorkshopPanel workshop 
		{
			get {
				return _workshop;
			}
		}

        public Game.GameManager game {
			get {
				return _game;
			}
			// Other code may assign the game manager later, and the getter then returns the new
			// instance.
			set {
				_game =value;
			}
		}
	}
}
