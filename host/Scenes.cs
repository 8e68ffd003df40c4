// The scenes the game loads. Scene files are not written: for each scene name the code loads, this
// builds the objects that scene holds — the game's MonoBehaviours and the objects their serialized
// fields and Find calls refer to, named as the code looks them up, nothing more.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>The build's scene list, in build-index order.</summary>
        public static readonly string[] BuildOrder = { "StartUp", "LanguageSelect", "DownloadAssets", "Loading", "PrivacyPolicy", "Top", "Title" };

        // Each area's file adds its scenes in a method named *Scenes.
        static Scenes()
        {
            foreach (MethodInfo m in typeof(Scenes).GetMethods(BindingFlags.Static | BindingFlags.NonPublic))
                if (m.Name.EndsWith("Scenes") && m.GetParameters().Length == 0) m.Invoke(null, null);
        }

        public static void Build(string name)
        {
            if (!builders.TryGetValue(name, out Action build)) { Debug.LogWarning($"host: no objects are built for scene '{name}'"); return; }
            build();
            UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(name);
            if (HeaderHooterCommonScript.CheckHeaderFooter(scene, HeaderHooterCommonScript.Type.Footer)) Footer(scene);
        }

        static void Scene(string name, Action build) => builders[name] = build;

        // ---- building helpers ----

        /// <summary>A UI object (RectTransform) under the parent, active unless said otherwise.</summary>
        internal static GameObject Obj(string name, GameObject parent = null, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        internal static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            T c = go.AddComponent<T>();
            foreach (var (field, value) in fields) Set(c, field, value);
            return c;
        }

        /// <summary>Sets a serialized field (public or private) or property, as the scene file would.</summary>
        internal static void Set(object target, string member, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(member, all);
                if (f != null) { f.SetValue(target, value); return; }
                PropertyInfo p = t.GetProperty(member, all);
                if (p != null && p.CanWrite) { p.SetValue(target, value); return; }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        internal static Text Label(string name, GameObject parent, string text = "")
        {
            Text t = Obj(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        internal static Button Btn(string name, GameObject parent, string label = null)
        {
            GameObject go = Obj(name, parent);
            go.AddComponent<Image>();
            Button b = go.AddComponent<Button>();
            if (label != null) Label("Text", go, label);
            return b;
        }

        internal static ChangeSceneAsync Change(GameObject canvas) => Add<ChangeSceneAsync>(Obj("ChangeSceneAsync", canvas));

        /// <summary>A scroll view and its content, which sizes to what it holds.</summary>
        internal static (ScrollRect, GameObject) Scroll(string name, GameObject parent)
        {
            var scroll = Obj(name, parent).AddComponent<ScrollRect>();
            GameObject content = Obj("Content", scroll.gameObject);
            content.AddComponent<ContentSizeFitter>();
            return (scroll, content);
        }

        internal static GameObject Canvas(string name = "Canvas")
        {
            GameObject go = Obj(name);
            go.AddComponent<Canvas>();
            return go;
        }

        internal static GameObject EventSystemObject()
        {
            var go = new GameObject("EventSystem");
            go.AddComponent<EventSystem>();
            // The pad's Circle and Cross submit and cancel, as the game's input settings have them.
            var module = go.AddComponent<StandaloneInputModule>();
            module.submitButton = "Circle";
            module.cancelButton = "Cross";
            return go;
        }
    }
}
