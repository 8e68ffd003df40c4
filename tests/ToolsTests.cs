/*
 * Drives the debug build's authoring tools end to end: the story, event-route, item, shop,
 * comment, still and resource editors, checking both what each screen shows and which files end up
 * in the server's PHP folder. Each test starts through OpenTools, which lands on the tools' title
 * scene, then taps and types by object name through the host. Ui, Shown and Stored are the reading
 * side: Ui and Shown look up on-screen components and their text, and Stored lists the saved
 * record names under one kind of folder. Preview tests pass into the Main story scene and come
 * back through ReadStory, after which the editor's fields and ADVManager's flags are checked.
 * Tests that need server images write them with PutPng before or during the run.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The authoring tools, reached from the debug top page of the Debug build type, on the PHP store stand-in.</summary>
    public class ToolsTests : HostTest
    {
        /// <summary>
        /// Must run before any other step: the build type is set before host.Start so the start
        /// goes to the tools' title scene rather than the game.
        /// </summary>
        void OpenTools()
        {
            Setting.BuildType = Setting.buildTypeEnum.Debug;
            host.Start();
            Assert.Equal("ScriptWorkTitle", host.SceneName);
        }

        /// <summary>
        /// Fails with the missing object's name instead of a null reference when nothing by that
        /// name is on screen.
        /// </summary>
        T Ui<T>(string name) where T : Component => (host.Find(name) ?? throw new Xunit.Sdk.XunitException(name + " is not on screen")).GetComponent<T>();
        string Shown(string name) => Ui<Text>(name).text;
        /// <summary>
        /// Lists file names only, sorted, from all subfolders of one kind under the PHP folder, so
        /// nested registrations appear by their last name. A kind with no folder yet gives an empty
        /// list.
        /// </summary>
        string[] Stored(string kind) => Directory.Exists(Path.Combine(host.Server.PhpFolder, kind))
            ? Directory.GetFiles(Path.Combine(host.Server.PhpFolder, kind), "*", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(f => f).ToArray() : new string[0];

        /// <summary>
        /// Writes a blank PNG of the given pixel size, creating its folders first.
        /// </summary>
        static void PutPng(string path, int w, int h)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new Texture2D(w, h).EncodeToPNG());
        }

        [Fact]
        public void DebugTopPageOpensTheToolsAndTheGame()
        {
            OpenTools();
            host.Tap("StoryListButton");
            Assert.Equal("StoryList", host.SceneName);
            host.Tap("ReturnButton");
            host.Tap("GameButton");
            // The game button leaves the tools for the game's first scene, the privacy policy.
            Assert.Equal("PrivacyPolicy", host.SceneName);
        }

        [Fact]
        public void StoryEditorSavesReopensPreviewsAndDeletes()
        {
            OpenTools();
            host.Tap("StoryListButton");
            host.Tap("NewButton");
            host.Type("inputfield_title", "First day");
            host.Type("inputfield_stage", "2");
            host.Type("inputfield_storyNo", "3");
            host.Type("inputfield_honbun01", "Hello.");
            host.Tap("PushButton");
            Assert.Equal("StoryList", host.SceneName);
            // The row's management id is a leading 1, then the typed stage 2 and story number 3.
            Assert.Equal("1_2_3", Shown("Content/storyListObject_0/text_managementID"));

            // Opened again and saved: the same registration is written over.
            host.Tap("Content/storyListObject_0/button_hensyu");
            Assert.Equal("First day", Ui<InputField>("inputfield_title").text);
            host.Type("inputfield_honbun02", "Bye.");
            host.Tap("PushButton");
            // Saving the reopened story rewrites its registration, so the store still holds one
            // file.
            Assert.Equal(new[] { "ScenarioDataRegistration_1.json" }, Stored("Scenario"));

            host.Tap("Content/storyListObject_0/button_hensyu");
            // The saved body comes back with a trailing newline.
            Assert.Equal("Bye.\n", Ui<InputField>("inputfield_honbun02").text);
            host.Type("inputfield_gouryu", "[aicatch]\nUnsaved end.");   // the eye-catch plays, then the story goes on
            host.Tap("PreviewButton");
            Assert.Equal("Main", host.SceneName);
            // The preview marks the story editor as the caller, runs the text as the temporary
            // scenario numbered 9999, and builds it from labelled bodies.
            Assert.True(ADVManager.BoolDic["StoryManager"]);
            Assert.Equal("Tmp_Scenario", ADVManager.scenario);
            Assert.Equal(9999, ADVManager.ScenarioID["Tmp_Scenario"]);
            Assert.StartsWith("*honbun01|\nHello.", CreateStoryManager.scenarioText);
            Assert.Contains("*honbun02|\nBye.", CreateStoryManager.scenarioText);
            // The unsaved text typed just before the preview is the text that is played.
            Assert.EndsWith("*gouryu|\n[aicatch]\nUnsaved end.\n", CreateStoryManager.scenarioText);

            // The story player's way back: the editor again, with what was typed.
            ReadStory();
            Assert.Equal("StoryManager", host.SceneName);
            Assert.Equal("[aicatch]\nUnsaved end.", Ui<InputField>("inputfield_gouryu").text.TrimEnd('\n'));
            Assert.Equal("First day", Ui<InputField>("inputfield_title").text);
            // Coming back clears the caller flag and removes the temporary scenario's number.
            Assert.False(ADVManager.BoolDic["StoryManager"]);
            Assert.False(ADVManager.ScenarioID.ContainsKey("Tmp_Scenario"));
            host.Tap("PushButton");
            Assert.Equal(new[] { "ScenarioDataRegistration_1.json" }, Stored("Scenario"));   // still the one record

            host.Tap("Content/storyListObject_0/button_delete");
            Assert.Null(host.Find("Content/storyListObject_0"));
            // Deleting a row removes both the row and its file in the store.
            Assert.Empty(Stored("Scenario"));
        }

        [Fact]
        public void AChoiceBodyLoadedWhileHiddenKeepsItsLineListOnceShownAgain()
        {
            OpenTools();
            host.Tap("StoryListButton");
            host.Tap("NewButton");
            // Setting the choice count to 1 shows the first choice body, and setting it back to 0
            // hides it again.
            host.Type("dropdown_honbun01Select", "1");
            host.Type("inputfield_honbun01Select01", "Went.");
            host.Tap("PushButton");
            host.Tap("NewButton");
            host.Type("dropdown_honbun01Select", "1");
            host.Type("dropdown_honbun01Select", "0");
            // The saved story fills the hidden choice bodies, then turns its choices on again.
            host.Type("dropdown", "ScenarioDataRegistration_1.json");
            host.Type("inputfield_honbun01Select01", "Stayed.");
            // Typing into the reshown body gives text with the line ending, so its line list still
            // follows the text.
            Assert.Equal("Stayed.\n", Ui<InputField>("inputfield_honbun01Select01").text);
        }

        [Fact]
        public void PreviewsNextChoiceJumpLandsOnTheChoice()
        {
            OpenTools();
            host.Tap("StoryListButton");
            host.Tap("NewButton");
            // The first body registers a jump to the *choice label of the advtest scenario.
            host.Type("inputfield_honbun01", "@seljumpregister scenario=advtest label=*choice month=4 day=1 times=0\nHello.");
            host.Tap("PreviewButton");
            // A horizontal press moves the selection, Yes takes the jump, and after 3 s the text
            // of that label is shown.
            host.Press("Horizontal=1");
            host.Tap("YesButton");
            host.Wait(3);
            Assert.Equal("Where shall we go?", Shown("MainText"));
        }

        [Fact]
        public void PreviewShowsEachBodyAndNoLabelAsText()
        {
            OpenTools();
            host.Tap("StoryListButton");
            host.Tap("NewButton");
            host.Type("inputfield_honbun01", "Hello.");
            host.Type("inputfield_honbun02", "Bye.");
            host.Tap("PreviewButton");
            host.Wait(3);
            // Each body is shown as its own page; a tap moves from the first body to the second.
            Assert.Equal("Hello.", Shown("MainText"));
            host.Tap("TapButton");
            host.Wait(3);
            Assert.Equal("Bye.", Shown("MainText"));
        }

        [Fact]
        public void PreviewOfAChosenScenarioComesBackToItWithChoices()
        {
            OpenTools();
            host.Tap("StoryListButton");
            host.Tap("NewButton");
            host.Type("inputfield_title", "Saved");
            host.Tap("PushButton");
            host.Tap("NewButton");

            // Choosing a scenario in the editor loads it from the store.
            Ui<Dropdown>("dropdown").value = 1;
            Assert.Equal("ScenarioDataRegistration_1.json", Ui<Dropdown>("dropdown").captionText.text);
            Assert.Equal("Saved", Ui<InputField>("inputfield_title").text);

            // No choice body exists until the choice count is raised to 1 or more.
            Assert.Null(host.Find("inputfield_honbun01Select01"));
            Ui<Dropdown>("dropdown_honbun01Select").value = 1;
            host.Type("inputfield_honbun01", "Go?");
            host.Type("inputfield_honbun01Select01", "Went.");
            host.Type("inputfield_honbun01Select01_SelectText", "Yes");
            host.Type("inputfield_honbun01Select01_Trust", "x");
            host.Type("inputfield_honbun01Select02", "Stayed.");
            host.Type("inputfield_honbun01Select02_SelectText", "No");
            host.Tap("PreviewButton");
            // The preview plays under the chosen file's name, not the temporary one.
            Assert.Equal("ScenarioDataRegistration_1.json", ADVManager.scenario);
            // Each body's line list ends its lines (InputFieldCustom.ScrollListPreUpdate as the text changes).
            Assert.Contains("[seladd text=\"No\" target=*select01_02]\n[select]\n*select01_01|\n\nWent.\n\n[next target=*honbun02]\n", CreateStoryManager.scenarioText);
            // Only the two filled choices are written out.
            Assert.DoesNotContain("select01_03", CreateStoryManager.scenarioText);

            ReadStory();
            Assert.Equal("StoryManager", host.SceneName);
            // The editor returns with the same file chosen, the choice's trust value and the
            // choice body still shown.
            Assert.Equal(1, Ui<Dropdown>("dropdown").value);
            Assert.Equal("x", Ui<InputField>("inputfield_honbun01Select01_Trust").text);
            Assert.NotNull(host.Find("inputfield_honbun01Select01"));
            Assert.False(ADVManager.BoolDic["StoryManager"]);
        }

        [Fact]
        public void EventRouteAndRouteScenarioEditorsNest()
        {
            OpenTools();
            host.Tap("EventListButton");
            foreach (string name in new[] { "Summer", "Winter" })
            {
                host.Tap("NewButton");
                host.Type("inputfield_eventName", name);
                host.Tap("PushButton");
            }
            // Rows follow save order, so the second event is row 1.
            Assert.Equal("Winter", Shown("Content/eventListObject_1/text_name"));

            // Each event gets one route, made through its own route list.
            for (int i = 0; i < 2; i++)
            {
                host.Tap($"Content/eventListObject_{i}/button_route");
                Assert.Equal("EventRoute_List", host.SceneName);
                host.Tap("NewButton");
                host.Type("inputfield_Managementid", "route_" + i);
                host.Type("inputfield_titleName", "Beach route");
                host.Type("inputfield_root01_needPoint", "300");
                host.Tap("PushButton");
                host.Tap("ReturnButton");
            }

            host.Tap("Content/eventListObject_1/button_route");
            // The second event's list shows only its own route.
            Assert.Equal("route_1", Shown("Content/eventroot_ListObject_0/text_managementID"));
            host.Tap("Content/eventroot_ListObject_0/button_hensyu");
            Assert.Equal(("Beach route", "300"), (Ui<InputField>("inputfield_titleName").text, Ui<InputField>("inputfield_root01_needPoint").text));
            host.Tap("ReturnButton");
            host.Tap("Content/eventroot_ListObject_0/button_scenario");
            host.Tap("NewButton");
            host.Type("inputfield_title", "Snow");
            host.Type("inputfield_honbun01", "Cold.");
            host.Tap("PushButton");
            Assert.Equal("EventRoute_Scenario_List", host.SceneName);
            Assert.Equal("Snow", Shown("Content/storyListObject_0/text_title"));
            // The scenario file is nested under its event file and route file; the second event's
            // only route is saved as route registration 2.
            Assert.True(File.Exists(Path.Combine(host.Server.PhpFolder, "EventRoute_Scenario", "EventRegistration_2.json", "EventRoute_Registration_2.json", "EventRoute_Scenario_Registration_1.json")));

            host.Tap("Content/storyListObject_0/button_hensyu");
            Ui<Dropdown>("dropdown").value = 1;
            // Choosing option 1 in the scenario editor loads the saved body text.
            Assert.Equal("Cold.\n", Ui<InputField>("inputfield_honbun01").text);
            host.Tap("PreviewButton");
            Assert.Equal("Main", host.SceneName);
            Assert.True(ADVManager.BoolDic["EventRoot_Scenario_Manager"]);
            // The preview flags the event-route scenario editor as caller and writes an empty
            // second body label after the first.
            Assert.StartsWith("*honbun01|\nCold.\n\n*honbun02|\n", CreateEventRoot_Scenario_Manager.scenarioText);
            ReadStory();
            Assert.Equal("EventRoute_Scenario_Manager", host.SceneName);   // the preview's way back
            Assert.Equal("Snow", Ui<InputField>("inputfield_title").text);
            Assert.False(ADVManager.BoolDic["EventRoot_Scenario_Manager"]);

            host.Tap("ReturnButton");
            host.Tap("Content/storyListObject_0/button_delete");
            // Deleting the scenario leaves no file in the event-route scenario store.
            Assert.Empty(Stored("EventRoute_Scenario"));
        }

        [Fact]
        public void ItemEditorShowsItsImageFittedAndListsItems()
        {
            PutPng(Path.Combine(host.Server.PhpFolder, "Image", "cake.png"), 1800, 600);
            OpenTools();
            host.Tap("ItemListButton");
            host.Tap("NewButton");
            // Before any image is loaded, the preview is 300x300.
            Assert.Equal(new Vector2(300, 300), Ui<Image>("itemImage").rectTransform.sizeDelta);
            host.Type("inputfield_itemName", "Cake");
            host.Type("inputfield_item_effect", "five");
            host.Type("inputfield_itemImageURL", "cake.png");
            host.Tap("ImageButton");
            // The 1800x600 image is fitted to a height of 300, keeping its 3:1 ratio: 300 x 3 =
            // 900 wide.
            Assert.Equal(new Vector2(900, 300), Ui<Image>("itemImage").rectTransform.sizeDelta);
            host.Tap("PushButton");
            Assert.Equal("Cake", Shown("Content/itemListObject_0/text_name"));
            // The effect was typed as "five", which is not a number, and is listed as 0.
            Assert.Equal("0", Shown("Content/itemListObject_0/text_effect"));

            host.Tap("Content/itemListObject_0/button_hensyu");
            // The first saved item gets id 1, and reopening it loads its image again.
            Assert.Equal("1", Shown("text_id"));
            Assert.NotNull(Ui<Image>("itemImage").sprite);
            host.Tap("ReturnButton");
            host.Tap("Content/itemListObject_0/button_delete");
            Assert.Empty(Stored("Item"));
        }

        [Fact]
        public void StoryEditorUploadsTheImageItShows()
        {
            string png = Path.Combine(host.Server.PhpFolder, "Image", "test.png");
            OpenTools();
            host.Tap("StoryListButton");
            host.Tap("NewButton");
            // With no test.png on the server, the upload sends nothing.
            host.Tap("UploadImageButton");   // no image on the server yet: nothing is sent, and the editor still takes the next tap
            Assert.False(File.Exists(png));
            PutPng(png, 40, 30);
            // The write time is set far back so that a rewrite on the next upload can be seen.
            File.SetLastWriteTimeUtc(png, new System.DateTime(2000, 1, 1));
            host.Tap("UploadImageButton");
            // The editor shows the image at its 40x30 pixel size.
            Assert.Equal(new Vector2(40, 30), Ui<Image>("inputfield_honbun01").rectTransform.sizeDelta);
            Assert.True(File.GetLastWriteTimeUtc(png).Year > 2000);   // sent back as test.png
        }

        [Fact]
        public void ShopAndCommentEditorsSaveAndTheShopItemReopens()
        {
            PutPng(Path.Combine(host.Server.PhpFolder, "Image", "gem.png"), 600, 600);
            OpenTools();
            host.Tap("ShopListButton");
            host.Tap("NewButton");
            host.Type("inputfield_itemName", "Gem pack");
            host.Type("inputfield_item_price", "120");
            host.Type("inputfield_itemImageURL", "gem.png");
            host.Tap("ImageButton");
            // The square 600x600 image fits to 300x300.
            Assert.Equal(new Vector2(300, 300), Ui<Image>("itemImage").rectTransform.sizeDelta);
            host.Tap("PushButton");
            Assert.Equal("120", Shown("Content/shopListObject_0/text_price"));
            host.Tap("Content/shopListObject_0/button_hensyu");
            Assert.Equal("Gem pack", Ui<InputField>("inputfield_itemName").text);
            host.Tap("ReturnButton");
            host.Tap("ReturnButton");

            host.Tap("CommentDataCreateManagerButton");
            host.Type("inputfield_Managementid", "comment_1");
            host.Tap("PushButton");
            Assert.Equal("ShopList", host.SceneName);
            // The shop store then holds two files, one from each of the two saves.
            Assert.Equal(2, Stored("Shop").Length);
        }

        [Fact]
        public void AFailedRegistrationStaysInTheEditorAndCanBeSentAgain()
        {
            OpenTools();
            host.Tap("ItemListButton");
            host.Tap("NewButton");
            host.Type("inputfield_itemName", "Tea");
            string php = Setting.phpURL;
            // A request URL that cannot be found makes the save fail.
            Setting.phpURL = host.Server.BaseUrl + "missing/";
            host.Tap("PushButton");
            // After the failure the editor stays open and nothing is stored; the same tap succeeds
            // once the URL is set back.
            Assert.Equal("ItemManager", host.SceneName);
            Assert.Empty(Stored("Item"));

            Setting.phpURL = php;
            host.Tap("PushButton");
            Assert.Equal("ItemList", host.SceneName);
            Assert.Equal("Tea", Shown("Content/itemListObject_0/text_name"));

            // An edit whose upload fails keeps its id and what was typed; so does a story's.
            host.Tap("Content/itemListObject_0/button_hensyu");
            host.Type("inputfield_itemName", "Green tea");
            Setting.phpURL = host.Server.BaseUrl + "missing/";
            host.Tap("PushButton");
            Assert.Equal("ItemManager", host.SceneName);
            Setting.phpURL = php;
            host.Tap("PushButton");
            // The edit replaces row 0's name rather than adding a row.
            Assert.Equal("Green tea", Shown("Content/itemListObject_0/text_name"));
            host.Tap("ReturnButton");
            host.Tap("StoryListButton");
            host.Tap("NewButton");
            host.Type("inputfield_title", "First day");
            host.Tap("PushButton");
            host.Tap("Content/storyListObject_0/button_hensyu");
            Setting.phpURL = host.Server.BaseUrl + "missing/";
            host.Tap("PushButton");
            // A failed story save also stays in the editor with its title kept.
            Assert.Equal("StoryManager", host.SceneName);
            Assert.Equal("First day", Ui<InputField>("inputfield_title").text);
        }

        [Fact]
        public void StillRegistrationKeepsTheRowOrderPerFile()
        {
            // The first file on the server is not JSON: the editor opens empty and still saves over it.
            Directory.CreateDirectory(Path.Combine(host.Server.PhpFolder, "Still"));
            File.WriteAllText(Path.Combine(host.Server.PhpFolder, "Still", "StillRegistration_1.json"), "<html>");
            OpenTools();
            host.Tap("StillManagerButton");
            // The non-JSON file loads no rows.
            Assert.Null(host.Find("stillRegistration"));
            host.Tap("AddButton");
            host.Tap("AddButton");
            host.Tap("AddButton");
            Transform content = host.Find("Content").transform;
            InputField Name(int i) => content.GetChild(i).Find("stillFileName").GetComponent<InputField>();
            string[] Names() => Enumerable.Range(0, content.childCount).Select(i => Name(i).text).ToArray();
            // The three rows are named still_0, still_1 and still_2, in order.
            for (int i = 0; i < 3; i++) Name(i).Type("still_" + i);

            // Row 2 is moved to position 1, the first row: [still_0, still_1, still_2] becomes
            // [still_2, still_0, still_1]. Row 0's "one" is not a number and moves nothing.
            content.GetChild(2).Find("InsertPos").GetComponent<InputField>().Type("1");
            content.GetChild(0).Find("InsertPos").GetComponent<InputField>().Type("one");
            Assert.Equal(new[] { "still_2", "still_0", "still_1" }, Names());
            // Row labels are numbered by position with full-width digits.
            Assert.Equal("插畫１", content.GetChild(0).Find("stillNoText").GetComponent<Text>().text);
            // Deleting row 1 removes still_0 before the save.
            content.GetChild(1).Find("DeleteButton").GetComponent<Button>().onClick.Invoke();
            host.Settle();
            host.Tap("PushButton");

            // Another file, then back: each file's rows come back alone, in their order.
            var file = Ui<Dropdown>("dropdown_RegistrationFile");
            file.value = 1;
            host.Settle();
            // The second file starts empty; its own row is saved separately.
            Assert.Empty(Names());
            host.Tap("AddButton");
            Name(0).Type("other");
            host.Tap("PushButton");
            file.value = 0;
            host.Settle();
            // Going back to the first file brings back only its rows, in saved order, renumbered
            // so the second row is 2.
            Assert.Equal(new[] { "still_2", "still_1" }, Names());
            Assert.Equal("插畫２", content.GetChild(1).Find("stillNoText").GetComponent<Text>().text);
            Assert.Equal(new[] { "StillRegistration_1.json", "StillRegistration_2.json" }, Stored("Still"));
        }

        [Fact]
        public void ResourcesUploadAFileAndAFolderThenDownloadTheChanged()
        {
            string pick = Path.Combine(host.DataFolder, "pick");
            Directory.CreateDirectory(pick);
            File.WriteAllText(Path.Combine(pick, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(pick, "b.txt"), "beta");
            OpenTools();
            host.Tap("ResourcesUpLoadButton");
            // No pick is queued, so the dialog counts as cancelled.
            host.Tap("FileButton");   // cancelled: nothing is sent
            Assert.Empty(Stored("Resources"));

            FileDialog.Picks.Enqueue(Path.Combine(pick, "a.txt"));
            host.Tap("FileButton");
            Assert.Equal(new[] { "a.txt" }, Stored("Resources"));
            FileDialog.Picks.Enqueue(pick);
            host.Tap("FolderButton");
            // A folder pick uploads each file in it.
            Assert.Equal(new[] { "a.txt", "b.txt" }, Stored("Resources"));
            // The progress object "num" is gone once the uploads end.
            Assert.Null(host.Find("num"));

            // The page's next opening sees a newer store and takes every file it has no date for.
            host.Tap("ReturnButton");
            host.Tap("ResourcesUpLoadButton");
            // Reopening the page downloads each stored file it holds no date for.
            Assert.Equal("beta", File.ReadAllText(Path.Combine(host.DataFolder, "b.txt")));
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(host.DataFolder, "a.txt")));
            File.Delete(Path.Combine(host.DataFolder, "a.txt"));
            host.Open("ResourcesUpLoad");
            // a.txt now has a date, so it is not downloaded again after its local copy is deleted.
            Assert.False(File.Exists(Path.Combine(host.DataFolder, "a.txt")));

            // A later upload: only the new file comes down, not the ones already taken.
            File.WriteAllText(Path.Combine(pick, "c.txt"), "gamma");
            FileDialog.Picks.Enqueue(Path.Combine(pick, "c.txt"));
            host.Tap("FileButton");
            // c.txt's server time is pushed a minute ahead so the store counts as newer on the
            // next opening.
            File.SetLastWriteTimeUtc(Path.Combine(host.Server.PhpFolder, "Resources", "c.txt"), System.DateTime.UtcNow.AddMinutes(1));
            host.Open("ResourcesUpLoad");
            Assert.Equal("gamma", File.ReadAllText(Path.Combine(host.DataFolder, "c.txt")));
            // Only c.txt comes down; a.txt, already taken once, stays absent.
            Assert.False(File.Exists(Path.Combine(host.DataFolder, "a.txt")));
        }
    }
}
