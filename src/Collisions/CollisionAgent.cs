using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A wrapper that represents a set of npc collisions.
/// It is responsible for maintaining the expected importance of itself in expected travel calculations,
/// detecting spacing for self between units and between the environment, and keeping track of expected travel time.
/// </summary>
public class CollisionAgent
{
    /// <summary>
    /// A delegate type used to inform CollisionAgent how fast the unit should be travelling.
    /// </summary>
    public delegate float GetSpeedDelegate();
    /// <summary>
    /// Function that defines how speed is collected from passed in GOs.
    /// </summary>
    public GetSpeedDelegate GetExpectedSpeed { get; private set; }
    /// <summary>
    /// A delegate type to be given to the collision agent. Called to re-update npc position once the spacing is done.
    /// </summary>
    public delegate void OnMoveDelegate();
    /// <summary>
    /// Called after every spacing move and never null-checked, so it must be supplied.
    /// </summary>
    OnMoveDelegate OnMove;

    /// <summary>
    /// The transform of the parent game object.
    /// </summary>
    public Transform transform { get; private set; }
    /// <summary>
    /// Collider for this npc. Used for collision related math (UT).
    /// </summary>
    SphereCollider C;

    /// <summary>
    /// The collection of the "holding space" of collided colliders for the nearest physics calculations.
    /// </summary>
    protected Collider[] col = new Collider[15];
    /// <summary>
    /// The mass of this NPC for collisional purposes. Also changes visually as if it were recieving a buff or debuff.
    /// </summary>
    float mass = 1;
    /// <summary>
    /// Holding stack for colliders for this frame.
    /// </summary>
    Stack<CollisionAgent> currentOverlap = new Stack<CollisionAgent>();
    /// <summary>
    /// Stack of any and all wall colliders overlapping at any given time.
    /// </summary>
    Stack<BoxCollider> wallOverlap = new Stack<BoxCollider>();
    /// <summary>
    /// The directional variable that determines the final movement for spacing adding by collisions
    /// </summary>
    Vector3 spacingDir = Vector3.zero;

    /// <summary>
    /// Velocity, for lack of a better word, that determines expected spread to account for predictive NAV.
    /// </summary>
    Vector3 velocity = Vector3.zero;

    /// <summary>
    /// Constructor sets variables up for later use including the collider, mass, and the movement functions.
    /// </summary>
    public CollisionAgent(SphereCollider C, Transform parent, float mass, GetSpeedDelegate speedDelegate, OnMoveDelegate OnMove)
    {
        this.C = C;
        this.mass = mass;
        this.transform = parent;
        this.GetExpectedSpeed = speedDelegate;
        this.OnMove = OnMove;
    }

    /// <summary>
    /// Offloads the work of calculating this npc's collider radius from various variables.
    /// </summary>
    public float GetColliderRadius() => C.radius * transform.localScale.x;


    /// <summary>
    /// A more primitive way of detecting collisions, but allows us all sorts of control over how layers mesh and access,
    /// and helps clear up some odd lingering collider bugs.
    /// </summary>
    public void GetColliderOverlap()
    {
        // The sphere sits 0.5 above the pivot with radius scale.x/2. Only 15 results fit in col,
        // and any extra overlaps are dropped. Entries past c are stale from earlier queries.
        int c = Physics.OverlapSphereNonAlloc(transform.position + Vector3.up * 0.5f, transform.localScale.x/2, col);
        for (int i = 0; i < c; i++)
        {
            // Colliders without an IHaveCollisionAgent are skipped, and the agent never pushes
            // against itself.
            CollisionAgent a = col[i]?.GetComponent<IHaveCollisionAgent>()?.GetCollisionAgent();
            if (a != null && a != this)
                currentOverlap.Push(a);
        }

        // This query reuses the col buffer, so the agent pass above must be finished before it
        // runs. Only BoxColliders on the wall layer are kept.
        c = Physics.OverlapSphereNonAlloc(transform.position + Vector3.up * 0.5f, transform.localScale.x/2, col, LayerLibrary.wallLayer);
        for (int i = 0; i < c; i++)
        {
            if (col[i] == null)
                continue;
            else if (col[i] is BoxCollider)
                wallOverlap.Push((BoxCollider)col[i]);
        }
    }

    /// <summary>
    /// Gets the four corners of a box given it's location and radius.
    /// Used for detecting corner collisions with walls.
    /// </summary>
    Vector3[] GetBoxCorners(Vector3 pos, float radius)
    {
        Vector3[] corners = new Vector3[4];
        // The corners lie in the XZ plane and keep the y of pos.
        corners[0] = pos + new Vector3(radius, 0, radius);
        corners[1] = pos + new Vector3(radius, 0, -radius);
        corners[2] = pos + new Vector3(-radius, 0, radius);
        corners[3] = pos + new Vector3(-radius, 0, -radius);
        return corners;
    }

