using System.Collections.Generic;
using UnityEngine;

public class SpriteManager : MonoBehaviour
{
    private FileManager filemanager;
    [SerializeField]
    private List<Sprite> spritesList = new List<Sprite>();

    private void Awake()
    {
        filemanager = FileManager.Instance;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Registers the inspector-assigned sprites with the FileManager instance cached in Awake.
        filemanager.AddSpriteDic(spritesList);
    }
}
