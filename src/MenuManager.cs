using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the level list, keeps its buttons and stars current and starts the game the player picks.
/// </summary>
public class MenuManager : MonoBehaviour
{
    [SerializeField]
    private GameObject levelsScrollContentViewObj;
    [SerializeField]
    private GameObject totalStarsTextObj;
    [SerializeField]
    private GameObject levelButtonPrefab;

    /// <summary>
    /// The game opens on the menu.
    /// </summary>
    private void Start()
    {
        OnCanvasOpened();
    }

    public void OnCanvasOpened()
    {
        // The list is built only on the first opening; later openings refresh it.
        if (levelsScrollContentViewObj.transform.childCount == 0)
        {
            InitializeLevelsScrollView();
        }

        int maxPlayableLevel = GameControl.gameControl.GetMaxPlayableLevel();
        for (int levelNr = 1; levelNr <= LevelsManager.LEVEL_COUNT; levelNr++)
        {
            Transform levelButton = levelsScrollContentViewObj.transform.GetChild(levelNr - 1);
            levelButton.GetComponent<Button>().interactable = levelNr <= maxPlayableLevel;

            int stars = GameControl.gameControl.GetStarsForLevel(levelNr);
            levelButton.Find("StarOne").gameObject.SetActive(stars >= 1);
            levelButton.Find("StarTwo").gameObject.SetActive(stars >= 2);
            levelButton.Find("StarThree").gameObject.SetActive(stars >= 3);
        }
        totalStarsTextObj.GetComponent<Text>().text = GameControl.gameControl.GetTotalStarsCollected().ToString();
    }

    private void InitializeLevelsScrollView()
    {
        for (int levelNr = 1; levelNr <= LevelsManager.LEVEL_COUNT; levelNr++)
        {
            GameObject levelButton = Instantiate(levelButtonPrefab, levelsScrollContentViewObj.transform);
            levelButton.name = "Level" + levelNr;
            levelButton.GetComponentInChildren<Text>().text = levelNr.ToString();
            // A local copy, so each listener keeps its own level number.
            int selectedLevel = levelNr;
            levelButton.GetComponent<Button>().onClick.AddListener(() => OnLevelButtonClicked(selectedLevel));
        }
    }

    private void OnLevelButtonClicked(int levelNr)
    {
        OpenGameCanvas();
        GetComponent<GameManager>().LevelSelected(levelNr);
    }

    public void OnQuickPlayButtonClicked()
    {
        OpenGameCanvas();
        GetComponent<GameManager>().StartQuickPlay();
    }

    private void OpenGameCanvas()
    {
        GetComponent<CanvasManager>().SetMenuCanvas(false);
        GetComponent<CanvasManager>().SetGameCanvas(true);
    }
}
