/*
 * Stops a second copy of the app from running. Before the first scene loads, it creates a named
 * system mutex and quits if the mutex already exists; on quit it releases its own.
 */
using System.Threading;
using UnityEngine;

namespace alter.learning
{
    public static class SingleInstanceCheck
    {
        private static Mutex _mutex;
        private static bool _ownsMutex;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        public static void EnsureSingleInstance()
        {
            const string mutexName = "com.EvteDor.Launcher";

            // Attempt to create or open the mutex
            bool isNewInstance;
            // Passing true requests ownership; isNewInstance is true only when this call created
            // the mutex.
            _mutex = new Mutex(true, mutexName, out isNewInstance);
            _ownsMutex = isNewInstance;

            if (!isNewInstance)
            {
                // If the mutex already exists, exit the application
                Debug.LogError("Another instance is already running. Exiting...");
                Application.Quit();
            }

            // Release the mutex when the application quits
            Application.quitting += ReleaseMutex;
        }

        private static void ReleaseMutex()
        {
            if (_mutex != null)
            {
                // Only the owning thread may release a mutex, so a second instance, which never
                // owned it, only closes its handle.
                if (_ownsMutex)
                {
                    _mutex.ReleaseMutex();
                    _ownsMutex = false;
                }
                _mutex.Close();
                _mutex = null;
            }
        }
    }
}
