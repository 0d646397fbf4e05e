/*
 * Runs a defensive cell that fires one pooled antivirus at each virus entering its child detector
 * zone. Zone events only enqueue the virus; the AutoAttack coroutine started in Start drains the
 * queue every 0.1 seconds, costing one unit per antivirus launched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BacteriaDefensive : Bacteria
{
    private DetectorZone m_detectorZone;

    private Queue<Virus> m_targets;
    private List<Antivirus> m_antiviruses;

    protected override void Start()
    {
        base.Start();

        m_targets = new Queue<Virus>();
        m_antiviruses = new List<Antivirus>();

        m_detectorZone = GetComponentInChildren<DetectorZone>();

        if (m_detectorZone != null)
            m_detectorZone.OnVirusEnteredZone += OnZoneEntered_Handler;
        else Debug.LogWarning("No detector zone found");

        StartCoroutine("AutoAttack");
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (m_detectorZone != null)
            m_detectorZone.OnVirusEnteredZone -= OnZoneEntered_Handler;
    }

    private void OnZoneEntered_Handler(Virus virus)
    {
        Attack(virus);
    }

    /// <summary>
    /// Left empty so drag attack orders do nothing for this cell.
    /// </summary>
    public override void Attack(IBacteria selectedObject)
    {
    }

    private void Attack(Virus virus)
    {
        // The zone may report a virus before Start has created the queue; such viruses are
        // dropped.
        if (m_targets != null)
        {
            m_targets.Enqueue(virus);
        }
    }

    private IEnumerator AutoAttack()
    {
        while (gameObject.activeSelf)
        {
            if (m_currentViruses < 1)
            {
                // With less than one unit the pending targets are discarded instead of being fired
                // at later.
                m_targets.Clear();
            }

            while (m_targets.Count > 0)
            {
                Virus target = m_targets.Dequeue();

                Transform virusGameobject = m_pool.GetInstance(transform.position);

                Antivirus antivirus = virusGameobject.gameObject.GetComponent<Antivirus>();

                antivirus.SetParent(this);
                antivirus.SetTarget(target.transform);

                m_currentViruses--;
            }

            // Targets are processed in batches, at most every 0.1 seconds.
            yield return new WaitForSeconds(0.1f);
        }
    }
}
