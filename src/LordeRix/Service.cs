using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// The unit a director hosts. The director's ServiceProvider builds it, sets m_ownerDirector,
    /// calls OnCompleteInitialisation once every service of that director exists, then drives the
    /// update calls from the director's frame loop, forwards pause and resume, and calls
    /// OnUnregister when the director is disposed.
    /// </summary>
    public abstract class Service
    {
        /// <summary>
        /// The director that registered this service. Set after the constructor has run, so
        /// constructors must not use it.
        /// </summary>
        protected Director m_ownerDirector;

        protected Service()
        {
        }

        internal void SetOwnerDirector(Director in_director)
        {
            m_ownerDirector = in_director;
        }

        /// <summary>
        /// Called once, in registration order, after every service of the director exists.
        /// </summary>
        public virtual void OnCompleteInitialisation()
        {
        }

        public virtual void ServiceUpdate()
        {
        }

        public virtual void ServiceLateUpdate()
        {
        }

        public virtual void ServiceFixedUpdate()
        {
        }

        /// <summary>
        /// Called when the owning director is disposed, in the reverse order of registration.
        /// </summary>
        public virtual void OnUnregister()
        {
        }

        /// <summary>
        /// The director starts only once every one of its services reports ready.
        /// </summary>
        public virtual bool IsServiceReady()
        {
            return true;
        }

        public virtual void OnApplicationPause()
        {
        }

        public virtual void OnApplicationResume()
        {
        }

        /// <summary>
        /// A service is not an engine object, so these engine statics are brought into scope for
        /// subclasses that call them unqualified.
        /// </summary>
        protected static T FindObjectOfType<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        protected static T[] FindObjectsOfType<T>() where T : Object
        {
            return Object.FindObjectsOfType<T>();
        }

        protected static void Destroy(Object in_object)
        {
            Object.Destroy(in_object);
        }
    }
}
