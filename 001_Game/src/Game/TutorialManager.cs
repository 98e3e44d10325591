/*
 * Tracks per-tutorial progress as one packed integer each, cached in a dictionary and written
 * through to PlayerPrefs on every change. Start loads the saved states of the listed tutorials,
 * and the query methods decode the packed step and flags from the cached value. The guarded
 * methods advance or finish a tutorial only when the caller's expected step matches the stored
 * one.
 */
using System.Collections.Generic;
using BJSYGameCore;
using TouhouCardEngine;
using UnityEngine;

namespace Game
{
    public class TutorialManager : Manager
    {
        const string keyTutorialFinishedTemplate = "TutorialFinished_{0}";
        /// <summary>
        /// Bits 0 to 7 hold the step (0 to 255), 256 marks finished and 512 marks skipped; for
        /// example a state of 259 means step 3, finished, not skipped.
        /// </summary>
        const int SKIPPED_STATE_FLAG = 512;
        const int FINISHED_STATE_FLAG = 256;
        const int STEP_STATE_MASK = 255;

        static readonly TutorialID[] tutorialID =
        {
            TutorialID.PVE,
            TutorialID.Build,
        };

        /// <summary>
        /// Cache of packed states filled by loadTutorialData and setTutorialState; every write also
        /// goes to PlayerPrefs.
        /// </summary>
        Dictionary<TutorialID, int> _tutorialStates = new Dictionary<TutorialID, int>();

        public bool isTutorialFinished(TutorialID id)
        {
            var state = getTutorialState(id);
            return (state & FINISHED_STATE_FLAG) > 0;
        }
        
        public bool isTutorialSkipped(TutorialID id)
        {
            var state = getTutorialState(id);
            return (state & SKIPPED_STATE_FLAG) > 0;
        }
        
        /// <summary>
        /// True for any step above 0, even after the tutorial is finished or skipped;
        /// isTutorialActive also excludes closed tutorials.
        /// </summary>
        public bool isTutorialRunning(TutorialID id)
        {
            return getTutorialStep(id) > 0;
        }

        public bool isTutorialClosed(TutorialID id)
        {
            return isTutorialSkipped(id) || isTutorialFinished(id);
        }

        public bool isTutorialActive(TutorialID id)
        {
            return !isTutorialClosed(id) && isTutorialRunning(id);
        }

        public int getTutorialStep(TutorialID id)
        {
            return getTutorialState(id) & STEP_STATE_MASK;
        }

        public int getTutorialState(TutorialID id)
        {
            // An id with no entry reads as 0, which means step 0, not finished and not skipped.
            if (_tutorialStates.TryGetValue(id, out var state))
                return state;

            return 0;
        }

        public void skipTutorial(TutorialID id)
        {
            var state = getTutorialState(id);
            setTutorialState(id, state | SKIPPED_STATE_FLAG);
        }

        public void finishTutorial(TutorialID id)
        {
            var state = getTutorialState(id);
            setTutorialState(id, state | FINISHED_STATE_FLAG);
        }

        public void setTutorialState(TutorialID id, int value)
        {
            _tutorialStates[id] = value;
            PlayerPrefs.SetInt(getTutorialKey(id), value);
        }
        
        /// <summary>
        /// Adds 1 to the whole packed value, so at step 255 the carry goes into the finished bit,
        /// giving 256: step 0 and finished.
        /// </summary>
        public void nextStep(TutorialID id)
        {
            var state = getTutorialState(id);
            setTutorialState(id, state + 1);
        }

        /// <summary>
        /// Resets only ids present in the cache, writing 0 to their keys; afterwards every id reads
        /// as state 0.
        /// </summary>
        public void clearTutorialFinishedData()
        {
            foreach (var tutorial in _tutorialStates)
            {
                var tutorialID = tutorial.Key;
                PlayerPrefs.SetInt(getTutorialKey(tutorialID), 0);
            }
            _tutorialStates.Clear();
        }

        public bool nextTutorialStep(TutorialID id, int expectedStep)
        {
            if (getTutorialStep(id) != expectedStep) return false;

            nextStep(id);
            return true;
        }

        /// <summary>
        /// Finishes only when the tutorial is active (step above 0, neither finished nor skipped)
        /// and at the expected step; nextTutorialStep above checks only the step.
        /// </summary>
        public bool finishTutorial(TutorialID id, int expectedStep)
        {
            if (!isTutorialActive(id))
                return false;

            if (getTutorialStep(id) != expectedStep)
                return false;
            
            finishTutorial(id);
            return true;
        }

        private void Start()
        {
            loadTutorialData();
        }

        void loadTutorialData()
        {
            foreach (var id in tutorialID)
            {
                var key = getTutorialKey(id);
                // Dictionary.Add throws on a duplicate id, so this load must run once per
                // instance, before any setTutorialState on these ids.
                _tutorialStates.Add(id, PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key, 0) : 0);
            }
        }
        
        string getTutorialKey(TutorialID id)
        {
            // The key uses the enum's integer value, so an id whose value is 1 is stored under
            // "TutorialFinished_1".
            return string.Format(keyTutorialFinishedTemplate, (int) id);
        }

        public MainManager main { get { return getManager<MainManager>(); } }
    }
}
