using System.Collections.Generic;
using Alvedex;

/// <summary>
/// The whole save of one player, written to and read from the server's user data as JSON. Every
/// collection starts empty, so code that clears or fills one needs no null check.
/// </summary>
public class UserModel
{
	public Dictionary<string, BigInteger> resources = new Dictionary<string, BigInteger>();
	public Dictionary<string, InvestmentModel> investments { get; set; } = new Dictionary<string, InvestmentModel>();
	public CandidateModel selectedCandidate { get; set; } = new CandidateModel();
	// skill name -> level
	public Dictionary<string, int> endorsements { get; set; } = new Dictionary<string, int>();
	// trait name -> server time it was selected
	public Dictionary<string, int> traits { get; set; } = new Dictionary<string, int>();
	// item name -> count
	public Dictionary<string, int> items = new Dictionary<string, int>();
	// spell name -> server time it was cast
	public Dictionary<string, int> spells = new Dictionary<string, int>();
	// names of the purchased upgrades
	public List<string> upgrades = new List<string>();
	public Dictionary<string, int> exchanges = new Dictionary<string, int>();
	public Dictionary<string, SavedStatModel> savedStats = new Dictionary<string, SavedStatModel>();
	public Dictionary<string, TrophyModel> trophies = new Dictionary<string, TrophyModel>();
	public Dictionary<string, bool> flags = new Dictionary<string, bool>();
	public Dictionary<string, int> counters = new Dictionary<string, int>();
	// server Unix seconds
	public Dictionary<string, int> timers = new Dictionary<string, int>();
	public GameSettingsModel gameSettings = new GameSettingsModel();
}
