/*
 * Moves two crusher jaws between open (local x ±1) and closed (x 0) as the mouse button goes down
 * and up, using coroutines. Start stretches both shafts to fill the screen width left beside the
 * open jaws. A finished close plays a slam and has the RockSpawnManager destroy the drops between
 * the jaws, so InitializeRockSpawnManager must run before the first close. A release always waits
 * for the CLOSED state before it opens the jaws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrusherBehaviour : MonoBehaviour
{
    public const float CRUSHER_HEIGHT_IN_UNITS = 0.21f;
    /// <summary>
    /// DropBehaviour crushes a drop only while its world y is strictly between -1.2 and 1.3.
    /// </summary>
    public const float CRUSH_ROCKS_BETWEEN_Y_POSITIONS_UNDER = 1.3f;
    public const float CRUSH_ROCKS_BETWEEN_Y_POSITIONS_ABOVE = -1.2f;

    [SerializeField]
    private GameObject leftCrusherObj;
    [SerializeField]
    private GameObject rightCrusherObj;
    [SerializeField]
    private GameObject leftCrusherShaftObj;
    [SerializeField]
    private GameObject rightCrusherShaftObj;
    
    private const float OPEN_AND_CLOSE_DURATION = 0.1f;
    /// <summary>
    /// Local x of the right jaw. The left jaw uses the same values with the sign flipped.
    /// </summary>
    private float OPENED_X_POS = 1f;
    private float CLOSED_X_POS = 0f;
    private float SPACE_BETWEEN_CRUSHER_AND_SHAFT = 0.85f;
    private bool waitToClose = false;
    private CrusherState state = CrusherState.OPEN;
    private RockSpawnManager rocksManager;

    public void InitializeRockSpawnManager(RockSpawnManager rocksManager) {
        this.rocksManager = rocksManager;
    }
    private void Start() {
        SizeCalc sizeCalc = new SizeCalc();
        Bounds leftCrusherShaftBounds = sizeCalc.GetSizeOfGameObjectInUnits(leftCrusherShaftObj);
        Bounds screenSizeInUnits = sizeCalc.GetSizeOfScreenInUnits();
        // For a screen 10 units wide, this gives 5 - (1 + 0.85) = 3.15 units, passed as the target
        // width together with the shaft's current height.
        float availableScreenLengthToCrusherShaft = (screenSizeInUnits.size.x / 2) - (OPENED_X_POS + SPACE_BETWEEN_CRUSHER_AND_SHAFT);
        Vector2 crusherShaftScale = sizeCalc.CalculateScaleForSpriteInUnits(leftCrusherShaftObj, availableScreenLengthToCrusherShaft, leftCrusherShaftBounds.size.y);
        leftCrusherShaftObj.transform.localScale = crusherShaftScale;
        rightCrusherShaftObj.transform.localScale = crusherShaftScale;
    }

    private void Update() {
        if (Input.GetMouseButtonDown(0)) {
            OnCrush();
        } else if (Input.GetMouseButtonUp(0)) {
            OnCrushRelease();
        }
    }

    /// <summary>
    /// Pressing during OPENING sets state to CLOSING, which makes the running open loop stop
    /// without marking the jaws OPEN.
    /// </summary>
    public void OnCrush() {
        if (state == CrusherState.OPEN || state == CrusherState.OPENING) {
            StartCoroutine(CloseCrusher(OPEN_AND_CLOSE_DURATION));
        }
    }
    /// <summary>
    /// waitToClose keeps a second open coroutine from queuing while one is already waiting or
    /// running.
    /// </summary>
    public void OnCrushRelease() {
        if (!waitToClose) {
            waitToClose = true;
            StartCoroutine(OpenCrusher(OPEN_AND_CLOSE_DURATION));
        }
    }

    private IEnumerator CloseCrusher(float duration) {
        state = CrusherState.CLOSING;
        // Progress starts from where the right jaw is now, so a reversed open carries on from
        // there. At x 0.4 the timer starts at 0.6, leaving 0.04 s of the 0.1 s.
        float timer = (OPENED_X_POS - rightCrusherObj.transform.localPosition.x) / (OPENED_X_POS - CLOSED_X_POS);
        while (timer < 1 && state == CrusherState.CLOSING) {
            // The timer can go past 1, but Vector2.Lerp clamps t, so the jaws stop exactly at
            // closed.
            timer += Time.deltaTime / duration;
            leftCrusherObj.transform.localPosition = Vector2.Lerp(new Vector2(-OPENED_X_POS, 0), new Vector2(-CLOSED_X_POS, 0), timer);
            rightCrusherObj.transform.localPosition = Vector2.Lerp(new Vector2(OPENED_X_POS, 0), new Vector2(CLOSED_X_POS, 0), timer);
            yield return null;
        }
        AudioManager.instance.PlaySound("slam");
        rocksManager.DestroyAllDropsBetweenCrushers();
        // Setting CLOSED releases any OpenCrusher that is waiting in its WaitUntil.
        state = CrusherState.CLOSED;
    }
    private IEnumerator OpenCrusher(float duration) {
        //wait until close state, no matter if interrupted by waitToClose
        yield return new WaitUntil(() => state == CrusherState.CLOSED);
        state = CrusherState.OPENING;
        // A jaw at x 0 starts at 0, and the full opening then takes the 0.1 s duration.
        float timer = (rightCrusherObj.transform.localPosition.x - CLOSED_X_POS) / (OPENED_X_POS - CLOSED_X_POS);
        while (timer < 1 && state == CrusherState.OPENING) {
            timer += Time.deltaTime / duration;
            leftCrusherObj.transform.localPosition = Vector2.Lerp(new Vector2(-CLOSED_X_POS, 0), new Vector2(-OPENED_X_POS, 0), timer);
            rightCrusherObj.transform.localPosition = Vector2.Lerp(new Vector2(CLOSED_X_POS, 0), new Vector2(OPENED_X_POS, 0), timer);
            yield return null;
        }
        // Left as it is if a new press switched the state to CLOSING. waitToClose is still
        // cleared, so the next release can queue an open.
        if (state == CrusherState.OPENING) {
            state = CrusherState.OPEN;
        }
        waitToClose = false;
    }
}
