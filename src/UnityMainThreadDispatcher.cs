using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A thread-safe class which holds a queue with actions to execute on the next Update() method. It can be used to make calls
/// to the main thread for things such as UI Manipulation in Unity. It was developed for use in combination with the
/// Firebase Unity plugin, which uses separate threads for event handling
/// </summary>
public class UnityMainThreadDispatcher : MonoBehaviour
{

    /// <summary>
    /// Shared by all instances and by background threads; every access locks it, so enqueuing and
    /// draining never interleave.
    /// </summary>
    private static readonly Queue<Action> _executionQueue = new Queue<Action>();

    private static UnityMainThreadDispatcher _instance = null;

    public void Update()
    {
        lock (_executionQueue)
        {
            while (_executionQueue.Count > 0)
            {
                // Runs while the lock is held, so an action that enqueues from another thread
                // blocks until the queue is empty.
                _executionQueue.Dequeue().Invoke();
            }
        }
    }


    /// <summary>
    /// Locks the queue and adds the IEnumerator to the queue
    /// </summary>
    /// <param name="action">IEnumerator function that will be executed from the main thread.</param>
    public void Enqueue(IEnumerator action)
    {
        lock (_executionQueue)
        {
            _executionQueue.Enqueue(() =>
            {
                // StartCoroutine is called here on the main thread during Update, because Unity
                // rejects it from other threads.
                StartCoroutine(action);
            });
        }
    }

    /// <summary>
    /// Checks that the instance is available
    /// </summary>
    /// <returns>True if the instance is available.</returns>
    public static bool Exists()
    {
        return _instance != null;
    }

    /// <summary>
    /// Returns the instance of this singleton.
    /// </summary>
    public static UnityMainThreadDispatcher Instance()
    {

        if (!Exists())
        {
            // Thrown rather than returning null so a missing dispatcher fails at the call site
            // instead of later.
            throw new Exception(
                "TIMETRAP : UnityMainThreadDispatcher could not find the UnityMainThreadDispatcher object. Please ensure you have added the MainThreadExecutor Prefab to your scene.");
        }

        return _instance;
    }


    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            // The first instance survives scene loads; any later copy destroys itself, so only one
            // queue drains.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnApplicationQuit()
    {
        NortevikUtils.NortevikDebugOut("***** UnityMainThreadDispatcher:OnApplicationQuit");
        StopAllCoroutines();
    }

    void OnDestroy()
    {
        // Cleared so Exists() reports false once the object is gone; a second copy that destroys
        // itself leaves the first in place.
        if (_instance == this)
            _instance = null;
    }


}
