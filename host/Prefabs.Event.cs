// The event screens' prefabs: the "points increased" pop-up ReplenishManager shows after a refill
// (one for event story points, one for event mission points); its button destroys it.
using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        static void EventPrefabs()
        {
            Resources.Register("Prefab/IncreasedEventAffection", Increased<IncrasedEventAffectionManager>("IncreasedEventAffection"));
            Resources.Register("Prefab/IncreasedEventMission", Increased<IncrasedEventMissionManager>("IncreasedEventMission"));
        }

        static GameObject Increased<T>(string name) where T : MonoBehaviour
        {
            GameObject root = Scenes.Obj(name);
            root.AddComponent<Canvas>();
            T pop = Scenes.Add<T>(root, ("yourChoice", Scenes.Label("Message", root)), ("beforeText", Scenes.Label("Before", root)), ("nowText", Scenes.Label("Now", root)));
            Scenes.Btn("IncreasedOKButton", root, "OK").onClick.AddPersistentListener(pop, "DestroyObject", root);
            return root;
        }
    }
}
