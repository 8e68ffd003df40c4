// The story player: Main (ADVManager and its parts) and Stopover, the loading stop it hands over to.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// MainScenes registers a single scene, "Main", whose builder creates the story player's
        /// whole object tree and wires nearly all of it to one ADVManager; the line-jump tool at
        /// the end is wired to its own JumpToLine component.
        /// </summary>
        static void MainScenes()
        {
            // Img makes a named child under parent and returns the Image added to it, which keeps
            // the paired current and previous layers below to one line each.
            Image Img(string name, GameObject parent) => Obj(name, parent).AddComponent<Image>();
            Scene("Main", () =>
            {
                // The picture layers, drawn by the camera layer in the game; their paths are looked up by name.
                GameObject cameraLayer = Obj("CameraLayer");
                // The camera is kept in a local so the Transition further down can be given it as
                // its main camera.
                Camera camera = cameraLayer.AddComponent<Camera>();
                GameObject pictures = Obj("UITransition");
                pictures.AddComponent<Canvas>();
                GameObject bg = Obj("BG", pictures);
                // Every picture layer is a pair: a previous image and a current one, both handed
                // to ADVManager. The CG and effect layers below repeat the same pairing.
                Image bgPrev = Img("BGImagePrev", bg), bgImage = Img("BGImage", bg);
                GameObject chara = Obj("Chara", pictures), windowChara = Obj("WindowChara", pictures);
                Image cgPrev = Img("CGImagePrev", pictures), cgImage = Img("CGImage", pictures);
                Image efPrev = Img("EFImagePrev", pictures), efImage = Img("EFImage", pictures);
                GameObject preload = Obj("CharaPreLoad", pictures);
                Obj("Effect", pictures);
                GameObject faces = Obj("CharaRenderer");

                // This second canvas holds everything the player touches, apart from the picture
                // canvas above.
                GameObject canvas = Canvas();
                canvas.AddComponent<CanvasScaler>();
                canvas.AddComponent<CanvasGroup>();
                Button tap = Btn("TapButton", canvas);
                GameObject message = Obj("Message", canvas);
                message.AddComponent<CanvasGroup>();
                GameObject frame = Obj("MessageFrame", message);
                frame.AddComponent<CanvasGroup>();
                GameObject plate = Obj("NamePlate", message);
                Text name = Label("Name", plate), text = Label("MainText", message);
                GameObject wait = Obj("MessageWait", message, false);
                GameObject select = Obj("Select", canvas);
                select.AddComponent<CanvasGroup>();
                GameObject badge = Obj("AutoSkip", canvas);
                badge.AddComponent<Image>();
                // The auto/skip badge starts at alpha 0 through its CanvasGroup, so it is
                // invisible when the scene opens; its AutoSkip component is what ADVManager
                // receives.
                badge.AddComponent<CanvasGroup>().alpha = 0f;
                var autoSkip = Add<AutoSkip>(badge);

                GameObject log = Obj("BackLog", canvas, false);
                Slider slider = Obj("BackLogSlider", log).AddComponent<Slider>();
                slider.wholeNumbers = true;
                // The array is handed to ADVManager as backlogpanel before the loop below fills
                // its three slots.
                var panels = new GameObject[3];
                // The Transition gets the camera, two render textures of the same size for the
                // current and previous frame, and an alpha-transition material built from a shader
                // found by name.
                var transition = Add<Transition>(Obj("Transition", canvas, false), ("_MainCamera", camera), ("_MainRT", new RenderTexture(1334, 750, 24)),
                    ("_PrevRT", new RenderTexture(1334, 750, 24)), ("AlphaTransition", new Material(Shader.Find("UI/AlphaTransition"))));
                transition.material = new Material(Shader.Find("UI/Transition"));
                // ADVManager sits on its own root object, outside both canvases. Each name/value
                // pair fills the field of that name, as the Set call and the listeners further
                // down expect.
                var adv = Add<ADVManager>(new GameObject("ADVManager"),
                    ("transition", transition),
                    ("alphaTransition", Obj("AlphaTransition", canvas, false)), ("DateCutIn", Obj("DateCutIn", canvas, false)),
                    ("backlogslider", slider), ("backlogui", log), ("backlogpanel", panels),
                    ("messageCanvasGroup", frame.GetComponent<CanvasGroup>()), ("messagewait", wait),
                    ("autoskipscript", autoSkip), ("charaname", name), ("maintext", text),
                    ("bgimage", bgImage), ("bgimage_prev", bgPrev), ("cgimage", cgImage), ("cgimage_prev", cgPrev),
                    ("efimage", efImage), ("efimage_prev", efPrev), ("_canvasobj", canvas), ("_selectobj", select),
                    ("_selectprefab", new[] { Resources.Load<GameObject>("Prefab/Main/Select2"), Resources.Load<GameObject>("Prefab/Main/Select3") }),
                    ("nameplate", plate), ("_UITransition", pictures), ("CameraLayer", cameraLayer), ("_CharaLayer", chara),
                    ("_CharaLayer_PreLoad", preload), ("_windowCharaLayer", windowChara), ("_CharaRenderer", faces),
                    ("imageMaterial", new Material(Shader.Find("UI/Default"))), ("tapButton", tap),
                    ("aiCatchObj", Resources.Load<GameObject>("Prefab/Main/AiCatch")));
                // A tap anywhere on the full-screen button calls CheckEnter with true, the same
                // argument the Auto and Skip buttons pass to their own checks.
                tap.onClick.AddPersistentListener(adv, "CheckEnter", true);
                slider.onValueChanged.AddPersistentListener(adv, "BackLogUpDate");
                // The slider reports in two ways. Every value change goes to BackLogUpDate, and
                // the release of the pointer, caught by an EventTrigger PointerUp entry, goes to
                // BackLogSliderPushUpDate.
                var pointerUp = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp };
                pointerUp.callback.AddPersistentListener(adv, "BackLogSliderPushUpDate");
                slider.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Add(pointerUp);
                // There are three backlog panels. Index 0 is flagged top and index 2 bottom, so
                // each BackLogOnMoveAction knows whether it is at an edge. Each panel also gets
                // its own focus button that BypassButtonEvent targets.
                for (int i = 0; i < panels.Length; i++)
                {
                    panels[i] = Btn("BackLogPanel" + i, log).gameObject;
                    Add<BackLogOnMoveAction>(panels[i], ("advmanager", adv), ("top", i == 0), ("bottom", i == 2));
                    Add<BypassButtonEvent>(panels[i], ("target", Obj("BackLogFocus" + i, log).AddComponent<Button>()));
                    Label("BackName", panels[i]);
                    Label("BackMessage", panels[i]);
                    Obj("Voice", panels[i], false);
                }
                // The close button here and the Log button below both call
                // Button_BackLogChangeActive, so a single method opens and closes the backlog.
                Btn("BackLogClose", log, "Close").onClick.AddPersistentListener(adv, "Button_BackLogChangeActive");

                var window = Add<MessageWindow>(message, ("showtime", 200), ("hidetime", 200), ("hideendposy", -300));
                // The order of the array matters: indices 0 to 3 are wired to Auto, Skip, Log and
                // Menu, and the whole array becomes the window's enableButtons.
                var buttons = new[] { Btn("AutoButton", message, "Auto"), Btn("SkipButton", message, "Skip"), Btn("LogButton", message, "Log"), Btn("MenuButton", message, "Menu") };
                buttons[0].onClick.AddPersistentListener(adv, "CheckAuto", true);
                buttons[1].onClick.AddPersistentListener(adv, "CheckSkip", true);
                buttons[2].onClick.AddPersistentListener(adv, "Button_BackLogChangeActive");
                buttons[3].onClick.AddPersistentListener(adv, "Button_SystemMenuShow");
                window.enableButtons = buttons;
                // The window is set with Set instead of in the Add call because it only exists
                // after ADVManager has been created.
                Set(adv, "messagescript", window);
                // Hide sits inside Message and Show sits on the canvas itself. Both call the same
                // MessageWindowOnOff, and SystemMenu_iOSAndroid is given both objects.
                Button hide = Btn("TextBOX_OFF", message, "Hide"), show = Btn("TextBOX_ON", canvas, "Show");
                hide.onClick.AddPersistentListener(window, "MessageWindowOnOff");
                show.onClick.AddPersistentListener(window, "MessageWindowOnOff");
                Add<SystemMenu_iOSAndroid>(Obj("TextBox", canvas), ("TextBOX_ON", show.gameObject), ("TextBOX_OFF", hide.gameObject));
                Obj("SystemMenu", canvas);

                // The line jump of the script tools: a line number typed in, then the jump.
                GameObject jump = Obj("JumpToLine", canvas);
                InputField line = Field("LineInput", jump);
                // StartJumpToLine receives the input field's text component, bound when the
                // listener is added, and reads the typed line from it.
                Btn("JumpButton", jump, "Jump").onClick.AddPersistentListener(Add<JumpToLine>(jump), "StartJumpToLine", line.textComponent);
            });
        }
    }
}
