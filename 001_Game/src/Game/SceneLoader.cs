/*
 * On start, loads the serialized scene path in single mode and copies the load progress onto the
 * slider each frame until the operation reports done.
 */
using System.Collections;
using System.Collections.Generic;
using BJSYGameCore;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class SceneLoader : MonoBehaviour
    {
        [SerializeField]
        private string path;
        [SerializeField]
        private Slider slider;
        private LoadSceneOperation op;
        // Start is called before the first frame update
        void Start()
        {
            StartCoroutine(loading());
        }

        IEnumerator loading()
        {
            op =new LoadSceneOperation(path, LoadSceneMode.Single);

            while(!op.operation.isDone)
            {
                // The last value written comes from the frame before isDone, because the loop
                // exits without a final update.
                slider.value = op.operation.progress;
                yield return null;
            }
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
