// The gamepad layer's title scene.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static void TitleScenes()
        {
            Scene("Title", () =>
            {
                EventSystemObject();
                GameObject canvas = Canvas();
                GameObject title1 = Obj("Title1", canvas), title2 = Obj("Title2", canvas, false);
                foreach (GameObject panel in new[] { title1, title2 })
                {
                    Obj("show", panel, false);
                    Obj("Show", panel, false);
                }
                Add<ReturnSelectUI>(canvas, ("returnUI", new[] { title1, title2 }));
            });
        }
    }
}
