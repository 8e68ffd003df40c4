// The authoring tools' prefabs: the list rows and the still registration row.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Prefabs
    {
        // The tools' list rows and the still registration row.
        static void ToolsPrefabs()
        {
            // Each row is registered as "Prefab/Tools/" plus its name, e.g.
            // "Prefab/Tools/StoryListObject".
            Row<CreateStoryListObjectScript>("StoryListObject");
            Row<CreateEventListObjectScript>("EventListObject");
            Row<CreateEventRoot_ListObjectScript>("EventRouteListObject");
            Row<CreateEventRoot_Scenario_ListObjectScript>("EventRouteScenarioListObject");
            Row<ItemListObjectScript>("ItemListObject");
            Row<CreateShopListObjectScript>("ShopListObject");
            // Only the still registration row gets extra controls. The callback receives the row's
            // root object and the component just added to it.
            Row<CreateStillRegistration>("StillRegistration", (still, row) =>
            {
                Scenes.Btn("DeleteButton", still, "Delete").onClick.AddPersistentListener(row, "DeleteThisObject");
                InputField pos = Scenes.Field("InsertPos", still);
                // When editing ends, ChangeInsertPos is given the input field itself as its
                // argument.
                pos.onEndEdit.AddPersistentListener(row, "ChangeInsertPos", pos);
            });
        }

        static void Row<T>(string name, System.Action<GameObject, T> more = null) where T : MonoBehaviour
        {
            GameObject root = Scenes.Obj(name);
            // The component's field values come from Scenes.Form, which is given the component's
            // type and the root.
            T row = Scenes.Add<T>(root, Scenes.Form(typeof(T), root));
            // This callback runs after the component exists, so the listeners it adds can target
            // it. When it is null, the row stays plain.
            more?.Invoke(root, row);
            Resources.Register("Prefab/Tools/" + name, root);
        }
    }
}
