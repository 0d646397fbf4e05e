/*
 * Owns the global game state and decides when a match is won or lost. Start finds the virus pool,
 * the teams, the player team and every Bacteria, then moves the state to Running. Each TeamChanged
 * call checks which teams still own any bacteria. If the player has none left, or is the only team
 * left, the state becomes Finishing. After m_gameStateCheckTime the check runs again and settles
 * on PlayerWon, PlayerFailed or Running. Listeners learn of each change through the static events.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

public class GameControl : MonoBehaviour
{
	public static Action<GameState> OnGameStateChanged;

	public static Action OnGameWon;
	public static Action OnGameLost;

	public static TargetingVisualiser m_targetVisualiser;

	private static GameState gameState = GameState.Starting;
    public static GameState GameState {
        get {
            return gameState;
        }
    }
	private static GameControl m_gameControlInstance;
	public static Bacteria[] AllBacterias { get { return m_allBacterias; } }

    public Animator m_touchPositionIndicator;

	static GW_ObjectPool m_virusPool;
	public string m_virusPoolDesignatedName = "virus";

	private IBacteria m_selectedObject;

	static string m_virusPoolName = string.Empty;
	public static bool m_waitForViruses = true;

	static Team[] m_teams;
	static Bacteria[] m_allBacterias = null;

	Team m_playerTeam;

	public float m_gameStateCheckTime = 1f;

	public static GameControl Instance { get { return m_gameControlInstance; } } 

	protected virtual void Start()
	{
		// gameState is static, so it keeps its value across scene loads. This call fires
		// OnGameStateChanged only if the previous scene ended in a different state.
		ChangeGameState (GameState.Starting);

		m_gameControlInstance = this;

		m_virusPoolName = m_virusPoolDesignatedName;
		m_virusPool = GW_ObjectPool.GetPool(m_virusPoolName);

		m_teams = FindObjectsOfType<Team> ();
		m_targetVisualiser = GetComponentInChildren<TargetingVisualiser> ();

		if (m_teams != null && m_teams.Length > 0)
		{
			foreach(Team t in m_teams)
			{
				// The first team flagged as the player's team wins. If there are no teams at all,
				// no warning is logged.
				if (t.IsPlayerTeam)
				{
					m_playerTeam = t;
					break;
				}
			}
			if (m_playerTeam == null)
				Debug.LogWarning ("There is no team set as player's team!");
		}

		// find all bacteries
		m_allBacterias = FindObjectsOfType<Bacteria>();

		ChangeGameState (GameState.Running);
	}

    public void EmptyFieldClicked(Vector3 currentWorldSpacePosition)
    {
        if (m_touchPositionIndicator)
        {
            m_touchPositionIndicator.transform.position = currentWorldSpacePosition;
            m_touchPositionIndicator.gameObject.SetActive(true);
            m_touchPositionIndicator.SetTrigger("Indicate");
        }
    }

	//	.....................  DETECTION OF TOUCHING VIRUSE ON BACK FROM ATTACK..................

	static bool DidVirusesReturned()
	{
		// When waiting is turned off or there is no pool, this reports true at once.
		if (m_waitForViruses == false || m_virusPool == null)
			return true;
		else
			return (IsThereOneTeamWithActiveViruses() == true);
	}

	// true if all the viruses going to the battery belongs to the SAME team. (could be empty)
	static bool IsThereOneTeamWithActiveViruses()
	{
		if (m_virusPool == null)
			return true;
		
		// 1 get List of Teams
		List<Team> teams = new List<Team>();
		
		// Collects the distinct teams of the active pooled viruses. Instances without a Virus
		// component or a team are skipped.
		for (int i = 0; i < m_virusPool.ActiveInstances.Count; i++)
		{
			Virus v = m_virusPool.ActiveInstances[i].GetComponent<Virus> ();
			if (v != null && v.Team != null)
				if (!teams.Contains (v.Team))
					teams.Add (v.Team);
		}
		
		// Condition can be if 0 == team.length or team.length == 1 !
		return teams.Count <= 1;
	}

	protected static void ChangeGameState(GameState newState)
	{
		// Nothing fires when the state is unchanged. On a change, OnGameStateChanged runs before
		// OnGameLost or OnGameWon.
		if (newState != gameState)
		{
			gameState = newState;
		
			if (OnGameStateChanged != null)
				OnGameStateChanged (gameState);

			if (gameState == GameState.PlayerFailed && OnGameLost != null)
				OnGameLost ();

			if (gameState == GameState.PlayerWon && OnGameWon != null)
				OnGameWon ();
		}
	}

	public static void TeamChanged(Bacteria bacteria, Team newTeam)
	{
		// Both arguments are ignored. A fresh check is made from the current team of every
		// bacteria, and Instance must already be set by Start.
		Instance.CheckIfGameEnded ();
	}
	
	void CheckIfGameEnded()
	{
		Team[] activeTeams = GetActiveTeams ();
		bool playerActive = IsPlayerActive (activeTeams);

		// Example: with the teams Player and Red, Red losing its last bacteria leaves only Player,
		// which triggers Finishing. Losing all of Player's bacteria triggers it too.
		if (!playerActive || (playerActive && activeTeams.Length == 1))
		{
			ChangeGameState (GameState.Finishing);
			// Stopping the pending check restarts the wait, so a later team change pushes the
			// final verdict back by a full interval.
			StopAllCoroutines();
			StartCoroutine("WaitAndCheckIfGameEndedAgain");
		}
	}

	static bool IsPlayerActive(Team[] teams)
	{
		bool b = false;
		foreach (Team team in teams)
		{
			if (team.IsPlayerTeam)
			{
				b = true;
				break;
			}
		}

		return b;
	}

	IEnumerator WaitAndCheckIfGameEndedAgain()
	{
		yield return new WaitForSeconds (m_gameStateCheckTime);

		Team[] activeTeams = GetActiveTeams ();
		if (IsPlayerActive (activeTeams))
		{
			// If the player is the only active team left, it wins. If another team is active
			// again, the game goes back to Running.
			if (activeTeams.Length == 1)
			{
				// win
				ChangeGameState (GameState.PlayerWon);
			}
			else
				ChangeGameState (GameState.Running);
		}
		else
		{
			// lost
			ChangeGameState(GameState.PlayerFailed);
		}
	}

	static protected bool IsTeamActive(Team team)
	{
		// A team is active while at least one bacteria in the Start snapshot belongs to it.
		int totalTeamBacteries = 0;
		
		if (m_allBacterias != null)
		{
			foreach (Bacteria b in m_allBacterias)
			{
				if (b.GetTeam() != null)
					totalTeamBacteries += b.GetTeam() == team ? 1 : 0;
			}
		}
		return totalTeamBacteries > 0 ? true : false;
	}

	static protected Team[] GetActiveTeams()
	{
		List<Team> teams = new List<Team> ();

		foreach (Team team in m_teams)
		{
			if (IsTeamActive(team))
				teams.Add (team);
		}

		return teams.ToArray();	
	}
}
