// The home screens' prefabs: the mail box rows and the news rows.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>
        /// Register finds and calls this method by reflection, because its name ends in "Prefabs"
        /// and it takes no parameters, so nothing calls it directly.
        /// </summary>
        static void HomePrefabs()
        {
            foreach (string name in new[] { "Mail_Item_S", "Mail_Item_S_Recieved" })
            {
                GameObject row = Scenes.Obj(name);
                GameObject icon = Scenes.Obj("ItemIcon", row, false);
                icon.AddComponent<Image>();
                icon.AddComponent<SpriteAtlasManager>();
                // Each component field is paired with the object it gets. The field named
                // titleText holds the label named "Date", so a row's title text is its date.
                Scenes.Add<MailItemScript>(row, ("titleText", Scenes.Label("Date", row)), ("DescriptionText", Scenes.Label("Description", row)),
                    ("itemIconObject", icon), ("recieveButton", Scenes.Btn("ReceiveButton", row, "Receive")));
                // Both variants are registered under their own names, e.g.
                // "Prefab/Mail/Mail_Item_S_Recieved".
                Resources.Register("Prefab/Mail/" + name, row);
            }
            foreach (string size in new[] { "M", "S" })
            {
                GameObject row = Scenes.Obj("Banner_News_" + size);
                row.AddComponent<Image>();
                row.AddComponent<Button>();
                Scenes.Label("MainText", row);
                Scenes.Obj("icon_ surprisedmark", row, false);
                // Only the M banner gets a child "banner" with its own Image. The S banner has
                // just the main text and the mark.
                if (size == "M") Scenes.Obj("banner", row).AddComponent<Image>();
                Resources.Register("Prefab/Info/Banner_News_" + size, row);
            }
        }
    }
}
