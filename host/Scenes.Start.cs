// The first run: StartUp, LanguageSelect, DownloadAssets, Loading, PrivacyPolicy and Top.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Each Scene call pairs a scene name with the lambda that builds its objects.
        /// </summary>
        static void StartScenes()
        {
            // StartUp has no canvas, only an event system and a MyAppStart object.
            Scene("StartUp", () =>
            {
                EventSystemObject();
                Add<MyAppStart>(new GameObject("MyAppStart"));
            });

            Scene("LanguageSelect", () =>
            {
                GameObject canvas = Canvas();
                var change = Change(canvas);
                GameObject header = Obj("InitialActivationHeader", canvas);
                Label("Text", header, "Language");
                var select = Add<ConfigLanguageSelect>(canvas,
                    ("changeSceneAsync", change),
                    ("initialActivationHeaderObj", header));
                // The array order fixes the language index. Button i calls SetLanguageType(i), so
                // "de" sends 0, "fr" sends 1 and "en" sends 2, and reordering the array changes
                // the value each button sends.
                string[] names = { "de", "fr", "en" };
                for (int i = 0; i < names.Length; i++)
                {
                    Button b = Btn("Button_" + names[i], canvas);
                    // The field name is built from the code, for example "buttonText_fr", so
                    // ConfigLanguageSelect needs one such field for each entry.
                    Set(select, "buttonText_" + names[i], Label("Text", b.gameObject));
                    b.onClick.AddPersistentListener(select, "SetLanguageType", i);
                }
            });

            Scene("DownloadAssets", () =>
            {
                GameObject canvas = Canvas();
                // DownloadAssrts gets a percent label, a gauge and a LoadingLayer object that
                // starts hidden.
                Add<DownloadAssrts>(canvas,
                    ("text", Label("Percent", canvas)),
                    ("gaugeMaskScript", Add<GaugeMaskScript>(Obj("Gauge", canvas))),
                    ("loadingLayer", Obj("LoadingLayer", canvas, false)));
            });

            Scene("Loading", () =>
            {
                GameObject canvas = Canvas();
                // Loading uses the same gauge and percent label, without the loading layer.
                Add<Loading>(canvas,
                    ("text", Label("Percent", canvas)),
                    ("gaugeMaskScript", Add<GaugeMaskScript>(Obj("Gauge", canvas))));
            });

            Scene("PrivacyPolicy", () =>
            {
                GameObject canvas = Canvas();
                var change = Change(canvas);
                Label("Title", canvas, "Privacy Policy");
                // Agree loads Top by scene name through this scene's ChangeSceneAsync.
                Btn("AgreeButton", canvas, "Agree").onClick.AddPersistentListener(change, "LoadSceneAsync", "Top");
            });

            Scene("Top", () =>
            {
                GameObject canvas = Canvas();
                // The transfer panel starts hidden; its ID and password fields, notes and read
                // text all live under it.
                GameObject transfer = Obj("DataTransferCanvas", canvas, false);
                var top = Add<TopManager>(canvas,
                    ("DataTransferCanvas", transfer),
                    ("inputField_id", Field("InputField_ID", transfer)),
                    ("inputField_password", Field("InputField_Password", transfer)),
                    ("notes", Label("Notes", transfer)),
                    ("ReadText", Label("ReadText", transfer)));
                // The Decide button sits inside the hidden panel, while the other three buttons
                // sit on the canvas.
                Btn("DecideButton", transfer, "Transfer").onClick.AddPersistentListener(top, "DecideTransfer");
                Btn("TransferButton", canvas, "Data transfer").onClick.AddPersistentListener(top, "ShowTransferCanvas");
                Btn("ContactButton", canvas, "Contact").onClick.AddPersistentListener(top, "ContactButton");
                Btn("StartButton", canvas, "Tap to start").onClick.AddPersistentListener(top, "TapToMyPage");
            });
        }

        /// <summary>
        /// Field is internal because the tool forms build their InputFields with it too; the
        /// field's text component is a child label named "Text".
        /// </summary>
        internal static InputField Field(string name, GameObject parent)
        {
            GameObject go = Obj(name, parent);
            var field = go.AddComponent<InputField>();
            field.textComponent = Label("Text", go);
            return field;
        }
    }
}
