/*
 * Keeps player settings in PlayerPrefs and applies them to the game. loadConfig reads each key or
 * falls back to a default, then calls MarkChange. MarkChange pushes the four volumes into the
 * mixer, sets the language and fullscreen mode, and raises OnConfigChange. SaveConfig only writes
 * values and applies nothing, so after editing Config a caller must call MarkChange to see the
 * effect.
 */
using BJSYGameCore;
using NGettext;
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace Game{
	public class ConfigManager : Manager {
		public class PlayerConfig {
			public float Volume;
			public float BGM;
			public float SE;
			public float CustomSE;
			public bool FullScreen;
			public string Language;
			public float CacheSize;

			public bool NodeSnap;
		}

		const string keyVolume = "Volume";
		const string keyBGM = "BGM";
		const string keySE = "SE";
		const string keyCustomSE = "CustomSE";
		const string keyFullScreen = "FullScreen";
		const string keyLanguage = "Language";
		const string keyCache = "Cache Size";

		const string keyNodeSnap = "NodeSnap";

		public PlayerConfig Config { get; } = new PlayerConfig();

		public event Action<PlayerConfig> OnConfigChange;

		[SerializeField]
		AudioMixer mixer = null;

		LangManager lang => getManager<LangManager>();

		public void loadConfig() {
			Config.Volume = PlayerPrefs.HasKey(keyVolume) ? PlayerPrefs.GetFloat(keyVolume) : 1;
			Config.BGM = PlayerPrefs.HasKey(keyBGM) ? PlayerPrefs.GetFloat(keyBGM) : 1;
			Config.SE = PlayerPrefs.HasKey(keySE) ? PlayerPrefs.GetFloat(keySE) : 1;
			Config.CustomSE = PlayerPrefs.HasKey(keyCustomSE) ? PlayerPrefs.GetFloat(keyCustomSE) : 1;
			// Booleans are stored as int 1 or 0. A missing FullScreen key means windowed, while a
			// missing NodeSnap key below means on.
			Config.FullScreen = (PlayerPrefs.HasKey(keyFullScreen) ? PlayerPrefs.GetInt(keyFullScreen) : 0) == 1;
			// Without a saved value, the language comes from LangManager's system language.
			Config.Language = PlayerPrefs.HasKey(keyLanguage) ? PlayerPrefs.GetString(keyLanguage) : lang.getSystemLanguage();
			Config.CacheSize = PlayerPrefs.HasKey(keyCache) ? PlayerPrefs.GetFloat(keyCache) : 0.5f;

			Config.NodeSnap = (PlayerPrefs.HasKey(keyNodeSnap) ? PlayerPrefs.GetInt(keyNodeSnap) : 1) == 1;

			MarkChange();
		}

		public void SaveConfig() {
			PlayerPrefs.SetFloat(keyVolume, Config.Volume);
			PlayerPrefs.SetFloat(keyBGM, Config.BGM);
			PlayerPrefs.SetFloat(keySE, Config.SE);
			PlayerPrefs.SetFloat(keyCustomSE, Config.CustomSE);
			PlayerPrefs.SetInt(keyFullScreen, Config.FullScreen ? 1 : 0);
			PlayerPrefs.SetString(keyLanguage, Config.Language);
			PlayerPrefs.SetFloat(keyCache, Config.CacheSize);

			PlayerPrefs.SetInt(keyNodeSnap, Config.NodeSnap ? 1 : 0);
		}

		public void MarkChange() {
			updateVolumeMixer();
			lang.setLanguage(Config.Language);
			Screen.fullScreen = Config.FullScreen;

			OnConfigChange?.Invoke(Config);
		}

		void updateVolumeMixer() {
			setVol(keyVolume, Config.Volume);
			setVol(keySE, Config.SE);
			setVol(keyBGM, Config.BGM);
			setVol(keyCustomSE, Config.CustomSE);
		}

		void setVol(string key, float vol) {
			// The PlayerPrefs key strings double as the mixer's exposed parameter names, so
			// renaming a key also changes which mixer parameter is set.
			mixer.SetFloat(key, percentageToDbA(vol));
		}

		/// <summary>
		/// Converts a linear level to decibels: 1 gives 0 dB, 0.5 gives about -6.02 dB and 0.1
		/// gives -20 dB. Zero is mapped to -80 because Log10(0) is negative infinity.
		/// </summary>
		float percentageToDbA(float p) {
			if (p == 0) {
				return -80;
			}
			return 20 * Mathf.Log10(p);
		}
	}
}
