// The prefabs the gacha, trade and gem shop scenes point their fields at (list entries they clone).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Prefabs
    {
        static void ShopPrefabs()
        {
            // A banner or trade item in a horizontal list, and the blank ends that pad the list.
            GameObject thumb = Scenes.Obj("Thumnail");
            Scenes.Add<ThumnailScript>(thumb, ("thumnail", thumb.AddComponent<Image>()));
            Resources.Register("Prefab/Shop/Thumnail", thumb);
            Resources.Register("Prefab/Shop/HeaderFooter", Scenes.Obj("HeaderFooter"));

            // A prize of a gacha: image, title and description; the whole entry is the button that reads its side story.
            foreach (string name in new[] { "EnableGachaItem", "DisableGachaItem" })
            {
                Button item = Scenes.Btn(name, null);
                Scenes.Add<GachaItemScript>(item.gameObject, ("itemImage", Scenes.Obj("Image", item.gameObject).AddComponent<Image>()), ("button", item),
                    ("titleText", Scenes.Label("Title", item.gameObject)), ("subText", Scenes.Label("Description", item.gameObject)));
                Resources.Register("Prefab/Shop/" + name, item.gameObject);
            }

            // A gem product of the store (M: on sale, S: the others); the whole entry is its buy button.
            foreach (string name in new[] { "PurchaseItem_M", "PurchaseItem_S" })
            {
                Button item = Scenes.Btn(name, null);
                Scenes.Add<PurchaseItem>(item.gameObject, ("iconImage", Scenes.Obj("Icon", item.gameObject).AddComponent<Image>()),
                    ("titleText", Scenes.Label("Title", item.gameObject)), ("subText", Scenes.Label("Price", item.gameObject)), ("purchaseButton", item));
                Resources.Register("Prefab/Shop/" + name, item.gameObject);
            }
        }
    }
}
