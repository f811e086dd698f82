/*
 * Keeps per-level play statistics and the player's campaign position, and saves them to and loads
 * them from an NVStore file. Each level key maps to a list of ModeRecord objects, one per duration
 * and mode pair, and the concrete type follows the duration: CampaignRecord for campaign play and
 * HordeRecord for horde play. The constructor loads the save, and if both store formats fail it
 * starts fresh and writes a new file at once. The report methods find or create the matching
 * record through getRecord, update counters and best results, and then call Flush, which rewrites
 * the whole tree and commits it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Campaign {
	#region inherited members
	protected CampaignDescription description;
	/// <summary>
	/// Maps a level key to its records. getRecord keeps at most one entry per duration and mode
	/// pair in each list.
	/// </summary>
	protected Dictionary<string, List<ModeRecord>> levelRecords;
	protected Dictionary<string, GameType.MODE> defaultModes;
	protected Dictionary<string, GameType.DURATION> defaultDurations;
	protected LevelDescriptions levelDescriptions;
	protected string currentLevelKey;
	#endregion

	#region mode records
	public class ModeRecord {
		public GameType.DURATION duration;
		public GameType.MODE mode;
		public int             gameStarts, gameLosses;
		/// <summary>
		/// Best star rating scaled by two and stored as an int. It is paired with
		/// bestStarsDifficulty, the difficulty at which that rating was earned.
		/// </summary>
		public int			   bestStarsTimesTwo;
		public GameType.DIFFICULTY
			bestStarsDifficulty,
			bestDifficultyWon;

		public ModeRecord() {
		}

		#region virtuals

		public virtual bool Flush(NVStore.NGroup recordGroup) {
			recordGroup.AddValue("duration", duration.ToString());
			recordGroup.AddValue("mode", mode.ToString());
			recordGroup.AddValue("gameStarts", gameStarts);
			recordGroup.AddValue("gameLosses", gameLosses);
			recordGroup.AddValue("bestStarsTimesTwo", bestStarsTimesTwo);
			recordGroup.AddValue("bestStarsDifficulty", GameType.DifficultyString(bestStarsDifficulty));
			recordGroup.AddValue("bestDifficultyWon", GameType.DifficultyString(bestDifficultyWon));
			return true;
		}

		public virtual bool Read(NVStore.NGroup recordGroup) {
			string durationValue = recordGroup.GetValue("duration");
			if (durationValue != null) {
				// Values are matched case-insensitively. An unrecognized or missing string leaves
				// the field at its current value.
				if (durationValue.ToLower().CompareTo("campaign") == 0)
					duration = GameType.DURATION.CAMPAIGN;
				else if (durationValue.ToLower().CompareTo("horde") == 0)
					duration = GameType.DURATION.HORDE;
			}

			string modeValue = recordGroup.GetValue("mode");
			if (modeValue != null) {
				if (modeValue.ToLower().CompareTo("collect_item") == 0)
					mode = GameType.MODE.COLLECT_ITEM;
				else if (modeValue.ToLower().CompareTo("collect_resources") == 0)
					mode = GameType.MODE.COLLECT_RESOURCES;
				else if (modeValue.ToLower().CompareTo("defend_item") == 0)
					mode = GameType.MODE.DEFEND_ITEM;
				else if (modeValue.ToLower().CompareTo("defend_people") == 0)
					mode = GameType.MODE.DEFEND_PEOPLE;
				else if (modeValue.ToLower().CompareTo("tutorial") == 0)
					mode = GameType.MODE.TUTORIAL;
			}

			string valueString;

			valueString = recordGroup.GetValue("bestStarsDifficulty");
			bestStarsDifficulty = GameType.DifficultyValue(valueString);

			// Default best difficulty to best difficulty stars - data cleanup code, backwards compatibility
			valueString = recordGroup.GetValue("bestDifficultyWon");
			// Saves without this field take the best-stars difficulty instead, so older data still
			// reports a difficulty won.
			if (valueString != null)
				bestDifficultyWon = GameType.DifficultyValue(valueString);
			else
				bestDifficultyWon = bestStarsDifficulty;


			// might happen after upgrade if the field above was never recorded
			if (GameType.DifficultyIndex(bestDifficultyWon) < GameType.DifficultyIndex(bestStarsDifficulty))
				bestDifficultyWon = bestStarsDifficulty;

			gameStarts = recordGroup.GetValueInt("gameStarts");
			gameLosses = recordGroup.GetValueInt("gameLosses");
			bestStarsTimesTwo = recordGroup.GetValueInt("bestStarsTimesTwo");

			return true;
		}
		#endregion virtuals

		#region static factory methods

		/// <summary>
		/// Picks the subclass from the stored duration before reading, so subclass fields such as
		/// gameWins or maxWave get loaded. A missing or unrecognized duration is treated as
		/// campaign. Only "horde" produces a HordeRecord.
		/// </summary>
		public static ModeRecord Deserialize(NVStore.NGroup recordGroup) {
			GameType.DURATION duration = GameType.DURATION.CAMPAIGN;

			string durationValue = recordGroup.GetValue("duration");
			if (durationValue != null) {
				if (durationValue.ToLower().CompareTo("campaign") == 0)
					duration = GameType.DURATION.CAMPAIGN;
				else if (durationValue.ToLower().CompareTo("horde") == 0)
					duration = GameType.DURATION.HORDE;
			}

			ModeRecord newRecord = null;
			switch (duration) {
			case GameType.DURATION.CAMPAIGN:
				newRecord = new CampaignRecord();
				if (newRecord.Read(recordGroup))
					return newRecord;
				break;

			default:
				newRecord = new HordeRecord();
				if (newRecord.Read(recordGroup))
					return newRecord;
				break;
			}

			return null;
		}

		/// <summary>
		/// Durations other than campaign or horde get a plain ModeRecord. The caller must still set
		/// duration and mode, which getRecord does.
		/// </summary>
		public static ModeRecord Create(GameType.DURATION duration, GameType.MODE mode) {
			switch (duration) {
			case GameType.DURATION.CAMPAIGN:
				return new CampaignRecord();
			case GameType.DURATION.HORDE:
				return new HordeRecord();
			default:
				break;
			}
			return new ModeRecord();
		}
		#endregion static factory methods

	}

	public class CampaignRecord : ModeRecord {
		public int gameWins;

		public CampaignRecord() {
		}

		public override bool Flush(NVStore.NGroup recordGroup) {
			// Subclass fields are written first, then the shared fields go into the same group.
			// Read mirrors this order.
			recordGroup.AddValue("gameWins", gameWins);
			return base.Flush(recordGroup);
		}

		public override bool Read(NVStore.NGroup recordGroup) {
			gameWins = recordGroup.GetValueInt("gameWins");
			return base.Read(recordGroup);
		}
	}

	public class HordeRecord : ModeRecord {
		public int maxWave;

		public HordeRecord() {
		}

		public override bool Flush(NVStore.NGroup recordGroup) {
			recordGroup.AddValue("maxWave", maxWave);
			return base.Flush(recordGroup);
		}

		public override bool Read(NVStore.NGroup recordGroup) {
			maxWave = recordGroup.GetValueInt("maxWave");
			return base.Read(recordGroup);
		}
	}
	#endregion mode records

	#region Constructor

	/// <summary>
	/// Opens the current-format store. When nothing can be read, it resets to the first level and
	/// calls Flush straight away, so a save file exists from the first run.
	/// </summary>
	public Campaign(CampaignDescription _description) {
		description = _description;
		levelRecords = new Dictionary<string, List<ModeRecord>>();
		defaultModes = new Dictionary<string, GameType.MODE>();
		defaultDurations = new Dictionary<string, GameType.DURATION>();

		nvstore = new NVStore(description.saveFileName, NVStore.Profile.PLAYER_DATA, "SAVE_STORE_KEY_PLACEHOLDER");

		if (!Read()) {
			InitializeNew();
			Flush();
		}

	}

	#endregion Constructor

	#region defaults

	public bool TryGetDefaultMode(string level, out GameType.MODE modevalue) {
		return defaultModes.TryGetValue(level, out modevalue);
	}

	public bool TryGetDefaultDuration(string level, out GameType.DURATION durationvalue) {
		return defaultDurations.TryGetValue(level, out durationvalue);
	}

	/// <summary>
	/// Replaces any existing entry, so calling it again for the same level overwrites rather than
	/// throws.
	/// </summary>
	public void SetDefaultMode(string level, GameType.MODE modevalue) {
		if (defaultModes.ContainsKey(level))
			defaultModes.Remove(level);

		defaultModes.Add(level, modevalue);
	}

	public void SetDefaultDuration(string level, GameType.DURATION durationvalue) {
		if (defaultDurations.ContainsKey(level))
			defaultDurations.Remove(level);

		defaultDurations.Add(level, durationvalue);
	}

	#endregion defaults

	#region properties
	public CampaignDescription Description {
		get { return description; }
	}

	/// <summary>
	/// Loaded lazily on first access from the file named in the description, then cached for the
	/// life of this object.
	/// </summary>
	public LevelDescriptions LevelDescriptions {
		get {
			if (levelDescriptions == null) {
				string filename = description.levelDescriptionList;
				levelDescriptions = new LevelDescriptions(filename);
			}
			return levelDescriptions;
		}
	}

	public string CurrentLevelKey {
		get { return currentLevelKey; }
	}

	public LevelDescription CurrentLevel {
		get { return LevelDescriptions.Get(currentLevelKey); }
	}
	#endregion properties

	#region persistence

	private NVStore nvstore;

	protected void InitializeNew() {
		levelRecords.Clear();
		currentLevelKey = description.firstLevelKey;
	}

	/// <summary>
	/// Builds the stats based on what's currently in the store
	/// </summary>
	/// <returns><c>true</c>, if read was successed, <c>false</c> otherwise.</returns>
	protected bool Read() {
		// Tries the current store first. If that fails, it tries an NVStore opened with only the
		// file name as the older format. Loaded data is later written back through Flush to the
		// current store.
		bool success = Read(nvstore);

		if (!success) {
			// fall back to the older store format
			var oldnvstore = new NVStore(description.saveFileName);
			success = Read(oldnvstore);
		}

		return success;
	}

	protected bool Read(NVStore store) {
		// A failed store read returns before any field is touched, so the fallback store can still
		// fill the dictionaries.
		bool success = store.Read();
		
		if (!success) { return false; }

		currentLevelKey = store.Root.GetValue("currentLevelKey");

		// Get the default settings
		NVStore.NGroup defaultsGroup = store.Root.GetGroup("defaults");
		if (defaultsGroup != null) {
			HashSet<string> keys = defaultsGroup.GetChildKeySet();
			foreach (string lvlkey in keys) {
				NVStore.NGroup lvlDefaultsGroup = defaultsGroup.GetGroup(lvlkey);
				if (lvlDefaultsGroup != null) {
					// "defaultMode" feeds defaultModes and "defaultDuration" feeds
					// defaultDurations, despite the local variable names.
					string duration = lvlDefaultsGroup.GetValue("defaultMode");
					string mode = lvlDefaultsGroup.GetValue("defaultDuration");
					if (duration != null) {
						if (defaultModes.ContainsKey(lvlkey))
							defaultModes.Remove(lvlkey);
						defaultModes.Add(lvlkey, GameType.ModeValue(duration));
					}
					if (mode != null) {
						if (defaultDurations.ContainsKey(lvlkey))
							defaultDurations.Remove(lvlkey);
						defaultDurations.Add(lvlkey, GameType.DurationValue(mode));
					}
				}
			}
		}

		// Get the level records
		NVStore.NGroup levelRecordsGroup = store.Root.GetGroup("levelRecords");
		if (levelRecordsGroup != null) {
			HashSet<string> levelKeys = levelRecordsGroup.GetChildKeySet();

			foreach (string levelKey in levelKeys) {
				NVStore.NGroup recordGroup = levelRecordsGroup.GetGroup(levelKey);
				List<ModeRecord> recordSet = new List<ModeRecord>();

				// Child group names are only the "1", "2", ... labels written by Flush. Their
				// order does not matter here because lookup is by duration and mode.
				HashSet<string> recordKeys = recordGroup.GetChildKeySet();
				foreach (string recordKey in recordKeys) {
					NVStore.NGroup modeRecordGroup = recordGroup.GetGroup(recordKey);
					if (modeRecordGroup != null) {
						ModeRecord record = ModeRecord.Deserialize(modeRecordGroup);
						if (record != null)
							recordSet.Add(record);
					}
				}

				// Add is used rather than indexing, so each level key is expected once per load.
				levelRecords.Add(levelKey, recordSet);
			}
		}

		return success;
	}

	/// <summary>
	/// Rebuilds the whole save tree from memory on every call and commits it, so the return value
	/// is the commit result.
	/// </summary>
	public bool Flush() {
		nvstore.Root.AddValue("currentLevelKey", currentLevelKey);

		NVStore.NGroup defaultsGroup = nvstore.Root.AddGroup("defaults");
		// Only levels with a default mode are written. When no duration is set for such a level,
		// TryGetValue overwrites the local with the enum's default value rather than keeping
		// CAMPAIGN.
		foreach (KeyValuePair<string, GameType.MODE> de in defaultModes) {
			NVStore.NGroup lvlDefaultsGroup = defaultsGroup.AddGroup(de.Key);
			GameType.MODE mode = GameType.MODE.COLLECT_RESOURCES;
			GameType.DURATION duration = GameType.DURATION.CAMPAIGN;
			defaultModes.TryGetValue(de.Key, out mode);
			defaultDurations.TryGetValue(de.Key, out duration);

			lvlDefaultsGroup.AddValue("defaultMode", mode.ToString());
			lvlDefaultsGroup.AddValue("defaultDuration", duration.ToString());
		}

		NVStore.NGroup levelRecordsGroup = nvstore.Root.AddGroup("levelRecords");
		foreach (KeyValuePair<string, List<ModeRecord>> labeledRecords in levelRecords) {
			NVStore.NGroup levelHistoryGroup = levelRecordsGroup.AddGroup(labeledRecords.Key);
			// Records are written as numbered child groups starting at 1, for example "1" and "2"
			// for a level with two records.
			int recordCount = 1;
			foreach (ModeRecord record in labeledRecords.Value) {
				NVStore.NGroup recordGroup = levelHistoryGroup.AddGroup(recordCount.ToString());
				++recordCount;

				record.Flush(recordGroup);
			}
		}

		return nvstore.Commit();
	}
	#endregion persistence

	#region reporting

	public CampaignRecord getCampaignRecord(string levelKey, GameType.MODE mode) {
		return getRecord(levelKey, GameType.DURATION.CAMPAIGN, mode) as CampaignRecord;
	}

	public HordeRecord getHordeRecord(string levelKey, GameType.MODE mode) {
		return getRecord(levelKey, GameType.DURATION.HORDE, mode) as HordeRecord;
	}

	/// <summary>
	/// Always returns a record and creates one on demand, adding it to levelRecords so the next
	/// Flush saves it. It also trims duplicates. If a level holds two CAMPAIGN/DEFEND_ITEM records,
	/// the first is returned and the second is removed from the list.
	/// </summary>
	public ModeRecord getRecord(string levelKey, GameType.DURATION duration, GameType.MODE mode) {
		List<ModeRecord> recordList = null;

		if (!levelRecords.TryGetValue(levelKey, out recordList)) {
			recordList = new List<ModeRecord>();
			levelRecords.Add(levelKey, recordList);
		}

		if ((recordList != null) && (recordList.Count > 0)) {
			ModeRecord foundRecord = null;
			List<ModeRecord> duplicateRecords = null;
			foreach (ModeRecord record in recordList) {
				if ((record.duration == duration) && (record.mode == mode)) {
					if (foundRecord == null)
						foundRecord = record;
					else {
						if (duplicateRecords == null)
							duplicateRecords = new List<ModeRecord>();
						duplicateRecords.Add(record);
					}
				}
			}

			// Duplicates are collected during the loop and removed afterwards, because removing
			// from a list while enumerating it throws.
			if (duplicateRecords != null) {
				foreach (ModeRecord record in duplicateRecords)
					recordList.Remove(record);
				duplicateRecords = null;
			}

			if (foundRecord != null)
				return foundRecord;
		}

		ModeRecord newRecord = ModeRecord.Create(duration, mode);
		newRecord.duration = duration;
		newRecord.mode = mode;

		// Safe to index here because the lookup above added the list when it was missing.
		levelRecords[levelKey].Add(newRecord);
		return newRecord;
	}

	/// <summary>
	/// Only moves the current level pointer. Nothing is saved until the next Flush.
	/// </summary>
	public void reportGamePreview(string levelKey) {
		if (string.IsNullOrEmpty(levelKey))
			return;
		currentLevelKey = levelKey;
	}

	public void reportGameStart(string levelKey, GameType.DURATION duration, GameType.MODE mode) {
		if (levelKey == null)
			return;

		ModeRecord record = getRecord(levelKey, duration, mode);
		++record.gameStarts;
		Flush();
	}

	public void reportGameLoss(string levelKey, GameType.DURATION duration, GameType.MODE mode, GameType.DIFFICULTY difficulty, int wave, int starsTimesTwo) {
		ModeRecord record = getRecord(levelKey, duration, mode);

		// Star bests only move up. A result at the same difficulty keeps the higher rating, a
		// higher difficulty replaces both values, and a lower difficulty is ignored. For example,
		// a best of 4 at index 1 followed by a result of 2 at index 2 becomes 2 at index 2.
		if (GameType.DifficultyIndex(difficulty) == GameType.DifficultyIndex(record.bestStarsDifficulty)) {
			if (starsTimesTwo > record.bestStarsTimesTwo)
				record.bestStarsTimesTwo = starsTimesTwo;
		} else if (GameType.DifficultyIndex(difficulty) > GameType.DifficultyIndex(record.bestStarsDifficulty)) {
			record.bestStarsTimesTwo = starsTimesTwo;
			record.bestStarsDifficulty = difficulty;
		}

		// Losses are counted only for campaign play, while horde play logs its end as a result
		// event.
		if (duration == GameType.DURATION.CAMPAIGN) {
			++record.gameLosses;
			PlugIns.Instance.LogBIEvent(string.Format("{0}_LOSS", levelKey), "MODE", mode.ToString(), "DIFFICULTY", difficulty.ToString(), "WAVE", wave.ToString());
		}

		if (duration == GameType.DURATION.HORDE)
			PlugIns.Instance.LogBIEvent(string.Format("{0}_HORDE_RESULT", levelKey), "MODE", mode.ToString(), "DIFFICULTY", difficulty.ToString(), "WAVE", wave.ToString());

		// Horde runs end in a "loss", so the deepest wave reached is tracked here.
		HordeRecord hordeRecord = record as HordeRecord;
		if (hordeRecord != null) {
			if (wave > hordeRecord.maxWave)
				hordeRecord.maxWave = wave;
		}

		Flush();
	}

	public void reportGameWin(string levelKey, GameType.DURATION duration, GameType.MODE mode, GameType.DIFFICULTY difficulty, int wave, int starsTimesTwo) {
		ModeRecord record = getRecord(levelKey, duration, mode);

		// carry forward at least the one-star win
		if (GameType.DifficultyIndex(difficulty) > GameType.DifficultyIndex(record.bestDifficultyWon))
			record.bestDifficultyWon = difficulty;

		// discover best star rating and difficulty
		if (GameType.DifficultyIndex(difficulty) == GameType.DifficultyIndex(record.bestStarsDifficulty)) {
			if (starsTimesTwo > record.bestStarsTimesTwo)
				record.bestStarsTimesTwo = starsTimesTwo;
		} else if (GameType.DifficultyIndex(difficulty) > GameType.DifficultyIndex(record.bestStarsDifficulty)) {
			record.bestStarsTimesTwo = starsTimesTwo;
			record.bestStarsDifficulty = difficulty;
		}

		CampaignRecord cr = record as CampaignRecord;
		if (cr != null)
			++cr.gameWins;

		// determine if we need to update the level records for the first-level or last won-level key
		if (!string.IsNullOrEmpty(levelKey)) {
			LevelDescription thisLvl = LevelDescriptions.Get(levelKey);
			if (thisLvl != null)
				if (thisLvl.nextLevelKeys != null)
					if (thisLvl.nextLevelKeys.Length > 0)
						if (!string.IsNullOrEmpty(thisLvl.nextLevelKeys[0]))
							currentLevelKey = thisLvl.nextLevelKeys[0];
		}

		// Saved before the analytics call, so the win is stored even if logging fails.
		Flush();
		PlugIns.Instance.LogBIEvent(string.Format("{0}_WIN", levelKey), "MODE", mode.ToString(), "DIFFICULTY", difficulty.ToString(), "STARS_TIMES_TWO", starsTimesTwo.ToString());
	}
	#endregion reporting
}
