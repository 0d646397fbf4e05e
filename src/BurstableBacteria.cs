/*
 * Runs a cell that bursts, sending half its stock split evenly among everything within
 * m_attackRadius. A burst happens when the stock passes 99, on an attack order, and when the
 * player selects it. Each target gets its own AttackTarget coroutine that launches pooled viruses
 * one at a time.
 */
using System.Collections;
using UnityEngine;

public class BurstableBacteria : Bacteria
{
    /// <summary>
    /// Bundles target and count because a coroutine started by name takes a single argument.
    /// </summary>
    protected struct AttackInfoBundle
    {
        public IBacteria m_target;
        public int m_virusAmount;

        public AttackInfoBundle(IBacteria target, int amount)
        {
            m_target = target;
            m_virusAmount = amount;
        }
    }

    public float m_attackRadius = 2.5f;

    protected override void Update()
    {
        base.Update();
        // With the default maximum of 100 this fires once regeneration brings the stock above 99.
        if (m_currentViruses > 99)
            Burst();
    }

    public override void Attack(IBacteria selectedObject)
    {
        base.Attack(selectedObject);
        Burst();
    }

    private void Burst()
    {
        // The cast has a radius of m_attackRadius and a distance of 0, so it finds every collider
        // overlapping that circle, including this cell's own.
        RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, m_attackRadius, Vector2.right, 0);

        int inRange = hits.Length;

        if (inRange > 0)
        {
            int virusPerTarget = (int)(m_currentViruses / 2);
            // The divisor counts every hit, including this cell's own collider and colliders
            // without Bacteria; for example 60 units and 3 hits give 30 / 3 = 10 per target.
            virusPerTarget /= inRange;

            //shoot out virii
            foreach (RaycastHit2D hit in hits)
            {
                if (gameObject.GetInstanceID() == hit.transform.gameObject.GetInstanceID())
                    continue;

                // Hits that are not Bacteria still took a share of the division but start no
                // coroutine.
                IBacteria targetBacteria = hit.collider.gameObject.GetComponent<Bacteria>();

                AttackInfoBundle infobundle = new AttackInfoBundle(targetBacteria, virusPerTarget);

                if (targetBacteria != null)
                    StartCoroutine("AttackTarget", infobundle);
            }
        }
    }

    protected IEnumerator AttackTarget(AttackInfoBundle bundle)
    {
        int virusCount = bundle.m_virusAmount;
        // The whole share is deducted before the first virus is launched.
        m_currentViruses = Mathf.Clamp(m_currentViruses - virusCount, 0, m_maxViruses);
        while (virusCount > 0)
        {
            Transform virusGameobject = m_pool.GetInstance(transform.position);

            Virus virus = virusGameobject.GetComponent<Virus>();

            virus.SetParent(this);
            virus.SetTarget(bundle.m_target.GetAttackingCenter());
            virus.Team = GetTeam();

            virusCount--;
            // Launches are spaced by a random 0.05 to 0.5 seconds.
            yield return new WaitForSeconds(Random.Range(0.05f, .5f));
        }
    }

    protected override void TouchController_OnObjectSelected(int objectInstanceID, IBacteria selectedObject)
    {
        base.TouchController_OnObjectSelected(objectInstanceID, selectedObject);

        // Selecting this player cell bursts it at once, after the base handler has set the
        // selection.
        if (objectInstanceID == gameObject.GetInstanceID() && m_team != null && m_team.IsPlayerTeam)
            Burst();
    }
}
