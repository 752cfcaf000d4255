using System.Collections;
using UnityEngine;

namespace Alsanor.Coroutines;

/// <summary>
/// One runner for code that is no component: made on first use on its own GameObject, kept across
/// scene loads, and made again if it was destroyed.
/// </summary>
public class CoroutineRunner : MonoBehaviour
{
    private static CoroutineRunner _instance;

    public static CoroutineRunner Instance
    {
        get
        {
            if (_instance == null)
            {
                var gameObject = new GameObject("CoroutineRunner");
                DontDestroyOnLoad(gameObject);
                _instance = gameObject.AddComponent<CoroutineRunner>();
            }
            return _instance;
        }
    }

    public static Coroutine StartRoutine(IEnumerator routine)
    {
        return Instance.StartCoroutine(routine);
    }

    public static void StopRoutine(Coroutine coroutine)
    {
        Instance.StopCoroutine(coroutine);
    }
}
