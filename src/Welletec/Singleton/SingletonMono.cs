/*
 * Lazy MonoBehaviour singleton base: Instance creates T through SingletonCreator on first access
 * and caches it.
 */
using UnityEngine;
namespace Welletec.Singleton
{
    public abstract class SingletonMono<T> : MonoBehaviour,ISingleton where T : SingletonMono<T>
    {
        protected static T mInstance;

        public static T Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = SingletonCreator.CreateSingletonMono<T>();
                }
                return mInstance;
            }

        }

        public virtual void OnSingletonInit()
        {
            
        }

        /// <summary>
        /// Clearing the cache lets the next Instance access create a new object; overrides must
        /// call base to keep this.
        /// </summary>
        protected virtual void OnDestroy()
        {
			mInstance = null;
        }
    }
}
