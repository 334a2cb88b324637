/*
 * Fixed catalog of seven crusher products for the shop. Each is built with an id, a price, a
 * further index and three sprite names ending in Open, Half and Closed. The order of ALL_CRUSHERS
 * is the order of the shop list and the index that GetListPositionOfProduct reports.
 */
using UnityEngine;

public class Crushers
{
    /// <summary>
    /// Price 0 makes the default the only free crusher; the rest rise from 1000 in steps of 500.
    /// </summary>
    public static readonly Crusher CRUSHER_DEFAULT = new Crusher(Crusher.ID_PREFIX + 1, 0, 0, "DefaultCrusherOpen", "DefaultCrusherHalf", "DefaultCrusherClosed");
    public static readonly Crusher CRUSHER_WOOD_SPIKES = new Crusher(Crusher.ID_PREFIX + 2, 1000, 1, "WoodSpikesCrusherOpen", "WoodSpikesCrusherHalf", "WoodSpikesCrusherClosed");
    public static readonly Crusher CRUSHER_HYDRO_PRESS = new Crusher(Crusher.ID_PREFIX + 3, 1500, 2, "HydroPressCrusherOpen", "HydroPressCrusherHalf", "HydroPressCrusherClosed");
    public static readonly Crusher CRUSHER_HIGH_FIVE = new Crusher(Crusher.ID_PREFIX + 4, 2000, 3, "HighFiveCrusherOpen", "HighFiveCrusherHalf", "HighFiveCrusherClosed");
    public static readonly Crusher CRUSHER_BOXING_GLOVES = new Crusher(Crusher.ID_PREFIX + 5, 2500, 4, "BoxingGlovesCrusherOpen", "BoxingGlovesCrusherHalf", "BoxingGlovesCrusherClosed");
    public static readonly Crusher CRUSHER_HEART = new Crusher(Crusher.ID_PREFIX + 6, 3000, 5, "HeartCrusherOpen", "HeartCrusherHalf", "HeartCrusherClosed");
    public static readonly Crusher CRUSHER_MJOLNIR = new Crusher(Crusher.ID_PREFIX + 7, 3500, 6, "MjolnirCrusherOpen", "MjolnirCrusherHalf", "MjolnirCrusherClosed");

    /// <summary>
    /// Static initializers run in textual order, so this array must stay below the fields it lists
    /// or it would hold nulls.
    /// </summary>
    public static readonly Crusher[] ALL_CRUSHERS = { CRUSHER_DEFAULT, CRUSHER_WOOD_SPIKES, CRUSHER_HYDRO_PRESS, CRUSHER_HIGH_FIVE, CRUSHER_BOXING_GLOVES, CRUSHER_HEART, CRUSHER_MJOLNIR};
}
