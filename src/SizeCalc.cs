using UnityEngine;

/// <summary>
/// Sizes in world units, from the sprites and from the main camera, and the scales that make a sprite a
/// given size. Percentages run from 0 to 100.
/// </summary>
public class SizeCalc
{
    public Bounds GetSizeOfGameObjectInUnits(GameObject obj)
    {
        return obj.GetComponent<SpriteRenderer>().bounds;
    }

    /// <summary>
    /// The orthographic camera shows twice its size in height; the width follows the screen's aspect.
    /// </summary>
    public Bounds GetSizeOfScreenInUnits()
    {
        Camera camera = Camera.main;
        float height = camera.orthographicSize * 2f;
        float width = height * Screen.width / Screen.height;
        return new Bounds(camera.transform.position, new Vector3(width, height, 0f));
    }

    public Vector2 CalculateScaleForSpriteInUnits(GameObject obj, float widthInUnits, float heightInUnits)
    {
        Bounds spriteBounds = obj.GetComponent<SpriteRenderer>().sprite.bounds;
        return new Vector2(widthInUnits / spriteBounds.size.x, heightInUnits / spriteBounds.size.y);
    }

    public Vector2 CalculateScaleForSprite(Sprite sprite, float percentageOfScreenWidth, float percentageOfScreenHeight)
    {
        Bounds screenBounds = GetSizeOfScreenInUnits();
        return new Vector2(screenBounds.size.x * percentageOfScreenWidth / 100f / sprite.bounds.size.x,
            screenBounds.size.y * percentageOfScreenHeight / 100f / sprite.bounds.size.y);
    }

    /// <summary>
    /// Keeps the sprite's proportions: both axes take the scale that gives the height asked for.
    /// </summary>
    public Vector2 CalculateScaleForSpriteWithMatchingWidthToHeight(Sprite sprite, float percentageOfScreenHeight)
    {
        float scale = GetSizeOfScreenInUnits().size.y * percentageOfScreenHeight / 100f / sprite.bounds.size.y;
        return new Vector2(scale, scale);
    }
}
