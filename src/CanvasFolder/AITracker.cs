/*
 * A single instance shows one bar per strategy of the AI behind a chosen unit. SetTarget unwraps
 * the unit's input source, and only an EasedInputSource wrapping a Behavior is accepted; any other
 * source leaves the previous target and bars as they were. It then resizes the bar list to the
 * strategy count and lays the bars out across the panel. Each frame, Update passes the behavior's
 * last scores to the bars by index, so the score array must be at least as long as the bar list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Responsible for rendering the AI tracker content.
/// </summary>
public class AITracker : MonoBehaviour
{
    /// <summary>
    /// Intstance for this singleton.
    /// </summary>
    public static AITracker instance;
    /// <summary>
    /// Prefab for the decision bar.
    /// </summary>
    [SerializeField]
    GameObject barPrefab;
    List<AITrackerBar> bars = new List<AITrackerBar>();
    Behavior currentBehavior;
    [SerializeField]
    Color[] colors;
    [SerializeField]
    RectTransform rt;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        if (currentBehavior == null)
            return;
        float[] values = currentBehavior.GetLastScores();

        if (values == null)
            return;
        
        for(int i = 0; i < bars.Count; i++)
        {
            bars[i].UpdateValue(values[i]);
        }
    }

    public void SetTarget(Unit unit)
    {
        InputSource source = unit.GetAI();

        if (!(source is EasedInputSource))
            return;

        EasedInputSource easedSource = (EasedInputSource) source;
            
        if (!(easedSource.GetBaseInput() is Behavior))
            return;
        
        Behavior behavior = (Behavior) easedSource.GetBaseInput();
        if (behavior == null)
            return;

        currentBehavior = behavior;
        Strategy[] strategies = currentBehavior.GetStrategies();

        int count = strategies.Length;
        //Remove unecessarry bars.
        for (int i = bars.Count - 1; i >= count; i--)
        {
            Destroy(bars[i].gameObject);
            bars.RemoveAt(i);
        }
        //Create new bars dynamically
        for (int i = 0; i < count; i++)
        {
            if (i >= bars.Count)
                bars.Add(Instantiate(barPrefab).GetComponent<AITrackerBar>());
            bars[i].SetColor(colors[i%colors.Length]);
            // The panel width is split evenly, so a panel 600 wide with 3 strategies gives bars
            // 200 wide and 100 shorter than the panel.
            bars[i].SetScale(new Vector2(rt.sizeDelta.x/count, rt.sizeDelta.y - 100));
            bars[i].SetTitleText(strategies[i].name);
            bars[i].transform.SetParent(transform, false);
            // Each bar is centred in its slot: x = -300 + (i + 0.5) * 200 gives -200, 0 and 200,
            // and y = -50 is half of the 100 trimmed from the height.
            bars[i].transform.localPosition = new Vector3(-rt.sizeDelta.x/2 + ((i + 0.5f) * rt.sizeDelta.x / count), -50, 0);
        }
    }
}
