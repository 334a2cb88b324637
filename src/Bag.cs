using System;
using UnityEngine;

[System.Serializable]
public class Bag : MyProduct {

	public const string ID_PREFIX = "bag";

	private const string BAG_SPRITE_DIR = "Bags/";
	/// <summary>
	/// Store sprite names passed to the constructor are looked up under "Bags/_StoreSprites/".
	/// </summary>
	private const string BAG_STORE_SPRITE_DIR = BAG_SPRITE_DIR + "_StoreSprites/";

	private int prefabPosition;

	public Bag(string productId, int cost, int prefabPosition, params string[] storeSpriteNames) : base(productId, cost, BAG_STORE_SPRITE_DIR, storeSpriteNames) {
		this.prefabPosition = prefabPosition;
	}

	public int GetPrefabPosition() {
		return prefabPosition;
	}
}
