/*
 * Runs coroutines for code without a MonoBehaviour on one host object, made on first use and kept
 * across scene loads, then calls an optional callback once the routine ends.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GOLib.Tool
{
    /// <summary>
    /// Runs coroutines for code that is not a MonoBehaviour, on one hidden host object.
    /// </summary>
    public class CoroutineTool : MonoBehaviour
    {
        private static CoroutineTool host;

        public static void DoCoroutine(IEnumerator routine, Action onFinish)
        {
            if (host == null)
            {
                GameObject go = new GameObject("CoroutineTool");
                DontDestroyOnLoad(go);
                host = go.AddComponent<CoroutineTool>();
            }
            host.StartCoroutine(Run(routine, onFinish));
        }

        private static IEnumerator Run(IEnumerator routine, Action onFinish)
        {
            // Yielding the nested routine waits until it has run to its end.
            yield return routine;
            if (onFinish != null)
            {
                onFinish();
            }
        }
    }
}
