/*
 * Builds and updates a row of health pips on the canvas for one unit. Setup must run first: it
 * parents the bar to the main canvas, creates one image per point of max health, and adds a hidden
 * bonus pip and a hidden stun mallet to the right. Follow keeps the bar above a transform's screen
 * position. UpdateVisual fills pips up to the current health. The stun methods show the mallet or
 * its recovery sprite, or hide it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// An HPBar used to indicate the health of any given unit's health.
/// </summary>
public class HPBar : MonoBehaviour
{
    List<Image> components = new List<Image>();
    [SerializeField]
    float verticalOffset;
    [SerializeField]
    float horizontalOffset;
    [SerializeField]
    GameObject componentObject;
    Image bonusComponent;
    Image malletImage;
    [SerializeField]
    Sprite fullSprite;
    [SerializeField]
    Sprite emptySprite;
    [SerializeField]
    Sprite malletSprite;
    [SerializeField]
    Sprite noMalletSprite;
    int maxHealth;

    public void Setup(int maxHealth)
    {
        this.maxHealth = maxHealth;
        transform.SetParent(Main.canvas.transform, false);

        for (int i = 0; i < maxHealth; i++)
        {
            Image comp = GameObject.Instantiate(componentObject).GetComponent<Image>();
            comp.transform.SetParent(transform);
            // The pips are centred on the bar: with an offset of 10 and maxHealth 4, the first pip
            // sits at -10 * (2 - 0.5) = -15, giving -15, -5, 5 and 15.
            comp.transform.localPosition = new Vector3(-horizontalOffset*(maxHealth/2f - .5f) + horizontalOffset*i, 0, 0);
            comp.sprite = fullSprite;
            components.Add(comp);
        }

        bonusComponent = GameObject.Instantiate(componentObject).GetComponent<Image>();
        bonusComponent.transform.SetParent(transform);
        // The bonus pip takes the next slot after the last pip (25 in that example).
        bonusComponent.transform.localPosition = new Vector3(-horizontalOffset*(maxHealth/2f - .5f) + horizontalOffset*maxHealth, 0, 0);
        bonusComponent.sprite = fullSprite;
        bonusComponent.gameObject.SetActive(false);

        Image mallet = GameObject.Instantiate(componentObject).GetComponent<Image>();
        mallet.transform.SetParent(transform);
        // The mallet sits three quarters of a slot past the last regular pip: -15 + 10 * 4.75 =
        // 32.5 in that example.
        mallet.transform.localPosition = new Vector3(-horizontalOffset*(maxHealth/2f - .5f) + horizontalOffset*(maxHealth+.75f), 0, 0);
        mallet.sprite = malletSprite;
        mallet.gameObject.SetActive(false);
        malletImage = mallet;
    }

    public void Follow(Transform T)
    {
        Vector3 point = Camera.main.WorldToScreenPoint(T.position);
        // The vertical offset is multiplied by the canvas scale factor so the gap grows with the
        // canvas, and the screen point's depth is dropped.
        transform.position = new Vector3(point.x, point.y) + new Vector3(0, verticalOffset*Main.canvas.scaleFactor, 0);
    }

    public void UpdateVisual(int currentHealth)
    {
        for (int i = 0; i < maxHealth; i++)
        {
            // Health of zero or less leaves every pip empty. Health above maxHealth fills every
            // pip and also shows the bonus pip.
            if (i < currentHealth)
            {
                components[i].sprite = fullSprite;
            }
            else
            {
                components[i].sprite = emptySprite;
            }
        }

        bonusComponent.gameObject.SetActive(currentHealth > maxHealth);
    }

    public void ShowStun()
    {
        malletImage.gameObject.SetActive(true);
        malletImage.sprite = malletSprite;
    }
    public void ShowStunRecovery()
    {
        malletImage.gameObject.SetActive(true);
        malletImage.sprite = noMalletSprite;
    }
    public void HideStun()
    {
        malletImage.gameObject.SetActive(false);
    }
}