    /// <summary>
    /// Finds the closest corner of a box given a position and a radius.
    /// Used for detecting corner collisions with walls.
    /// </summary>
    Vector3 GetClosestBoxCorner(Vector3 pos, float radius)
    {
        Vector3[] corners = GetBoxCorners(pos, radius);
        Vector3 selected = Vector3.zero;
        bool active = false;
        for (int i = 0; i < corners.Length; i++)
        {
            // Corners are compared by distance to this agent, not to pos. The first corner is
            // always taken as the starting choice, and on a tie the earlier corner wins.
            if (!active || Vector3.Distance(corners[i], transform.position) < Vector3.Distance(selected, transform.position))
            {
                active = true;
                selected = corners[i];
            }
        }
        return selected;
    }


    /// <summary>
    /// Moves the npc by the expected velocity along that line of velocity.
    /// </summary>
    public void MoveUsingVelocity()
    {
        // Moves first, then slows down linearly at 40 units/s². A speed of 10 stops after 0.25 s.
        // Max(0) prevents reversal, and a zero velocity normalizes to zero.
        transform.position += velocity * Time.deltaTime;
        velocity = velocity.normalized * Mathf.Max(0, velocity.magnitude - deceleration * Time.deltaTime);
    }

    /// <summary>
    /// Adds velocity change from external influence to the collision agent.
    /// </summary>
    public void AddVelocity(Vector3 newVelocity)
    {
        // Heavier agents react less: mass 2 halves the change. mass must not be zero.
        velocity += newVelocity/mass;
    }

    /// <summary>
    /// Primarily functional, but also responsible for detecting spacing collisions, so that they can be added to the movement
    /// by calling collisionSpacing() when ready. Sane for either npc or player.
    /// </summary>
    public void DetectAgentCollisions()
    {
        // The overlap stacks are emptied only by the two loops below, so every call starts from a
        // fresh set.
        GetColliderOverlap();

        // Reset on every detection. CollisionSpacing applies whatever the last detection left.
        spacingDir = Vector3.zero;

        while (currentOverlap.Count > 0)
        {
            CollisionAgent collider = currentOverlap.Pop();
            // Each agent takes half the overlap depth because the other pushes itself the other
            // half. With radii 0.5 and 0.5 and centres 0.6 apart, each moves 0.2.
            float distance = (GetColliderRadius() + collider.GetColliderRadius() - Vector3.Distance(transform.position, collider.transform.position))/2; //Amount to push back
            // Equals (mine + theirs) / (2 × mine). Equal masses give 1. Mass 1 against mass 3
            // gives 2 for the lighter agent and about 0.67 for the heavier one.
            float massDiv = (mass + collider.mass)/mass/2; //percentage of push off from mass differential
            // Coincident centres normalize to zero, so they produce no push.
            spacingDir += (transform.position - collider.transform.position).normalized * distance * massDiv;
        }
        while (wallOverlap.Count > 0)
        {
            BoxCollider box = wallOverlap.Pop();
            // The wall is treated as an axis-aligned square with half-width size.x/2. The box's z
            // size, scale and rotation are not considered.
            float radius = box.size.x / 2;
            Vector3 diff = transform.position - box.transform.position;
            Vector3 cardinal = diff.normalized;

            // Beyond the half-width on both axes, the agent is in a corner zone and is pushed away
            // from the nearest corner.
            if (Mathf.Abs(diff.x) > radius && Mathf.Abs(diff.z) > radius)
            {
                //Corners
                Vector3 closeCorner = GetClosestBoxCorner(box.transform.position, radius);
                Vector3 cornerVec = (transform.position - closeCorner).normalized;
                spacingDir += cornerVec * (GetColliderRadius() - Vector3.Distance(transform.position, closeCorner));
            }
            else if (Mathf.Abs(cardinal.x) > Mathf.Abs(cardinal.z))
            {
                // Pushes along the dominant axis only, and the sign picks the side. With
                // half-width 1, agent radius 0.5 and |dx| 1.2, the push is 0.3.
                float xRestOffset = Mathf.Sign(cardinal.x) * radius;
                spacingDir += new Vector3(xRestOffset, 0, 0).normalized * (radius + GetColliderRadius() - Mathf.Abs(diff.x));
            }
            else
            {
                float zRestOffset = Mathf.Sign(cardinal.z) * radius;
                spacingDir += new Vector3(0, 0, zRestOffset).normalized * (radius + GetColliderRadius() - Mathf.Abs(diff.z));
            }
        }
    }

    /// <summary>
    /// Adjusts the NPC to make spacing with other NPCs better and more accurate.
    /// </summary>
    public virtual void CollisionSpacing()
    {
        // y is dropped, so spacing never raises or lowers the agent.
        transform.position += new Vector3(spacingDir.x, 0, spacingDir.z);
        OnMove();
    }

    /// <summary>
    /// Determines the expected travel distance.
    /// </summary>
    public Vector3 ExpectedTravel(float time) => velocity.normalized * Mathf.Max(0, velocity.magnitude * time - deceleration * time*time/2);

    /// <summary>
    /// Used to clear velocity when an object is not ready to be moved by velocity.
    /// </summary>
    public void ClearVelocity() => velocity = Vector3.zero;

    /// <summary>
    /// Deceleration rate of the rub effect.
    /// </summary>
    const float deceleration = 40;
    public bool disabled = false;
}
