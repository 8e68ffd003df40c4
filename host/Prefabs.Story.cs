// The story area's prefabs: the Incrased*Manager pop-ups (gain, before and after).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>
        /// Register calls this method by reflection, like the other *Prefabs methods. The four
        /// resources keep the "Increased" spelling in their paths and names, while the manager
        /// types they carry are spelt as they stand.
        /// </summary>
        static void StoryPrefabs()
        {
            Resources.Register("Prefab/IncreasedAffection", Increased<IncrasedAffectionManager>("IncreasedAffection"));
            Resources.Register("Prefab/IncreasedMission", Increased<IncrasedMissionManager>("IncreasedMission"));
            Resources.Register("Prefab/IncreasedEventAffection", Increased<IncrasedEventAffectionManager>("IncreasedEventAffection"));
            Resources.Register("Prefab/IncreasedEventMission", Increased<IncrasedEventMissionManager>("IncreasedEventMission"));
        }

        // Each pop-up closes itself with its DestroyObject (the replenish flow waits for that).
        static GameObject Increased<T>(string name) where T : MonoBehaviour
        {
            GameObject root = Scenes.Obj(name);
            // Each pop-up gets its own Canvas, so it draws apart from the scene it opens over.
            root.AddComponent<Canvas>();
            // The three labels are handed to the fields yourChoice, beforeText and nowText, so
            // every manager type used here must have fields by those names.
            T pop = Scenes.Add<T>(root, ("yourChoice", Scenes.Label("YourChoice", root)), ("beforeText", Scenes.Label("Before", root)), ("nowText", Scenes.Label("Now", root)));
            // DestroyObject gets the root as its argument, so the whole pop-up, canvas and all,
            // goes with it.
            Scenes.Btn("CloseButton", root, "Close").onClick.AddPersistentListener(pop, "DestroyObject", root);
            return root;
        }
    }
}
