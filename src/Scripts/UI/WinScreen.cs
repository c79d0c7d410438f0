/*
 * Fills the win page with the run's time, the level's best time and its thresholds, colored by
 * medal tier.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinScreen : UIPage
{
    [SerializeField] private GameObject nextLevelButton;
    [SerializeField] private Text yourTimeText;
    [SerializeField] private Text bestTimeText;
    [SerializeField] private Text levelTimeText;
    [SerializeField] private Text goldTimeText;
    [SerializeField] private Text silverTimeText;
    [SerializeField] private Text bronzeTimeText;

    private void Start()
    {
        bronzeTimeText.color = LevelTimer.bronzeTimeColor;
        silverTimeText.color = LevelTimer.silverTimeColor;
        goldTimeText.color = LevelTimer.goldTimeColor;
    }

    public void SetWinText(bool hasNextLevel, int time, Level level)
    {
        nextLevelButton.SetActive(hasNextLevel);
        yourTimeText.text = "Your Time: " + time.ToString("N0");
        bestTimeText.text = "Best Time: " + level.bestTime.ToString("N0");
        // Takes the best tier met: with gold 30, silver 45 and bronze 60, a time of 50 is
        // bronze-colored and 70 is white. The best-time text reuses this color, not its own tier.
        yourTimeText.color = time <= level.goldTime ? LevelTimer.goldTimeColor : time <= level.silverTime ? LevelTimer.silverTimeColor : time <= level.bronzeTime ? LevelTimer.bronzeTimeColor : new Color(1f, 1f, 1f, 1f);
        bestTimeText.color = yourTimeText.color;

        // A threshold of 0 or less hides its label, though its text is still set below.
        levelTimeText.gameObject.SetActive(level.time > 0);
        bronzeTimeText.gameObject.SetActive(level.bronzeTime > 0);
        silverTimeText.gameObject.SetActive(level.silverTime > 0);
        goldTimeText.gameObject.SetActive(level.goldTime > 0);

        levelTimeText.text = "Time Limit: " + level.time.ToString("N0");
        bronzeTimeText.text = "Bronze Time: " + level.bronzeTime.ToString("N0");
        silverTimeText.text = "Silver Time: " + level.silverTime.ToString("N0");
        goldTimeText.text = "Gold Time: " + level.goldTime.ToString("N0");
    }
}
