/// <summary>
/// Base for missile behaviors, with no-op hooks Missile calls on launch, update, impact and parry,
/// plus a stored CastingAction.
/// </summary>
public abstract class MissileComponent
{
    protected Action CastingAction { get; private set; }

    public virtual void OnLaunch() { }
    public virtual void OnUpdate() { }
    public virtual void OnImpact(Unit U, Missile parent) { }
    public virtual void OnGetParried() { }

    public virtual void SetCastingAction(Action action)
    {
        CastingAction = action;
    }
}
