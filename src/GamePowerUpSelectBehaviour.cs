/*
 * Drives one power-up tile, chosen by powerUpId 1 (gold), 2 (rock) or 3 (life). Setup shows the
 * owned count, or the price from PowerUpShopBehaviour when none is owned. Clicking a tile with no
 * stock first buys one if currency allows and refreshes the tile. Every other click toggles the
 * selection, tinting the tile green while selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GamePowerUpSelectBehaviour : MonoBehaviour, IPointerClickHandler {

    [SerializeField]
    private int powerUpId;

    private bool selected;

    public void Setup() {
        // Expects child objects PaddingPanel/AmountText and PaddingPanel/BuyPanel.
        GameObject amountObj = transform.Find("PaddingPanel").Find("AmountText").gameObject;
        GameObject buyObj = transform.Find("PaddingPanel").Find("BuyPanel").gameObject;

        if (GetAmount() > 0) {
            amountObj.SetActive(true);
            buyObj.SetActive(false);

            amountObj.GetComponent<Text>().text = GetAmount().ToString();
        } else {
            amountObj.SetActive(false);
            buyObj.SetActive(true);

            buyObj.GetComponentInChildren<Text>().text = GetPrice().ToString();
        }
    }

    /// <summary>
    /// A purchase only adds one to the stock, and the same click then selects the tile;
    /// GameManager.StartLevel takes the power-up from stock later. Without enough currency the
    /// click is ignored.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        if (GetAmount() <= 0) {
            if (GameControl.gameControl.GetValuta() >= GetPrice()) {
                PurchasePowerUp();
                Setup();
            } else {
                return;
            }
        }

        selected = !selected;
        if (selected) {
            GetComponent<Image>().color = new Color(0f, 1f, 0f, 0.4f);
        } else {
            GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.4f);
        }
    }

    public bool IsPowerUpSelected() {
        return selected;
    }

    public void ResetPowerUpSelected() {
        GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.4f);
        selected = false;
    }

    private int GetAmount() {
        if (powerUpId == 1) {
            return GameControl.gameControl.GetAmountPowerUpGold();
        } else if (powerUpId == 2){
            return GameControl.gameControl.GetAmountPowerUpRock();
        } else if (powerUpId == 3) {
            return GameControl.gameControl.GetAmountPowerUpLife();
        }

        return 0;
    }

    /// <summary>
    /// Pays GetPrice for the chosen power-up; an id outside 1 to 3 neither adds stock nor spends
    /// currency.
    /// </summary>
    private void PurchasePowerUp() {
        if (powerUpId == 1) {
            GameControl.gameControl.UnlockProductWithId(GameControl.ID_POWER_UP_GOLD);
            GameControl.gameControl.SubstractValuta(GetPrice());
        } else if (powerUpId == 2) {
            GameControl.gameControl.UnlockProductWithId(GameControl.ID_POWER_UP_ROCK);
            GameControl.gameControl.SubstractValuta(GetPrice());
        } else if (powerUpId == 3) {
            GameControl.gameControl.UnlockProductWithId(GameControl.ID_POWER_UP_LIFE);
            GameControl.gameControl.SubstractValuta(GetPrice());
        }
    }

    private int GetPrice() {
        if (powerUpId == 1) {
            return PowerUpShopBehaviour.PRICE_ONE;
        } else if (powerUpId == 2) {
            return PowerUpShopBehaviour.PRICE_TWO;
        } else if (powerUpId == 3) {
            return PowerUpShopBehaviour.PRICE_THREE;
        }
        return 0;
    }
}
