// The home screens: MyPage (home comment, banners, mail box, news), LoginBonus, Menu, Help,
// FAQ, EventFAQ, FREE, MyDate, ChangeName, BirthDayRegist, SelectCharacter, CharacterIntroduction
// and DateTransfer.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// As with the event screens, every button here targets its component's method by a name
        /// string, and fields are filled by name through Set or Fill.
        /// </summary>
        static void HomeScenes()
        {
            Scene("MyPage", () =>
            {
                GameObject canvas = Canvas();
                var change = Change(canvas);
                Header(canvas);
                // The recovery pop-up starts inactive. Its close button calls
                // GameObject.SetActive(false) on the pop-up directly, without going through
                // MyPageManager.
                GameObject recovery = Obj("StressCheckRecoveryPOP", canvas, false);
                Add<StressCheckRecoveryText>(recovery, ("titleText", Label("Title", recovery)), ("mainText", Label("Text", recovery)));
                Btn("RecoveryCloseButton", recovery, "Close").onClick.AddPersistentListener(recovery, "SetActive", false);
                Add<MyPageManager>(canvas, ("StressCheckRecoveryPOP", recovery));

                GameObject comment = Obj("HomeComment", canvas);
                var home = Add<HomeCommentScript>(comment,
                    ("characterImage", Obj("Character", comment).AddComponent<Image>()),
                    ("commentText", Label("Comment", comment)));
                // CharacterChange gets -1 from PrevCharacter and 1 from NextCharacter.
                Btn("PrevCharacter", comment).onClick.AddPersistentListener(home, "CharacterChange", -1);
                Btn("NextCharacter", comment).onClick.AddPersistentListener(home, "CharacterChange", 1);

                // This local builder is used twice. It puts an Image on the named object, sets
                // isBanner and slideAnimation on, and adds a Next button that passes 1 to
                // SpriteChangeButton.
                ScrollSpriteChange Carousel(string name)
                {
                    GameObject go = Obj(name, canvas);
                    var c = Add<ScrollSpriteChange>(go, ("targetImage", go.AddComponent<Image>()), ("isBanner", true), ("slideAnimation", true), ("changeSceneAsync", change));
                    Btn("Next", go).onClick.AddPersistentListener(c, "SpriteChangeButton", 1);
                    return c;
                }
                ScrollSpriteChange banner = Carousel("Banner"), eventBanner = Carousel("EventBanner");
                // BannerManager receives both the GameObjects and their ScrollSpriteChange
                // components, one pair for Banner and one for EventBanner.
                Add<BannerManager>(Obj("BannerManager", canvas),
                    ("banner", banner.gameObject), ("eventBanner", eventBanner.gameObject),
                    ("scrollSpriteChange_Banner", banner), ("scrollSpriteChange_EventBanner", eventBanner));

                // The mail box.
                GameObject mailButton = Btn("MailButton", canvas, "Mail").gameObject;
                // MailCanvas is created without the false flag, whereas NewsCanvas gets it.
                GameObject mailCanvas = Obj("MailCanvas", canvas);
                mailCanvas.AddComponent<CanvasGroup>();
                // Scroll returns the ScrollRect and its content object, which become
                // mailScrollRect and mailContent.
                var (mailScroll, mailContent) = Scroll("MailScroll", mailCanvas);
                // The two surprised-mark icons start inactive. One sits on the mail button and the
                // other in the mail canvas.
                var mail = Add<MailManager>(Obj("MailManager", canvas),
                    ("mailCanvas", mailCanvas), ("mailScrollRect", mailScroll), ("mailContent", mailContent),
                    ("mail_item_S_prefab", Resources.Load<GameObject>("Prefab/Mail/Mail_Item_S")),
                    ("surprisedmark", Obj("icon_surprisedmark", mailButton, false)),
                    ("popupSurprisedmark", Obj("icon_popup_surprisedmark", mailCanvas, false)),
                    ("receiveAll", Btn("ReceiveAll", mailCanvas, "Receive all")),
                    ("historyText", Label("HistoryText", mailCanvas)),
                    ("noUnreceivedText", Label("NoUnreceivedText", mailCanvas)));
                mailButton.GetComponent<Button>().onClick.AddPersistentListener(mail, "ShowMail");
                // receiveAll is read back from the MailManager field that Add has just filled, so
                // this line must come after Add.
                mail.receiveAll.onClick.AddPersistentListener(mail, "ReceiveAll");
                // ChangeStatus gets 1 for the Unreceived tab and 0 for the History tab.
                Btn("UnreceivedTab", mailCanvas, "Unreceived").onClick.AddPersistentListener(mail, "ChangeStatus", 1);
                Btn("HistoryTab", mailCanvas, "History").onClick.AddPersistentListener(mail, "ChangeStatus", 0);
                // Closing mail deactivates the canvas directly; MailManager is not called.
                Btn("CloseMail", mailCanvas, "Close").onClick.AddPersistentListener(mailCanvas, "SetActive", false);

                // The news.
                GameObject newsButton = Btn("NewsButton", canvas, "News").gameObject;
                GameObject newsCanvas = Obj("NewsCanvas", canvas, false);
                newsCanvas.AddComponent<CanvasGroup>();
                var (newsScroll, newsContent) = Scroll("NewsScroll", newsCanvas);
                // The news list and the single-item view are separate canvases. The view's title,
                // text and image are placed inside its scroll content.
                GameObject viewCanvas = Obj("NewsViewCanvas", canvas);
                viewCanvas.AddComponent<CanvasGroup>();
                var (viewScroll, viewContent) = Scroll("NewsViewScroll", viewCanvas);
                // DontDisplay holds a Toggle and a Text label, passed as dontDisplay and
                // dontDisplayText.
                GameObject dontDisplay = Obj("DontDisplay", viewCanvas);
                var info = Add<InfoManager>(Obj("InfoManager", canvas),
                    ("newsCanvas", newsCanvas), ("newsScrollRect", newsScroll), ("newsContent", newsContent),
                    ("banner_news_M_prefab", Resources.Load<GameObject>("Prefab/Info/Banner_News_M")),
                    ("banner_news_S_prefab", Resources.Load<GameObject>("Prefab/Info/Banner_News_S")),
                    ("infoSurprisedmark", Obj("icon_surprisedmark", newsButton, false)),
                    ("upDateSurprisedmark", Obj("icon_update_surprisedmark", newsCanvas, false)),
                    ("bugSurprisedmark", Obj("icon_bug_surprisedmark", newsCanvas, false)),
                    ("newsViewCanvas", viewCanvas), ("newsViewScrollRect", viewScroll),
                    ("popUpTitleText", Label("InfoTitle", viewContent)), ("popUpText", Label("InfoText", viewContent)),
                    ("popUpImageObj", Obj("InfoImage", viewContent)),
                    ("dontDisplay", dontDisplay.AddComponent<Toggle>()), ("dontDisplayText", Label("Text", dontDisplay)));
                newsButton.GetComponent<Button>().onClick.AddPersistentListener(info, "ShowInfo");
                Btn("UpdateTab", newsCanvas, "Update").onClick.AddPersistentListener(info, "ChangeCategoryUpdate");
                Btn("BugTab", newsCanvas, "Bug").onClick.AddPersistentListener(info, "ChangeCategoryBug");
                // The news list closes with SetActive(false) on its canvas.
                Btn("CloseNews", newsCanvas, "Close").onClick.AddPersistentListener(newsCanvas, "SetActive", false);
                // The view closes through InfoManager.ForceNewsViewClose instead of SetActive.
                Btn("CloseNewsView", viewCanvas, "Close").onClick.AddPersistentListener(info, "ForceNewsViewClose");

                // Link makes a button labelled with the scene name that loads that scene.
                Link("FREEButton", canvas, change, "FREE");
                Button bonus = Btn("LoginBonusButton", canvas, "LoginBonus");
                // Both listeners are persistent and run in the order they were added.
                // SetReturnScene therefore records MyPage before LoginBonus loads, and
                // LoginBonus's Close, which uses LoadReturnSceneAsync, brings the player back
                // here.
                bonus.onClick.AddPersistentListener(change, "SetReturnScene");
                bonus.onClick.AddPersistentListener(change, "LoadSceneAsync", "LoginBonus");
            });

            Scene("LoginBonus", () =>
            {
                GameObject canvas = Canvas();
                var change = Change(canvas);
                GameObject today = Obj("Today", canvas), next = Obj("NextDays", canvas);
                // WatchedPOP starts inactive and WatchPOP starts without that flag. The reward
                // image, text and count sit inside WatchedPOP.
                GameObject watch = Obj("WatchPOP", canvas), watched = Obj("WatchedPOP", canvas, false);
                // sinceTomorrowLoginBonusImage is six Images named Day1 to Day6 under NextDays, in
                // that order.
                var bonus = Add<LoginBonusManager>(canvas,
                    ("watchPOPObj", watch), ("watchedPOPObj", watched),
                    ("showRewordedVideoScript", Add<ShowRewardedVideoScript>(Obj("ShowRewardedVideo", canvas))),
                    ("todayLoginBonusImage", Obj("Image", today).AddComponent<Image>()),
                    ("loginBonusText", Label("Text", today)), ("loginBonusNumText", Label("Num", today)),
                    ("sinceTomorrowLoginBonusImage", Enumerable.Range(1, 6).Select(d => Obj("Day" + d, next).AddComponent<Image>()).ToArray()),
                    ("rewardItemImage", Obj("Image", watched).AddComponent<Image>()),
                    ("rewardText", Label("Text", watched)), ("rewardNumText", Label("Num", watched)),
                    ("getMore", Btn("GetMore", watch, "Watch a video for one more")));
                // This must follow Add, because it reads the images back from the bonus field.
                // Each image gets a Num label in the same order, so index 0 of the text array is
                // Day1's Num.
                Set(bonus, "sinceTomorrowLoginBonusNumText", bonus.sinceTomorrowLoginBonusImage.Select(i => Label("Num", i.gameObject)).ToArray());
                // GetMore calls LoginBonusManager.ShowAds.
                bonus.getMore.onClick.AddPersistentListener(bonus, "ShowAds");
                Btn("CloseButton", canvas, "Close").onClick.AddPersistentListener(change, "LoadReturnSceneAsync");
            });

            Scene("Menu", () =>
            {
                GameObject canvas = Canvas();
                var change = Change(canvas);
                Header(canvas);
                var menu = Add<MenuScript>(canvas, ("purchaseGemsPOP", GemStore(canvas, "PurchaseGemsPOP")));
                // Each name makes a "<name>Button" that loads the scene of that name. For example,
                // "MyDate" gives MyDateButton, which loads MyDate.
                foreach (string scene in new[] { "MyDate", "ChangeName", "CharacterIntroduction", "DateTransfer", "Help", "FAQ", "FREE",
                    "MiniGame", "StressCheckTop", "ImageAlbum", "ScenarioAlbum", "VoiceAlbum" })
                    Link(scene + "Button", canvas, change, scene);
                Btn("ShopButton", canvas, "Buy gems").onClick.AddPersistentListener(menu, "Shop");
                Btn("InquireButton", canvas, "Inquire").onClick.AddPersistentListener(menu, "Inquire");
                Btn("ClearCacheButton", canvas, "Clear cache").onClick.AddPersistentListener(menu, "ClearCache");
            });

            Scene("Help", () =>
            {
                // HelpPage builds the shared topic list and pop-up using HelpManager's own field
                // names for the scroll and content. This scene then adds a contact pop-up on top.
                GameObject canvas = HelpPage<HelpManager>("helpCanvasScrollRect", "helpCanvasContent");
                var help = canvas.GetComponent<HelpManager>();
                GameObject pop = Obj("ToiawasePopUp", canvas);
                pop.AddComponent<CanvasGroup>();
                var (scroll, content) = Scroll("ToiawaseScroll", pop);
                Label("Text", content, "Contact");
                Set(help, "popUpObj_toiawase", pop);
                Set(help, "toiawaseScrollRect", scroll);
                // The fitter is taken from the content object that Scroll returned.
                Set(help, "toiawaseContentSizeFitter", content.GetComponent<ContentSizeFitter>());
                Btn("ToiawaseButton", canvas, "Contact").onClick.AddPersistentListener(help, "ShowToiawase");
            });
            // FAQScript and EventFAQ name their scroll and content fields "scrollRect" and
            // "content".
            Scene("FAQ", () => HelpPage<FAQScript>("scrollRect", "content"));
            Scene("EventFAQ", () =>
            {
                GameObject canvas = HelpPage<EventFAQ>("scrollRect", "content");
                // HelpPage returns only the canvas, so the scene changer it created is looked up
                // again among the canvas's children.
                Btn("BackButton", canvas, "Back").onClick.AddPersistentListener(canvas.GetComponentInChildren<ChangeSceneAsync>(), "LoadReturnSceneAsync");
            });

            Scene("FREE", () =>
            {
                GameObject canvas = Canvas();
                Change(canvas);
                Header(canvas);
                GameObject frame = Obj("TimeFrame", canvas), charaLayer = Obj("CharaLayer", canvas), coolLayer = Obj("CoolTimeLayer", canvas);
                GameObject small = Obj("PopUp_SS", canvas, false), large = Obj("PopUp_L", canvas, false);
                // Objs numbers from 0; for example, Objs("Fragment", small, 5) makes Fragment0 to
                // Fragment4. Comments numbers from 1, making Comment1 to Comment3 labelled
                // "Character 1" to "Character 3".
                GameObject[] Objs(string name, GameObject parent, int n) => Enumerable.Range(0, n).Select(i => Obj(name + i, parent)).ToArray();
                GameObject[] Comments(string name, GameObject parent) => Enumerable.Range(1, 3).Select(c => Label(name + c, parent, "Character " + c).gameObject).ToArray();
                // The character layer and the cool-time layer each get their own Chara0 to Chara2
                // and three comments. The two sets share object names but are passed to different
                // fields.
                var free = Add<FragmentManager>(canvas,
                    ("watchButton", Btn("WatchButton", canvas, "Watch a video")), ("timeFrame", frame), ("timeFrameText", Label("Text", frame)),
                    ("FragmentObjects", Objs("Fragment", Obj("Fragments", canvas), 5)),
                    ("POPUPFragmentObjects", Objs("Fragment", small, 5)),
                    ("popUpObject_SS", small), ("popUpObject_L", large),
                    ("LeftText", Label("Left", large)), ("RightText", Label("Right", large)),
                    ("showRewordedVideoScript", Add<ShowRewardedVideoScript>(Obj("ShowRewardedVideo", canvas))),
                    ("charaLayerObj", charaLayer), ("charaImageObj", Objs("Chara", charaLayer, 3)), ("charaCommentObj", Comments("Comment", charaLayer)),
                    ("CoolTimeLayerObj", coolLayer), ("charaCoolTimeImageObj", Objs("Chara", coolLayer, 3)), ("charaCommentCoolTimeObj", Comments("CoolComment", coolLayer)));
                // The watch button is read back from the field that Add filled, then wired to
                // FragmentManager.ShowAds.
                free.watchButton.onClick.AddPersistentListener(free, "ShowAds");
                // Both pop-ups have a child called CloseButton that deactivates its own pop-up
                // directly.
                Btn("CloseButton", small, "OK").onClick.AddPersistentListener(small, "SetActive", false);
                Btn("CloseButton", large, "OK").onClick.AddPersistentListener(large, "SetActive", false);
            });

            Scene("MyDate", () =>
            {
                GameObject canvas = Canvas();
                Change(canvas);
                Header(canvas);
                // charaTexts is three labels, Chara1 to Chara3, in order.
                Add<MyDataManager>(canvas,
                    ("userNameText", Label("UserName", canvas)), ("idText", Label("ID", canvas)), ("birthDayText", Label("Birthday", canvas)),
                    ("charaTexts", Enumerable.Range(1, 3).Select(c => Label("Chara" + c, canvas)).ToArray()));
            });

            Scene("ChangeName", () =>
            {
                GameObject canvas = Canvas();
                var change = Change(canvas);
                Header(canvas);
                var name = Add<NameInput_InputField>(canvas,
                    ("lastNameInputField", Field("LastName", canvas)), ("firstNameInputField", Field("FirstName", canvas)),
                    ("enterButton", Btn("EnterButton", canvas, "OK")), ("changeSceneAsync", change));
                // enterButton is read back from the component after Add, then wired to Decide.
                name.enterButton.onClick.AddPersistentListener(name, "Decide");
            });

            Scene("BirthDayRegist", () =>
            {
                GameObject canvas = Canvas();
                // DecideButton is set through Add before the dropdowns are made, and it is wired
                // to Regist at the end.
                var menu = Add<BirthdayMenu>(canvas, ("DecideButton", Btn("DecideButton", canvas, "OK")));
                foreach (string part in new[] { "Year", "Month", "Day" })
                {
                    GameObject go = Obj("Dropdown" + part, canvas);
                    var d = go.AddComponent<Dropdown>();
                    d.captionText = Label("Label", go);
                    // Only the Year and Month dropdowns call DropDownDayUpdate when their value
                    // changes. A change on Day triggers nothing here.
                    if (part != "Day") d.onValueChanged.AddPersistentListener(menu, "DropDownDayUpdate");
                }
                menu.DecideButton.onClick.AddPersistentListener(menu, "Regist");
            });

            Scene("SelectCharacter", () =>
            {
                GameObject canvas = Canvas();
                Header(canvas);
                var select = Add<SelectCharacter>(canvas, ("changeSceneAsync", Change(canvas)));
                // SetSelectCharacter gets 1, 2 or 3, matching the button's number.
                for (int c = 1; c <= 3; c++) Btn("Chara" + c, canvas, "Character " + c).onClick.AddPersistentListener(select, "SetSelectCharacter", c);
            });

            Scene("CharacterIntroduction", () =>
            {
                GameObject canvas = Canvas();
                var change = Change(canvas);
                Header(canvas);
                var tabs = canvas.AddComponent<TabManager>();
                var intro = Add<CharacterIntroductionScript>(canvas, ("TAB1", tabs), ("changeSceneAsync", change));
                // For c = 2: Tab2 calls ChangeTab(1), which is the second tabList entry;
                // ReadButton passes "intro_chara_02"; RouteButton passes 2 to StoryStart.
                for (int c = 1; c <= 3; c++)
                {
                    Button tab = Btn("Tab" + c, canvas);
                    tab.onClick.AddPersistentListener(tabs, "ChangeTab", c - 1);
                    GameObject page = Obj("Page" + c, canvas, false);
                    // ON is the whole page object, created inactive, rather than a child of the
                    // tab. OFF and Icon are children of the tab button.
                    tabs.tabList.Add(new TabManager.Tab { root = tab.gameObject, ON = page, OFF = Obj("Off", tab.gameObject), Icon = Obj("Icon", tab.gameObject) });
                    Btn("ReadButton", page, "Read the introduction").onClick.AddPersistentListener(intro, "ReadArasuzi", "intro_chara_0" + c);
                    Btn("RouteButton", page, "Choose this route").onClick.AddPersistentListener(intro, "StoryStart", c);
                }
            });

            Scene("DateTransfer", () =>
            {
                GameObject canvas = Canvas();
                Change(canvas);
                Header(canvas);
                GameObject create = Obj("CreateCodeCanvas", canvas, false), confirm = Obj("ConfirmCodeCanvas", canvas, false), created = Obj("CreatedCodeCanvas", canvas, false);
                var transfer = Add<DataTransferManager>(canvas,
                    ("transferTexts", Enumerable.Range(0, 8).Select(i => Label("Text" + i, i < 2 ? canvas : i < 4 ? confirm : i < 7 ? create : created)).ToArray()),
                    ("CreateCodeButton", Btn("CreateCodeButton", canvas, "Create code")), ("ConfirmCodeButton", Btn("ConfirmCodeButton", canvas, "Show code")),
                    ("ConfirmCodeCanvas", confirm), ("ConfirmCodeInputField", Field("Password", confirm)),
                    ("CreateCodeCanvas", create), ("CreateCodeInputField", Field("Password", create)), ("CreateCodeInputFieldRetype", Field("PasswordRetype", create)),
                    ("CreatedCodeCanvas", created), ("CreatedCodeText", Label("Code", created)), ("CreatedCodePassWord", Label("PassWord", created)));
                // The two buttons are read back from the fields Add set, then wired to open their
                // canvases.
                transfer.CreateCodeButton.onClick.AddPersistentListener(transfer, "ShowCreateCodeCanvas");
                transfer.ConfirmCodeButton.onClick.AddPersistentListener(transfer, "ShowConfirmCodeCanvas");
                // Both pop-ups have a DecideButton of the same name, wired to different methods.
                Btn("DecideButton", create, "OK").onClick.AddPersistentListener(transfer, "DecideCreateCode");
                Btn("DecideButton", confirm, "OK").onClick.AddPersistentListener(transfer, "DecideConfirmCode");
                Btn("CopyButton", created, "Copy").onClick.AddPersistentListener(transfer, "CodeCopyClipboard");
                Btn("CloseButton", created, "Close").onClick.AddPersistentListener(transfer, "HideCreatedCode");
            });
        }

        /// <summary>The footer every screen shows (where HeaderHooterCommonScript says so), through the scene's ChangeSceneAsync.</summary>
        static void Footer(UnityEngine.SceneManagement.Scene scene)
        {
            // Each root object is searched, inactive children included, and the first
            // ChangeSceneAsync found is used.
            ChangeSceneAsync change = scene.GetRootGameObjects().Select(g => g.GetComponentInChildren<ChangeSceneAsync>(true)).FirstOrDefault(c => c != null);
            if (change == null) return;   // not a screen of the phone game (the gamepad layer, the tools)
            // The footer is placed under the changer's parent, so the changer must have one.
            GameObject footer = Obj("Footer", change.transform.parent.gameObject);
            // Five links are made, MyPageButton to MenuButton, each loading its named scene
            // through the same changer.
            foreach (string name in new[] { "MyPage", "Story", "Event", "Gacha", "Menu" }) Link(name + "Button", footer, change, name);
        }

        /// <summary>
        /// The button's label is the scene name itself.
        /// </summary>
        static void Link(string name, GameObject parent, ChangeSceneAsync change, string scene)
            => Btn(name, parent, scene).onClick.AddPersistentListener(change, "LoadSceneAsync", scene);

        /// <summary>The common header: the status bar (gems, hearts, gauges) and one title panel per page.</summary>
        static void Header(GameObject canvas)
        {
            GameObject header = Obj("Header", canvas);
            var h = header.AddComponent<HeaderPagenameManager>();
            GameObject status = Obj("StatusUI", header), names = Obj("PageNameUI", header);
            // Each status label gets its updater component by Type. For example, the Gem label
            // gets NBPTGemTextUpdate.
            foreach (var (name, type) in new[] { ("Gem", typeof(NBPTGemTextUpdate)), ("Heart", typeof(NBPTHeartTextUpdate)), ("StoryGauge", typeof(NBPTStoryGaugeTextUpdate)),
                ("StoryGaugeTime", typeof(NBPTStoryGaugeAfterMinTextUpdate)), ("MiniGameGauge", typeof(NBPTMiniGameGaugeTextUpdate)) })
                Label(name, status).gameObject.AddComponent(type);
            Set(h, "statusUI", status);
            Set(h, "pageNameUI", names);
            Set(h, "pagenameOnlyUI", Obj("PageNameOnlyUI", header));
            Set(h, "pageDescription", Label("PageDescription", names));
            Set(h, "scrollRect", names.AddComponent<ScrollRect>());
            Set(h, "contentSizeFitter", names.AddComponent<ContentSizeFitter>());
            // This runs last on purpose. Every public GameObject field of HeaderPagenameManager
            // that is still null gets an inactive placeholder named after the field, while the
            // fields filled by Set above are skipped.
            foreach (FieldInfo f in typeof(HeaderPagenameManager).GetFields())
                if (f.FieldType == typeof(GameObject) && f.GetValue(h) == null) f.SetValue(h, Obj(f.Name, header, false));
        }

        /// <summary>Help, FAQ and EventFAQ: a titled button per topic (its Text field's name) that fills and opens the pop-up.</summary>
        static GameObject HelpPage<T>(string scrollField, string contentField) where T : MonoBehaviour
        {
            GameObject canvas = Canvas();
            Change(canvas);
            Header(canvas);
            var page = canvas.AddComponent<T>();
            GameObject list = Obj("List", canvas), pop = Obj("PopUp", canvas);
            pop.AddComponent<CanvasGroup>();
            // Every public Text field of T becomes one topic button, except fields whose names
            // start with "popUp". That keeps popUpTitleText and popUpText, which are filled below,
            // out of the topic list.
            foreach (FieldInfo f in typeof(T).GetFields().Where(f => f.FieldType == typeof(Text) && !f.Name.StartsWith("popUp")))
            {
                Button b = Btn(f.Name, list);
                // The button's Title label is stored in the field the button is named after, so T
                // fills that Text itself.
                f.SetValue(page, Label("Title", b.gameObject));
                // The two listeners run in order: SetPOPUPHelpText gets the field name first, and
                // then ShowHelpCanvas opens the pop-up.
                b.onClick.AddPersistentListener(page, "SetPOPUPHelpText", f.Name);
                b.onClick.AddPersistentListener(page, "ShowHelpCanvas");
            }
            var (scroll, content) = Scroll("Scroll", pop);
            Set(page, "popUpTitleText", Label("PopUpTitle", content));
            Set(page, "popUpText", Label("PopUpText", content));
            Set(page, "popUpObj", pop);
            // scrollField and contentField let each page type use its own field names, such as
            // helpCanvasScrollRect for HelpManager and scrollRect for FAQScript.
            Set(page, scrollField, scroll);
            Set(page, contentField, content);
            // Close deactivates the pop-up directly; T is not called.
            Btn("ClosePopUp", pop, "Close").onClick.AddPersistentListener(pop, "SetActive", false);
            return canvas;
        }
    }
}
