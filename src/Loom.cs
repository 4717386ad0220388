using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from any thread on the main thread, in the Update of the Loom object,
/// in the order they were queued.
/// </summary>
[DisallowMultipleComponent]
public class Loom : MonoBehaviour
{
    private static Loom instance;
    private static readonly List<KeyValuePair<Action<object>, object>> queued = new List<KeyValuePair<Action<object>, object>>();
    private readonly List<KeyValuePair<Action<object>, object>> running = new List<KeyValuePair<Action<object>, object>>();

    /// <summary>
    /// Queues action to be called with param on the main thread; safe to call from any thread.
    /// Actions queued before the Loom object wakes up wait for its first Update.
    /// </summary>
    public static void QueueOnMainThread(Action<object> action, object param)
    {
        lock (queued)
        {
            queued.Add(new KeyValuePair<Action<object>, object>(action, param));
        }
    }

    void Awake()
    {
        // One dispatcher is enough; a second copy, e.g. from loading the first scene again,
        // removes itself.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (instance != this)
        {
            return;
        }
        // The queue is swapped out under the lock and run outside it, so actions may queue
        // further actions, which run in the next frame.
        lock (queued)
        {
            running.AddRange(queued);
            queued.Clear();
        }
        foreach (var item in running)
        {
            try
            {
                item.Key(item.Value);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
        running.Clear();
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
