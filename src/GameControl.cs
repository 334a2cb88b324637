/*
 * Holds the player's saved progress in one long-lived component. It keeps stars per level,
 * power-up counts, highscore, currency, unlocked and selected crushers and bags, and the no-ads
 * marker. Awake keeps the first instance in the static gameControl and checks that product ids in
 * Crushers.ALL_CRUSHERS and Bags.ALL_BAGS are distinct, because every lookup returns the first
 * match. OnEnable reads two BinaryFormatter files from Application.persistentDataPath. The first
 * is an int-keyed dictionary for stars and power-ups, read through DataRetriever so that bad
 * entries fall back to defaults. The second is a GameData snapshot for the rest.
 * OnApplicationPause(true), also called from OnDisable, writes both files back.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Linq;
using UnityEngine;

public class GameControl : MonoBehaviour {

    /// <summary>
    /// Keys into the dictionary file; OnEnable and OnApplicationPause must use the same values, or
    /// saved entries are read back as defaults.
    /// </summary>
    private const int DATA_KEY_STARS_FOR_LEVELS = 1;

    private const int DATA_KEYS_POWER_UP_GOLD = 69;
    private const int DATA_KEYS_POWER_UP_ROCK = 70;
    private const int DATA_KEYS_POWER_UP_LIFE = 71;

    public const string ID_POWER_UP_GOLD = "POWER_UP_GOLD";
    public const string ID_POWER_UP_ROCK = "POWER_UP_ROCK";
    public const string ID_POWER_UP_LIFE = "POWER_UP_LIFE";

    /// <summary>
    /// IsNoAdsActive compares noAds against this value, so any other stored number, including the
    /// default 0, counts as not active.
    /// </summary>
    public const int NO_ADS_PURCHASE_ID = 976145;

    public const int WATCH_AD_REWARD_VALUTA = 100;

    /// <summary>
    /// File names appended to Application.persistentDataPath; the leading slash supplies the path
    /// separator.
    /// </summary>
    private const string GAM_DAT_PATH = "/GameData.dat";

    private const string DCT_DAT_PATH = "/DictData.dat";

    /// <summary>
    /// Set by Awake to the surviving instance; GameManager and the power-up tiles reach the saved
    /// state through it.
    /// </summary>
    public static GameControl gameControl;

    public Crusher selectedCrusher;
    public Bag selectedBag;

    private int highscore;
    /// <summary>
    /// Serialized so the Inspector can give a starting value; OnEnable overwrites it whenever the
    /// game data file exists.
    /// </summary>
    [SerializeField]
    private int valuta;

    [SerializeField]
    private List<string> unlockedCrusherIds;
    [SerializeField]
    private List<string> unlockedBagIds;

    private int amountPowerUpGold;
    private int amountPowerUpRock;
    private int amountPowerUpLife;

    /// <summary>
    /// Maps level number to best star count. LevelCompletedWithStars only ever stores 1 to 3, so a
    /// key it adds marks a level finished with at least one star.
    /// </summary>
    private Dictionary<int, int> starsForLevels = new Dictionary<int, int>();

    [SerializeField]
    private int noAds;

    private Level test;

    /// <summary>
    /// Finds the highest level with a positive star count and returns the level after it, capped at
    /// LevelsManager.LEVEL_COUNT. With no stars it returns 1; if LEVEL_COUNT were 20 and level 20
    /// had stars, it would return 20 rather than 21.
    /// </summary>
    public int GetMaxPlayableLevel() {
        int maxCompletedLevel = 0;
        foreach (int level in starsForLevels.Keys) {
            if (level > maxCompletedLevel && starsForLevels[level] > 0) {
                maxCompletedLevel = level;
            }
        }
        return maxCompletedLevel < LevelsManager.LEVEL_COUNT ? maxCompletedLevel + 1 : LevelsManager.LEVEL_COUNT;
    }

    public int GetTotalStarsCollected() {
        int totalStars = 0;
        foreach (int value in starsForLevels.Values) {
            totalStars += value;
        }
        return totalStars;
    }

    /// <summary>
    /// A level with no entry gives 0, which GameManager.LevelFinished uses to pay the level reward
    /// only before the first recorded completion.
    /// </summary>
    public int GetStarsForLevel(int level) {
        return starsForLevels.ContainsKey(level) ? starsForLevels[level] : 0;
    }

    /// <summary>
    /// Clamps stars to 0..3, ignores a result of 0 and keeps only the best per level. Finishing
    /// with 2 after an earlier 3 leaves 3, and passing 5 stores 3.
    /// </summary>
    public void LevelCompletedWithStars(int level, int stars) {
        int starsAchieved = stars <= 0 ? 0 : stars >= 3 ? 3 : stars;
        if(starsAchieved <= 0) {
            return;
        }

        if (starsForLevels.ContainsKey(level)) {
            if (starsForLevels[level] < starsAchieved) {
                starsForLevels[level] = starsAchieved;
            }
        } else {
            starsForLevels.Add(level, starsAchieved);
        }
    }

    //#################################################################
    //Product functions
    //#################################################################
    public void SelectProductWithId(string id) {
        // Crushers are searched first, so an id shared by a crusher and a bag selects the crusher;
        // an id matching neither changes nothing.
        Crusher crusher = GetCrusherForId(id);
        if(crusher != null) {
            selectedCrusher = crusher;
        } else {
            Bag bag = GetBagForId(id);
            if(bag != null) {
                selectedBag = bag;
            }
        }
    }

    public bool IsProductWithIdSelected(string id) {
        return selectedCrusher.GetProductId() == id || selectedBag.GetProductId() == id;
    }

    /// <summary>
    /// Routes an id to the crusher list, the bag list or a power-up counter, in that order. Each
    /// power-up call adds one, while crusher and bag unlocks add an id at most once. Unknown ids
    /// are ignored.
    /// </summary>
    public void UnlockProductWithId(string id) {
        if (GetCrusherForId(id) != null) {
            UnlockCrusherWithId(id);
        } else if(GetBagForId(id) != null) {
            UnlockBagWithId(id);
        } else {
            if (id.Equals(ID_POWER_UP_GOLD)) {
                amountPowerUpGold++;
            } else if(id.Equals(ID_POWER_UP_ROCK)) {
                amountPowerUpRock++;
            } else if (id.Equals(ID_POWER_UP_LIFE)) {
                amountPowerUpLife++;
            }
        }
    }

    public int GetAmountPowerUpGold() {
        return amountPowerUpGold;
    }

    public int GetAmountPowerUpRock() {
        return amountPowerUpRock;
    }

    public int GetAmountPowerUpLife() {
        return amountPowerUpLife;
    }

    /// <summary>
    /// GameManager.StartLevel calls these once per activated power-up unless the setup makes
    /// power-ups free.
    /// </summary>
    public void PowerUpGoldUsed() {
        amountPowerUpGold--;
    }

    public void PowerUpRockUsed() {
        amountPowerUpRock--;
    }

    public void PowerUpLifeUsed() {
        amountPowerUpLife--;
    }

    public int GetHighscore() {
        return highscore;
    }

    /// <summary>
    /// Keeps the maximum, so a lower or equal score leaves the record unchanged.
    /// </summary>
    public void SetHighscore(int score) {
        if (score > highscore) {
            highscore = score;
        }
    }

    public int GetValuta() {
        return valuta;
    }

    public void AddValuta(int amount) {
        valuta += amount;
    }

    /// <summary>
    /// No balance check here; GamePowerUpSelectBehaviour compares GetValuta with the price before
    /// calling this.
    /// </summary>
    public void SubstractValuta(int amount) {
        valuta -= amount;
    }

    /// <summary>
    /// Linear search that returns the first crusher whose product id equals id, or null;
    /// CheckCrusherIds makes that first match the only one.
    /// </summary>
    public Crusher GetCrusherForId(string id) {
        foreach(Crusher crusher in Crushers.ALL_CRUSHERS) {
            if(string.Equals(id, crusher.GetProductId())) {
                return crusher;
            }
        }
        return null;
    }

    public void UnlockCrusherWithId(string id) {
        // Adding only absent ids keeps GetAmountOfCrushersUnlocked a count of distinct crushers.
        if (!unlockedCrusherIds.Contains(id)) {
            unlockedCrusherIds.Add(id);
        }
    }

    public bool IsCrusherWithIdUnlocked(string id) {
        return unlockedCrusherIds.Contains(id);
    }

    public int GetAmountOfCrushersUnlocked() {
        return unlockedCrusherIds.Count;
    }

    public Bag GetBagForId(string id) {
        foreach (Bag bag in Bags.ALL_BAGS) {
            if (string.Equals(id, bag.GetProductId())) {
                return bag;
            }
        }
        return null;
    }

    public void UnlockBagWithId(string id) {
        // Adding only absent ids keeps GetAmountOfBagsUnlocked a count of distinct bags.
        if (!unlockedBagIds.Contains(id)) {
            unlockedBagIds.Add(id);
        }
    }

    public bool IsBagWithIdUnlocked(string id) {
        return unlockedBagIds.Contains(id);
    }

    public int GetAmountOfBagsUnlocked() {
        return unlockedBagIds.Count;
    }

    public bool IsProductWithIdUnlocked(string id) {
        return IsCrusherWithIdUnlocked(id) || IsBagWithIdUnlocked(id);
    }

    /// <summary>
    /// The marker reaches disk only when OnApplicationPause next writes GameData.
    /// </summary>
    public void NoAdsPurchased() {
        noAds = NO_ADS_PURCHASE_ID;
    }

    public bool IsNoAdsActive() {
        return noAds == NO_ADS_PURCHASE_ID;
    }

    /// <summary>
    /// The first instance survives scene loads and becomes gameControl, and a later copy destroys
    /// its own GameObject. Both still run the id checks, which throw at startup if two catalogue
    /// entries share an id.
    /// </summary>
    private void Awake() {
        if (gameControl == null) {
            DontDestroyOnLoad(gameObject);
            gameControl = this;
        } else if (gameControl != this) {
            Destroy(gameObject);
        }
        CheckCrusherIds();
        CheckBagIds();
    }

    private void CheckCrusherIds() {
        // Compares each pair (i, j) with i < j once, so four crushers need six comparisons. The
        // outer bound stops at Length - 1 because the last index has no later partner.
        for (int i = 0; i < Crushers.ALL_CRUSHERS.Length - 1; i++) {
            Crusher crusher = Crushers.ALL_CRUSHERS[i];
            for (int j = i + 1; j < Crushers.ALL_CRUSHERS.Length; j++) {
                if (string.Equals(crusher.GetProductId(), Crushers.ALL_CRUSHERS[j].GetProductId())) {
                    throw new System.Exception("Crushers found with duplicate id (" + crusher.GetProductId() + ")");
                }
            }
        }
    }

    private void CheckBagIds() {
        for (int i = 0; i < Bags.ALL_BAGS.Length - 1; i++) {
            Bag bag = Bags.ALL_BAGS[i];
            for (int j = i + 1; j < Bags.ALL_BAGS.Length; j++) {
                if (string.Equals(bag.GetProductId(), Bags.ALL_BAGS[j].GetProductId())) {
                    throw new System.Exception("Bags found with duplicate id (" + bag.GetProductId() + ")");
                }
            }
        }
    }

    /// <summary>
    /// Unity runs this after Awake and again on each re-enable. Each file is optional: when it is
    /// absent, the fields keep their current values. Afterwards a missing or empty unlock list is
    /// replaced by one holding only the default product, which also becomes the selection, so a
    /// first run starts with the default crusher and crate.
    /// </summary>
    private void OnEnable() {
        if (File.Exists(Application.persistentDataPath + DCT_DAT_PATH)) {
            var bf = new BinaryFormatter();
            using FileStream dictFile = File.Open(Application.persistentDataPath + DCT_DAT_PATH, FileMode.Open);
            Dictionary<int, object> dict = (Dictionary<int, object>)bf.Deserialize(dictFile);
            dictFile.Close();

            // A missing key or a value of another type yields an empty star table, or one of each
            // power-up.
            starsForLevels = new DataRetriever<Dictionary<int, int>>().TryGetValue(DATA_KEY_STARS_FOR_LEVELS, dict, new Dictionary<int, int>());

            DataRetriever<int> intGetter = new DataRetriever<int>();
            amountPowerUpGold = intGetter.TryGetValue(DATA_KEYS_POWER_UP_GOLD, dict, 1);
            amountPowerUpRock = intGetter.TryGetValue(DATA_KEYS_POWER_UP_ROCK, dict, 1);
            amountPowerUpLife = intGetter.TryGetValue(DATA_KEYS_POWER_UP_LIFE, dict, 1);
        }

        if (File.Exists(Application.persistentDataPath + GAM_DAT_PATH)) {
            var bf = new BinaryFormatter();
            using FileStream file = File.Open(Application.persistentDataPath + GAM_DAT_PATH, FileMode.Open);
            GameData data = (GameData)bf.Deserialize(file);
            file.Close();

            // These replace the Inspector values, including valuta and the serialized unlock
            // lists.
            selectedCrusher = data.selectedCrusher;
            selectedBag = data.selectedBag;
            highscore = data.highscore;
            valuta = data.valuta;
            unlockedCrusherIds = data.unlockedCrusherIds;
            unlockedBagIds = data.unlockedBagIds;
            noAds = data.noAds;
        }

        if(unlockedCrusherIds == null || unlockedCrusherIds.Count == 0) {
            unlockedCrusherIds = new List<string>();
            UnlockCrusherWithId(Crushers.CRUSHER_DEFAULT.GetProductId());
            selectedCrusher = Crushers.CRUSHER_DEFAULT;
        }

        if (unlockedBagIds == null || unlockedBagIds.Count == 0) {
            unlockedBagIds = new List<string>();
            UnlockBagWithId(Bags.CRATE_DEFAULT.GetProductId());
            selectedBag = Bags.CRATE_DEFAULT;
        }
    }

    /// <summary>
    /// Only the pausing call saves; resuming does nothing. File.Create rewrites both files whole,
    /// under the same keys that OnEnable reads.
    /// </summary>
    private void OnApplicationPause(bool pauseState) {
        if (pauseState) {
            var bf = new BinaryFormatter();
            var dictionary = new Dictionary<int, object> {
                { DATA_KEY_STARS_FOR_LEVELS, starsForLevels },
                { DATA_KEYS_POWER_UP_GOLD , amountPowerUpGold },
                { DATA_KEYS_POWER_UP_ROCK, amountPowerUpRock},
                { DATA_KEYS_POWER_UP_LIFE, amountPowerUpLife }
            };

            FileStream dictFile = File.Create(Application.persistentDataPath + DCT_DAT_PATH);
            bf.Serialize(dictFile, dictionary);
            dictFile.Close();

            FileStream file = File.Create(Application.persistentDataPath + GAM_DAT_PATH);
            GameData data = new GameData(selectedCrusher, selectedBag, highscore, valuta, unlockedCrusherIds, unlockedBagIds, noAds);
            bf.Serialize(file, data);
            file.Close();
        }
    }

    private void OnDisable() {
        // Reuses the pause save so that state is written whenever the component is disabled.
        OnApplicationPause(true);
    }
}

/// <summary>
/// Snapshot stored in GameData.dat. BinaryFormatter serializes the whole object graph, so the
/// Crusher and Bag objects it references must be serializable too.
/// </summary>
[System.Serializable]
class GameData {
    public Crusher selectedCrusher;
    public Bag selectedBag;

    public int highscore;
    public int valuta;

    public List<string> unlockedCrusherIds;
    public List<string> unlockedBagIds;

    public int noAds;

    public GameData(Crusher selectedCrusher, Bag selectedBag, int highscore, int valuta, List<string> unlockedCrusherIds, List<string> unlockedBagIds, int noAds) {
        this.selectedCrusher = selectedCrusher;
        this.selectedBag = selectedBag;
        this.highscore = highscore;
        this.valuta = valuta;
        this.unlockedCrusherIds = unlockedCrusherIds;
        this.unlockedBagIds = unlockedBagIds;
        this.noAds = noAds;
    }
}

/// <summary>
/// Casts dict[key] to T and returns defaultValue on any exception, which covers both a missing key
/// and a stored value of another type.
/// </summary>
class DataRetriever<T> {

    public T TryGetValue(int key, Dictionary<int, object> dict, T defaultValue) {
        try {
            return (T)dict[key];
        } catch {
            return defaultValue;
        }
    }
}
