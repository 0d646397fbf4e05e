/*
 * The obstacle poses as an IBacteria so that viruses can attack it. It counts hits and, once the
 * count reaches m_threshold, moves away from its Awake position by m_offset in m_Direction through
 * the Movement component. Update shows the number of hits still needed on an optional TextMesh.
 * The remaining IBacteria members return neutral values: not selected, no team, zero damage.
 */
using UnityEngine;
[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(Movement))]
public class InteractibleObstacle : MonoBehaviour, IBacteria
{
    public enum Direction
    {
        Left = 0,
        Right = 1,
        Up = 2,
        Down = 3,
    }

    public Direction m_Direction;
    public float m_offset;
    [Range(1, 100)]
    public float m_threshold = 100;
    public TextMesh m_textMesh;
    public AudioClip m_hitSFX;
    public Transform m_attackingCenter;


    private float m_damageTaken;
    private Movement m_movementComponent;
    private Vector3 m_initialPosition;

	void Awake ()
    {
        // Offsets are applied from this starting point, so repeated moves never accumulate.
        m_initialPosition = transform.position;
        m_movementComponent = GetComponent<Movement>();
    }

    void Update()
    {
        if(m_textMesh != null)
        {
            // For example, a threshold of 100 after 30 hits shows "70", and the display never
            // drops below 0.
            m_textMesh.text = Mathf.Clamp(m_threshold - m_damageTaken, 0, 1000).ToString();
        }
    }

    void MoveToOffset(Direction dir, float offset)
    {
        Vector3 targetPos = m_initialPosition;
        if(dir == Direction.Left || dir == Direction.Right)
        {
            // Left subtracts and Right adds, so an initial x of 2 with offset 3 goes to -1 or 5.
            targetPos.x = (dir == Direction.Left) ? targetPos.x - offset : targetPos.x + offset;
        }
        else if(dir == Direction.Up || dir == Direction.Down)
        {
            // Down subtracts and Up adds along y.
            targetPos.y = (dir == Direction.Down) ? targetPos.y - offset : targetPos.y + offset;
        }
        m_movementComponent.MoveToTarget(targetPos);
    }

    #region IBacteria implementation
    public bool IsSelected()
    {
        return false;
    }

    public Team GetTeam()
    {
        return null;
    }

    public void Attack(IBacteria target)
    {

    }

    public void Heal(float amount)
    {

    }

    public void TakeDamage(float amount, Virus instigator)
    {
        if (!GameSettings.AreSoundsDisabled() && m_hitSFX != null)
        {
            AudioSource.PlayClipAtPoint(m_hitSFX, transform.position);
        }

        // The amount is ignored, so every call counts as exactly one hit.
        m_damageTaken++;
        // Each hit at or beyond the threshold sends the same target position to Movement again.
        if (m_damageTaken >= m_threshold)
        {
            MoveToOffset(m_Direction, m_offset);
        }
    }

    public Transform GetAttackingCenter()
    {
        // This falls back to the obstacle's own transform when no attacking center is assigned.
        return (m_attackingCenter == null) ? transform : m_attackingCenter;
    }

    public float GetDamage()
    {
        return 0;
    }

    public GameObject GetGameobject()
    {
        return gameObject;
    }
    #endregion
}
