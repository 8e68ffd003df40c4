// Gacha and Trade, each with the header's gem shop (MenuScript and the PurchaseManager pop-up).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void ShopScenes()
        {
            // The GachaManager is wired to each widget through named fields, so each string in the
            // tuples below must match a field name of GachaManager exactly.
            Scene("Gacha", () =>
            {
                GameObject canvas = Canvas();
                // The scene changer is handed to both prize-list pop-ups, which get it as their
                // changeSceneAsync field.
                var change = Change(canvas);
                // Wake order: the pages (MyScroll counts its content), the manager (picks the tab and
                // fills the pages), then the tabs (show the picked tab).
                var (scroll, scrollRect, content) = ShopPages("GachaScroll", canvas);
                GameObject managerObj = Obj("GachaManager", canvas);
                // With all set to true, the full prize list gets both the enabled and the disabled
                // prize prefabs under a GachaItemListManager.
                GameObject itemList = PrizeList("ItemListPOPUP", canvas, change, true);
                // With all set to false, the last-draw list gets only the enabled prefab, under a
                // GachaDrawItemListManager.
                GameObject drawList = PrizeList("DrawItemListPOPUP", canvas, change, false);
                var (tabs, tabRect, tabFitter) = ShopTabs(canvas);
                // GemShop builds the header's shop button together with its store, and returns
                // only the store pop-up, which becomes purchaseGemsPOP here.
                var gacha = Add<GachaManager>(managerObj,
                    ("oneDrawButton", Btn("OneDrawButton", canvas)), ("allDrawButton", Btn("AllDrawButton", canvas)),
                    ("scoreLeftText", Label("ScoreLeft", canvas)), ("scoreRightText", Label("ScoreRight", canvas)),
                    ("GachaThumnailObject", ShopPrefab("Thumnail")), ("GachaHeaderFooterObject", ShopPrefab("HeaderFooter")),
                    ("gachaThumnailMyScroll", scroll), ("gachaScrollRect", scrollRect), ("gachaContent", content),
                    ("ItemListPOPUP", itemList), ("DrawItemListPOPUP", drawList),
                    ("tabManager", tabs), ("tabScrollRect", tabRect), ("tabContentSizeFitter", tabFitter),
                    ("purchaseGemsPOP", GemShop(canvas)), ("commingSoonText", Label("CommingSoon", canvas)));
                // TabManager gets its link back to the GachaManager only here, because the
                // GachaManager exists only once the Add above has run.
                Set(tabs, "gachaManager", gacha);
                // The draw buttons are read back from the manager's fields, so these lines must
                // follow the Add that set those fields; each label is a child named "Text" under
                // its button.
                gacha.oneDrawButtonText = Label("Text", gacha.oneDrawButton.gameObject);
                gacha.allDrawButtonText = Label("Text", gacha.allDrawButton.gameObject);
                // The draw buttons call GachaOneDraw and GachaAllDraw by method name, so renaming
                // either method means changing these strings too.
                gacha.oneDrawButton.onClick.AddPersistentListener(gacha, "GachaOneDraw");
                gacha.allDrawButton.onClick.AddPersistentListener(gacha, "GachaAllDraw");
                // The Prizes and "?" buttons are not stored on the manager; they only call
                // ShowItemList and GachaInfo on it.
                Btn("ItemListButton", canvas, "Prizes").onClick.AddPersistentListener(gacha, "ShowItemList");
                Btn("InfoButton", canvas, "?").onClick.AddPersistentListener(gacha, "GachaInfo");
            });

            // Trade reuses the paged list, the tabs and the gem shop of Gacha, and adds a result
            // pop-up whose GachaItemScript card shows one item.
            Scene("Trade", () =>
            {
                GameObject canvas = Canvas();
                var change = Change(canvas);
                // As in Gacha, the manager sets the tab before TabManager wakes.
                var (scroll, scrollRect, content) = ShopPages("TradeScroll", canvas);
                GameObject managerObj = Obj("TradeManager", canvas);
                // The result pop-up starts hidden (false), and its Close button hides it again
                // with SetActive(false).
                GameObject popup = Obj("POPUP", canvas, false);
                GameObject result = Obj("Item", popup);
                Button story = Btn("SideStoryButton", result, "Read");
                // The card holds an image, a title, a description and a Read button, and is handed
                // to the manager as gachaItemScript.
                var item = Add<GachaItemScript>(result, ("itemImage", Obj("Image", result).AddComponent<Image>()), ("button", story),
                    ("titleText", Label("Title", result)), ("subText", Label("Description", result)));
                Btn("CloseButton", popup, "Close").onClick.AddPersistentListener(popup, "SetActive", false);
                var (tabs, tabRect, tabFitter) = ShopTabs(canvas);
                // Unlike Gacha, the TradeManager receives the scene changer itself, and its Trade
                // and Album buttons are stored as fields before they are wired below.
                var trade = Add<TradeManager>(managerObj,
                    ("changeSceneAsync", change), ("tradeButton", Btn("TradeButton", canvas, "Trade")), ("checkButton", Btn("CheckButton", canvas, "Album")),
                    ("needPointText", Label("NeedPoint", canvas)), ("currentText", Label("Current", canvas)), ("limitText", Label("Limit", canvas)),
                    ("thumnailObject", ShopPrefab("Thumnail")), ("headerFooterObject", ShopPrefab("HeaderFooter")),
                    ("thumnailMyScroll", scroll), ("scrollRect", scrollRect), ("content", content),
                    ("tabManager", tabs), ("tabScrollRect", tabRect), ("tabContentSizeFitter", tabFitter),
                    ("POPUPObject", popup), ("gachaItemScript", item), ("commingSoonText", Label("CommingSoon", canvas)));
                trade.tradeButton.onClick.AddPersistentListener(trade, "TradeItem");
                trade.checkButton.onClick.AddPersistentListener(trade, "GoScenarioAlbum");
                // Here the gem shop is built only for the header's button, and its returned store
                // pop-up is not passed to TradeManager.
                GemShop(canvas);
            });
        }

        /// <summary>
        /// The prefab is loaded from the Resources path "Prefab/Shop/" plus the name.
        /// Resources.Load returns null when no asset is there, and that null would then be set as
        /// the field value.
        /// </summary>
        static GameObject ShopPrefab(string name) => Resources.Load<GameObject>("Prefab/Shop/" + name);

        // A horizontal list paged by MyScroll, with its arrows.
        static (MyScroll, ScrollRect, GameObject) ShopPages(string name, GameObject parent)
        {
            // Scroll supplies a ScrollRect and its content object; turning vertical off leaves
            // only sideways movement.
            var (rect, content) = Scroll(name, parent);
            rect.vertical = false;
            // MyScroll sits on the ScrollRect's own object, with Content set to the parent of the
            // paged items.
            var scroll = Add<MyScroll>(rect.gameObject, ("Content", content));
            Button left = Btn("LeftButton", rect.gameObject, "<"), right = Btn("RightButton", rect.gameObject, ">");
            // The arrows step the page, the left one calling DecNum and the right one AddNum; both
            // are also handed to MyScroll as leftButton and rightButton.
            left.onClick.AddPersistentListener(scroll, "DecNum");
            right.onClick.AddPersistentListener(scroll, "AddNum");
            Set(scroll, "leftButton", left);
            Set(scroll, "rightButton", right);
            return (scroll, rect, content);
        }

        // One tab a character with a story (characters after the first), as TabManager numbers them.
        static (TabManager, ScrollRect, ContentSizeFitter) ShopTabs(GameObject parent)
        {
            // The tab bar is a ScrollRect on "Tabs" with a ContentSizeFitter on its content, and
            // both are returned for the shop manager's tabScrollRect and tabContentSizeFitter.
            GameObject bar = Obj("Tabs", parent);
            var rect = bar.AddComponent<ScrollRect>();
            GameObject content = Obj("Content", bar);
            var fitter = content.AddComponent<ContentSizeFitter>();
            // The list is given to TabManager before the loop fills it. A List is a reference
            // type, so the loop adds to the same object that was passed.
            var tabs = new List<TabManager.Tab>();
            var manager = Add<TabManager>(bar, ("tabList", tabs));
            // The loop always makes three tabs. Tab i is named "Tab" plus (i + 1) and calls
            // ChangeTab(i), so the second button is "Tab2" and calls ChangeTab(1).
            for (int i = 0; i < 3; i++)
            {
                Button b = Btn("Tab" + (i + 1), content);
                b.onClick.AddPersistentListener(manager, "ChangeTab", i);
                // Each Tab keeps the button object as root, plus ON and OFF child objects for its
                // two looks.
                tabs.Add(new TabManager.Tab { root = b.gameObject, ON = Obj("ON", b.gameObject), OFF = Obj("OFF", b.gameObject) });
            }
            return (manager, rect, fitter);
        }

        // The prize list pop-up of a gacha (all prizes) or of the last draw.
        static GameObject PrizeList(string name, GameObject parent, ChangeSceneAsync change, bool all)
        {
            // The pop-up starts hidden and carries a CanvasGroup.
            GameObject popup = Obj(name, parent, false);
            popup.AddComponent<CanvasGroup>();
            var (rect, content) = Scroll("Scroll", popup);
            // These five fields are shared by both list managers: the enabled-prize prefab, the
            // pop-up as canvas, the scroll parts and the scene changer.
            var fields = new List<(string, object)> { ("enableGachaItem", ShopPrefab("EnableGachaItem")), ("canvas", popup),
                ("gachaScrollRect", rect), ("gachaContent", content), ("changeSceneAsync", change) };
            // Only the full list adds a sixth field, disableGachaItem.
            if (all)
            {
                fields.Add(("disableGachaItem", ShopPrefab("DisableGachaItem")));
                Add<GachaItemListManager>(popup, fields.ToArray());
            }
            else Add<GachaDrawItemListManager>(popup, fields.ToArray());
            // Close hides the pop-up with SetActive(false) on the pop-up itself.
            Btn("CloseButton", popup, "Close").onClick.AddPersistentListener(popup, "SetActive", false);
            return popup;
        }

        /// <summary>The gem store pop-up (PurchaseManager), hidden: one entry per store item.</summary>
        internal static GameObject GemStore(GameObject parent, string name)
        {
            // GemStore is also called from the story scenes with another name, so its build must
            // not depend on the shop scenes.
            GameObject popup = Obj(name, parent, false);
            var group = popup.AddComponent<CanvasGroup>();
            var (rect, content) = Scroll("Scroll", popup);
            // Empty header and footer objects are put under the scroll content before
            // PurchaseManager is added.
            Obj("header", content);
            Obj("footer", content);
            GameObject textImage = Obj("TextImage", popup);
            // The store has two entry prefabs, PurchaseItem_M and PurchaseItem_S, and its
            // CanvasGroup is the one added above.
            Add<PurchaseManager>(popup, ("scrollRect", rect), ("content", content), ("prefab_M", ShopPrefab("PurchaseItem_M")),
                ("prefab_S", ShopPrefab("PurchaseItem_S")), ("purchaseText", Label("PurchaseText", popup)), ("canvasGroup", group), ("textImageObject", textImage));
            Btn("CloseButton", popup, "Close").onClick.AddPersistentListener(popup, "SetActive", false);
            return popup;
        }

        // The header's shop button (MenuScript, which asks for a minor's consent first) and the gem store.
        static GameObject GemShop(GameObject parent)
        {
            // The store pop-up is named PurchaseGemsPOP, and the Header object's MenuScript holds
            // it as purchaseGemsPOP.
            GameObject popup = GemStore(parent, "PurchaseGemsPOP");
            var menu = Add<MenuScript>(Obj("Header", parent), ("purchaseGemsPOP", popup));
            // The Gems button is a child of the Header and calls MenuScript.Shop by name.
            Btn("ShopButton", menu.gameObject, "Gems").onClick.AddPersistentListener(menu, "Shop");
            return popup;
        }
    }
}
