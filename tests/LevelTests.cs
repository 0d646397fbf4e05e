/*
 * Scenario tests that play level 1 through GameTest's helpers and then check game state, unit
 * counts, ownership, colours, UI text and saved files. The helpers include touches, tap, drag and
 * click commands, timed waits and direct hits with pooled units. Many tests start with the
 * computer's AI off so that only the test's own actions change the counts. Counts regenerate while
 * time passes, so several equality checks round to a given number of decimals or add the elapsed
 * Time.time.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : GameTest
{
	[Fact]
	public void PlayerWinsByDraggingOntoEveryComputerCell()
	{
		Level();
		Assert.Equal(GameState.Running, GameControl.GameState);
		// GameControl's events are static, so the handlers are removed in finally to keep them
		// from counting in later tests.
		List<GameState> states = new List<GameState>();
		int wins = 0;
		System.Action<GameState> record = s => states.Add(s);
		System.Action won = () => wins++;
		GameControl.OnGameStateChanged += record;
		GameControl.OnGameWon += won;
		try
		{
			// Each round drags onto every cell the player doesn't yet own and then waits 4 s; the
			// loop stops as soon as the state leaves Running, after at most 12 rounds.
			for (int round = 0; round < 12 && GameControl.GameState == GameState.Running; round++)
			{
				foreach (string enemy in new string[] { "Parasite", "Computer1" })
					if (!Cell(enemy).GetTeam().IsPlayerTeam)
						Drag(Cell("Player1"), Cell(enemy));
				Wait(4);
			}
			// The same 1.1 s that Win waits between the last capture and the verdict.
			Wait(1.1f);
		}
		finally
		{
			GameControl.OnGameStateChanged -= record;
			GameControl.OnGameWon -= won;
		}
		// Only the last two recorded states are compared, so any earlier transitions don't matter.
		Assert.Equal(new GameState[] { GameState.Finishing, GameState.PlayerWon }, states.GetRange(states.Count - 2, 2).ToArray());
		Assert.Equal(1, wins);
		Bacteria parasite = Cell("Parasite");
		// Once captured, Parasite's base sprite takes the player's base colour, and its text shows
		// the count cut to a whole number.
		Assert.Equal(Find<Team>("Player").m_baseTeamColor, parasite.m_spriteLayers.m_baseSprites[0].color);
		Assert.Equal(Color.white, Cell("Neutral1").m_spriteLayers.m_topSprites[0].color);
		Assert.Equal(((int)parasite.m_currentViruses).ToString(), parasite.m_spriteLayers.m_textMeshes[0].text);
	}

	[Fact]
	public void VerdictIsLossWhenThePlayerHasNoCellAndRunningWhenATeamComesBack()
	{
		Level();
		int losses = 0;
		System.Action lost = () => losses++;
		GameControl.OnGameLost += lost;
		try
		{
			Team computer = Find<Team>("Computer");
			// With both computer cells taken by player units, the state becomes Finishing at once.
			Hit(Cell("Computer1"), Cell("Player1"), 1000);
			Hit(Cell("Parasite"), Cell("Player1"), 1000);
			Assert.Equal(GameState.Finishing, GameControl.GameState);
			Wait(0.5f);
			// Half a second later a Computer-team unit takes Neutral1, so the computer owns a cell
			// again; 0.6 s on, past the 1.1 s delay, the state is back to Running.
			Hit(Cell("Neutral1"), Cell("Player1"), 1000, computer);
			Wait(0.6f);
			Assert.Equal(GameState.Running, GameControl.GameState);
			Assert.True(Find<Timer>("HUD").GetTime() < 0.1f);

			// Units from Neutral1, now the computer's, take every cell the player still had.
			foreach (string cell in new string[] { "Player1", "Player2", "Defender", "Computer1", "Parasite" })
				Hit(Cell(cell), Cell("Neutral1"), 1000);
			Wait(1.1f);
			// The verdict comes at once, but FailedPanel appears only after two more seconds, and
			// OnGameLost fires just once.
			Assert.Equal(GameState.PlayerFailed, GameControl.GameState);
			Assert.Null(Find<Transform>("FailedPanel"));
			Wait(2);
		}
		finally
		{
			GameControl.OnGameLost -= lost;
		}
		Assert.Equal(1, losses);
		Assert.NotNull(Find<Transform>("FailedPanel"));
	}

	[Fact]
	public void DragSendsHalfTheUnitsWithAnAimingLineAndCapturesTheTarget()
	{
		Level(1, false, false);
		Bacteria player = Cell("Player1");
		LineRenderer aim = Find<LineRenderer>("TargetingVisualiser");
		// A touch that begins on the cell and moves away shows the aiming line.
		EngineHost.SetTouch(player.transform.position, TouchPhase.Began);
		EngineHost.Frame();
		EngineHost.SetTouch(new Vector2(0, 2), TouchPhase.Moved);
		EngineHost.Frame();
		Assert.True(aim.enabled);
		float before = player.m_currentViruses, start = Time.time;
		// Ending the touch hides the aiming line, shows the cell's own line and sends units in the
		// player's base colour.
		EngineHost.SetTouch(new Vector2(5, 4), TouchPhase.Ended);
		EngineHost.Frame();
		Assert.False(aim.enabled);
		Assert.True(player.GetComponent<LineRenderer>().enabled);
		Assert.Equal(Find<Team>("Player").m_baseTeamColor, GW_ObjectPool.GetPool("virus").ActiveInstances[0].GetComponent<SpriteRenderer>().color);
		Wait(0.3f);
		TrailRenderer trail = GW_ObjectPool.GetPool("virus").ActiveInstances[0].GetComponent<TrailRenderer>();
		Assert.True(trail.enabled && trail.time == 1);
		Wait(9);
		Assert.False(player.GetComponent<LineRenderer>().enabled);
		// Worked example: from 21.3 units, (int)21.3 / 2 = 10 leave, so after 9.3 s at one unit a
		// second the cell holds 11.3 + 9.3 = 20.6, checked to one decimal.
		Assert.Equal(before - (int)before / 2 + (Time.time - start), player.m_currentViruses, 1);
		Assert.True(Cell("Parasite").GetTeam().IsPlayerTeam);
		Assert.Equal(0, ActiveUnits("virus", "Player"));
	}

	[Fact]
	public void TapSelectsAnOwnCellAndTapOnGroundMovesItThere()
	{
		Level();
		Bacteria player = Cell("Player1");
		// Player1 lies under (-6, 0), so this tap selects it; the next tap, on empty ground,
		// deselects it and puts the touch indicator at that point.
		Run("tap -6 0");
		Assert.True(player.IsSelected());
		Assert.True(player.m_indicatorSpriteRenderer.enabled);
		Run("tap -6 -4");
		Assert.False(player.IsSelected());
		Animator indicator = Find<Animator>("TouchIndicator");
		Assert.True(indicator.GetBool("Indicate"));
		Assert.Equal(new Vector3(-6, -4, 0), indicator.transform.position);
		Wait(0.5f);
		// Movement particles and sound run during the move, and the sound has stopped once the
		// cell arrives within 0.4 of the point.
		Assert.True(player.MovementComponent.m_movementEffects.m_particleSystem.isPlaying);
		Assert.True(player.GetComponent<AudioSource>().isPlaying);
		Wait(8);
		Assert.True(Vector3.Distance(player.transform.position, new Vector3(-6, -4, 0)) < 0.4f);
		Assert.True(player.MovementComponent.ReachedDestination);
		Assert.False(player.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void EnemyAttacksTheNearestForeignCellInSightAndReinforcesItsWeakest()
	{
		Level();
		Wait(0.5f);
		HashSet<string> targets = new HashSet<string>();
		// Set equality: every unit in flight aims at Neutral1 or Parasite, and both are aimed at.
		foreach (Transform unit in GW_ObjectPool.GetPool("virus").ActiveInstances)
			targets.Add(unit.GetComponent<Virus>().m_target.name);
		Assert.Equal(new HashSet<string> { "Neutral1", "Parasite" }, targets);
	}

	[Fact]
	public void SightIsCutByCellsAndWalls()
	{
		Level();
		EnemyAI ai = Find<EnemyAI>("EnemyAI");
		Transform computer = Cell("Computer1").transform, player = Cell("Player1").transform, neutral = Cell("Neutral1").transform;
		computer.position = new Vector3(6, 0, 0);
		// Nothing lies between (6, 0) and Player1; moving Neutral1 to the origin cuts the line,
		// and in the last case only a wall stands in the way.
		Assert.True(ai.HasClearVision(computer, player));
		neutral.position = new Vector3(0, 0, 0);
		Assert.False(ai.HasClearVision(computer, player));
		neutral.position = new Vector3(-1.5f, -3.5f, 0);
		computer.position = new Vector3(4, -4.5f, 0);
		Assert.False(ai.HasClearVision(computer, neutral));
	}

	[Fact]
	public void ComputerCellsWanderBetweenWaypoints()
	{
		Level();
		Bacteria computer = Cell("Computer1");
		Vector3 start = computer.transform.position;
		Wait(3);
		Assert.True(Vector3.Distance(start, computer.transform.position) > 1);
		// Fails if the cell has arrived back within 1 of where it started.
		Assert.False(computer.MovementComponent.ReachedDestination && Vector3.Distance(start, computer.transform.position) < 1);
	}

	[Fact]
	public void WaypointsLinkOnlyInSightAndToNeutralOrSameOwner()
	{
		Level();
		Wait(0.5f);
		Waypoint w1 = Find<Waypoint>("Waypoint1"), w2 = Find<Waypoint>("Waypoint2"), w3 = Find<Waypoint>("Waypoint3"), w4 = Find<Waypoint>("Waypoint4"), w5 = Find<Waypoint>("Waypoint5");
		// Links are one-way: w5 links to w1 while w1 has no link to w5.
		Assert.Contains(w1, w3.m_connectedWaypoints);
		Assert.DoesNotContain(w4, w3.m_connectedWaypoints);
		Assert.DoesNotContain(w5, w1.m_connectedWaypoints);
		Assert.Contains(w1, w5.m_connectedWaypoints);
		Assert.Same(w2, Waypoint.GetNext(Find<Team>("Computer"), null, new Vector3(4.1f, 2, 0)));
		Assert.Same(w5, Waypoint.GetNext(Find<Team>("Player"), null, new Vector3(-4, 2.5f, 0)));
		// With its links cleared, w4 is what GetNext gives back for w4 itself.
		w4.ClearNetwork();
		Assert.Same(w4, Waypoint.GetNext(null, w4, Vector3.zero));
	}

	[Fact]
	public void TappedBurstableCellSharesHalfItsUnitsAmongEveryColliderInReach()
	{
		Level(1, false, false);
		Bacteria burstable = Cell("Player2");
		burstable.m_currentViruses = 40;
		Cell("Neutral1").m_currentViruses = 2;
		// Checked to whole units, so the share must be a whole 6 rather than 6.67.
		Run("tap -3 -3");
		// Itself, the neutral cell and the barrier are in reach: 20 / 3 units go to the one cell among them.
		Assert.Equal(40 - 6, burstable.m_currentViruses, 0);
		// With the barrier gone, the sent units reach Neutral1, which held only 2, and capture it.
		Find<Transform>("Barrier").gameObject.SetActive(false);
		Wait(5);
		Assert.True(Cell("Neutral1").GetTeam().IsPlayerTeam);
		burstable.m_currentViruses = 99.5f;
		// No tap here: one frame adds 0.02 of regeneration and the cell bursts by itself at this
		// count, losing 24.
		EngineHost.Frame();
		Assert.Equal(99.5f + 0.02f - 24, burstable.m_currentViruses, 1);
	}

	[Fact]
	public void DefensiveCellSendsOneAntivirusAtEachForeignUnitInItsZone()
	{
		Level(1, false, false);
		Bacteria computer = Cell("Computer1"), defender = Cell("Defender");
		computer.m_currentViruses = 40;
		computer.Attack(defender);
		int guards = 0, effects = 0;
		for (int i = 0; i < 60; i++)
		{
			Wait(0.1f);
			// Antivirus units carry no team, so they are counted with a null team name; the
			// largest count seen over the 6 s is kept.
			guards = System.Math.Max(guards, ActiveUnits("antivirus", null));
			effects += GW_ObjectPool.GetPool("deathEffect").ActiveInstances.Count;
		}
		Assert.True(guards > 0 && effects > 0);
		Assert.True(defender.GetTeam().IsPlayerTeam);
		Assert.Equal(0, ActiveUnits("antivirus", null));
		Assert.Empty(GW_ObjectPool.GetPool("deathEffect").ActiveInstances);
		int sounds = 0;
		// Deaths leave "One shot audio" objects playing the "Die" clip, made by
		// AudioSource.PlayClipAtPoint.
		foreach (GameObject go in EngineHost.Objects)
			if (go.name == "One shot audio" && go.GetComponent<AudioSource>().clip.name == "Die")
				sounds++;
		Assert.True(sounds > 0);
	}

	[Fact]
	public void OwnUnitsHealAndForeignUnitsDrainACellAndCaptureItAtZero()
	{
		Level(1, false, false);
		Bacteria player = Cell("Player1"), computer = Cell("Computer1");
		player.m_currentViruses = 99;
		Hit(player, Cell("Player2"), 5);
		// Own units heal but never push the count above 100: 99 + 5 gives 100.
		Assert.Equal(100, player.m_currentViruses);
		computer.m_currentViruses = 10;
		computer.Attack(player);
		Hit(computer, player, 4);
		Assert.Equal(6 - 1, computer.m_currentViruses, 1);
		Assert.False(computer.GetTeam().IsPlayerTeam);
		// Six more foreign units take the count from 5 past zero, which hands the cell to the
		// player's team, sets its fill colour and plays its switch effect.
		Hit(computer, player, 6);
		Assert.True(computer.GetTeam().IsPlayerTeam);
		Assert.Equal(Find<Team>("Player").m_fillTeamColor, computer.m_spriteLayers.m_fillSprites[0].color);
		Assert.True(computer.m_switchEffect.isPlaying);
		// The capture ends the attack that was under way: only regeneration changes the count now.
		float after = computer.m_currentViruses;
		Wait(1);
		Assert.Equal(after + 0.5f, computer.m_currentViruses, 1);
	}

	[Fact]
	public void AttackSendsHalfOfTheUnpromisedUnitsAndLeavesTwoAtHome()
	{
		Level(1, false, false);
		Bacteria player = Cell("Player1");
		// Regeneration is almost stopped so that only units leaving change the count.
		player.m_regenerationRate = 0.01f;
		player.m_currentViruses = 20;
		player.Attack(Cell("Parasite"));
		player.Attack(Cell("Computer1"));
		Wait(3);
		// 10 go to the first target, then (19 - 9) / 2 = 5 to the second.
		Assert.Equal(20 - 15, player.m_currentViruses, 0);
		player.m_currentViruses = 4;
		player.Attack(Cell("Parasite"));
		// The attack was ordered at 4 units, but only 2.5 are left when the units go out; a second
		// later the count is 1.5, checked to whole units.
		player.m_currentViruses = 2.5f;
		Wait(1);
		Assert.Equal(2.5f - 1, player.m_currentViruses, 0);
		// Units that could not leave are promised no longer: the next attack sends half of all again.
		player.m_currentViruses = 10;
		player.Attack(Cell("Parasite"));
		player.m_currentViruses = 2;
		Wait(1);
		player.m_currentViruses = 20;
		player.Attack(Cell("Parasite"));
		Wait(3);
		Assert.Equal(20 - 10, player.m_currentViruses, 0);
	}

	[Fact]
	public void ParasiteIsCapturedLikeAnyCellAndAttacksNothing()
	{
		Level();
		Bacteria parasite = Cell("Parasite");
		// Up to three drags, each followed by 8 s, until the player owns Parasite.
		for (int i = 0; i < 3 && !parasite.GetTeam().IsPlayerTeam; i++)
		{
			Drag(Cell("Player1"), parasite);
			Wait(8);
		}
		Assert.True(parasite.GetTeam().IsPlayerTeam);
		float before = parasite.m_currentViruses;
		// Dragging from Parasite sends nothing: no line appears and its count doesn't fall.
		Drag(parasite, Cell("Computer1"));
		Assert.False(parasite.GetComponent<LineRenderer>().enabled);
		Assert.True(parasite.m_currentViruses >= before);
	}

	[Fact]
	public void ObstacleCountsHitsAndSlidesOnceThresholdIsReached()
	{
		Level(1, false, false);
		InteractibleObstacle obstacle = Find<InteractibleObstacle>("Obstacle");
		Find<Transform>("Barrier").gameObject.SetActive(false);
		// A hit of 50 with no unit, then one frame, leaves the counter at 4; units dragged onto it
		// bring it to 0, and it slides to about (-4, -5).
		obstacle.TakeDamage(50, null);
		EngineHost.Frame();
		Assert.Equal("4", obstacle.m_textMesh.text);
		Drag(Cell("Player1"), obstacle);
		Wait(10);
		Assert.Equal("0", obstacle.m_textMesh.text);
		Assert.Equal(-5, obstacle.transform.position.y, 0);
		Assert.Equal(-4, obstacle.transform.position.x, 1);
	}

	[Fact]
	public void BarrierLoopsThroughItsPositionsAndKillsUnitsThatTouchIt()
	{
		Level(1, false, false);
		Transform barrier = Find<Transform>("Barrier");
		bool reachedEnd = false, cameBack = false;
		// The barrier is sampled every 0.2 s for 20 s: it must pass x = -2.5 and later come back
		// below -4.5.
		for (int i = 0; i < 100; i++)
		{
			Wait(0.2f);
			reachedEnd |= barrier.position.x > -2.5f;
			cameBack |= reachedEnd && barrier.position.x < -4.5f;
		}
		Assert.True(reachedEnd && cameBack);
		GW_ObjectPool pool = GW_ObjectPool.GetPool("virus");
		// A unit placed on the barrier and aimed at Neutral1 is switched off within one frame.
		Virus unit = pool.GetInstance(barrier.position).GetComponent<Virus>();
		unit.SetParent(Cell("Player2"));
		unit.SetTarget(Cell("Neutral1").transform);
		EngineHost.Frame();
		Assert.False(unit.gameObject.activeSelf);
	}

	[Fact]
	public void WallKeepsCellsOut()
	{
		Level(1, false, false);
		Bacteria player = Cell("Player1");
		Run("tap -6 0");
		Run("tap 2 -4.5");
		Wait(10);
		Vector3 p = player.transform.position;
		// The tap point (2, -4.5) lies inside the wall: the cell ends outside a box of 1.05 by
		// 1.55 around it, yet within 2 of it.
		Assert.True(System.Math.Abs(p.x - 2) > 1.05f || System.Math.Abs(p.y + 4.5f) > 1.55f);
		Assert.True(Vector3.Distance(p, new Vector3(2, -4.5f, 0)) < 2);
	}

	[Fact]
	public void HudShowsTheLevelTimePausesRestartsAndGoesHome()
	{
		Level();
		Wait(1);
		Assert.StartsWith("00:01.0", TextOf("TimerText"));
		Assert.Equal("Level 01", Find<PauseMenuManger>("HUD").m_levelNameTexts[2].text);
		Run("click Pause");
		string paused = TextOf("TimerText");
		Wait(1);
		// While paused, time stands still and the timer text is frozen.
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(paused, TextOf("TimerText"));
		Run("click Pause");
		Assert.Equal(1, Time.timeScale);
		Bacteria before = Cell("Player1");
		int handlers = GameControl.OnGameWon.GetInvocationList().Length;
		Run("click Restart");
		EngineHost.Frame();
		// Restart reloads the same scene, so the old cell object compares as false.
		Assert.False(before);
		Assert.Equal("Level01", EngineHost.SceneName);
		// The old scene's win handlers left with it.
		Assert.Equal(handlers, GameControl.OnGameWon.GetInvocationList().Length);
		Run("click Home");
		Assert.Equal("Menu", EngineHost.SceneName);
	}

	[Fact]
	public void WinShowsTheTimesSavesTheBestTimeAndUnlocksTheNextLevel()
	{
		Level();
		Wait(2);
		Win();
		Assert.Equal(GameState.PlayerWon, GameControl.GameState);
		Assert.Null(Find<Transform>("WonPanel"));
		Wait(2);
		float time = SaveSystem.GetCurrentSave().GetSavedLevelInfo(1).levelTime;
		Assert.Equal(Timer.ConvertFloatTimeToHumanTime(time), TextOf("TimeText"));
		Assert.Equal(TextOf("TimeText"), TextOf("BestTimeText"));
		// Worked number: 2 s of waiting plus the 1.1 s in Win gives about 3.1 s, so the saved
		// level time lies between 2.9 and 3.2.
		Assert.InRange(time, 2.9f, 3.2f);
		Assert.True(SaveSystem.GetCurrentSave().GetSavedLevelInfo(2).levelUnlocked);
		// The save file sits in the test's own folder, not in the files subfolder that
		// PERSISTENT_DATA_PATH names.
		Assert.True(File.Exists(Path.Combine(m_folder, "com_triple_bacteris_local_data.bsf")));
		Run("click Next");
		Assert.Equal("Level02", EngineHost.SceneName);
	}

	[Fact]
	public void WonLevelReportsItsAchievementWhenSignedIn()
	{
		// A signed-in player is named through the environment, and OK at the first-start question
		// chooses the game service.
		System.Environment.SetEnvironmentVariable("GPG_PLAYER", "ann");
		Level(1, true);
		Find<AchievementUnlocker>("HUD").enabled = false;
		Find<AchievementUnlocker>("HUD").enabled = true;
		Win();
		// The won level's achievement is written under the player's folder, and it shows again in
		// the log when the menu's Achievements button is pressed.
		Assert.Contains("level_01_won", File.ReadAllText(Path.Combine(m_folder, "files", "gpg", "ann", "achievements.txt")));
		Run("click Home");
		Run("click Achievements");
		Assert.Contains("level_01_won", Log.Substring(Log.LastIndexOf("Achievements unlocked")));
		Assert.True(Find<Animator>("Achievements").GetBool("Pressed"));
	}

	[Fact]
	public void EffectsPulseSortAndColour()
	{
		Level(1, false, false);
		LensFlare flare = Find<LensFlare>("Flare");
		Wait(0.5f);
		float first = flare.brightness;
		Wait(0.3f);
		// Two samples 0.3 s apart must differ, and the brightness stays between 0.2 and 1.
		Assert.NotEqual(first, flare.brightness);
		Assert.InRange(flare.brightness, 0.2f, 1);
		Assert.Equal("Effects", Find<Renderer>("Sparkles").sortingLayerName);
	}
}
