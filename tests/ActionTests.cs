/*
 * Drives Action objects frame by frame through their stages and checks which stage is reached, the
 * timers, and the order in which each stage's ActionComponent hooks fire. It then checks pooled
 * attack splats in a played level. The Scene collection makes xUnit run these tests one at a time
 * alongside the other tests that share the engine scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Action stages as Action runs them: timers, cancel, hold, parry and recycle.</summary>
[Collection("Scene")]
public class ActionTests
{
    /// <summary>
    /// Logs each hook by name, so a test can assert which hooks a stage fired and in what order.
    /// </summary>
    class Recorder : ActionComponent
    {
        public readonly List<string> calls = new List<string>();
        public override void OnStart() { calls.Add("start"); }
        public override void OnFinish() { calls.Add("finish"); }
        public override void OnCancel() { calls.Add("cancel"); }
        public override void OnParry() { calls.Add("parry"); }
    }

    static readonly Unit caster = new GameObject("Caster").AddComponent<Apple>();

    /// <summary>
    /// The input flag goes to every Update and says whether the action's button is held; false
    /// models letting go.
    /// </summary>
    static void Frames(Action action, int count, bool input = true)
    {
        for (int i = 0; i < count; i++)
        {
            action.Update(input);
        }
    }

    [Fact]
    public void StagesFollowTheirTimersThroughTheCooldownBackToReady()
    {
        Recorder execute = new Recorder(), cooldown = new Recorder();
        Action action = new Action(caster, new ActionStage(ActionStage.Type.Execute, 0.1f, execute), new ActionStage(ActionStage.Type.Cooldown, 0.2f, cooldown));
        Assert.True(action.Ready());

        action.Activate(Vector3.zero, Vector3.forward);
        // Execute lasts 0.1 s. It must still be running after 5 frames and be over after 7, which
        // brackets how far each Update advances the timer.
        Frames(action, 5);
        Assert.True(action.CheckStageType(ActionStage.Type.Execute));
        Frames(action, 2);
        Assert.True(action.CheckStageType(ActionStage.Type.Cooldown));
        Assert.True(action.Done());
        Assert.InRange(action.GetTimeRatio(ActionStage.Type.Cooldown), 0.85f, 0.95f);
        Frames(action, 12);
        Assert.True(action.Ready());
        Assert.Equal(new[] { "start", "finish" }, execute.calls);
        Assert.Equal(new[] { "start", "finish" }, cooldown.calls);
    }

    [Fact]
    public void LettingGoDuringTheChannelCancelsButLettingGoOfTheHoldStrikes()
    {
        Recorder channel = new Recorder(), strike = new Recorder();
        ActionStage[] stages(Recorder c, Recorder s) => new[] {
            new ActionStage(ActionStage.Type.Channel, 0.2f, c), new ActionStage(ActionStage.Type.Hold, 0.5f),
            new ActionStage(ActionStage.Type.Execute, 0.1f, s), new ActionStage(ActionStage.Type.Cooldown, 0.3f) };
        Action canceled = new Action(caster, stages(channel, strike));
        canceled.Activate(Vector3.zero, Vector3.forward);
        // Three frames fall short of the 0.2 s channel, so releasing on the fourth lets go
        // mid-channel. The channel component gets cancel instead of finish, the strike never
        // starts, and the action lands in Cooldown.
        Frames(canceled, 3);
        Frames(canceled, 1, false);
        Assert.True(canceled.WasCanceled());
        Assert.True(canceled.CheckStageType(ActionStage.Type.Cooldown));
        Assert.Equal(new[] { "start", "cancel" }, channel.calls);
        Assert.Empty(strike.calls);

        Recorder channel2 = new Recorder(), strike2 = new Recorder();
        Action held = new Action(caster, stages(channel2, strike2));
        held.Activate(Vector3.zero, Vector3.forward);
        // Thirteen held frames outlast the channel, so the action waits in Hold and reports
        // Charging. Releasing then starts the strike, and this does not count as a cancel.
        Frames(held, 13);
        Assert.True(held.CheckStageType(ActionStage.Type.Hold));
        Assert.True(held.Charging());
        Frames(held, 1, false);
        Assert.True(held.CheckStageType(ActionStage.Type.Execute));
        Assert.False(held.WasCanceled());
        Assert.Equal(new[] { "start" }, strike2.calls);
    }

    [Fact]
    public void AParryCancelsTheStrikeAndLengthensTheCooldown()
    {
        Recorder strike = new Recorder(), cooldown = new Recorder();
        Action action = new Action(caster, new ActionStage(ActionStage.Type.Execute, 0.2f, strike), new ActionStage(ActionStage.Type.Cooldown, 0.3f, cooldown));
        action.Activate(Vector3.zero, Vector3.forward);
        // Parrying during Execute cancels the strike and jumps to Cooldown. The cooldown component
        // gets OnParry after OnStart, and its timer becomes 1.8 s instead of the stage's 0.3 s.
        action.Parry();

        Assert.True(action.CheckStageType(ActionStage.Type.Cooldown));
        Assert.Equal(1.8f, action.GetTime(ActionStage.Type.Cooldown), 3);
        Assert.Equal(new[] { "start", "cancel" }, strike.calls);
        Assert.Equal(new[] { "start", "parry" }, cooldown.calls);
    }

    [Fact]
    public void RecyclingAChargingAttackLeavesNoSplatAndReadiesIt()
    {
        // Two Apples stand on two grass blocks. Activating the primary action spawns an active
        // AppleAttackSplat, and Recycle must remove it and make the action Ready at once.
        Level level = Scene.Play("Recycle", "Grass,0,0|Grass,2,0", "==", "Apple,0,0,0|Apple,2,0,1", "-1|-1|-1|-1", "-1");
        Unit apple = Scene.Unit(level, 0, 0);
        apple.PrimaryAction.Activate(Vector3.right * .25f, Vector3.right);
        Assert.Contains(EngineHost.SceneObjects(), o => o.activeInHierarchy && o.name == "AppleAttackSplat");

        apple.PrimaryAction.Recycle();
        Assert.True(apple.PrimaryAction.Ready());
        Assert.DoesNotContain(EngineHost.SceneObjects(), o => o.activeInHierarchy && o.name == "AppleAttackSplat");
        level.UnloadForPlay();
    }

    [Fact]
    public void AFadingSplatFadesItsFillOverHalfASecondAndItsOutlineFaster()
    {
        Splat splat = new ObjectPool<Splat>("AppleAttackSplat", 1).Give();
        splat.StartFade();
        EngineHost.RunFrames(6);

        // If both fade linearly, a fill alpha of 0.8 after 6 frames puts the fill a fifth of the
        // way through its half second. The Base outline, at 0.2, is four times as far along.
        Assert.Equal(0.8f, splat.transform.Find("Sprite").GetComponent<SpriteRenderer>().color.a, 2);
        Assert.Equal(0.2f, splat.transform.Find("Base").GetComponent<SpriteRenderer>().color.a, 2);
        EngineHost.RunFrames(25);
        Assert.False(splat.gameObject.activeSelf);
    }
}
