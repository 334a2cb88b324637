using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns the drops of a game above the field, between the open jaws, and removes them again.
/// </summary>
public class RockSpawnManager : MonoBehaviour
{
    private const float SPAWN_Y_POSITION = 6f;
    /// <summary>
    /// The open jaws leave a gap of one unit around x = 0; the largest drop stays clear of them.
    /// </summary>
    private const float SPAWN_X_RANGE = 0.3f;
    private const float START_DROP_SPEED = 2f;
    /// <summary>
    /// The gold power-up makes gold this much more likely, the rock power-up makes rocks this much as likely.
    /// </summary>
    private const float POWER_UP_GOLD_RATE_FACTOR = 1.5f;
    private const float POWER_UP_ROCK_RATE_FACTOR = 0.5f;

    /// <summary>
    /// One prefab per drop tag: GoldSmall, GoldMedium, GoldLarge, RockSmall, RockMedium, RockLarge, Bomb, Life.
    /// </summary>
    [SerializeField]
    private GameObject[] dropPrefabs;

    private List<GameObject> drops = new List<GameObject>();
    private Coroutine spawnCoroutine;

    public void InitRockSpawner(Level level, LevelSetup levelSetup)
    {
        spawnCoroutine = StartCoroutine(SpawnDrops(level, levelSetup));
    }

    private IEnumerator SpawnDrops(Level level, LevelSetup levelSetup)
    {
        GameManager gameManager = GetComponent<GameManager>();
        yield return new WaitUntil(() => gameManager.GetGameState() == GameState.Playing);

        // The delays run on scaled time, so nothing spawns while a finished game holds the time scale at 0.
        float dropSpeed = START_DROP_SPEED;
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(level.MinSpawnDelay, level.MaxSpawnDelay));

            GameObject drop = Instantiate(GetPrefabForTag(PickDropTag(level, levelSetup)));
            drop.transform.position = new Vector2(Random.Range(-SPAWN_X_RANGE, SPAWN_X_RANGE), SPAWN_Y_POSITION);
            drop.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, -dropSpeed);
            drops.RemoveAll(oldDrop => oldDrop == null);
            drops.Add(drop);
            dropSpeed += level.IncrementSpeedAfterDrop;
        }
    }

    private string PickDropTag(Level level, LevelSetup levelSetup)
    {
        float goldRate = levelSetup.PowerUpOneActivated ? level.GoldDropRate * POWER_UP_GOLD_RATE_FACTOR : level.GoldDropRate;
        float rockRate = levelSetup.PowerUpTwoActivated ? level.RockDropRate * POWER_UP_ROCK_RATE_FACTOR : level.RockDropRate;

        float pick = Random.Range(0f, goldRate + rockRate + level.BombDropRate + level.LifeDropRate);
        if (pick < goldRate)
        {
            return PickSize("Gold", level.GoldSmallDropRate, level.GoldMediumDropRate, level.GoldLargeDropRate);
        }
        pick -= goldRate;
        if (pick < rockRate)
        {
            return PickSize("Rock", level.RockSmallDropRate, level.RockMediumDropRate, level.RockLargeDropRate);
        }
        pick -= rockRate;
        return pick < level.BombDropRate ? "Bomb" : "Life";
    }

    private string PickSize(string kind, float smallRate, float mediumRate, float largeRate)
    {
        float pick = Random.Range(0f, smallRate + mediumRate + largeRate);
        if (pick < smallRate)
        {
            return kind + "Small";
        }
        return pick < smallRate + mediumRate ? kind + "Medium" : kind + "Large";
    }

    private GameObject GetPrefabForTag(string dropTag)
    {
        return System.Array.Find(dropPrefabs, prefab => prefab.tag == dropTag);
    }

    public void DestroyAllDropsBetweenCrushers()
    {
        foreach (GameObject drop in drops)
        {
            if (drop != null && drop.transform.position.y < CrusherBehaviour.CRUSH_ROCKS_BETWEEN_Y_POSITIONS_UNDER
                && drop.transform.position.y > CrusherBehaviour.CRUSH_ROCKS_BETWEEN_Y_POSITIONS_ABOVE)
            {
                Destroy(drop);
            }
        }
    }

    /// <summary>
    /// Waits a frame, so the drops are gone when the next game starts.
    /// </summary>
    public IEnumerator ResetSpawns()
    {
        DestroyAllSpawnsInstantly();
        yield return null;
    }

    public void DestroyAllSpawnsInstantly()
    {
        if (spawnCoroutine != null)
        {
            StopCoroutine(spawnCoroutine);
        }
        foreach (GameObject drop in drops)
        {
            if (drop != null)
            {
                Destroy(drop);
            }
        }
        drops.Clear();
    }
}
