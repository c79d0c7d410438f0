/*
 * A countdown that starts done. After Activate, each update subtracts deltaTime times CDR until
 * the time reaches zero. Any time an update overshoots past zero is kept as remainder, so the next
 * Activate can start that much shorter.
 */
using UnityEngine;

public class Timer
{
    private float currentTime;
    private float maxTime;
    private float randomizationRange;
    private float remainder;
    public bool done = true;

    public Timer(float newMaxTime, float randomRange = 0)
    {
        maxTime = newMaxTime;
        randomizationRange = randomRange;
    }
    public void TimerUpdate(float CDR = 1f)
    {
        UpdateHelper(CDR, Time.deltaTime);
    }

    public void FixedTimerUpdate(float CDR = 1f)
    {
        UpdateHelper(CDR, Time.fixedDeltaTime);
    }

    public void FixedUnscaledTimerUpdate(float CDR = 1f)
    {
        UpdateHelper(CDR, Time.fixedUnscaledDeltaTime);
    }

    private void UpdateHelper(float CDR, float deltaTime)
    {
        // Example: with 0.1 left, deltaTime 0.25 and CDR 1, remainder becomes 0.15 and currentTime
        // becomes 0.
        if (currentTime - deltaTime * CDR < 0){
            remainder = Mathf.Max(0, deltaTime * CDR - currentTime);
        } else{
            remainder = 0;
        }
        currentTime = Mathf.Max(0, currentTime - deltaTime * CDR);
        if (currentTime == 0)
        {
            done = true;
        }
    }

    public float GetMaxTime()
    {
        return maxTime;
    }

    public float GetTime()
    {
        return currentTime;
    }

    public float GetTimeRatio()
    {
        // Divides by the longest duration a roll can produce. With maxTime 2 and randomRange 0.5
        // the divisor is 3, so a fresh run starts at a ratio between about 0.33 and 1.
        return currentTime / (maxTime * (1 + randomizationRange));
    }

    public void Activate(bool useRemainder = false)
    {
        currentTime = maxTime * (1 + Random.Range(-randomizationRange, randomizationRange));
        done = false;
        if (useRemainder)
        {
            // Continuing the example with maxTime 1, the new run starts at 0.85. The remainder is
            // then cleared.
            UpdateHelper(1, remainder);
        }
        remainder = 0;
    }

    public void Complete()
    {
        currentTime = 0;
        done = true;
    }

    public void ReduceTimeFactor(float factor)
    {
        currentTime = Mathf.Max(0, currentTime - factor * maxTime);
        if(currentTime == 0){
            done = true;
        }
    }

    public void MultiplyTime(float factor)
    {
        // Only maxTime changes, so the current countdown keeps its value.
        maxTime *= factor;
    }

    public void AddTime(float time)
    {
        if(time >= 0){
            currentTime += time;
            if(currentTime > 0){
                done = false;
            }
        } else{
            // Negative time counts down like an update, so it can finish the timer and set
            // remainder.
            UpdateHelper(1, -time);
        }
    }

    public float GetRemainder(){
        return remainder;
    }
}
