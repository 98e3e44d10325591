/*
 * Plays sound effects through the BattleTableManager's SEManager, found lazily, or a serialized
 * fallback SEManager, applying the configured pitch.
 */
using BJSYGameCore;
using UnityEngine;

namespace Game.BattleTable
{
public class TableSEPlayer : MonoBehaviour
{
	[SerializeField]
	private BattleTableManager _manager;

	[SerializeField]
	private SEManager _sounds;

	[SerializeField]
	private string se_name;

	[SerializeField]
	private AudioClip clip;

	[SerializeField]
	private float _fadeoutTime = 1f;

	[SerializeField]
	private float _pitch = 1f;

	public SEManager sounds
	{
		get
		{
			// A found manager's sounds always win; the setter only changes the fallback.
			if (!(manager != null))
			{
				return _sounds;
			}
			return manager.sounds;
		}
		set
		{
			_sounds = value;
		}
	}

	public BattleTableManager manager
	{
		get
		{
			if (!_manager)
			{
				// Cached once found; while none is found the search repeats on every access.
				_manager = InstanceFinder.findInstance<BattleTableManager>(this);
			}
			return _manager;
		}
	}

	public void Play()
	{
		// A serialized clip takes priority over the named effect.
		if ((bool)clip)
		{
			PlaySEClip(clip);
		}
		else if (!string.IsNullOrEmpty(se_name))
		{
			PlaySE(se_name);
		}
	}

	public void PlaySE(string name)
	{
		if (sounds != null)
		{
			sounds.PlaySE(name, _pitch);
		}
	}

	public void PlaySEClip(AudioClip clip)
	{
		PlaySEClip(clip, null, loop: false);
	}

	public void PlaySEClip(AudioClip clip, Transform parent = null, bool loop = false, float duration = 0f)
	{
		if ((bool)sounds)
		{
			sounds.playSE(clip, parent, _pitch, loop, duration);
			return;
		}
		// Without any SEManager a temporary AudioSource plays the clip without pitch, destroyed
		// after duration or, when duration is 0 or less, after clip.length.
		AudioSource audioSource = new GameObject("AudioSource").AddComponent<AudioSource>();
		if (parent != null)
		{
			audioSource.transform.parent = parent;
		}
		audioSource.clip = clip;
		audioSource.loop = loop;
		audioSource.Play();
		Object.Destroy(audioSource.gameObject, (duration > 0f) ? duration : clip.length);
	}

	public void PlaySEClipLoop(AudioClip clip)
	{
		// Looping, stopping and fadeout do nothing when no SEManager is available.
		if (sounds != null)
		{
			sounds.playSE(clip, null, _pitch, loop: true);
		}
	}

	public void stopSEClip(AudioClip clip)
	{
		if (sounds != null)
		{
			sounds.stopSE(clip);
		}
	}

	public void fadeoutSEClip(AudioClip clip)
	{
		if (sounds != null)
		{
			sounds.fadeoutSE(clip, _fadeoutTime);
		}
	}
}
}
