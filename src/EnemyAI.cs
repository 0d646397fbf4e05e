/*
 * Drives one team's bacteria on a repeating timer. Start takes a single snapshot of every Bacteria
 * in the scene. Each pass, the team's strongest member attacks the nearest visible enemy. If it
 * finds none, it may reinforce a weak teammate, and then any member that can see an enemy attacks
 * it. A second phase sends the weakest member's nearest visible teammate to reinforce it.
 * Visibility always comes from HasClearVision, a 2D linecast limited to the sight-blocker layers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EnemyAI : MonoBehaviour
{
	public Team m_myTeam;
	public Vector2 m_decisionSpeedRange;
	public LayerMask m_sightBlockers;

	/// <summary>
	/// This is filled once in Start, so bacteria created later are never considered.
	/// </summary>
	private Bacteria[] m_allBacteries;

    [Range(0f, 1f)]
    public float m_movementReactionThreshold = 0.3f;
	public int m_helpReactionThreshold = 15;

	void Start()
	{
		m_allBacteries = FindObjectsOfType<Bacteria> ();

		if (m_myTeam == null)
		{
            Debug.LogWarning(gameObject.name + " says: I dont have a team selected!");			
			return;
		}

		// The loop starts only when a team is assigned. Without one, this AI does nothing.
		StartCoroutine ("PerformAICalculations");
	}

    IEnumerator PerformAICalculations()
    {
        while (true)
        {
			// find the myStrongest
			Bacteria myStrongest = FindStrongestBacteryInMyTeam ();
			Bacteria myWeakest = FindWeakestBacteryInMyTeam();

	        bool attackPerformed = false;

	        // something to do with my whole team
	        if (myStrongest != null)
	        {
				// Is there anybody that can be attacked ? 
				// find enemy that is the most close AND just not behind a wall...
				Bacteria closestEnemy = FindNearestForeignBactery (myStrongest.transform);
				if (closestEnemy != null)
				{
					myStrongest.Attack (closestEnemy);
					attackPerformed = true;
				}
				else
				{
					// In this branch attackPerformed stays false, even after the help attack.
					// AttackWithAnything therefore still runs next.
					if (
						myWeakest.gameObject.GetInstanceID () != myStrongest.gameObject.GetInstanceID ()
						&& myWeakest.m_currentViruses < m_helpReactionThreshold
						&& HasClearVision (myStrongest.transform, myWeakest.transform))
					{
						myStrongest.Attack (myWeakest);
					}
				}

				if (!attackPerformed)
				{
					AttackWithAnything ();
					attackPerformed = true;
				}
	        }

			// The second phase runs on every pass, whatever the first phase did. Because it uses
			// <= here and the first phase uses <, a weakest member at exactly
			// m_helpReactionThreshold is helped only by this phase.
			if (myWeakest != null)
			{
				Bacteria nearestToWeak = FindMyNearestBactery (myWeakest.transform);

				{
					if (nearestToWeak!= null && nearestToWeak.gameObject.GetInstanceID () != myWeakest.gameObject.GetInstanceID ())
					{
						if (myWeakest.m_currentViruses <= m_helpReactionThreshold) 
						{
							if (HasClearVision (nearestToWeak.transform, myWeakest.transform))
							{
								nearestToWeak.Attack (myWeakest);
							}
						}
					}
				}
			}

			// The decision interval is drawn anew each pass. For example, a range of (1, 3) waits
			// anywhere from 1 to 3 seconds.
			yield return new WaitForSeconds(UnityEngine.Random.Range(m_decisionSpeedRange.x, m_decisionSpeedRange.y));
        }
    }

	Bacteria FindNearestForeignBactery(Transform attackingPosition)
	{
		float closest = Mathf.Infinity;
		Bacteria closestBacteria = null;

		foreach(Bacteria bacteria in m_allBacteries)
		{
			// Only objects tagged "Bacteria" are targets. A bacteria with no team counts as
			// foreign, so it can be attacked.
			if (bacteria.gameObject.tag != "Bacteria")
				continue;

			if (bacteria.GetTeam() == null || bacteria.GetTeam() != m_myTeam)
			{
				if (HasClearVision (attackingPosition, bacteria.transform))
				{
					float dist = (Vector3.Distance(attackingPosition.position, bacteria.transform.position));
		            if (dist < closest)
		            {
		                closestBacteria = bacteria;
		                closest = dist;
		            }
				}
			}
		}

		return closestBacteria;
	}

	// http://answers.unity3d.com/questions/349297/drawing-the-line-of-sight-for-ai-in-unity.html
	public bool HasClearVision(Transform fromHere, Transform toThere)
	{
		// The line runs from the target back to the source. The first hit must be the target's
		// collider and the second the source's, so no other collider on these layers lies between
		// them.
		RaycastHit2D[] hits = Physics2D.LinecastAll (toThere.position, fromHere.position, m_sightBlockers.value);
		return hits.Length >= 2 && hits[0].collider.gameObject.GetInstanceID () == toThere.gameObject.GetInstanceID () && hits[1].collider.gameObject.GetInstanceID () == fromHere.gameObject.GetInstanceID ();
	}

	Bacteria AttackWithAnything()
	{
		Bacteria attacker = null;

		foreach(Bacteria bacteria in m_allBacteries)
		{

			// Members are tried in snapshot order, and the first one that has a visible enemy
			// attacks. The loop then stops, so at most one attack happens per call.
			if (bacteria.GetTeam() != null && bacteria.GetTeam() == m_myTeam)
			{
				Bacteria attackBacteria = FindNearestForeignBactery (bacteria.transform);
				if (attackBacteria != null && HasClearVision (bacteria.transform, attackBacteria.transform))
				{
					bacteria.Attack (attackBacteria);
					attacker = bacteria;
					break;
				}
			}
		}

		return attacker;
	}

	Bacteria FindStrongestBacteryInMyTeam()
	{
		// Starting at -1 lets a member with zero viruses still be chosen. With >=, ties go to the
		// member that comes last in the snapshot.
		float strongest = -1f;
		Bacteria strongestBacteria = null;

		foreach (Bacteria bacteria in m_allBacteries)
		{
			// Members flagged IgnoreAttackCommands are never picked as the strongest.
			if (bacteria.GetTeam () != null && bacteria.GetTeam () == m_myTeam && bacteria.m_currentViruses >= strongest && !bacteria.IgnoreAttackCommands)
			{
				strongest = bacteria.m_currentViruses;
				strongestBacteria = bacteria;
			}
		}

		return strongestBacteria;
	}

	Bacteria FindMyNearestBactery(Transform fromHere)
	{
		float closest = Mathf.Infinity;
		Bacteria closestBacteria = null;

		foreach(Bacteria bacteria in m_allBacteries)
		{
			if (bacteria.GetTeam() != null && bacteria.GetTeam() == m_myTeam && HasClearVision(fromHere, bacteria.transform) && !bacteria.m_ignoreAttackCommands)
			{
				float dist = (Vector3.Distance(fromHere.position, bacteria.transform.position));
				if (dist <= closest)
				{
					closest = dist;
					closestBacteria = bacteria;
				}
			}
		}

		return closestBacteria;
	}

	Bacteria FindWeakestBacteryInMyTeam()
	{
		// A member holding more than 1000 viruses can never be chosen. If every member does, the
		// result is null.
		float weakest = 1000f;
		Bacteria weakestBacteria = null;

		foreach (Bacteria bacteria in m_allBacteries)
		{
			if (bacteria.GetTeam () != null && bacteria.GetTeam () == m_myTeam && bacteria.m_currentViruses <= weakest)
			{
				weakest = bacteria.m_currentViruses;
				weakestBacteria = bacteria;
			}
		}

		return weakestBacteria;
	}
}
