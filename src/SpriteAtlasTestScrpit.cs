using UnityEngine;
using UnityEngine.U2D;

public class SpriteAtlasTestScrpit : MonoBehaviour
{
    public SpriteAtlas spriteAtlas;

    // Start is called before the first frame update
    void Start()
    {
        // Needs a SpriteRenderer on this object; the sprite is looked up in the atlas by name.
        this.GetComponent<SpriteRenderer>().sprite = spriteAtlas.GetSprite("home_1_body_1");
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
