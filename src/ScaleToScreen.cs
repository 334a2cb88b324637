/*
 * Sizes the attached sprite once at Start to a share of the screen, using a scale computed by
 * SizeCalc. In match mode only the height percentage is passed, and the width setting is ignored.
 */
using UnityEngine;

public class ScaleToScreen : MonoBehaviour
{
    [SerializeField]
    private float percentageOfScreenWidth;
    [SerializeField]
    private float percentageOfScreenHeight;
    [SerializeField]
    private bool matchWidthWithHeight;

    void Start()
    {
        SizeCalc sizeCalc = new SizeCalc();
        if (!matchWidthWithHeight)
        {
            // localScale is set through the SpriteRenderer's transform, which is this object's own
            // transform.
            GetComponent<SpriteRenderer>().transform.localScale = sizeCalc.CalculateScaleForSprite(GetComponent<SpriteRenderer>().sprite, percentageOfScreenWidth, percentageOfScreenHeight);
        }
        else
        {
            GetComponent<SpriteRenderer>().transform.localScale = sizeCalc.CalculateScaleForSpriteWithMatchingWidthToHeight(GetComponent<SpriteRenderer>().sprite, percentageOfScreenHeight);
        }
    }
}
