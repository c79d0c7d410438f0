/*
 * Checks Timer's countdown, overshoot carry and completion, and PriorityQueue's order, ties,
 * removal and empty pop.
 */
using Xunit;

/// <summary>Timer and PriorityQueue, which the actions, interrupts and stuns rest on.</summary>
public class TimerTests
{
    [Fact]
    public void ATimerRunsDownKeepsItsOvershootAndCarriesItIntoTheNextRun()
    {
        Timer timer = new Timer(1f);
        // A new timer is done until Activate.
        Assert.True(timer.done);
        timer.Activate();
        timer.AddTime(-0.25f);
        Assert.False(timer.done);
        Assert.Equal(0.75f, timer.GetTimeRatio(), 3);

        timer.AddTime(-1f);
        Assert.True(timer.done);
        // From 0.75, subtracting 1 overshoots by 0.25. Activate(true) takes that off the next
        // 1-second run, leaving 0.75.
        Assert.Equal(0.25f, timer.GetRemainder(), 3);
        timer.Activate(true);
        Assert.Equal(0.75f, timer.GetTime(), 3);

        timer.AddTime(0.5f);
        // Complete sets the time to 0 and done, even after time was added.
        timer.Complete();
        Assert.True(timer.done);
        Assert.Equal(0f, timer.GetTime());
    }

    [Fact]
    public void ThePriorityQueueServesTheLowestValueFirstTheNewestOfEqualsAndRemovesByMatch()
    {
        PriorityQueue<string> queue = new PriorityQueue<string>();
        queue.Add("stun", 2f);
        queue.Add("parry", 5f);
        queue.Add("get parried", 1f);
        queue.Add("second stun", 2f);

        // The lowest value comes first. Of the two 2s, the later-added "second stun" pops first.
        Assert.Equal("get parried", queue.Peek());
        Assert.True(queue.Contains(s => s.EndsWith("stun")));
        queue.Remove("get parried");
        Assert.Equal("second stun", queue.Pop());
        Assert.Equal("stun", queue.Pop());
        Assert.Equal("parry", queue.Pop());
        Assert.Equal(0, queue.Count);
        // Pop on an empty queue returns null.
        Assert.Null(queue.Pop());
    }
}
