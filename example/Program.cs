// The example: does the engine's part around the game. It loads the scenes built in Scenes.cs, reads one command a line
// from standard input, feeds it to the game as touch, key or button input, and prints what a player would see.
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	const string Usage = "commands: tap X Y | drag X1 Y1 X2 Y2 | click NAME | toggle NAME | escape | wait SECONDS | show";

	public static void Main()
	{
		Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		Scenes.Register();
		EngineHost.LoadScene(0);
		EngineHost.Frame();
		Console.WriteLine(Usage);
		string line;
		while (!EngineHost.HasQuit && (line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0)
				continue;
			Console.WriteLine("> " + line.Trim());
			Run(line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
		}
		if (EngineHost.HasQuit)
			Console.WriteLine("The game has quit.");
	}

	/// <summary>
	/// Runs one command; each ends with at least one frame, so that what it started takes effect.
	/// </summary>
	public static void Run(string[] words)
	{
		float[] n = new float[words.Length];
		for (int i = 1; i < words.Length; i++)
			float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i]);
		switch (words[0])
		{
			case "tap":
				Touch(new Vector2(n[1], n[2]), TouchPhase.Began);
				Touch(new Vector2(n[1], n[2]), TouchPhase.Ended);
				break;
			case "drag":
				Vector2 from = new Vector2(n[1], n[2]), to = new Vector2(n[3], n[4]);
				Touch(from, TouchPhase.Began);
				for (int i = 1; i <= 10; i++)
					Touch(from + (to - from) * (i / 10f), TouchPhase.Moved);
				Touch(to, TouchPhase.Ended);
				break;
			case "click":
				Button button = Find<Button>(words.Length > 1 ? words[1] : "");
				if (button == null)
					Console.WriteLine("No button " + words[1] + " is shown.");
				else if (!button.interactable)
					Console.WriteLine(words[1] + " is not interactable.");
				else
					button.onClick.Invoke();
				EngineHost.Frame();
				break;
			case "toggle":
				Toggle toggle = Find<Toggle>(words.Length > 1 ? words[1] : "");
				if (toggle != null)
					toggle.isOn = !toggle.isOn;
				EngineHost.Frame();
				break;
			case "escape":
				EngineHost.PressKey(KeyCode.Escape);
				EngineHost.Frame();
				break;
			case "wait":
				EngineHost.Advance(n.Length > 1 ? n[1] : 0);
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine(Usage);
				break;
		}
	}

	static void Touch(Vector2 position, TouchPhase phase)
	{
		EngineHost.SetTouch(position, phase);
		EngineHost.Frame();
	}

	/// <summary>
	/// The component T of the active object of that name.
	/// </summary>
	public static T Find<T>(string name) where T : Component
	{
		foreach (GameObject go in EngineHost.Objects)
			if (go.name == name && go.activeInHierarchy && go.GetComponent<T>() != null)
				return go.GetComponent<T>();
		return null;
	}

	/// <summary>
	/// What a player sees: the scene and game state, the cells, the units in flight, texts, buttons and shown panels.
	/// </summary>
	public static void Show()
	{
		Console.WriteLine("Scene " + EngineHost.SceneName + (GameControl.Instance ? ", game " + GameControl.GameState : "") + ", time " + Time.time.ToString("0.00"));
		foreach (Bacteria cell in UnityEngine.Object.FindObjectsOfType<Bacteria>())
			Console.WriteLine("  cell " + cell.name + " " + cell.GetType().Name + ", team " + (cell.GetTeam() ? cell.GetTeam().m_teamName : "none")
				+ ", " + (int)cell.m_currentViruses + " units at " + cell.transform.position + (cell.IsSelected() ? ", selected" : ""));
		GW_ObjectPool virusPool = GW_ObjectPool.GetPool("virus"), antivirusPool = GW_ObjectPool.GetPool("antivirus");
		if (virusPool != null && antivirusPool != null)
		{
			string units = "  units:";
			foreach (Team team in UnityEngine.Object.FindObjectsOfType<Team>())
				units += " " + team.m_teamName + " " + virusPool.ActiveInstances.FindAll(t => t.GetComponent<Virus>().Team == team).Count + ",";
			Console.WriteLine(units + " antivirus " + antivirusPool.ActiveInstances.Count);
		}
		foreach (InteractibleObstacle obstacle in UnityEngine.Object.FindObjectsOfType<InteractibleObstacle>())
			Console.WriteLine("  obstacle " + obstacle.name + " at " + obstacle.transform.position + ", hits left " + obstacle.m_textMesh.text);
		foreach (GameObject go in EngineHost.Objects)
		{
			if (!go.activeInHierarchy)
				continue;
			Text text = go.GetComponent<Text>();
			if (text != null && text.text.Length > 0)
				Console.WriteLine("  text " + go.name + ": " + text.text.Replace("\n", " "));
			Button button = go.GetComponent<Button>();
			Image image = go.GetComponent<Image>();
			if (button != null)
				Console.WriteLine("  button " + go.name + (button.interactable ? "" : " (not interactable)") + (image != null && image.sprite ? ", sprite " + image.sprite.name : ""));
			Toggle toggle = go.GetComponent<Toggle>();
			if (toggle != null)
				Console.WriteLine("  toggle " + go.name + (toggle.isOn ? " on" : " off"));
			if (go.name.EndsWith("Panel"))
				Console.WriteLine("  panel " + go.name + " shown");
		}
	}
}
