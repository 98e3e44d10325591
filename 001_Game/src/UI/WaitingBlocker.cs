/*
 * Keeps a blocking overlay active as long as at least one waiting task is registered. Tasks are
 * held in a set, so a task added twice still needs only one removal.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class WaitingBlocker : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI _text;

		[SerializeField] private Slider _progressBar;

		private HashSet<WaitingTask> waitingTasks = new HashSet<WaitingTask>();

		public void addWaitingTask(WaitingTask task, string text=null, bool showProgressBar = false)
		{
			waitingTasks.Add(task);
			// Each add replaces the text and the progress bar's visibility, and null text is
			// cleared to empty.
			setText(text);
			_progressBar.gameObject.SetActive(showProgressBar);
			updateGameObject();
		}

		public void removeWaitingTask(WaitingTask task)
		{
			waitingTasks.Remove(task);
			updateGameObject();
		}

		public void setText(string text)
		{
			_text.text = text ?? string.Empty;
		}

		public void setProgress(float progress)
		{
			_progressBar.value = progress;
		}

		private void updateGameObject()
		{
			gameObject.SetActive(waitingTasks.Count>0);
		}
	}
}
