/*
 * Holds the settings picked for one game: player name, level, difficulty, randomizing, events with
 * their frequency, and a seed. It is serializable and has an empty constructor so it can be
 * rebuilt from stored data.
 */
using System;
using RensaTro;

[Serializable]
public class GameOptions
{
	public string PlayerName { get; set; }
	public Scenes Level { get; set; }
	public DifficultySelector.Difficulty Difficulty { get; set; }
	public bool Randomize { get; set; }
	public bool EnableEvents { get; set; }
	public EventFrequencySelector.EventFrequency EventFrequency { get; set; }
	public string Seed { get; set; }

	public GameOptions(){}
	/// <summary>
	/// Copies every argument to its matching property, so nothing is left at its default.
	/// </summary>
	public GameOptions(string playerName, Scenes level, DifficultySelector.Difficulty difficulty, bool randomize, bool enableEvents, EventFrequencySelector.EventFrequency eventFrequency, string seed)
	{
		PlayerName = playerName;
		Level = level;
		EnableEvents = enableEvents;
		EventFrequency = eventFrequency;
		this.Difficulty = difficulty;
		this.Randomize = randomize;
		this.Seed = seed;
	}
}
