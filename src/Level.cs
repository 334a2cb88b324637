/*
 * Holds one level's fixed settings: its number and name, life limits, goal, spawn delay range,
 * drop rates for gold, rock, bomb and life items, gold worth, rock and bomb damage, heal amount
 * and reward. Every value is passed once through the constructor and read back through get-only
 * properties, so an instance cannot change after it is built. The class does no checking or
 * computing of its own; whatever reads these values decides what they mean.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Level {
    private int levelNr;
    private string name;
    private float startLifes;
    private float maxLifes;
    private int goal;
    /// <summary>
    /// The spawn delay is kept as a pair of bounds, and the constructor does not check that the
    /// minimum is below the maximum; values are stored exactly as passed.
    /// </summary>
    private float maxSpawnDelay;
    private float minSpawnDelay;
    private float incrementSpeedAfterDrop;
    /// <summary>
    /// The overall gold rate is stored apart from the small, medium and large rates, and nothing
    /// here relates them to each other or requires them to sum to any total.
    /// </summary>
    private float goldDropRate;
    private float goldSmallDropRate;
    private float goldMediumDropRate;
    private float goldLargeDropRate;

    private float rockDropRate;
    private float rockSmallDropRate;
    private float rockMediumDropRate;
    private float rockLargeDropRate;

    private float bombDropRate;
    private float lifeDropRate;

    /// <summary>
    /// Gold worth and the level reward are whole numbers, while lives, damage and heal are floats,
    /// so fractional damage or healing can be expressed but gold amounts cannot.
    /// </summary>
    private int worthSmallGold;
    private int worthMediumGold;
    private int worthLargeGold;

    private float damageSmallRock;
    private float damageMediumRock;
    private float damageLargeRock;
    private float bombDamage;

    private float lifeHeal;
    private int levelReward;

    /// <summary>
    /// Parameters are positional and many share a type, so swapping two floats still compiles; the
    /// order here is the only contract callers rely on, and adding a setting changes this signature
    /// for every caller.
    /// </summary>
    public Level(int levelNr, string name, float startLifes, float maxLifes, int goal, float maxSpawnDelay, float minSpawnDelay, float incrementSpeedAfterDrop, float goldDropRate, float goldSmallDropRate, float goldMediumDropRate, float goldLargeDropRate, float rockDropRate, float rockSmallDropRate, float rockMediumDropRate, float rockLargeDropRate, float bombDropRate, float lifeDropRate, int worthSmallGold, int worthMediumGold, int worthLargeGold, float damageSmallRock, float damageMediumRock, float damageLargeRock, float bombDamage, float lifeHeal, int levelReward) {
       this.levelNr = levelNr;
       this.name = name;
       this.startLifes = startLifes;
       this.maxLifes = maxLifes;
       this.goal = goal;
       this.maxSpawnDelay = maxSpawnDelay;
       this.minSpawnDelay = minSpawnDelay;
       this.incrementSpeedAfterDrop = incrementSpeedAfterDrop;
       this.goldDropRate = goldDropRate;
       this.goldSmallDropRate = goldSmallDropRate;
       this.goldMediumDropRate = goldMediumDropRate;
       this.goldLargeDropRate = goldLargeDropRate;
       this.rockDropRate = rockDropRate;
       this.rockSmallDropRate = rockSmallDropRate;
       this.rockMediumDropRate = rockMediumDropRate;
       this.rockLargeDropRate = rockLargeDropRate;
       this.bombDropRate = bombDropRate;
       this.lifeDropRate = lifeDropRate;
       this.worthSmallGold = worthSmallGold;
       this.worthMediumGold = worthMediumGold;
       this.worthLargeGold = worthLargeGold;
       this.damageSmallRock = damageSmallRock;
       this.damageMediumRock = damageMediumRock;
       this.damageLargeRock = damageLargeRock;
       this.bombDamage = bombDamage;
       this.lifeHeal = lifeHeal;
       this.levelReward = levelReward;
   }
   /// <summary>
   /// Each property only returns its field; with no setters, a Level keeps the same values for its
   /// whole lifetime.
   /// </summary>
   public int LevelNr
    {
        get { return levelNr; }
    }
    
    public string Name
    {
        get { return name; }
    }

    public float StartLifes
    {
        get { return startLifes; }
    }
    
    public float MaxLifes
    {
        get { return maxLifes; }
    }
    
    public int Goal
    {
        get { return goal; }
    }

    public float MaxSpawnDelay
    {
        get { return maxSpawnDelay; }
    }

    public float MinSpawnDelay
    {
        get { return minSpawnDelay; }
    }

    public float IncrementSpeedAfterDrop
    {
        get { return incrementSpeedAfterDrop; }
    }

    public float GoldDropRate
    {
        get { return goldDropRate; }
    }

    public float GoldSmallDropRate
    {
        get { return goldSmallDropRate; }
    }

    public float GoldMediumDropRate
    {
        get { return goldMediumDropRate; }
    }

    public float GoldLargeDropRate
    {
        get { return goldLargeDropRate; }
    }
    
    public float RockDropRate
    {
        get { return rockDropRate; }
    }

    public float RockSmallDropRate
    {
        get { return rockSmallDropRate; }
    }

    public float RockMediumDropRate
    {
        get { return rockMediumDropRate; }
    }

    public float RockLargeDropRate
    {
        get { return rockLargeDropRate; }
    }

    public float BombDropRate
    {
        get { return bombDropRate; }
    }

    public float LifeDropRate
    {
        get { return lifeDropRate; }
    }

    public int WorthSmallGold
    {
        get { return worthSmallGold; }
    }

    public int WorthMediumGold
    {
        get { return worthMediumGold; }
    }

    public int WorthLargeGold
    {
        get { return worthLargeGold; }
    }

    public float DamageSmallRock
    {
        get { return damageSmallRock; }
    }

    public float DamageMediumRock
    {
        get { return damageMediumRock; }
    }

    public float DamageLargeRock
    {
        get { return damageLargeRock; }
    }

    public float BombDamage
    {
        get { return bombDamage; }
    }

    public float LifeHeal
    {
        get { return lifeHeal; }
    }

    public int LevelReward
    {
        get { return levelReward; }
    }
}
