using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs queued actions in Update so other threads can get work done on the main thread.
/// </summary>
public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static readonly Queue<System.Action> executionQueue = new Queue<System.Action>();

    private static UnityMainThreadDispatcher _instance;

    public void Update()
    {
        // The lock is held while actions run, so an action that calls Enqueue from another thread
        // waits until the queue drains.
        lock (executionQueue)
        {
            // An action enqueued by a running action on the main thread runs in the same frame.
            while (executionQueue.Count > 0)
            {
                Debug.Log("Executing enqueued action");
                executionQueue.Dequeue().Invoke();
            }
        }
    }

    /// <summary>
    /// Gets the singleton instance of the UnityMainThreadDispatcher.
    /// </summary>
    public static UnityMainThreadDispatcher Instance()
    {
        // Uses the Unity null check, so a destroyed instance is replaced with a new object.
        if (!_instance)
        {
            var dispatcherObject = new GameObject("UnityMainThreadDispatcher");
            _instance = dispatcherObject.AddComponent<UnityMainThreadDispatcher>();
            DontDestroyOnLoad(dispatcherObject);
        }
        return _instance;
    }


    /// <summary>
    /// Enqueues an action to be executed on the main thread.
    /// </summary>
    /// <param name="action">The action to execute.</param>
    public void Enqueue(System.Action action)
    {
        lock (executionQueue)
        {
            executionQueue.Enqueue(action);
        }
    }
}
