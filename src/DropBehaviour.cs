/*
 * Removes a falling drop when it reaches the bag or leaves the field, and crushes it when both
 * crusher jaws touch it inside the crush band. Each crushed drop plays a crumble scaled by its
 * size tag, or an explosion for a bomb, then destroys itself.
 */
using System;
using UnityEngine;

public class DropBehaviour : MonoBehaviour
{
    private bool touchingLeftCrusher = false;
    private bool touchingRightCrusher = false;
    private void OnTriggerEnter2D(Collider2D collision) {
        if (string.Equals(collision.gameObject.tag, "Bag")) {
            Destroy(gameObject);
        } else if (string.Equals(collision.gameObject.tag, "OutOfField")) {
            Destroy(gameObject);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        if (string.Equals(collision.gameObject.tag, "LeftCrusher")) {
            touchingLeftCrusher = true;
        } else if (string.Equals(collision.gameObject.tag, "RightCrusher")) {
            touchingRightCrusher = true;
        }

        // Checked on every contact, so a drop already pressed against one jaw is crushed as soon
        // as the other jaw reaches it.
        if(touchingLeftCrusher && touchingRightCrusher) {
            if (transform.position.y < CrusherBehaviour.CRUSH_ROCKS_BETWEEN_Y_POSITIONS_UNDER) {
                if (transform.position.y > CrusherBehaviour.CRUSH_ROCKS_BETWEEN_Y_POSITIONS_ABOVE) {
                    // Small plays at 0.5, medium at 0.75 and large at full volume. Any other tag
                    // is destroyed without a sound.
                    if (gameObject.tag == "RockSmall" || gameObject.tag == "GoldSmall") {
                        AudioManager.instance.PlaySound("crumble", 0.5f);
                    } else if (gameObject.tag == "RockMedium" || gameObject.tag == "GoldMedium") {
                        AudioManager.instance.PlaySound("crumble", 0.75f);
                    } else if (gameObject.tag == "RockLarge" || gameObject.tag == "GoldLarge") {
                        AudioManager.instance.PlaySound("crumble");
                    } else if (gameObject.tag == "Bomb") {
                        AudioManager.instance.PlaySound("explosion");
                    }
                    Destroy(gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Clearing the flag keeps a drop that slid off one jaw from being crushed later by the other
    /// jaw alone.
    /// </summary>
    private void OnCollisionExit2D(Collision2D collision) {
        if (string.Equals(collision.gameObject.tag, "LeftCrusher")) {
            touchingLeftCrusher = false;
        } else if (string.Equals(collision.gameObject.tag, "RightCrusher")) {
            touchingRightCrusher = false;
        }
    }
}
