/*
 * Steers a clone, or the AI opponent, with a NavMeshAgent. Awake rolls a CloneType and an orbit
 * radius. Each Update sets the agent's destination to a point circling a target chosen by that
 * type, then feeds the agent's speed to the fighter's animator. With kiEnemy set, the target
 * depends on ammunition instead: the enemy fighter while myself.shots is positive, otherwise a
 * power-up.
 */
using System;
using CloneTillYouAreGone;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Enemy
/// </summary>
public class Enemy : MonoBehaviour
{
    public Transform player;
    public Transform enemyPlayer;
    NavMeshAgent navAgent;

    Vector3 currentTarget;

    private int kiSwitchTimer = 600;

    float randomA;
    float randomB;
    int randomRefresh;
    bool leftOrRight;

    public bool kiEnemy;
    float rotateSpeed;

    CloneType cloneType;

    Player myself;

    void Awake()
    {
        myself = GetComponent<Player>();
        // The roll covers 0 to 100. With 20/20/20, values below 20 give Buddy, below 40 Dumb,
        // below 60 PowerUpBuddy, and the remaining 41 values give Normal.
        cloneType = RandomClone(20, 20, 20);
        Debug.Log("Hello im am: " + cloneType);
        randomA = UnityEngine.Random.Range(5, 10);
        randomB = UnityEngine.Random.Range(-5, -10);
        if (cloneType == CloneType.Dumb)
        {
            // Dumb clones circle their own current position at radius 15, so they wander instead
            // of following anyone.
            randomA = 15;
            randomB = 15;
        }

        leftOrRight = UnityEngine.Random.Range(0, 2) % 2 == 0;

        navAgent = GetComponent<NavMeshAgent>();

        rotateSpeed = UnityEngine.Random.Range(1f, 17f);

        navAgent.speed = 3;

        randomRefresh = UnityEngine.Random.Range(30, 60);
    }

    void Update()
    {
        // randomRefresh is 30 to 59 frames. On each multiple of it, the orbit rate is redrawn at
        // 0.1 to 0.3 radians per second, replacing the 1 to 17 rolled in Awake.
        if (Time.frameCount % randomRefresh == 0)
        {
            rotateSpeed = UnityEngine.Random.Range(.1f, .3f);
        }

        if (kiEnemy)
        {
            if (myself.shots > 0)
            {
                currentTarget = GetPosition(CloneType.Normal);
            }
            else
            {
                currentTarget = GetPosition(CloneType.PowerUpBuddy);
            }
            navAgent.destination = currentTarget;
            myself.animator.SetFloat("Velocity", navAgent.velocity.magnitude);
            return;
        }

        currentTarget = GetPosition(cloneType);
        navAgent.destination = currentTarget;
        myself.animator.SetFloat("Velocity", navAgent.velocity.magnitude);
    }

    private Vector3 GetPosition(CloneType type)
    {
        Vector3 pos = Vector3.zero;

        Vector3 offset = GetOffset(leftOrRight);

        switch (type)
        {
            case CloneType.Normal:
                pos = enemyPlayer.position + offset;
                break;
            case CloneType.Buddy:
                pos = player.position + offset;
                break;
            case CloneType.Dumb:
                pos = transform.position + offset;
                break;
            case CloneType.PowerUpBuddy:
                Vector3 p = GetNextPowerUp();
                // Vector3.zero means no power-up was found, and the clone then heads for the enemy
                // fighter as Normal does.
                if (p == Vector3.zero)
                {
                    pos = enemyPlayer.position + offset;
                }
                else
                {
                    pos = p;
                }
                break;
        }
        return pos;
    }

    private Vector3 GetNextPowerUp()
    {
        int mask = 1 << LayerMask.NameToLayer("PowerUp");
        // Takes the first collider OverlapSphere returns within 150 units on the PowerUp layer,
        // which is not necessarily the nearest.
        var cols = Physics.OverlapSphere(transform.position, 150f, mask);
        if (cols.Length > 0)
        {
            return cols[0].gameObject.transform.position;
        }
        return Vector3.zero;
    }

    private Vector3 GetOffset(bool left)
    {
        // A point on a circle of radius randomA around the target, at angle Time.time ×
        // rotateSpeed. The left variant uses randomB, and when randomB is negative the point sits
        // on the opposite side of the circle.
        Vector3 offset = new Vector3(Mathf.Sin(Time.time * rotateSpeed) * randomA, 0, Mathf.Cos(Time.time * rotateSpeed) * randomA);
        if (left)
        {
            offset = new Vector3(Mathf.Sin(Time.time * rotateSpeed) * randomB, 0, Mathf.Cos(Time.time * rotateSpeed) * randomB);
        }
        return offset;
    }

    private CloneType RandomClone(int buddy, int dumb, int powerUp)
    {
        CloneType t = CloneType.Normal;
        int rand = UnityEngine.Random.Range(0, 100 + 1);
        if (rand < buddy)
        {
            t = CloneType.Buddy;
        }
        else if (rand < dumb + buddy)
        {
            t = CloneType.Dumb;
        }
        else if (rand < dumb + buddy + powerUp)
        {
            t = CloneType.PowerUpBuddy;
        }
        return t;
    }
}
