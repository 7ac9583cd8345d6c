using UnityEngine;

/// <summary>
/// Sprites by name and the shop's item sprites.
/// </summary>
public class SpriteManager : SSingleton<SpriteManager>
{
    public Sprite[] ShopRolls;
    public Sprite[] ShopGems;
    public Sprite[] ShopTop;
    public Sprite[] sprites;

    public Sprite this[string name]
    {
        get
        {
            foreach (var sprite in sprites)
            {
                if (sprite != null && sprite.name == name)
                    return sprite;
            }
            return null;
        }
    }
}
