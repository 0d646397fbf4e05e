/*
 * Lets the player drag from one of their cells to another cell to send units. Targeting start
 * marks the cell that began the drag, targeting updates move the shared visualiser from this cell
 * to the finger, and targeting end resets it and orders the attack. Attack then runs SpawnViruses,
 * which sends half of the stock not already promised, one pooled virus at a time, while keeping at
 * least two units at home.
 */
using System.Collections;
using UnityEngine;

public class TargetableBacteria : Bacteria
{
    /// <summary>
    /// True only on the cell whose drag is in progress, so only it updates the visualiser.
    /// </summary>
    private bool m_isTargeting;

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void TouchController_OnTargetingStarted(GameObject instigator)
    {
        base.TouchController_OnTargetingStarted(instigator);

        if (!instigator) return;
        IBacteria instigatorBacteria = instigator.GetComponent(typeof(IBacteria)) as IBacteria;
        // Every cell receives the event; only the player cell that started the drag marks itself.
        if (instigatorBacteria != null && instigatorBacteria.GetTeam() != null && instigatorBacteria.GetTeam().IsPlayerTeam
        && instigator.GetInstanceID() == gameObject.GetInstanceID())
        {
            m_isTargeting = true;
            if (GameControl.m_targetVisualiser)
            {
                GameControl.m_targetVisualiser.SetInitialPosition(instigator.transform.position);
            }
        }
    }

    protected override void TouchController_OnTargeting(Vector3 worldPosition)
    {
        base.TouchController_OnTargeting(worldPosition);
        if (GameControl.m_targetVisualiser && m_isTargeting)
        {
            GameControl.m_targetVisualiser.SetInitialPosition(transform.position);
            GameControl.m_targetVisualiser.SetEndPosition(worldPosition);
        }
    }

    protected override void TouchController_OnTargetingEnded(GameObject instigator, GameObject target)
    {
        base.TouchController_OnTargetingEnded(instigator, target);
        // Cleared on every cell, since each receives the end event.
        m_isTargeting = false;
        if (GameControl.m_targetVisualiser)
        {
            GameControl.m_targetVisualiser.Reset();
        }

        // A drag released over empty space or without a starting object ends here with no attack.
        if (instigator == null || target == null)
            return;
        IBacteria instigatorBacteria = instigator.GetComponent(typeof(IBacteria)) as IBacteria;
        IBacteria targetBacteria = target.GetComponent(typeof(IBacteria)) as IBacteria;

        // Only player cells act on a drag, and only the cell that started it attacks, once.
        if (instigatorBacteria != null && targetBacteria != null && instigatorBacteria.GetTeam() != null && instigatorBacteria.GetTeam().IsPlayerTeam
        && instigator.GetInstanceID() == gameObject.GetInstanceID())
        {
            instigatorBacteria.Attack(targetBacteria);
        }
    }

    protected override void TouchController_OnEmptyFieldClicked(Vector3 targetWorldSpacePosition)
    {
        base.TouchController_OnEmptyFieldClicked(targetWorldSpacePosition);
    }

    protected override void TouchController_OnObjectSelected(int objectInstanceID, IBacteria selectedObject)
    {
        base.TouchController_OnObjectSelected(objectInstanceID, selectedObject);
    }

    public override void Attack(IBacteria selectedObject)
    {
        base.Attack(selectedObject);
        // Targeting oneself starts no spawning, though the base line indicator is still drawn.
        if (selectedObject != null && selectedObject.GetGameobject().GetInstanceID() != gameObject.GetInstanceID())
        {
            //start production
            StartCoroutine("SpawnViruses", selectedObject);
        }
    }

    protected virtual IEnumerator SpawnViruses(IBacteria target)
    {
        // Uses only units not already promised: 31 current and 10 allocated give (int)21 / 2 = 10
        // to send, and allocated becomes 20.
        int virusCount = (int)(m_currentViruses - m_allocatedViruses) / 2;
        m_allocatedViruses += virusCount;
        while (virusCount > 0)
        {
            // Always leaves at least two units at home; the unsent rest is no longer promised.
            if (m_currentViruses <= 2)
            {
                m_allocatedViruses -= virusCount * m_virusCost;
                break;
            }

            // When the pool returns nothing the loop waits one frame and tries again without
            // consuming the count.
            Transform virusGameobject = m_pool.GetInstance(transform.position);
            if (virusGameobject)
            {
                Virus virus = virusGameobject.GetComponent<Virus>();

                virus.SetParent(this);
                virus.SetTarget(target.GetAttackingCenter());
                virus.Team = GetTeam();
                virusCount--;
                m_allocatedViruses -= m_virusCost;
                m_currentViruses -= m_virusCost;
                // Launches are spaced by a random 0.1 to 0.25 seconds, so the stock drains
                // gradually and TakeDamage can stop this coroutine by name mid-way.
                yield return new WaitForSeconds(Random.Range(.1f, .25f));
            }
            else
            {
                yield return null;
            }
        }
    }
}
