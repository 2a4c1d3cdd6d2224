// Lays the chapter-one scene, then runs the frames that each typed step asks for and prints the game's state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Only these names are read as axes. A word's underscores become spaces first, so Mouse_X=0.5
	/// holds Mouse X at 0.5.
	/// </summary>
	static readonly string[] axes = { "Horizontal", "Vertical", "Mouse X", "Mouse Y", "Mouse ScrollWheel" };

	public static void Main()
	{
		ChapterOne.Lay();
		Engine.Play();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			// Blank lines and lines starting with # run nothing and print nothing.
			if (line == "" || line.StartsWith("#"))
				continue;
			try
			{
				Step(line);
				Console.WriteLine(State());
			}
			catch (FormatException)
			{
				// Every word is parsed before any frame runs, so a bad word or number skips the
				// whole step and no state is printed.
				Console.WriteLine("cannot read: " + line);
			}
		}
	}

	// SECONDS [AXIS=VALUE]... [KEY]...: the axes held on every frame at 60 frames a second, the keys pressed on the first.
	public static void Step(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float seconds = float.Parse(words[0], CultureInfo.InvariantCulture);
		var held = new Dictionary<string, float>();
		var keys = new List<KeyCode>();
		foreach (string word in words.Skip(1))
		{
			// Enum.TryParse also accepts plain numbers, so words starting with a digit are refused
			// as keys. IsDefined refuses values that name no key, and any other word throws
			// FormatException.
			string[] pair = word.Replace('_', ' ').Split('=');
			if (pair.Length == 2 && axes.Contains(pair[0]))
				held[pair[0]] = float.Parse(pair[1], CultureInfo.InvariantCulture);
			else if (Enum.TryParse(word, out KeyCode key) && Enum.IsDefined(key) && !char.IsDigit(word[0]))
				keys.Add(key);
			else
				throw new FormatException(word);
		}
		Input.axes = held;
		// The frame count is seconds × 60, rounded, and never less than one: 0.5 gives 30 frames,
		// and 0 gives one frame.
		for (int frame = 0; frame < Math.Max(1, (int)Math.Round(seconds * 60)); frame++)
		{
			// Keys are added on the first frame only, while axes hold for every frame.
			if (frame == 0)
				Input.pressed.UnionWith(keys);
			Engine.Frame(1f / 60f);
		}
		// Axes are cleared so they do not carry into the next step.
		Input.axes = new Dictionary<string, float>();
	}

	public static string State()
	{
		Transform player = PlayerController.main.transform;
		Fishrod rod = Tool.fishrod;
		Message message = ChapterOne.message;
		SteamEngine engine = (SteamEngine)UniqueScrap.Get(MainScrap.SteamEngine);
		Propeller propeller = (Propeller)UniqueScrap.Get(MainScrap.Propeller);
		Vector3 forward = player.forward;
		// Turns the forward vector into a yaw in degrees, from 0 up to 360: forward (1, 0, 0)
		// gives 90, and (-1, 0, 0) gives -90 + 360 = 270.
		float yaw = (Mathf.Rad2Deg * (float)Math.Atan2(forward.x, forward.z) + 360f) % 360f;
		string F(float f) => f.ToString("0.00", CultureInfo.InvariantCulture);
		string V(Vector3 v) => $"({F(v.x)},{F(v.y)},{F(v.z)})";
		// A rod in use reads cast even while failing. Ghosts are the unique scraps that are active
		// but not spawned. Shake is the camera's distance from a point one unit above the player.
		// Only scraps with no parent are listed, so a scrap under another transform is left out.
		return $"t={F(Time.time)} pos={V(player.position)} yaw={yaw:0} tool={PlayerController.main.tool.name}"
			+ $" rod={(rod.inUse ? "cast" : rod.failing ? "failed" : "idle")} hook={(rod.scrap != null ? rod.scrap.name : "-")}"
			+ $" message=\"{(message.group.alpha > 0.1f ? message.text.text : "")}\" black={F(message.blackScreen.alpha)}"
			+ $" ghosts=[{string.Join(",", Enum.GetValues<MainScrap>().Select(UniqueScrap.Get).Where(u => u.gameObject.activeSelf && !u.spawned).Select(u => u.name))}]"
			+ $" engine={(engine.run ? "on" : "off")} propeller={F(propeller.speed)} surroundings={V(ChapterOne.environment.position)}"
			+ $" shake={F(Vector3.Distance(Camera.main.transform.position, player.position + Vector3.up))}"
			+ $" telescope={(Render.useTelescope ? "on" : "off")}/{F(Tool.telescope.volume.weight)} drawn={Graphics.draws.Sum(d => d.matrices.Length)} wind={V(ChapterOne.wind.position)}"
			+ $" music={F(ChapterOne.music.idleMusic.volume)}/{F(ChapterOne.music.victoryMusic.volume)}"
			+ $" sounds=[{string.Join(",", Engine.Active<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name))}]"
			+ $" scraps=[{string.Join(" ", Engine.Active<Scrap>().Where(s => s.transform.parent == null).Select(s => s.name + V(s.transform.position)))}]";
	}
}
