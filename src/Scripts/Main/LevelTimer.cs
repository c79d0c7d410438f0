/*
 * Counts a level's time limit down, shows what remains as minutes and seconds, and tints the text
 * by the best medal threshold the elapsed time still meets. Activate loads the limit and
 * thresholds, and UpdateTimer ticks either by the frame delta or by a given amount. Initialize
 * copies the serialized medal colours into statics so other classes can reuse them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelTimer : MonoBehaviour
{
    [SerializeField] Text timerText;
    float time;
    float maxTime;

    float bronzeTime;
    float silverTime;
    float goldTime;

    [SerializeField] Color bronzeColor;
    [SerializeField] Color silverColor;
    [SerializeField] Color goldColor;

    /// <summary>
    /// Filled by Initialize so Level can colour its labels without holding a reference to this
    /// component.
    /// </summary>
    public static Color bronzeTimeColor;
    public static Color silverTimeColor;
    public static Color goldTimeColor;

    public bool UpdateTimer(float timeDelta = -1)
    {
        if (time > 0)
        {
            // A positive timeDelta replaces the frame delta, so the default of -1, or zero, means
            // a normal tick; the result is clamped so time never drops below 0.
            time = Mathf.Max(0, time - (timeDelta > 0 ? timeDelta : Time.deltaTime));
            timerText.text = TimeSpan.FromSeconds(time).ToString(@"mm\:ss");
            // Example: with a 90 s limit, 10.4 s used leaves 79.6, shown as 01:19 with 11 s
            // elapsed; with gold at 10 and silver at 20 the text turns silver.
            if (IsGold())
            {
                timerText.color = goldColor;
            } else if (IsSilver())
            {
                timerText.color = silverColor;
            } else if (IsBronze())
            {
                timerText.color = bronzeColor;
            } else {
                timerText.color = new Color(1, 1, 1, 1);
            }
        } else {
            return false;
        }
        // True only on the tick that reaches 0, because later calls take the early return of
        // false.
        return time == 0;
    }

    public bool IsGold() {
        return goldTime > 0 && GetElapsedTime() <= goldTime;
    }

    public bool IsSilver() {
        return silverTime > 0 && GetElapsedTime() <= silverTime;
    }

    public bool IsBronze() {
        return bronzeTime > 0 && GetElapsedTime() <= bronzeTime;
    }

    public int GetElapsedTime() {
        // Rounded up, so 10.4 s used counts as 11.
        return Mathf.CeilToInt(maxTime - time);
    }

    public void Initialize() 
    {
        LevelTimer.bronzeTimeColor = bronzeColor;
        LevelTimer.silverTimeColor = silverColor;
        LevelTimer.goldTimeColor = goldColor;
    }

    public void Activate(float time, float goldTime, float silverTime, float bronzeTime) 
    {
        this.time = time;
        this.maxTime = time;
        this.goldTime = goldTime;
        this.silverTime = silverTime;
        this.bronzeTime = bronzeTime;
    }
}
