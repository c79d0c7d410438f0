/*
 * A page that shows the cause of a loss as a title line and an action line, with SetLoseText
 * setting each line's text and color.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoseScreen : UIPage
{
    public void SetLoseText(string titleText, string actionText, Color titleColor, Color actionColor)
    {
        causeOfDeathTitleText.text = titleText;
        causeOfDeathActionText.text = actionText;

        causeOfDeathTitleText.color = titleColor;
        causeOfDeathActionText.color = actionColor;
    }

    [SerializeField]
    private Text causeOfDeathTitleText;

    [SerializeField]
    private Text causeOfDeathActionText;
}
