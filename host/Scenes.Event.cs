// The event screens: Event (list and join), EventRoute, EventMain, EventAffection / EventEndAffection,
// EventMission / EventEndMission, EventEndRoute, EventEndingAfter and EventData.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Each Scene entry builds one screen inside its lambda. Buttons are wired to methods by
        /// name strings such as "JoinEvent" or "DecideRoute", so renaming a method on EventManager,
        /// EventRouteManager or the other screen classes breaks the wiring without a compile error.
        /// </summary>
        static void EventScenes()
        {
            Scene("Event", () =>
            {
                GameObject canvas = Canvas();
                // The scene changer is made before anything else because Fill hands it over as
                // changeSceneAsync, and later buttons use it as a listener target.
                var change = Change(canvas);
                // On the root it wakes before the tab bar, whose Awake applies the tab it chose.
                var manager = canvas.AddComponent<EventManager>();
                var (scroll, rect, content) = EvCarousel(canvas);
                // Three tabs are made with no labels, since the labels array is empty and EvTabs
                // passes null for each missing label.
                TabManager tabs = EvTabs(canvas, 3);
                // The link runs both ways: the tab bar gets the manager here, and the manager gets
                // the tab bar later through Fill as tabManager.
                Set(tabs, "eventManager", manager);
                GameObject purchase = GemStore(canvas, "PurchaseGems");
                // This refill pop-up gets no extra field pairs or prefab. Its DecideButton is
                // added and wired here to ReplenishManager.ReplenishEvent, and the button's own
                // Text is handed over as decideButtonText.
                GameObject replenish = ReplenishCanvas(canvas, "Replenish", null, 0, null);
                Button decide = Btn("DecideButton", replenish);
                decide.onClick.AddPersistentListener(replenish.GetComponent<ReplenishManager>(), "ReplenishEvent");
                Set(replenish.GetComponent<ReplenishManager>(), "decideButtonText", Label("Text", decide.gameObject));
                Button join = Btn("JoinButton", canvas, "Join"), joining = Btn("JoiningButton", canvas, "Joining");
                join.onClick.AddPersistentListener(manager, "JoinEvent");
                joining.onClick.AddPersistentListener(manager, "GoEventMain");
                // Each string must match an EventManager field name exactly, spelling included
                // (eventThumnailObject, commingSoonText, POPUP_PurchaseGems), because Fill passes
                // it to Set as text.
                Fill(manager, ("changeSceneAsync", change), ("joinButton", join), ("joiningButton", joining),
                    ("needCoinText", Label("NeedCoin", canvas)), ("progressText", Label("Progress", canvas)), ("limitText", Label("Limit", canvas)),
                    ("eventThumnailObject", EvThumb(canvas)), ("eventHeaderFooterObject", Obj("HeaderFooter", canvas, false)),
                    ("eventThumnailMyScroll", scroll), ("eventScrollRect", rect), ("eventContent", content), ("tabManager", tabs),
                    ("tabScrollRect", tabs.GetComponent<ScrollRect>()), ("tabContentSizeFitter", tabs.GetComponent<ContentSizeFitter>()),
                    ("POPUP_PurchaseGems", purchase), ("POPUP_Replenish", replenish), ("commingSoonText", Label("ComingSoon", canvas)));
            });

            Scene("EventRoute", () =>
            {
                GameObject canvas = Canvas();
                var change = Change(canvas);
                var (scroll, rect, content) = EvCarousel(canvas);
                // The Progress object is the parent of the Text label that becomes progressText.
                // The manager gets both the holder and its label.
                GameObject progress = Obj("Progress", canvas);
                Button decide = Btn("DecideButton", canvas, "Decide");
                // The manager here sits on its own EventRouteManager child object, unlike Event,
                // which puts its manager on the canvas.
                var route = Add<EventRouteManager>(Obj("EventRouteManager", canvas), ("banner", Obj("Banner", canvas).AddComponent<Image>()),
                    ("changeSceneAsync", change), ("progress", progress), ("progressText", Label("Text", progress)), ("decideButton", decide),
                    ("eventRouteThumnailObject", EvThumb(canvas)), ("eventRouteHeaderFooterObject", Obj("HeaderFooter", canvas, false)),
                    ("eventRouteThumnailMyScroll", scroll), ("eventRouteScrollRect", rect), ("eventRouteContent", content), ("tabManager", EvTabs(canvas, 3)));
                // The listener is added after Add because it needs the EventRouteManager instance
                // that Add returns.
                decide.onClick.AddPersistentListener(route, "DecideRoute");
            });

            Scene("EventMain", () =>
            {
                GameObject canvas = Canvas();
                var change = Change(canvas);
                var (scroll, rect, content) = EvCarousel(canvas);
                var charas = new GameObject[3];
                // This makes Chara1 to Chara3, each with an Image. The array is passed whole as
                // characterImageObjects, in that order.
                for (int i = 0; i < charas.Length; i++) (charas[i] = Obj("Chara" + (i + 1), canvas)).AddComponent<Image>();
                var main = Add<EventMain>(Obj("EventMain", canvas), ("changeSceneAsync", change), ("headLineText", Label("HeadLine", canvas)),
                    ("limitTimeText", Label("LimitTime", canvas)), ("itemText", Label("ItemText", canvas)), ("banner", Obj("Banner", canvas).AddComponent<Image>()),
                    ("thumnailObject", EvThumb(canvas)), ("headerFooterObject", Obj("HeaderFooter", canvas, false)),
                    ("thumnailMyScroll", scroll), ("scrollRect", rect), ("content", content), ("characterImageObjects", charas));
                // Each tuple is (object name, EventMain method, label). For example,
                // ("DataButton", "EventData", "Data") makes a button labelled Data that calls
                // EventMain.EventData.
                foreach (var (name, method, label) in new[] { ("NextButton", "NextScenarioStart", "Next"), ("FAQButton", "FAQ", "FAQ"), ("DataButton", "EventData", "Data"), ("AlbumButton", "ALBUM", "Album") })
                    Btn(name, canvas, label).onClick.AddPersistentListener(main, method);
            });

            // The flag only picks the affection or mission layout. Each End scene is built exactly
            // like its counterpart without End.
            Scene("EventAffection", () => EvPoints(false));
            Scene("EventEndAffection", () => EvPoints(false));
            Scene("EventMission", () => EvPoints(true));
            Scene("EventEndMission", () => EvPoints(true));

            Scene("EventEndRoute", () =>
            {
                GameObject canvas = Canvas();
                var change = Change(canvas);
                var (scroll, rect, content) = EvCarousel(canvas);
                GameObject need = Obj("NeedPoint", canvas);
                Button decide = Btn("DecideButton", canvas, "Decide");
                // needPoint is the holder and needPointText is the Text inside it, the same
                // pairing EventRoute uses for progress.
                var end = Add<EventEndRoute>(Obj("EventEndRoute", canvas), ("banner", Obj("Banner", canvas).AddComponent<Image>()), ("changeSceneAsync", change),
                    ("decideButton", decide), ("needPointText", Label("Text", need)), ("needPoint", need), ("thumnailObject", EvThumb(canvas)),
                    ("headerFooterObject", Obj("HeaderFooter", canvas, false)), ("thumnailMyScroll", scroll), ("scrollRect", rect), ("content", content),
                    ("tabManager", EvTabs(canvas, 2, "Happy end", "Normal end")));
                decide.onClick.AddPersistentListener(end, "DecideEnd");
            });

            Scene("EventEndingAfter", () =>
            {
                GameObject canvas = Canvas();
                var change = Change(canvas);
                var (scroll, rect, content) = EvCarousel(canvas);
                // The reward item template starts inactive. It takes the place of EvThumb here and
                // is passed as thumnailObject, so this list is built from reward items rather than
                // thumbnails.
                GameObject item = Obj("RewardItem", canvas, false);
                Add<EventRewardItemScript>(item, ("titleText", Label("Title", item)), ("DescriptionText", Label("Description", item)),
                    ("itemIcon", Obj("Icon", item).AddComponent<Image>()));
                Button check = Btn("ScenarioCheckButton", canvas, "Album");
                // The album button starts hidden. EventEndingAfter receives it as
                // scenarioCheckButton.
                check.gameObject.SetActive(false);
                var after = Add<EventEndingAfter>(Obj("EventEndingAfter", canvas), ("changeSceneAsync", change), ("thumnailObject", item),
                    ("headerFooterObject", Obj("HeaderFooter", canvas, false)), ("thumnailMyScroll", scroll), ("scrollRect", rect), ("content", content),
                    ("banner", Obj("Banner", canvas).AddComponent<Image>()), ("itemSpace", Obj("ItemSpace", canvas)), ("clearText", Label("ClearText", canvas)),
                    ("clearText2", Label("ClearText2", canvas)), ("presentBoxButton", Btn("PresentBoxButton", canvas, "Present box")), ("scenarioCheckButton", check));
                check.onClick.AddPersistentListener(after, "ChangeSceneScenarioAlbum");
                after.presentBoxButton.onClick.AddPersistentListener(change, "LoadSceneAsync", "MyPage");   // the present box is MyPage's mail box
                // Next loads EventMain directly, not the return scene.
                Btn("NextButton", canvas, "Next").onClick.AddPersistentListener(change, "LoadSceneAsync", "EventMain");
            });

            Scene("EventData", () =>
            {
                GameObject canvas = Canvas();
                var change = Change(canvas);
                var (scroll, rect, content) = EvCarousel(canvas);
                // The EventData component has to exist before ReplenishCanvas, because the pop-up
                // receives this instance as its eventData field.
                var data = canvas.AddComponent<EventData>();
                GameObject replenish = ReplenishCanvas(canvas, "Replenish", "ReplenishEventMission", 3, Resources.Load<GameObject>("Prefab/IncreasedEventMission"), ("eventData", data));
                Fill(data, ("changeSceneAsync", change), ("routeText", Label("Route", canvas)), ("pointText", Label("Point", canvas)),
                    ("progressText", Label("Progress", canvas)), ("eventRouteThumnailObject", EvThumb(canvas)),
                    ("eventRouteHeaderFooterObject", Obj("HeaderFooter", canvas, false)), ("eventRouteThumnailMyScroll", scroll),
                    ("eventRouteScrollRect", rect), ("eventRouteContent", content), ("POPUP_Replenish", replenish), ("POPUP_Perchase", GemStore(canvas, "PurchaseGems")));
                // Each tuple is (object name, EventData method, label). For example,
                // AddPointButton calls EventData.AddPoint.
                foreach (var (name, method, label) in new[] { ("EndButton", "EventEnd", "End event"), ("AddPointButton", "AddPoint", "Add points"), ("AlbumButton", "GoScenarioAlbum", "Album") })
                    Btn(name, canvas, label).onClick.AddPersistentListener(data, method);
                // Back uses LoadReturnSceneAsync, so it goes back to whatever scene was recorded
                // as the return scene.
                Btn("BackButton", canvas, "Back").onClick.AddPersistentListener(change, "LoadReturnSceneAsync");
            });
        }

        // EventAffection / EventMission: required and current points, refill with gems, buy gems, play.
        static void EvPoints(bool mission)
        {
            GameObject canvas = Canvas();
            var change = Change(canvas);
            // The screen is typed as MonoBehaviour so that the rest of the method serves both
            // classes. Because fields and methods are reached by name, EventMission and
            // EventAffection must both have ReplenishOrPurchase, NextStory and every field listed
            // in Fill.
            MonoBehaviour screen = mission ? canvas.AddComponent<EventMission>() : canvas.AddComponent<EventAffection>();
            // Only the mission pop-up gets the screen as its eventMission field. The two variants
            // also load different prefabs from Resources.
            GameObject replenish = mission ? ReplenishCanvas(canvas, "Replenish", "ReplenishEventMission", 3, Resources.Load<GameObject>("Prefab/IncreasedEventMission"), ("eventMission", screen))
                : ReplenishCanvas(canvas, "Replenish", "ReplenishEventAffection", 3, Resources.Load<GameObject>("Prefab/IncreasedEventAffection"));
            Button refill = Btn("ReplenishButton", canvas, "Use gems"), clear = Btn("ClearButton", canvas, "Read");
            refill.onClick.AddPersistentListener(screen, "ReplenishOrPurchase");
            clear.onClick.AddPersistentListener(screen, "NextStory");
            Fill(screen, ("requiredValueText", Label("Required", canvas)), ("currentValueText", Label("Current", canvas)),
                ("banner", Obj("Banner", canvas).AddComponent<Image>()), ("replenishWithGemsButton", refill), ("clearButton", clear),
                ("PurchaseGemsCanvas", GemStore(canvas, "PurchaseGems")), ("ReplenishCanvas", replenish), ("changeSceneAsync", change));
            Btn("BackButton", canvas, "Back").onClick.AddPersistentListener(change, "LoadReturnSceneAsync");
        }

        /// <summary>
        /// Fill applies the pairs in order through Set. An empty list does nothing, and if a field
        /// name appears twice, the later value overwrites the earlier one.
        /// </summary>
        static void Fill(Component c, params (string field, object value)[] fields)
        {
            foreach (var (field, value) in fields) Set(c, field, value);
        }

        // A horizontal carousel: ScrollRect + MyScroll over a Content row, with arrows.
        static (MyScroll, ScrollRect, GameObject) EvCarousel(GameObject parent)
        {
            // Content is a child of the Scroll view. The ContentSizeFitter sits on the Content
            // object itself.
            GameObject view = Obj("Scroll", parent), content = Obj("Content", view);
            content.AddComponent<ContentSizeFitter>();
            // Turning vertical off on the ScrollRect leaves only horizontal movement.
            var rect = Add<ScrollRect>(view, ("vertical", false));
            // The arrows are children of parent, not of the view, so they sit outside the scrolled
            // area.
            Button left = Btn("LeftButton", parent, "<"), right = Btn("RightButton", parent, ">");
            var scroll = Add<MyScroll>(view, ("Content", content), ("leftButton", left), ("rightButton", right));
            // The left arrow calls MyScroll.DecNum and the right arrow calls AddNum.
            left.onClick.AddPersistentListener(scroll, "DecNum");
            right.onClick.AddPersistentListener(scroll, "AddNum");
            return (scroll, rect, content);
        }

        // The thumbnail the lists clone (kept inactive in the scene).
        static GameObject EvThumb(GameObject parent)
        {
            // The thumbnail and its ClearIcon are both created inactive. The icon holds a CLEAR
            // label.
            GameObject thumb = Obj("Thumnail", parent, false), clear = Obj("ClearIcon", thumb, false);
            Add<ThumnailScript>(thumb, ("thumnail", Obj("Image", thumb).AddComponent<Image>()), ("clearIcon", clear.AddComponent<Image>()), ("text", Label("Text", thumb)));
            Label("Text", clear, "CLEAR");
            return thumb;
        }

        /// <summary>
        /// count may be larger than labels.Length, and any tab without a label gets null. For
        /// example, EvTabs(canvas, 3) makes Tab1 to Tab3 with no text, while EvTabs(canvas, 2,
        /// "Happy end", "Normal end") labels both tabs.
        /// </summary>
        static TabManager EvTabs(GameObject parent, int count, params string[] labels)
        {
            GameObject bar = Obj("Tabs", parent);
            bar.AddComponent<ScrollRect>();
            bar.AddComponent<ContentSizeFitter>();
            var tabs = bar.AddComponent<TabManager>();
            for (int i = 0; i < count; i++)
            {
                Button b = Btn("Tab" + (i + 1), bar, i < labels.Length ? labels[i] : null);
                // The zero-based index passed to ChangeTab matches this tab's position in tabList,
                // because the listener and the list entry are added in the same iteration.
                b.onClick.AddPersistentListener(tabs, "ChangeTab", i);
                // Each tab gets ON, OFF and Icon children under its own button.
                tabs.tabList.Add(new TabManager.Tab { root = b.gameObject, ON = Obj("ON", b.gameObject), OFF = Obj("OFF", b.gameObject), Icon = Obj("Icon", b.gameObject) });
            }
            return tabs;
        }
    }
}
