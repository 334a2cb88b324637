/*
 * A store product that loads its store sprites from a crusher subfolder and carries an integer
 * prefab position, which GetPrefabPosition returns unchanged.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Crusher : MyProduct {

	public const string ID_PREFIX = "crusher";

	private const string CRUSHER_SPRITE_DIR = "Crushers/";
	private const string SHAFT_SPRITE_DIR = CRUSHER_SPRITE_DIR + "_Shafts/";
	private const string CRUSHER_STORE_SPRITE_DIR = CRUSHER_SPRITE_DIR + "_StoreSprites/";

	private int prefabPosition;

	/// <summary>
	/// The confirmation panel reads element 0 of the store sprites, so at least one name is needed.
	/// </summary>
	public Crusher(string productId, int cost, int prefabPosition, params string[] storeSpriteNames) : base(productId, cost, CRUSHER_STORE_SPRITE_DIR, storeSpriteNames) {
		this.prefabPosition = prefabPosition;
	}

	public int GetPrefabPosition() {
		return prefabPosition;
	}
}
