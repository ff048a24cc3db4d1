/*
 * Base lifecycle for backend services: OnConnect marks the service ready and reports true to its
 * callback, Reset clears readiness, and the disconnect, suspend and resume hooks are empty for
 * subclasses to override.
 */
using UnityEngine;

namespace Backend.Service
{
    public class ServiceBase
    {
        #region Fields

        private bool isReady;
        private string currentTask = string.Empty;

        #endregion

        #region Public Methods

        public virtual void OnConnect(System.Action<bool> onComplete)
        {
            IsReady = true;

            if (onComplete != null)
            {
                onComplete.Invoke(true);
            }
        }

        public virtual void OnDisconnect()
        {
        }

        public virtual void OnSuspend()
        {
        }

        public virtual void OnResumed()
        {
        }

        public virtual void Reset()
        {
            IsReady = false;
        }

        #endregion

        #region Properties

        public virtual bool IsReady
        {
            get
            {
                return isReady;
            }
            // Only this class and subclasses may change readiness.
            protected set
            {
                isReady = value;
            }
        }

        #endregion
    }
}
