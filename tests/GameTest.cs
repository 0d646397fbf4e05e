using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own data folder, a signed-out device and the example's scenes; the console is captured.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string m_folder = Path.Combine(Path.GetTempPath(), "bacteria-tests", Guid.NewGuid().ToString("N"));
	private readonly TextWriter m_console = Console.Out;
	private readonly StringWriter m_log = new StringWriter();

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(m_folder, "files"));
		Environment.SetEnvironmentVariable("GPG_PLAYER", null);
		Console.SetOut(m_log);
		Scenes.Register();
	}

	public void Dispose()
	{
		Console.SetOut(m_console);
		Environment.SetEnvironmentVariable("GPG_PLAYER", null);
		if (Directory.Exists(m_folder))
			Directory.Delete(m_folder, true);
	}

	protected string Log { get { return m_log.ToString(); } }

	protected static void Run(string command)
	{
		Program.Run(command.Split(' '));
	}

	protected static void Wait(float seconds)
	{
		EngineHost.Advance(seconds);
	}

	protected static T Find<T>(string name) where T : Component
	{
		return Program.Find<T>(name);
	}

	protected static string TextOf(string name)
	{
		return Find<UnityEngine.UI.Text>(name).text;
	}

	/// <summary>
	/// Starts the menu and answers the first-start question.
	/// </summary>
	protected static void Menu(bool useGooglePlay = false)
	{
		EngineHost.LoadScene(0);
		EngineHost.Frame();
		if (Find<MessageBox>("MessageBox") != null)
			Run("click " + (useGooglePlay ? "OK" : "Cancel"));
	}

	/// <summary>
	/// From the menu into a level, its objects started; without the computer's AI when ai is false.
	/// </summary>
	protected static void Level(int level = 1, bool useGooglePlay = false, bool ai = true)
	{
		Menu(useGooglePlay);
		EngineHost.LoadScene(level);
		if (!ai)
			Find<EnemyAI>("EnemyAI").gameObject.SetActive(false);
		EngineHost.Frame();
	}

	protected static Bacteria Cell(string name)
	{
		return Find<Bacteria>(name);
	}

	/// <summary>
	/// A unit of from's team touches the target with this damage.
	/// </summary>
	protected static void Hit(Bacteria target, Bacteria from, float amount, Team team = null)
	{
		GW_ObjectPool pool = GW_ObjectPool.GetPool("virus");
		Transform unit = pool.GetInstance(from.transform.position);
		Virus virus = unit.GetComponent<Virus>();
		virus.SetParent(from);
		virus.Team = team ?? from.GetTeam();
		target.TakeDamage(amount, virus);
		pool.ReleaseInstance(unit);
	}

	/// <summary>
	/// The player captures both computer cells and the verdict comes.
	/// </summary>
	protected static void Win()
	{
		Hit(Cell("Computer1"), Cell("Player1"), 1000);
		Hit(Cell("Parasite"), Cell("Player1"), 1000);
		Wait(1.1f);
	}

	protected static void Drag(Component from, Component to)
	{
		Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", from.transform.position.x, from.transform.position.y, to.transform.position.x, to.transform.position.y));
	}

	protected static int ActiveUnits(string pool, string team)
	{
		int count = 0;
		foreach (Transform t in GW_ObjectPool.GetPool(pool).ActiveInstances)
			if (t.GetComponent<Virus>().Team ? t.GetComponent<Virus>().Team.m_teamName == team : team == null)
				count++;
		return count;
	}
}
