/*
 * Fills a purchase confirmation dialog from one product and forwards each button click, paired
 * with that product, to the callback passed to Initialize. Initialize must run before any button
 * handler fires, because the handlers call the stored callback and pass the stored product. The
 * dialog shows the product's cost, hides the money option when no price string is given, and
 * blocks the currency option when the balance is too low. Crusher products get a larger layout and
 * a looping sprite animation; every other product shows its first store sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPurchasePanel : MonoBehaviour {

	#region Serialized Unity Fields

	[SerializeField]
	private GameObject containerPanel;

	[SerializeField]
	private GameObject buyWithValutaButton;

	[SerializeField]
	private GameObject buyWithMoneyButton;

	[SerializeField]
	private GameObject ValutaPricePanel;

	[SerializeField]
	private GameObject amountOfValutaTextObject;

	[SerializeField]
	private GameObject moneyPriceTextObject;

	[SerializeField]
	private GameObject productSpriteObject;

	#endregion

	MyProduct product;

	private System.Action<ConfirmPurchaseEvent, MyProduct> onButtonClicked;

	public void Initialize(MyProduct product, string price, System.Action<ConfirmPurchaseEvent, MyProduct> onButtonClicked) {
		this.product = product;
		this.onButtonClicked = onButtonClicked;

		amountOfValutaTextObject.GetComponent<Text>().text = product.GetCost().ToString();

		// A null or empty price removes the buy-with-money button entirely rather than leaving
		// blank price text.
		if (price != null && price.Length > 0) {
			moneyPriceTextObject.GetComponent<Text>().text = price;
		} else {
			buyWithMoneyButton.SetActive(false);
		}

		// Only the Button component is turned off, so the button stays visible but unclickable
		// while the balance is below the cost, e.g. a balance of 40 against a cost of 50.
		buyWithValutaButton.GetComponent<Button>().enabled = GameControl.gameControl.GetValuta() >= product.GetCost();

		// This is an exact type match, so a subclass of Crusher takes the static-sprite branch.
		if (product.GetType() == typeof(Crusher)) {
			productSpriteObject.GetComponent<RectTransform>().sizeDelta = new Vector2(220.0f, 82.5f);
			containerPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(240.0f, 175.0f);
			StartCoroutine(StartGifAnimation());
		} else {
			
			productSpriteObject.GetComponent<Image>().sprite = product.GetStoreSprites()[0];
		}

		// These three power-up ids get their image tint set to opaque white.
		if (product.GetProductId().Equals(GameControl.ID_POWER_UP_GOLD) || product.GetProductId().Equals(GameControl.ID_POWER_UP_ROCK) || product.GetProductId().Equals(GameControl.ID_POWER_UP_LIFE)) {
			productSpriteObject.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
	}

	///<summary>Is called when the cancelPurchase button is clicked.</summary>
	public void OnCancelPurchaseButtonClicked() {
		onButtonClicked(ConfirmPurchaseEvent.PURCHASE_CANCEL, product);
	}

	///<summary>Is called when the buy with diamonds button is clicked.</summary>
	public void OnBuyWithDiamondsButtonClicked() {
		onButtonClicked(ConfirmPurchaseEvent.PURCHASE_WITH_FLIES, product);
	}

	///<summary>Is called when the buy with money button is clicked.</summary>
	public void OnBuyWithMoneyButtonClicked() {
		onButtonClicked(ConfirmPurchaseEvent.PURCHASE_WITH_MONEY, product);
	}

	/// <summary>
	/// Starts the gif animation.
	/// </summary>
	/// <returns>The gif animation.</returns>
	private System.Collections.IEnumerator StartGifAnimation() {
		Sprite[] sprites = product.GetStoreSprites();
		Image spriteRend = productSpriteObject.GetComponent<Image>();
		int index = 0;

		// Unscaled waits keep the animation running when timeScale is 0. With three sprites, frame
		// 0 shows for 0.7s, frame 1 for 0.2s and frame 2 for 0.7s, then the cycle repeats.
		while (this.gameObject != null) {
			spriteRend.sprite = sprites[index];
			yield return new WaitForSecondsRealtime(0.2f);

			if (index == 0) {
				yield return new WaitForSecondsRealtime(0.5f);
			}

			index++;

			if (index >= sprites.Length) {
				yield return new WaitForSecondsRealtime(0.5f);
				index = 0;
			}
		}
	}

}
