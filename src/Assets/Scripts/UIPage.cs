/*
 * Base class for UI screens that share one static navigation stack. SwitchTo hides the top page
 * and pushes itself, SwitchBack pops and shows the page beneath, and Close clears the stack.
 * Initialize pushes pages marked as starting pages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPage : MonoBehaviour
{
    public virtual void SwitchTo()
    {
        if (last.Count > 0)
        {
            last.Peek().gameObject.SetActive(false);
        }
        this.gameObject.SetActive(true);
        last.Push(this);
    }

    public void SwitchBack()
    {
        last.Pop();

        if (last.Count > 0)
        {
            last.Peek().gameObject.SetActive(true);
        }

        this.gameObject.SetActive(false);
    }

    public void Close()
    {
        last = new Stack<UIPage>();
        this.gameObject.SetActive(false);
    }

    public virtual void Initialize()
    {
        if (isStartingPage) last.Push(this);
    }

    private static Stack<UIPage> last = new Stack<UIPage>();

    [SerializeField]
    protected bool isStartingPage;
}
