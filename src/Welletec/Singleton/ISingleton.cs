/*
 * Declares an initialization hook that implementing types supply through OnSingletonInit.
 */
using UnityEngine;

namespace Welletec.Singleton
{
    public interface ISingleton
    {
        void OnSingletonInit();
    }
}
