/*
 * Runs one cell that holds a regenerating stock of virus units, shows that stock and its selection
 * state, and changes team when enemy hits drain it to zero. Each frame Update adds regeneration
 * and, for cells not on the player team, steers them between waypoints, forcing a new waypoint
 * after m_maxReachingTime seconds. Touch input arrives through static TouchController events that
 * are subscribed in OnEnable and removed in OnDisable. Subclasses override the touch handlers and
 * Attack; TakeDamage, Heal and SwitchTeam are shared by all of them.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Bacteria : MonoBehaviour, IBacteria
{
    public string m_virusPoolName;

    //Settings
    public float m_maxViruses = 100;

    [Range(0.01f, 10)]
    public float m_regenerationRate = 1.0f;

    [Range(0.01f, 10)]
    public float m_virusCost = 1;

    public float m_currentViruses;
    /// <summary>
    /// Seconds an AI cell may spend on one waypoint before Update forces it to pick another, even
    /// if it has not arrived.
    /// </summary>
    public float m_maxReachingTime = 5.0f;

    //Targeting
    public Movement MovementComponent
    {
        get { return m_movementComponent; }
    }

    //Settings
    public bool m_ignoreAttackCommands;

    public bool IgnoreAttackCommands
    {
        get { return m_ignoreAttackCommands; }
    }

    public Team m_team;
    public SpriteRenderer m_indicatorSpriteRenderer;
    public SpriteLayers m_spriteLayers;
    public LineIndicator m_lineIndicator;
    public Transform m_targetPosition;
    public AudioClip m_hitSound;
    public AudioClip m_switchSound;
    public ParticleSystem m_switchEffect;

    //Movement
    private Movement m_movementComponent;

    /// <summary>
    /// Passed back into Waypoint.GetNext so the next choice can depend on the previous one.
    /// </summary>
    private Waypoint m_lastWaypoint;

    //Internal
    protected GW_ObjectPool m_pool;

    protected AudioSource m_audio;
    protected bool m_isSelected;
    /// <summary>
    /// Units promised to running spawn coroutines but not yet launched, so a second attack order
    /// does not count them again.
    /// </summary>
    protected float m_allocatedViruses;
    /// <summary>
    /// Seconds since the last move order; only counted for non-player teams and reset in
    /// CalculateMovement.
    /// </summary>
    private float m_reachingTime;

    protected virtual void Start()
    {
        m_movementComponent = GetComponent<Movement>();
        m_audio = GetComponent<AudioSource>();
        // Without a pool name m_pool stays null and any later attempt to launch units from it
        // fails.
        if (m_virusPoolName != null && m_virusPoolName.Length > 0)
            m_pool = GW_ObjectPool.GetPool(m_virusPoolName);
        else Debug.LogError(gameObject.name + ":Virus pool name not set");

        // Colours the sprites for the starting team; SwitchTeam does the same after a capture.
        Team.SetTeamColors(m_spriteLayers, m_team);
    }

    protected virtual void Update()
    {
        // The stock is a float so fractional regeneration adds up; the text shows it truncated, so
        // 12.9 reads "12".
        m_currentViruses = Mathf.Clamp(m_currentViruses + (m_regenerationRate * Time.deltaTime), 0, m_maxViruses);
        if (m_spriteLayers.m_textMeshes != null)
            m_spriteLayers.SetText((int)m_currentViruses + "");
        if (m_indicatorSpriteRenderer)
            m_indicatorSpriteRenderer.enabled = m_isSelected;

        // A null team gets neither AI movement nor a reaching timer.
        if (m_team != null && !m_team.IsPlayerTeam)
        {
            m_reachingTime += Time.deltaTime;

            // Forces a new waypoint once the timer passes m_maxReachingTime; otherwise a move is
            // only issued after ReachedDestination.
            CalculateMovement(m_reachingTime >= m_maxReachingTime ? true : false);
        }
    }

    protected virtual void OnEnable()
    {
        // The events are static, so the handlers stay attached until OnDisable removes them; this
        // order keeps disabled cells from reacting to touches.
        TouchController.OnObjectSelected += TouchController_OnObjectSelected;
        TouchController.OnEmptyFieldClicked += TouchController_OnEmptyFieldClicked;
        TouchController.OnTargetingStarted += TouchController_OnTargetingStarted;
        TouchController.OnTargetingEnded += TouchController_OnTargetingEnded;
        TouchController.OnTargeting += TouchController_OnTargeting;
    }

    protected virtual void OnDisable()
    {
        TouchController.OnObjectSelected -= TouchController_OnObjectSelected;
        TouchController.OnEmptyFieldClicked -= TouchController_OnEmptyFieldClicked;
        TouchController.OnTargetingStarted -= TouchController_OnTargetingStarted;
        TouchController.OnTargetingEnded -= TouchController_OnTargetingEnded;
        TouchController.OnTargeting -= TouchController_OnTargeting;
    }

    protected virtual void TouchController_OnTargetingStarted(GameObject instigator)
    {
    }

    protected virtual void TouchController_OnTargeting(Vector3 worldPosition)
    {
    }

    protected virtual void TouchController_OnTargetingEnded(GameObject instigator, GameObject target)
    {
    }

    protected virtual void TouchController_OnEmptyFieldClicked(Vector3 targetWorldSpacePosition)
    {
        // Only the selected cell moves to the clicked point, and the click always clears its
        // selection, even when it has no Movement.
        if (m_isSelected)
        {
            if (m_movementComponent != null)
            {
                if (GameControl.Instance != null)
                    GameControl.Instance.EmptyFieldClicked(targetWorldSpacePosition);
                m_movementComponent.MoveToTarget(targetWorldSpacePosition);
            }
            m_isSelected = false;
        }
    }

    protected virtual void TouchController_OnObjectSelected(int objectInstanceID, IBacteria selectedObject)
    {
        // Every selection event is received by every cell, so selecting any other object deselects
        // this one; enemy cells can never become selected.
        m_isSelected = objectInstanceID == gameObject.GetInstanceID() && m_team.IsPlayerTeam;
    }

    public virtual Transform GetAttackingCenter()
    {
        // Falls back to the cell's own transform when no separate aim point is assigned.
        return m_targetPosition == null ? transform : m_targetPosition;
    }

    public bool IsSelected()
    {
        return m_isSelected;
    }

    public virtual void Attack(IBacteria selectedObject)
    {
        // The base version only draws the line toward the target; subclasses add the actual launch
        // of units.
        if (m_lineIndicator)
            m_lineIndicator.Indicate(transform, selectedObject.GetAttackingCenter(), m_team.m_topTeamColor, m_team.m_topTeamColor);
    }

    public Team GetTeam()
    {
        return m_team;
    }

    public GameObject GetGameobject()
    {
        return gameObject;
    }

    public void Heal(float amount)
    {
        // Negative amounts are used as damage; the clamp keeps the stock between 0 and
        // m_maxViruses.
        m_currentViruses = Mathf.Clamp(m_currentViruses + amount, 0, m_maxViruses);
    }

    public void TakeDamage(float amount, Virus instigator)
    {
        PlayClipIfPosible(m_hitSound);
        // A unit from the same team reinforces the cell, one from another team subtracts the same
        // amount.
        if (instigator.Team == GetTeam())
        {
            Heal(amount);
        }
        else
        {
            Heal(-amount);
        }

        // At zero the cell is captured by the hitting unit's team, and any spawn coroutine started
        // by name is stopped.
        if (m_currentViruses <= 0)
        {
            SwitchTeam(instigator);
            StopCoroutine("SpawnViruses");
        }
    }

    protected void SwitchTeam(Virus instigator)
    {
        m_team = instigator.Team;
        Team.SetTeamColors(m_spriteLayers, m_team);
        PlayClipIfPosible(m_switchSound);
        if (m_switchEffect != null)
        {
            m_switchEffect.Stop();
            m_switchEffect.Play();
        }

        // Notifies game control after the team and colours have been updated.
        GameControl.TeamChanged(this, m_team);
    }

    protected void PlayClipIfPosible(AudioClip clip)
    {
        if (m_audio != null)
        {
            // Relies on the AudioSource found in Start; with none the clip is skipped silently.
            m_audio.clip = clip;
            m_audio.PlayOneShot(clip);
        }
    }

    public float GetDamage()
    {
        return m_virusCost;
    }

    private IEnumerator WaitThenMoveSomwhere()
    {
        // Waits a random 0.01 to 1.5 seconds, then forces a new waypoint.
        yield return new WaitForSeconds(Random.Range(0.01f, 1.5f));
        CalculateMovement(true);
    }

    private void CalculateMovement(bool forced)
    {
        if (MovementComponent != null)
            if (forced || MovementComponent.ReachedDestination)
            {
                // Resetting here restarts the forced-move countdown for each move attempt, whether
                // or not a waypoint is found.
                m_reachingTime = 0;
                //Get next waypoint
                Waypoint nextWaypoint = Waypoint.GetNext(GetTeam(), m_lastWaypoint, transform.position);

                //move
                if (nextWaypoint != null)
                {
                    MovementComponent.MoveToTarget(nextWaypoint.Position);
                    m_lastWaypoint = nextWaypoint;
                }
            }
    }
}
