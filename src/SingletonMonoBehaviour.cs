using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A script of which a scene holds one; Instance finds it.
/// </summary>
public class SingletonMonoBehaviour<T> : BaseMonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(T)) as T;
            }
            return instance;
        }
    }

    public static bool HasInstance()
    {
        return Instance != null;
    }

    /// <summary>
    /// Runs the action now if an instance exists, or else once one does; the context runs the wait.
    /// </summary>
    public static void RunOnInstance(MonoBehaviour context, Action onInstance)
    {
        if (HasInstance())
        {
            onInstance();
        }
        else
        {
            context.StartCoroutine(WaitForInstance(onInstance));
        }
    }

    private static IEnumerator WaitForInstance(Action onInstance)
    {
        while (!HasInstance())
        {
            yield return null;
        }
        onInstance();
    }
}
