using UnityEngine;

/// <summary>
/// Interrupt is a basic extension to class animation that helps an object flow between animations depending on various situations.
/// Unlike animations however, interrupts need a timer to describe how long they last.
/// </summary>
public class Interrupt
{
    public string animationName;
    /// <summary>
    /// The timer for this interrupt. When the timer hits 0, this interrupt ends.
    /// </summary>
    Timer timer;
    /// <summary>
    /// Interrupt with a name for identifying which animation to go to and a length of time this interrupt lasts.
    /// </summary>
    public Interrupt(string animationName, float duration)
    {
        this.animationName = animationName;
        // The duration goes only into the timer. The interrupt ends only through Update, never on
        // its own.
        this.timer = new Timer(duration, 0);
        timer.Activate(false);
    }

    /// <summary>
    /// Adjusts this interrupt's timer.
    /// If the timer hits 0, this interrupt is cancelled, and the object will start the next animation.
    /// Ergo, update calls serve as triggers to cancel interrupts early if you need an early cancel.
    /// </summary>
    public bool Update()
    {
        // Advances by a fixed step of 1 per call, not by Time.deltaTime. Returns true while the
        // interrupt should keep running and false once the timer is done.
        timer.TimerUpdate(1f);
        return !timer.done;
    }

    /// <summary>
    /// The priority of a stunned interrupt.
    /// </summary>
    public static float stunPriority = 100;

    /// <summary>
    /// The priority of a parrying interrupt.
    /// </summary>
    public static float parryPriority = 1;

    /// <summary>
    /// The priority of a getting parried interrupt.
    /// </summary>
    public static float getParriedPriority = 0;
}
