// The authoring tools: the debug top page ScriptWorkTitle (reached from Loading in the Debug build type),
// the story, event, event-route, item, shop, comment and still editors and the resource upload page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void ToolsScenes()
        {
            Scene("ScriptWorkTitle", () =>
            {
                GameObject canvas = Canvas();
                // One SceneChangeTab serves every button and moves to the scene whose name it is
                // given, so each button's scene name and target are the same string.
                var tab = Add<SceneChangeTab>(canvas);
                foreach (string scene in new[] { "StoryList", "EventList", "ItemList", "ShopList", "CommentDataList", "CommentDataCreateManager", "StillManager", "ResourcesUpLoad" })
                    Btn(scene + "Button", canvas, scene).onClick.AddPersistentListener(tab, "ChangeScene", scene);
                // The game: Loading again, which now goes on to the game's start.
                Btn("GameButton", canvas, "Game").onClick.AddPersistentListener(tab, "ChangeScene", "Loading");
            });

            // Each list takes its scene name, its row prefab under Prefab/Tools, its new-entry
            // method and, for the event-route lists only, a back method on the list itself.
            ListScene<CreateStoryList>("StoryList", "StoryListObject", "EditNewItemRegistrationData");
            ListScene<CreateEventList>("EventList", "EventListObject", "EditNewEventRegistrationData");
            ListScene<CreateEventRoot_List>("EventRoute_List", "EventRouteListObject", "EditNewEventRoot_RegistrationData", "ReturnScene");
            ListScene<CreateEventRoot_Scenario_List>("EventRoute_Scenario_List", "EventRouteScenarioListObject", "EditNewEventRoute_Scenario_RegistrationData", "ReturnScene");
            ListScene<CreateItemList>("ItemList", "ItemListObject", "EditNewItemRegistrationData");
            ListScene<CreateShopList>("ShopList", "ShopListObject", "EditNewEventRegistrationData");
            // CommentDataList reuses the ShopListObject row prefab.
            ListScene<CommentDataList>("CommentDataList", "ShopListObject", "EditNewEventRegistrationData");

            // The scenario editors take a back method and an optional upload method; only the
            // story editor passes one, PushImageData.
            ScenarioEditor<CreateStoryManager>("StoryManager", "ReturnStoryList", "PushImageData");
            ScenarioEditor<CreateEventRoot_Scenario_Manager>("EventRoute_Scenario_Manager", "ReturnEventRoute_Scenario_List");
            // The editors take the scene, the save method, the back method and an optional image
            // method.
            Editor<CreateEventManager>("EventManager", "PushEventRegistration", "ReturnEventList");
            Editor<CreateEventRoot_Manager>("EventRoute_Manager", "PushEventRoute_Registration", "ReturnEventRoute_List");
            Editor<ItemManager>("ItemManager", "PushItemRegistration", "ReturnItemList", "GetImage");
            Editor<CreateShopManager>("ShopManager", "PushShopRegistration", "ReturnShopList", "GetImage");
            Editor<CommentDataCreateManager>("CommentDataCreateManager", "PushShopRegistration", "ReturnShopList", "GetImage");

            Scene("StillManager", () =>
            {
                GameObject canvas = Canvas();
                // Form builds one UI object per field of CreateStillManager. Its tuples are then
                // extended with the row prefab and a Content object before Add sets them all.
                var ui = Form(typeof(CreateStillManager), canvas);
                var still = Add<CreateStillManager>(Obj("CreateStillManager", canvas),
                    ui.Append(("stillRegistration_prefab", Resources.Load<GameObject>("Prefab/Tools/StillRegistration"))).Append(("Content", Obj("Content", canvas))).ToArray());
                // Get takes the Dropdown that Form built for dropdown_RegistrationFile, and a
                // change of selection calls GetStillRegistrationData.
                Get<Dropdown>(ui, "dropdown_RegistrationFile").onValueChanged.AddPersistentListener(still, "GetStillRegistrationData");
                Btn("AddButton", canvas, "Add").onClick.AddPersistentListener(still, "AddStillRegistration");
                Btn("PushButton", canvas, "Save").onClick.AddPersistentListener(still, "PushStillRegistration");
                // Back goes through a SceneChangeTab added to the canvas only for this button.
                Btn("ReturnButton", canvas, "Back").onClick.AddPersistentListener(Add<SceneChangeTab>(canvas), "ChangeScene", "ScriptWorkTitle");
            });

            Scene("ResourcesUpLoad", () =>
            {
                GameObject canvas = Canvas();
                // Form's tuples are the page's whole field set.
                var page = Add<ResourcesUpLoad>(canvas, Form(typeof(ResourcesUpLoad), canvas));
                Btn("FileButton", canvas, "Upload a file").onClick.AddPersistentListener(page, "Open_File_Dialog");
                Btn("FolderButton", canvas, "Upload a folder").onClick.AddPersistentListener(page, "Folder_Browser_Dialog");
                Btn("ReturnButton", canvas, "Back").onClick.AddPersistentListener(Add<SceneChangeTab>(canvas), "ChangeScene", "ScriptWorkTitle");
            });
        }

        // A registration list: rows (the row prefab) under Content, a new-entry button and a way back.
        static void ListScene<T>(string scene, string rowPrefab, string addNew, string back = null) where T : MonoBehaviour => Scene(scene, () =>
        {
            GameObject canvas = Canvas();
            GameObject content = Obj("Content", canvas);
            // The row prefab field is found by reflection as the first instance field whose name
            // ends in "Prefab". First throws when there is none, and with several such fields the
            // pick follows the order GetFields returns.
            FieldInfo prefab = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).First(f => f.Name.EndsWith("Prefab"));
            // The row prefab is loaded from "Prefab/Tools/" plus the row prefab name and set on
            // that field; the list's rows go under contentObj.
            var list = Add<T>(canvas, ("contentObj", content), (prefab.Name, Resources.Load<GameObject>("Prefab/Tools/" + rowPrefab)));
            Btn("NewButton", canvas, "New").onClick.AddPersistentListener(list, addNew);
            // A back method given here is called on the list; otherwise Back returns to
            // ScriptWorkTitle.
            if (back != null) Btn("ReturnButton", canvas, "Back").onClick.AddPersistentListener(list, back);
            else Btn("ReturnButton", canvas, "Back").onClick.AddPersistentListener(Add<SceneChangeTab>(canvas), "ChangeScene", "ScriptWorkTitle");
        });

        // An editor: its form, a save button, a way back and, where it shows one, the image button.
        static void Editor<T>(string scene, string push, string back, string image = null) where T : MonoBehaviour => Scene(scene, () =>
        {
            GameObject canvas = Canvas();
            var ui = Form(typeof(T), canvas);
            // The editor component sits on its own child named after its type, while its form
            // objects sit on the canvas.
            var editor = Add<T>(Obj(typeof(T).Name, canvas), ui);
            Btn("PushButton", canvas, "Save").onClick.AddPersistentListener(editor, push);
            Btn("ReturnButton", canvas, "Back").onClick.AddPersistentListener(editor, back);
            if (image != null) Btn("ImageButton", canvas, "Show image").onClick.AddPersistentListener(editor, image);
        });

        // The scenario editors: the scenario dropdown loads the chosen one, the choice dropdowns show their choices;
        // the story editor also uploads its image.
        static void ScenarioEditor<T>(string scene, string back, string upload = null) where T : MonoBehaviour => Scene(scene, () =>
        {
            GameObject canvas = Canvas();
            var ui = Form(typeof(T), canvas);
            var editor = Add<T>(Obj(typeof(T).Name, canvas), ui);
            // The three dropdowns are found by field name. Both choice dropdowns call the same
            // HonbunSelectCheck.
            Get<Dropdown>(ui, "dropdown").onValueChanged.AddPersistentListener(editor, "GetScenarioData");
            Get<Dropdown>(ui, "dropdown_honbun01Select").onValueChanged.AddPersistentListener(editor, "HonbunSelectCheck");
            Get<Dropdown>(ui, "dropdown_honbun02Select").onValueChanged.AddPersistentListener(editor, "HonbunSelectCheck");
            Btn("PushButton", canvas, "Save").onClick.AddPersistentListener(editor, "PushStoryText");
            Btn("PreviewButton", canvas, "Preview").onClick.AddPersistentListener(editor, "PreView");
            Btn("ReturnButton", canvas, "Back").onClick.AddPersistentListener(editor, back);
            if (upload != null) Btn("UploadImageButton", canvas, "Upload image").onClick.AddPersistentListener(editor, upload);
        });

        /// <summary>
        /// Get returns the first tuple with the given field name, cast to TC. A missing name makes
        /// First throw InvalidOperationException, and a wrong type throws InvalidCastException.
        /// </summary>
        static TC Get<TC>((string field, object value)[] ui, string field) => (TC)ui.First(f => f.field == field).value;

        /// <summary>An object per serialized UI field of the script (text, button, input field, dropdown, image), named as the
        /// field; a choice's body, text and trust fields share one panel (hidden until choices are on), which the editors show and hide.</summary>
        internal static (string, object)[] Form(Type type, GameObject parent)
        {
            var set = new List<(string, object)>();
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Public fields are kept, and so are non-public ones marked SerializeField; all
                // others are skipped.
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                // The regex picks a choice panel from the field name. A field named
                // "honbun02Select01Text" goes to panel "honbun02Select01", and a name with no
                // match gives an empty Value, so the object goes straight on parent.
                string group = Regex.Match(f.Name, @"honbun0\dSelect0\d").Value;
                // The panel is looked up by name under parent and created hidden only if absent,
                // so later fields of the same group share it.
                GameObject at = group.Length == 0 ? parent : parent.transform.Find(group)?.gameObject ?? Obj(group, parent, false);
                // Types are compared exactly, so a field of a derived type, or of any type not
                // listed, gets no object and is left out of the set.
                object ui = f.FieldType == typeof(Text) ? Label(f.Name, at)
                    : f.FieldType == typeof(Button) ? Btn(f.Name, at, f.Name)
                    : f.FieldType == typeof(InputFieldCustom) ? TextArea(f.Name, at)
                    : f.FieldType == typeof(InputField) ? Field(f.Name, at)
                    : f.FieldType == typeof(Dropdown) ? Choice(f.Name, at)
                    : f.FieldType == typeof(Image) ? Obj(f.Name, at).AddComponent<Image>()
                    : (object)null;
                if (ui != null) set.Add((f.Name, ui));
            }
            return set.ToArray();
        }

        /// <summary>
        /// The text area has an Image background, a "Text" label as its text component and a child
        /// Scrollbar.
        /// </summary>
        static InputFieldCustom TextArea(string name, GameObject parent)
        {
            GameObject go = Obj(name, parent);
            go.AddComponent<Image>();
            var field = go.AddComponent<InputFieldCustom>();
            field.textComponent = Label("Text", go);
            var bar = Obj("Scrollbar", go).AddComponent<Scrollbar>();
            bar.value = 1;   // at the top, where the text starts
            bar.onValueChanged.AddPersistentListener(field, "ScrollUpdate");   // the text follows the scrollbar
            field.onValueChanged.AddPersistentListener(field, "ScrollListPreUpdate");   // the line list follows the text as it changes
            return field;
        }

        /// <summary>
        /// The dropdown has an Image background, a caption label named "Label" and three fixed
        /// options "0", "1" and "2", whose indices are also 0 to 2.
        /// </summary>
        static Dropdown Choice(string name, GameObject parent)
        {
            GameObject go = Obj(name, parent);
            go.AddComponent<Image>();
            var dropdown = go.AddComponent<Dropdown>();
            dropdown.captionText = Label("Label", go);
            dropdown.AddOptions(new List<string> { "0", "1", "2" });
            return dropdown;
        }
    }
}
