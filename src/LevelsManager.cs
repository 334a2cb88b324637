using UnityEngine;

/// <summary>
/// Builds the levels from their number with one rule, so they get harder as the number rises. Level -1 is
/// quick play; numbers outside 1 to LEVEL_COUNT have no level.
/// </summary>
public class LevelsManager {

    public const int QUICK_PLAY_LEVEL_NR = -1;
    public const int LEVEL_COUNT = 75;

    private const float START_LIFES = 3f;
    private const float MAX_LIFES = 5f;
    private const int WORTH_SMALL_GOLD = 5;
    private const int WORTH_MEDIUM_GOLD = 10;
    private const int WORTH_LARGE_GOLD = 20;
    private const float DAMAGE_SMALL_ROCK = 0.5f;
    private const float DAMAGE_MEDIUM_ROCK = 1f;
    private const float DAMAGE_LARGE_ROCK = 1.5f;
    private const float LIFE_HEAL = 1f;

    // Every 15 levels the mine changes name.
    private static readonly string[] MINE_NAMES = { "DUSTY CREEK", "COPPER HILLS", "BLACK CANYON", "RATTLESNAKE PASS", "EL DORADO" };

    public Level GetLevel(int levelNr) {
        if (levelNr == QUICK_PLAY_LEVEL_NR) {
            // Quick play has no goal, so the score shows bare, and no reward; it speeds up as it goes.
            return new Level(levelNr, "QUICK PLAY", START_LIFES, MAX_LIFES, 0, 1.6f, 0.8f, 0.05f,
                0.55f, 0.5f, 0.3f, 0.2f,
                0.3f, 0.4f, 0.35f, 0.25f,
                0.1f, 0.05f,
                WORTH_SMALL_GOLD, WORTH_MEDIUM_GOLD, WORTH_LARGE_GOLD,
                DAMAGE_SMALL_ROCK, DAMAGE_MEDIUM_ROCK, DAMAGE_LARGE_ROCK, START_LIFES, LIFE_HEAL, 0);
        }
        if (levelNr < 1 || levelNr > LEVEL_COUNT) {
            return null;
        }

        // 0 for the first level, 1 for the last.
        float difficulty = (levelNr - 1) / (float)(LEVEL_COUNT - 1);
        string name = MINE_NAMES[(levelNr - 1) * MINE_NAMES.Length / LEVEL_COUNT] + " " + ((levelNr - 1) % (LEVEL_COUNT / MINE_NAMES.Length) + 1);
        // The group rates add up to 1, and so do the size rates within each group.
        float goldDropRate = 0.6f - 0.2f * difficulty;
        float rockDropRate = 0.3f + 0.1f * difficulty;
        float bombDropRate = 0.05f + 0.1f * difficulty;
        float lifeDropRate = 1f - goldDropRate - rockDropRate - bombDropRate;
        float rockSmallDropRate = 0.5f - 0.25f * difficulty;
        float rockLargeDropRate = 0.2f + 0.25f * difficulty;

        return new Level(levelNr, name, START_LIFES, MAX_LIFES, 50 + 10 * (levelNr - 1), 2f - difficulty, 1f - 0.6f * difficulty, 0.02f + 0.03f * difficulty,
            goldDropRate, 0.5f, 0.3f, 0.2f,
            rockDropRate, rockSmallDropRate, 0.3f, rockLargeDropRate,
            bombDropRate, lifeDropRate,
            WORTH_SMALL_GOLD, WORTH_MEDIUM_GOLD, WORTH_LARGE_GOLD,
            DAMAGE_SMALL_ROCK, DAMAGE_MEDIUM_ROCK, DAMAGE_LARGE_ROCK, START_LIFES, LIFE_HEAL, 50 + 5 * (levelNr - 1));
    }
}
