/*
 * Spins this UI element about z at 500 degrees per second in unscaled time, so it still turns
 * while the game is paused.
 */
using UnityEngine;

public class LoadingCircle : MonoBehaviour {
    private RectTransform rectComponent;
    private float rotateSpeed = 500f;
    private void Start() {
        rectComponent = GetComponent<RectTransform>();
    }

    private void Update() {
        rectComponent.Rotate(0f, 0f, this.rotateSpeed * Time.unscaledDeltaTime);
    }
}
