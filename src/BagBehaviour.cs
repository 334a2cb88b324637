/*
 * Sends each drop that enters the bag's trigger to GameManager, choosing the handler from the
 * drop's tag.
 */
using System;
using UnityEngine;

public class BagBehaviour : MonoBehaviour {
    private GameManager gameManager;
    public void InitializeGameManager(GameManager gameManager) {
        this.gameManager = gameManager;
    }
    /// <summary>
    /// Gold and rock match on part of the tag, so sized tags such as "GoldSmall" pass through whole
    /// to GameManager. Bomb and Life must match exactly. A tag containing both "Gold" and "Rock"
    /// counts as gold.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject.tag.Contains("Gold")) {
            gameManager.OnGoldCollected(collision.gameObject.tag);
        } else if (collision.gameObject.tag.Contains("Rock")) {
            gameManager.OnRockCollected(collision.gameObject.tag);
        } else if (string.Equals(collision.gameObject.tag, "Bomb")) {
            gameManager.OnBombCollected();
        } else if (string.Equals(collision.gameObject.tag, "Life")) {
            gameManager.OnLifeCollected();
        } else {
            Debug.Log("BagBehaviour has no implementation for trigger with: " + collision.gameObject.tag);
        }
    }
}
