// The example's scenes, built in code as the engine's editor would have stored them: objects, fields and button wiring.
// Art is blank: sprites, clips and meshes are named placeholders.
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds each scene in code by setting what the engine's loader would set: objects, components,
/// public and private fields, and button listeners. EngineHost runs the builders registered here
/// when it loads a scene. The object names given here are the ones Program's click, toggle and show
/// commands look up.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// These layer numbers go on objects and into bit masks. A mask is 1 &lt;&lt; layer, so the
	/// cell layer is 256, the wall layer 512, and cells plus walls 768.
	/// </summary>
	public const int CellLayer = 8;
	public const int WallLayer = 9;
	public const int UnitLayer = 10;

	/// <summary>
	/// The build list: 0 "Menu", 1 "Level01", 2 "Level02".
	/// </summary>
	public static void Register()
	{
		// Reset clears any earlier scene list, time and input, so build indices start again at 0
		// and a second Register does not add the scenes twice.
		EngineHost.Reset();
		EngineHost.AddScene("Menu", BuildMenu);
		// Each load runs the builder again, so a reloaded level gets fresh objects.
		// Application.LoadLevel(string) finds scenes by these names with IndexOf; an unknown name
		// gives -1, and Frame then loads nothing.
		EngineHost.AddScene("Level01", () => BuildLevel(1));
		EngineHost.AddScene("Level02", () => BuildLevel(2));
	}

	/// <summary>
	/// The parent is set before the position, so x and y are world coordinates even for a child.
	/// The active state is applied last.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, y, 0);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Makes a bare asset that carries only its name; show prints that name for a button's sprite.
	/// </summary>
	static T Asset<T>(string name) where T : Object, new()
	{
		return new T { name = name };
	}

	static Text Label(string name, Transform parent)
	{
		return Obj(name, parent).AddComponent<Text>();
	}

	static Button MakeButton(string name, Transform parent, UnityAction onClick)
	{
		GameObject go = Obj(name, parent);
		// Every button gets an Image with a sprite named after it; for example, "Buy" gets
		// "BuySprite".
		go.AddComponent<Image>().sprite = Asset<Sprite>(name + "Sprite");
		Button button = go.AddComponent<Button>();
		// The message box's OK and Cancel pass null, so they get no listener here.
		if (onClick != null)
			button.onClick.AddListener(onClick);
		return button;
	}

	/// <summary>
	/// Sets a private serialized field, as the engine's scene loader does.
	/// </summary>
	static void SetField(object target, string field, object value)
	{
		// Non-public fields are reached too. A field name that does not exist makes GetField
		// return null, and the call then throws while the scene is built.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	static void BuildMenu()
	{
		GameObject popUp = Obj("PopUp");
		popUp.AddComponent<Text>();
		popUp.AddComponent<Animator>();
		popUp.AddComponent<PopUpMessage>();

		GameObject box = Obj("MessageBox");
		MessageBox messageBox = box.AddComponent<MessageBox>();
		messageBox.m_messageBoxText = Label("MessageText", box.transform);
		messageBox.m_buttonOK = MakeButton("OK", box.transform, null);
		messageBox.m_buttonCancel = MakeButton("Cancel", box.transform, null);
		messageBox.m_image = Obj("MessageImage", box.transform).AddComponent<Image>();

		// Both panels start inactive. Show lists an object whose name ends in "Panel" only while
		// it is active in the hierarchy.
		GameObject loadingPanel = Obj("LoadingPanel", null, 0, 0, false);
		GameObject loginPanel = Obj("LoginPanel", null, 0, 0, false);
		Obj("BackButtonListener").AddComponent<BackButtonListener>();
		GuiControler gui = Obj("GuiControler").AddComponent<GuiControler>();
		SaveSystem saveSystem = Obj("SaveSystem").AddComponent<SaveSystem>();
		saveSystem.m_loadingScreen = loadingPanel;

		LevelUnlocker firstLevel = null;
		foreach (string level in new string[] { "Level01", "Level02" })
		{
			// Each listener closes over its own copy of the name. The names equal the registered
			// scene names, so the "Level01" button asks for scene 1.
			string levelName = level;
			Button button = MakeButton(level, null, () => gui.LoadLevelsMenu(levelName));
			LevelUnlocker unlocker = button.gameObject.AddComponent<LevelUnlocker>();
			unlocker.m_lockedSprite = Asset<Sprite>("Locked");
			unlocker.m_unlockedSprite = Asset<Sprite>("Unlocked");
			GameObject timerLabel = Obj(level + "Time", button.transform);
			timerLabel.AddComponent<MenuTimerLabel>();
			Label(level + "TimeText", Obj(level + "TimeBackground", timerLabel.transform).transform);
			// Keeps the first unlocker, which is Level01's. The analytics tracker and the
			// full-version Play button are hung on it below.
			firstLevel = firstLevel ?? unlocker;
		}
		ActionTracker tracker = firstLevel.gameObject.AddComponent<ActionTracker>();
		tracker.m_actionName = "LevelSelected";
		ActionTracker.ActionEventParams screen = new ActionTracker.ActionEventParams();
		// The parameter's name and content are set through reflection. As a result, the
		// "LevelSelected" action carries screen=menu.
		SetField(screen, "m_paramName", "screen");
		SetField(screen, "m_paramContent", "menu");
		tracker.m_params = new ActionTracker.ActionEventParams[] { screen };

		// The unlock buttons' start state comes first; the payment system then shows what is owned.
		GameObject shop = Obj("PaymentSystem");
		UnlockButton unlock = shop.AddComponent<UnlockButton>();
		PaymentSystem payment = shop.AddComponent<PaymentSystem>();
		Button buy = MakeButton("Buy", null, payment.PurchaseFullVersion);
		// FullVersionPlay asks the Level01 unlocker to make 2 levels available, which is the
		// number of levels in the build list.
		Button play = MakeButton("FullVersionPlay", null, () => firstLevel.MakeGivenLevelsAvailable(2));
		unlock.m_playButton = play;
		unlock.m_unlocNextLevelsButton = buy;
		MakeButton("Restore", null, payment.RestorePurchases);
		// On purchase, Buy is hidden and FullVersionPlay is shown. The validator below is handed
		// the same two objects.
		payment.m_objectsToDisableOnPurchase = new GameObject[] { buy.gameObject };
		payment.m_objectsToEnableOnPurchase = new GameObject[] { play.gameObject };
		PurchaseValidator validator = shop.AddComponent<PurchaseValidator>();
		validator.m_playButton = play.gameObject;
		validator.m_purchaseButton = buy.gameObject;

		GameObject music = Obj("Music");
		// Music starts while the scene is still being built, before any Awake has run.
		music.AddComponent<AudioSource>().Play();
		music.AddComponent<MusicFadeOut>();
		Toggle sound = Obj("SoundToggle").AddComponent<Toggle>();
		// The toggle command finds this toggle by its object name, SoundToggle.
		Obj("SettingsManager").AddComponent<SettingsManager>().m_soundToogleButton = sound;

		Button exit = MakeButton("Exit", null, gui.ExitGame);
		exit.gameObject.AddComponent<BackButtonInvoker>().m_registerOnStart = true;

		SocialIntegration social = null;
		// The lambda reads the variable social when the button is clicked, not now. It is still
		// null here and is assigned at the end of this method, so a click after loading reaches
		// the SocialIntegration made below.
		MakeButton("Login", null, () => social.Login());
		MakeButton("ReloadSave", null, saveSystem.ReloadSavedGame);
		AchievementUnlocker achievements = Obj("AchievementUnlocker").AddComponent<AchievementUnlocker>();
		Button achievementsButton = MakeButton("Achievements", null, achievements.ShowAchievementUI);
		RunTriggerScript trigger = achievementsButton.gameObject.AddComponent<RunTriggerScript>();
		// The Animator sits on the button itself. The trigger's listener is added after
		// ShowAchievementUI, so a click shows the UI first and then fires "Pressed".
		trigger.m_targets = new RunTriggerScript.AnimationBundle[] { new RunTriggerScript.AnimationBundle { m_animator = achievementsButton.gameObject.AddComponent<Animator>(), m_triggerName = "Pressed" } };
		achievementsButton.onClick.AddListener(trigger.FireTrigger);

		social = Obj("SocialIntegration").AddComponent<SocialIntegration>();
		social.m_GPGImage = Asset<Sprite>("GooglePlayGames");
		social.m_loadingPanel = loginPanel;
	}

	static Team MakeTeam(string name, bool player, Color color)
	{
		Team team = Obj(name).AddComponent<Team>();
		team.m_teamName = name;
		team.m_isPlayerTeam = player;
		// The chained assignment gives all five colour slots the one team colour.
		team.m_baseTeamColor = team.m_fillTeamColor = team.m_topTeamColor = team.m_indicatorTeamColor = team.m_textTeamColor = color;
		return team;
	}

	static GameObject Unit<T>(string name, string tag) where T : Virus
	{
		// The prefab is built inactive, so only the pool's copies run. A unit's circle is a
		// trigger of radius 0.15, unlike the cells' solid circles of radius 0.6.
		GameObject go = Obj(name, null, 0, 0, false);
		go.tag = tag;
		go.layer = UnitLayer;
		go.AddComponent<CircleCollider2D>().isTrigger = true;
		go.GetComponent<CircleCollider2D>().radius = 0.15f;
		TrailRenderer trail = go.AddComponent<TrailRenderer>();
		go.AddComponent<LensFlare>();
		go.AddComponent<T>().m_trailRenderer = trail;
		return go;
	}

	static void Pool(string poolName, GameObject prefab, int size)
	{
		// The object is named after the pool, for example "virusPool". GetPool matches on
		// m_poolName, not on the object name.
		GW_ObjectPool pool = Obj(poolName + "Pool").AddComponent<GW_ObjectPool>();
		pool.m_poolName = poolName;
		pool.m_prefab = prefab;
		pool.m_poolSize = size;
	}

	static ParticleSystem Effect(string name, Transform parent)
	{
		return Obj(name, parent).AddComponent<ParticleSystem>();
	}

	/// <summary>
	/// A cell: a solid circle on the cell layer tagged "Bacteria", its sprite layers and count, line indicator and sounds.
	/// </summary>
	static T Cell<T>(string name, Team team, float x, float y, float units, bool moving) where T : Bacteria
	{
		GameObject go = Obj(name, null, x, y);
		go.tag = "Bacteria";
		go.layer = CellLayer;
		go.AddComponent<CircleCollider2D>().radius = 0.6f;
		if (moving)
		{
			Movement movement = go.AddComponent<Movement>();
			movement.m_movementSpeed = 1;
			movement.m_movementEffects.m_particleSystem = Effect("MoveEffect", go.transform);
			movement.m_movementEffects.m_audio = Asset<AudioClip>("Move");
		}
		go.AddComponent<AudioSource>();
		T cell = go.AddComponent<T>();
		cell.m_team = team;
		// This name must match a pool made in BuildLevel. The Defender is switched to the
		// "antivirus" pool.
		cell.m_virusPoolName = "virus";
		cell.m_currentViruses = units;
		// Each sprite layer holds one renderer, each on its own child, and the count text is a
		// further child named Count.
		cell.m_spriteLayers = new SpriteLayers
		{
			m_baseSprites = new SpriteRenderer[] { Obj("Base", go.transform).AddComponent<SpriteRenderer>() },
			m_fillSprites = new SpriteRenderer[] { Obj("Fill", go.transform).AddComponent<SpriteRenderer>() },
			m_topSprites = new SpriteRenderer[] { Obj("Top", go.transform).AddComponent<SpriteRenderer>() },
			m_indicatorSprites = new SpriteRenderer[] { Obj("Indicator", go.transform).AddComponent<SpriteRenderer>() },
			m_textMeshes = new TextMesh[] { Obj("Count", go.transform).AddComponent<TextMesh>() },
		};
		// The indicator renderer is the same object that is held in the indicator sprite layer.
		cell.m_indicatorSpriteRenderer = cell.m_spriteLayers.m_indicatorSprites[0];
		cell.m_lineIndicator = go.AddComponent<LineIndicator>();
		go.GetComponent<LineRenderer>().enabled = false;
		cell.m_hitSound = Asset<AudioClip>("Hit");
		cell.m_switchSound = Asset<AudioClip>("Switch");
		cell.m_switchEffect = Effect("SwitchEffect", go.transform);
		return cell;
	}

	static Waypoint MakeWaypoint(string name, float x, float y, Team owner)
	{
		Waypoint waypoint = Obj(name, null, x, y).AddComponent<Waypoint>();
		waypoint.m_waypointOwner = owner;
		// With WallLayer at 9, this mask is 512 and holds only the wall layer, which Wall is on.
		waypoint.m_buildLayerMask = 1 << WallLayer;
		return waypoint;
	}

	/// <summary>
	/// A level: the player's cells on the left, the computer's on the right, neutral cells, a wall, a barrier, an obstacle,
	/// waypoints and the HUD.
	/// </summary>
	static void BuildLevel(int level)
	{
		Team player = MakeTeam("Player", true, new Color(0.2f, 0.5f, 1));
		Team computer = MakeTeam("Computer", false, new Color(1, 0.3f, 0.2f));

		// Virus copies are tagged "Virus", while antivirus copies stay "Untagged".
		GameObject virus = Unit<Virus>("Virus", "Virus");
		Antivirus antivirus = Unit<Antivirus>("Antivirus", "Untagged").GetComponent<Antivirus>();
		// This name matches the "deathEffect" pool made below.
		antivirus.m_deathEffectPollName = "deathEffect";
		antivirus.m_dieSFX = Asset<AudioClip>("Die");
		antivirus.m_maxSpeed = 8;
		GameObject deathEffect = Obj("DeathEffect", null, 0, 0, false);
		// Each death effect's particle system lasts 0.5 s.
		deathEffect.AddComponent<ParticleSystem>().duration = 0.5f;
		deathEffect.AddComponent<OneShotParticleSystem>();
		// Pool sizes cap how many of each can be out at once. With 150 virus copies, GetInstance
		// returns null for a 151st until one is released.
		Pool("virus", virus, 150);
		Pool("antivirus", antivirus.gameObject, 40);
		Pool("deathEffect", deathEffect, 20);

		GameObject control = Obj("GameControl");
		GameControl gameControl = control.AddComponent<GameControl>();
		Obj("TargetingVisualiser", control.transform).AddComponent<TargetingVisualiser>();
		gameControl.m_touchPositionIndicator = Obj("TouchIndicator", null, 0, 0, false).AddComponent<Animator>();
		Obj("TouchController").AddComponent<TouchController>().m_layerMask = 1 << CellLayer;

		// Level02 is one the computer can win: the player's cells regenerate slowly and Computer1 fast. The Parasite, which
		// never attacks, is the AI's strongest cell, and so holds its attacks back, until Computer1 outgrows it.
		bool computerCanWin = level == 2;
		float playerRate = computerCanWin ? 0.2f : 1;
		// In Level01 the player's three cells regenerate at 1, against 0.5 for both computer
		// cells. In Level02, Player1 starts with 50 instead of 40, but all player cells drop to
		// 0.2 while Computer1 rises to 2.5, twelve and a half times the player's rate.
		Cell<TargetableBacteria>("Player1", player, -6, 0, computerCanWin ? 50 : 40, true).m_regenerationRate = playerRate;
		Cell<BurstableBacteria>("Player2", player, -3, -3, 40, false).m_regenerationRate = playerRate;
		BacteriaDefensive defensive = Cell<BacteriaDefensive>("Defender", player, -4, 2, 20, false);
		defensive.m_regenerationRate = playerRate;
		defensive.m_virusPoolName = "antivirus";
		// The zone is a child of the Defender at the Defender's own point (-4, 2), so its radius-2
		// trigger circle is centred on that cell.
		GameObject detector = Obj("DetectorZone", defensive.transform, -4, 2);
		detector.AddComponent<CircleCollider2D>().isTrigger = true;
		detector.GetComponent<CircleCollider2D>().radius = 2;
		detector.AddComponent<DetectorZone>();
		// A null team leaves the cell with no team, and show prints its team as "none".
		Cell<TargetableBacteria>("Neutral1", null, -1.5f, -3.5f, 5, false);
		Cell<TargetableBacteria>("Computer1", computer, 6, 0, 8, true).m_regenerationRate = computerCanWin ? 2.5f : 0.5f;
		Cell<BacteriaParasite>("Parasite", computer, 5, 4, computerCanWin ? 16 : 3, false).m_regenerationRate = computerCanWin ? 0.01f : 0.5f;

		GameObject obstacle = Obj("Obstacle", null, -4, -7);
		// The obstacle shares the cell layer, so it falls inside both the touch mask (256) and the
		// AI's sight blockers (768).
		obstacle.layer = CellLayer;
		obstacle.AddComponent<BoxCollider2D>();
		InteractibleObstacle interactible = obstacle.AddComponent<InteractibleObstacle>();
		obstacle.GetComponent<Movement>().m_movementSpeed = 1;
		interactible.m_threshold = 5;
		interactible.m_offset = 2;
		interactible.m_Direction = InteractibleObstacle.Direction.Up;
		interactible.m_textMesh = Obj("HitsLeft", obstacle.transform).AddComponent<TextMesh>();

		GameObject barrier = Obj("Barrier", null, -5, -5);
		barrier.tag = "Barrier";
		barrier.AddComponent<BoxCollider2D>().isTrigger = true;
		barrier.GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 1.5f);
		barrier.AddComponent<Movement>().m_movementSpeed = 1;
		// The barrier starts on the first of its two points; together they span x from -5 to -2 at
		// y -5.
		barrier.AddComponent<PingPongBarrier>().m_positions = new Vector3[] { new Vector3(-5, -5), new Vector3(-2, -5) };

		GameObject wall = Obj("Wall", null, 2, -4.5f);
		wall.layer = WallLayer;
		wall.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
		// Wall is on layer 9, which is inside the waypoints' build mask and the AI's sight
		// blockers.
		wall.AddComponent<NoEntryZone>();

		MakeWaypoint("Waypoint1", 4, -2, null);
		MakeWaypoint("Waypoint2", 4, 2, null);
		MakeWaypoint("Waypoint3", 7, -3, null);
		MakeWaypoint("Waypoint4", 0, -5, null);
		// Waypoint5 stands on the Defender's spot and belongs to the player; the other four have
		// no owner.
		MakeWaypoint("Waypoint5", -4, 2, player);
		// After the cells: its first decision, in its Start, uses theirs.
		EnemyAI ai = Obj("EnemyAI").AddComponent<EnemyAI>();
		ai.m_myTeam = computer;
		ai.m_decisionSpeedRange = new Vector2(3, 5);
		// The << operator binds tighter than |, so this is 256 | 512 = 768, covering cells and
		// walls.
		ai.m_sightBlockers = 1 << CellLayer | 1 << WallLayer;

		GameObject hud = Obj("HUD");
		Timer timer = hud.AddComponent<Timer>();
		timer.m_timerText = Label("TimerText", hud.transform);
		// For level 1 this object is named "Level01", the same name as the scene and the menu
		// button.
		Obj("Level" + level.ToString("00"), hud.transform).AddComponent<LevelUnlocker>().m_timer = timer;
		GameObject wonPanel = Obj("WonPanel", null, 0, 0, false);
		GameObject failedPanel = Obj("FailedPanel", null, 0, 0, false);
		GameObject pausePanel = Obj("PausePanel", null, 0, 0, false);
		PerformanceCalculator performance = hud.AddComponent<PerformanceCalculator>();
		performance.m_actualTimeText = Label("TimeText", wonPanel.transform);
		performance.m_bestTimeText = Label("BestTimeText", wonPanel.transform);
		// There is one title per panel: won, failed and pause, in that order.
		hud.AddComponent<PauseMenuManger>().m_levelNameTexts = new Text[] { Label("WonTitle", wonPanel.transform), Label("FailedTitle", failedPanel.transform), Label("PauseTitle", pausePanel.transform) };
		GuiControler gui = hud.AddComponent<GuiControler>();
		gui.m_pauseUIPanel = pausePanel;
		MakeButton("Pause", hud.transform, () => { gui.Pause(); pausePanel.SetActive(true); });
		// Resume is a child of PausePanel, so Program's Find, which needs an object active in the
		// hierarchy, reaches it only while the panel is shown. Pause and Resume both call
		// gui.Pause and differ only in how they set the panel.
		MakeButton("Resume", pausePanel.transform, () => { gui.Pause(); pausePanel.SetActive(false); });
		MakeButton("Restart", hud.transform, gui.Restart);
		MakeButton("Home", hud.transform, gui.Home);
		// Next and Retry live inside the won and failed panels, so they can be clicked only after
		// those panels are shown.
		MakeButton("Next", wonPanel.transform, gui.NextLevel);
		MakeButton("Retry", failedPanel.transform, gui.Restart);
		hud.AddComponent<GameWonListener>().m_targets = new GameObject[] { wonPanel };
		hud.AddComponent<GameFailedListener>().m_targets = new GameObject[] { failedPanel };
		// For level 2 the id is "level_02_won".
		hud.AddComponent<AchievementUnlocker>().m_achievementID = "level_" + level.ToString("00") + "_won";

		GameObject flare = Obj("Flare", null, 0, 8);
		flare.AddComponent<LensFlare>();
		flare.AddComponent<LensFlarePulsate>();
		GameObject sparkles = Obj("Sparkles", null, 0, 8);
		sparkles.AddComponent<ParticleSystem>();
		sparkles.AddComponent<Renderer>();
		sparkles.AddComponent<ParticleSystemSortingLayer>().m_sortingLayerName = "Effects";
	}
}
