// Story select: Story, StorySelectRoute, StorySelectEnd, StoryMission and StoryMissionAffection
// (StoryManager), the gem pop-ups they open (ReplenishManager, PurchaseManager), and Stopover, the
// loading scene between the story player and them.
using UnityEngine;
using UnityEngine.UI;
using Kind = StoryManager.SceneName;

namespace Host
{
    public static partial class Scenes
    {
        static void StoryScenes()
        {
            // Each StoryManager.SceneName value becomes a scene named by its ToString, so adding a
            // value adds a scene. A foreach variable is fresh on each pass, so each lambda builds
            // its own kind.
            foreach (Kind kind in System.Enum.GetValues(typeof(Kind)))
                Scene(kind.ToString(), () => StoryScene(kind));

            Scene("Stopover", () =>
            {
                GameObject canvas = Canvas();
                Add<Stopover>(canvas,
                    ("text", Label("Percent", canvas)),
                    ("gaugeMaskScript", Add<GaugeMaskScript>(Obj("Gauge", canvas))),
                    ("NowLoading", Obj("NowLoading", canvas)));
            });
        }

        static void StoryScene(Kind kind)
        {
            GameObject canvas = Canvas();
            var change = Change(canvas);
            // The story-gauge and gem counters are labels that carry their own update components.
            Add<NBPTStoryGaugeTextUpdate>(Label("StoryGaugeCount", canvas).gameObject);
            Add<NBPTGemTextUpdate>(Label("GemCount", canvas).gameObject);
            // There are four character slots, Chara0 to Chara3, passed as one array.
            var charas = new GameObject[4];
            for (int i = 0; i < charas.Length; i++) charas[i] = Obj("Chara" + i, canvas);
            // The sceneName field tells the one StoryManager class which screen it is running.
            var story = Add<StoryManager>(canvas,
                ("sceneName", kind),
                ("changeSceneAsync", change),
                ("StoryGauge_GaugeMaskScript", Add<GaugeMaskScript>(Obj("StoryGauge", canvas))),
                ("charaGameObjects", charas),
                ("IncreasedAffection", Resources.Load<GameObject>("Prefab/IncreasedAffection")),
                ("PurchaseGemsCanvas", GemStore(canvas, "PurchaseGemsCanvas")));
            // Every kind gets the story-gauge pop-up: five buttons calling ReplenishStoryGauge(1)
            // to ReplenishStoryGauge(5), with no increased prefab (null) and the story manager as
            // owner.
            Set(story, "ReplenishCanvas_StoryGauge", ReplenishCanvas(canvas, "ReplenishCanvas_StoryGauge", "ReplenishStoryGauge", 5, null, ("storyManager", story)));

            // The plain Story screen returns here, so it gets neither the route pop-up nor the
            // route buttons.
            if (kind == Kind.Story)
            {
                Set(story, "nextStoryText", Label("NextStory", canvas));
                Set(story, "trustText", Label("Trust", canvas));
                Set(story, "pointText", Label("Point", canvas));
                Button skip = Btn("SkipButton", canvas, "Skip");
                skip.onClick.AddPersistentListener(story, "PrologueSkip");
                Set(story, "skipButton", skip);
                Btn("StartButton", canvas, "Start").onClick.AddPersistentListener(story, "StartNextStory");
                return;
            }

            // The route screens: the normal route (1) and, on the two select screens, the happy route (2).
            bool select = kind == Kind.StorySelectRoute || kind == Kind.StorySelectEnd;
            // Only StoryMission uses the mission method and prefab. StorySelectRoute, for example,
            // gets ReplenishAffection and Prefab/IncreasedAffection.
            string method = kind == Kind.StoryMission ? "ReplenishMission" : "ReplenishAffection";
            string pop = kind == Kind.StoryMission ? "Prefab/IncreasedMission" : "Prefab/IncreasedAffection";
            // The route pop-up has three buttons, so it calls method(1) to method(3).
            Set(story, "ReplenishCanvas", ReplenishCanvas(canvas, "ReplenishCanvas", method, 3, Resources.Load<GameObject>(pop), ("storyManager", story)));
            Set(story, "requiredValueNormalText", Label("RequiredNormal", canvas));
            Set(story, "currentValueText", Label("Current", canvas));
            // On the select screens the normal button plays route 1; on the others it calls
            // StartNextStory without a route.
            RouteButtons(story, canvas, 1, select, "normalRouteButton", "replenishWithGemsButton_NORMAL", "Normal");
            if (select)
            {
                Set(story, "requiredValueHappyText", Label("RequiredHappy", canvas));
                RouteButtons(story, canvas, 2, true, "happyRouteButton", "replenishWithGemsButton", "Happy");
            }
            // Only StoryMissionAffection gets the Story and Ending texts and the ending thumbnail.
            if (kind == Kind.StoryMissionAffection)
            {
                Set(story, "text_Story", Label("Text_Story", canvas, "Story").gameObject);
                Set(story, "text_Ending", Label("Text_Ending", canvas, "Ending").gameObject);
                Set(story, "endThumnail", Obj("EndThumnail", canvas).AddComponent<Image>());
            }
        }

