/*
 * Creates singleton instances: MonoBehaviour types reuse a scene object found by type or get a new
 * persistent GameObject hosting one, while plain classes are built through a parameterless
 * constructor found by reflection, public or not. Only newly built instances receive
 * OnSingletonInit.
 */
using UnityEngine;
using System;
using System.Reflection;

namespace Welletec.Singleton
{
    public class SingletonCreator
    {
        /// <summary>
        /// 创建一个Monobehaviour类型的单例
        /// </summary>
        public static T CreateSingletonMono<T>() where T : MonoBehaviour, ISingleton
        {

            T mInstance = null;

            // An existing active instance is returned as is, without OnSingletonInit being called.
            mInstance = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;

            if (mInstance == null)
            {
                GameObject obj = new GameObject("[Singleton] " + typeof(T).Name);
                GameObject.DontDestroyOnLoad(obj);
                mInstance = obj.AddComponent<T>();
                mInstance.OnSingletonInit();
            }

            return mInstance;



        }
        public static T CreateSingleton<T>() where T : class, ISingleton
        {
            T mInstance = null;

            var ctors = typeof(T).GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Constructors taking parameters are skipped; if none is left, an exception follows.
            var ctor = Array.Find(ctors, c => c.GetParameters().Length == 0);

            if (ctor == null)
            {
                throw new Exception("Non-public ctor() not found! in " + typeof(T));
            }
            mInstance = ctor.Invoke(null) as T;
            mInstance.OnSingletonInit();

            return mInstance;
        }
    }
}
