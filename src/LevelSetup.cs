/*
 * Records which of three power-ups are switched on for a level and whether power-ups are free, all
 * fixed at construction and exposed through get-only properties.
 */
using UnityEngine;

public class LevelSetup {
    private bool powerUpOneActivated;
    private bool powerUpTwoActivated;
    private bool powerUpThreeActivated;
    private bool freePowerUpsActive;

    /// <summary>
    /// The three-argument form always leaves free power-ups off; use the four-argument form to
    /// switch them on.
    /// </summary>
    public LevelSetup(bool powerUpOne, bool powerUpTwo, bool powerUpThree) {
        powerUpOneActivated = powerUpOne;
        powerUpTwoActivated = powerUpTwo;
        powerUpThreeActivated = powerUpThree;
        freePowerUpsActive = false;
    }

    public LevelSetup(bool powerUpOne, bool powerUpTwo, bool powerUpThree, bool freePowerUpsActive) {
        powerUpOneActivated = powerUpOne;
        powerUpTwoActivated = powerUpTwo;
        powerUpThreeActivated = powerUpThree;
        this.freePowerUpsActive = freePowerUpsActive;
    }

    public bool PowerUpOneActivated
    {
        get { return powerUpOneActivated; }
    }

    public bool PowerUpTwoActivated
    {
        get { return powerUpTwoActivated; }
    }

    public bool PowerUpThreeActivated
    {
        get { return powerUpThreeActivated; }
    }

    public bool FreePowerUpsActive
    {
        get { return freePowerUpsActive; }
    }
}