        /// <summary>
        /// The name sets both object names, so "Happy" gives HappyRouteButton and
        /// ReplenishHappyButton. Route is the argument passed to both StartNextStorySelectedRoute
        /// and PurchaseOrReplenish.
        /// </summary>
        static void RouteButtons(StoryManager story, GameObject canvas, int route, bool select, string playField, string replenishField, string name)
        {
            Button play = Btn(name + "RouteButton", canvas, name);
            if (select) play.onClick.AddPersistentListener(story, "StartNextStorySelectedRoute", route);
            else play.onClick.AddPersistentListener(story, "StartNextStory");
            Button replenish = Btn("Replenish" + name + "Button", canvas, "Use gems");
            // The gem button always passes its route, even when the play button does not.
            replenish.onClick.AddPersistentListener(story, "PurchaseOrReplenish", route);
            Set(story, playField, play);
            Set(story, replenishField, replenish);
        }

        /// <summary>
        /// A gem pop-up (ReplenishManager), hidden: buttons "Replenish1".."ReplenishN" call method(n) for n
        /// gems (story gauge buttons for ReplenishStoryGauge, point buttons otherwise; a method without
        /// a parameter, as ReplenishMiniGameGauge or ReplenishEvent, takes one button whose label is the
        /// decide text); the owner fields (storyManager, eventData, eventMission, miniGameManager) come
        /// from the scene.
        /// </summary>
        internal static GameObject ReplenishCanvas(GameObject parent, string name, string method, int buttons, GameObject increased, params (string field, object value)[] owner)
        {
            // The pop-up root starts hidden, and the root itself is also its parentObject.
            GameObject root = Obj(name, parent, false);
            var replenish = Add<ReplenishManager>(root,
                ("replenishText", Label("ReplenishText", root)),
                ("replenishCanvasGroup", root.AddComponent<CanvasGroup>()),
                ("parentObject", root),
                ("IncreasedAffection", increased));
            // Buttons are numbered from 1: i = 0 gives "Replenish1", labelled "1 gems", which
            // calls method(1).
            var list = new Button[buttons];
            for (int i = 0; i < buttons; i++)
            {
                list[i] = Btn("Replenish" + (i + 1), root, (i + 1) + " gems");
                list[i].onClick.AddPersistentListener(replenish, method, i + 1);
            }
            // The story-gauge pop-up puts its buttons in replenishButtons and every other pop-up
            // in replenishAffectionButtons; the unused field gets an empty array, not null.
            bool gauge = method == "ReplenishStoryGauge";
            Set(replenish, "replenishButtons", gauge ? list : new Button[0]);
            Set(replenish, "replenishAffectionButtons", gauge ? new Button[0] : list);
            // The decide text is the first button's label, and with zero buttons it is null.
            Set(replenish, "decideButtonText", buttons > 0 ? list[0].GetComponentInChildren<Text>() : null);
            // The owner fields are set after the ones above, so an owner entry with a name already
            // used would replace that value.
            foreach (var (field, value) in owner) Set(replenish, field, value);
            Btn("CloseButton", root, "Close").onClick.AddPersistentListener(root, "SetActive", false);
            return root;
        }
    }
}
