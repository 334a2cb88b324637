/*
 * Switches the menu, game and shop canvases on and off, and hands control to the sibling manager
 * of whichever canvas becomes visible. The shop canvas slides its container panel in from below
 * and back out again. Both slides are coroutines, so a caller has to run them with StartCoroutine.
 * The close button is only clickable between a finished open and the start of the next close. A
 * single loading circle instance is kept in a field, parented to the shop canvas or else the game
 * canvas, and its presence is what IsLoadingCircleShowing reports.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CanvasManager : MonoBehaviour
{
    /// <summary>
    /// Seconds for one slide. The timer advances by unscaledDeltaTime divided by this, so at 60 fps
    /// each frame adds about 0.083 and a slide takes about 12 frames.
    /// </summary>
    private const float OPEN_AND_CLOSE_SHOP_DURATION = .2f;

    [SerializeField]
    private GameObject loadingCirclePrefab;
    [SerializeField]
    private GameObject menuCanvasObj;
    [SerializeField]
    private GameObject gameCanvasObj;
    [SerializeField]
    private GameObject shopCanvasObj;
    [SerializeField]
    private GameObject shopContainerPanelObj;
    [SerializeField]
    private GameObject shopCloseButtonObj;

    //internal
    private GameObject loadingCircle;

    public void SetMenuCanvas(bool active)
    {
        menuCanvasObj.SetActive(active);
        // Only showing the canvas notifies MenuManager; hiding it just deactivates the object.
        if (active)
        {
            GetComponent<MenuManager>().OnCanvasOpened();
        }
    }

    public void SetGameCanvas(bool active)
    {
        gameCanvasObj.SetActive(active);
        if (active)
        {
            GetComponent<GameUIManager>().OnCanvasOpened();
        }
    }

    public IEnumerator OpenShopCanvas()
    {
        shopCanvasObj.SetActive(true);
        RectTransform rect = shopContainerPanelObj.GetComponent<RectTransform>();
        // Starting one full canvas height below the anchor puts the panel just out of view before
        // it moves up to (0, 0).
        Vector2 startPos = new Vector2(0, -shopCanvasObj.GetComponent<RectTransform>().sizeDelta.y);
        Vector2 endPos = new Vector2(0, 0);
        float timer = 0;
        while (timer < 1)
        {
            // Unscaled time keeps the slide running even when Time.timeScale is 0. The last step
            // can push timer past 1, but Vector2.Lerp clamps t, so the panel ends exactly on
            // endPos.
            timer += (Time.unscaledDeltaTime / OPEN_AND_CLOSE_SHOP_DURATION);
            rect.anchoredPosition = Vector2.Lerp(startPos, endPos, timer);
            yield return null;
        }
        //make close button clickable again
        shopCloseButtonObj.GetComponent<Button>().enabled = true;

        // The shop's content is set up only after the slide finishes.
        GetComponent<ProductsUIManager>().OnCanvasOpened();
        yield break;
    }

    public IEnumerator CloseShopCanvas()
    {
        //make close button unclickable
        shopCloseButtonObj.GetComponent<Button>().enabled = false;

        RectTransform rect = shopContainerPanelObj.GetComponent<RectTransform>();
        Vector2 startPos = new Vector2(0, 0);
        Vector2 endPos = new Vector2(0, -shopCanvasObj.GetComponent<RectTransform>().sizeDelta.y);
        float timer = 0;
        while (timer < 1)
        {
            timer += (Time.unscaledDeltaTime / OPEN_AND_CLOSE_SHOP_DURATION);
            rect.anchoredPosition = Vector2.Lerp(startPos, endPos, timer);
            yield return null;
        }
        shopCanvasObj.SetActive(false);

        // Closing always hands control to GameUIManager, not MenuManager.
        GetComponent<GameUIManager>().OnCanvasOpened();
        yield break;
    }

    public void ShowLoadingCircle()
    {
        // Guards against a second circle while one already exists.
        if (loadingCircle == null)
        {
            GameObject enabledCanvasObj = GetEnabledCanvasObj();
            loadingCircle = Instantiate(loadingCirclePrefab, enabledCanvasObj.transform);
        }
    }

    public void HideLoadingCircle()
    {
        if (loadingCircle != null)
        {
            // The field is not cleared here. IsLoadingCircleShowing turns false through Unity's
            // overloaded null check once the object is actually destroyed at the end of the frame.
            Destroy(loadingCircle);
        }
    }

    public bool IsLoadingCircleShowing()
    {
        return (loadingCircle != null);
    }

    private GameObject GetEnabledCanvasObj()
    {
        // The shop is checked first, so it wins when both are active; the menu canvas is never
        // returned.
        if (shopCanvasObj.activeInHierarchy)
        {
            return shopCanvasObj;
        }
        else if (gameCanvasObj.activeInHierarchy)
        {
            return gameCanvasObj;
        }

        return null;
    }
}
