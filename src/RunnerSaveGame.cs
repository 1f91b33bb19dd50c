/*
 * Static facade over one shared SaveGameStore that maps game state onto string keys: level
 * progress as JSON strings under "RunnerLevel[i]", coin counters, revives, settings and tutorial
 * flags as ints, and daily ad allowances as a date string plus a count. Most mutating calls follow
 * the same order: write to the store, then Save, which writes the local file and asks
 * SaveGameBehaviour for cloud saves, then OnChanged, which drops cached levels and raises Changed.
 * Levels are parsed lazily and cached in a list indexed by level number. When the store merges
 * loaded data it raises its own Changed, which also routes through OnChanged, so cached levels are
 * reparsed from the merged values.
 */
using System.Text;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

public static class RunnerSaveGame
{
    /// <summary>
    /// Shared with SaveGameBehaviour, which serializes it for the local file and cloud copies and
    /// merges every loaded copy into it.
    /// </summary>
    public static SaveGameStore Store = new SaveGameStore();
    /// <summary>
    /// While false, Save returns at once, so writes stay in memory until saving is turned back on.
    /// </summary>
    private static bool enableSave = true;

    /// <summary>
    /// Subscribing here means every Store.Merge, such as one from a local or cloud load, clears the
    /// level cache and reaches listeners of Changed.
    /// </summary>
    static RunnerSaveGame()
    {
        Store.Changed += OnChanged;
    }

    /// <summary>
    /// Raised by OnChanged after the caches are cleared, so a handler that calls GetLevel reads the
    /// current store.
    /// </summary>
    public static event Action Changed;

    /// <summary>
    /// Setting it to true calls Save at once, so writes made while saving was off reach disk
    /// without another call; setting it to false writes nothing.
    /// </summary>
    public static bool EnableSave {
        get { return enableSave; }
        set {
            enableSave = value;
            if(enableSave) Save();
        }
    }

    /// <summary>
    /// Parsed levels indexed by LevelIndex; unfilled slots are null and are filled on first
    /// GetLevel. Emptied by OnChanged and Clear.
    /// </summary>
    private static List<RunnerLevelSave> LevelSaves = new List<RunnerLevelSave>(100);
    /// <summary>
    /// Returns null only for a negative index; any other index yields a level. A cached entry wins;
    /// otherwise the JSON under LevelKey is parsed, and a missing, empty or unparsable entry gives
    /// a fresh level where only index 0 is Playable. Example: GetLevel(3) with nothing stored
    /// returns LevelIndex 3, Playable false, and caches it.
    /// </summary>
    public static RunnerLevelSave GetLevel(int levelIndex)
    {
        if(levelIndex < 0) return null;
        if(levelIndex < LevelSaves.Count && LevelSaves[levelIndex] != null) {
            return LevelSaves[levelIndex];
        }

        RunnerLevelSave result = null;
        string levelJson = GetString(LevelKey(levelIndex));
        if(!string.IsNullOrEmpty(levelJson)) {
            try {
                result = RunnerLevelSave.FromJson(levelJson);
            }
            catch(Exception e) {
                // A parse failure is logged and treated like a missing entry, so the caller gets
                // the default level instead of an exception.
                Debug.LogError(e.ToString());
            }
        }
        if(result == null) {
            result = new RunnerLevelSave {LevelIndex = levelIndex, Playable = levelIndex == 0};
        }
        CacheLevel(result);
        return result;
    }

    /// <summary>
    /// Caches the level, writes its JSON under LevelKey and saves. The closing OnChanged empties
    /// the cache and the cached maximum, so later reads reparse from the store.
    /// </summary>
    public static void SaveLevel(RunnerLevelSave level)
    {
        CacheLevel(level);
        SetString(LevelKey(level.LevelIndex), level.ToJson());
        Save();
        if(level.Playable && level.LevelIndex >= MaxPlayableLevel.LevelIndex) {
            maxPlayableLevel = level;
        }
        OnChanged();
    }

    /// <summary>
    /// Pads the list with null until the index fits, then stores the level there. Example: with
    /// Count 2 and LevelIndex 4, three nulls are added for slots 2 to 4 and slot 4 is set.
    /// </summary>
    private static void CacheLevel(RunnerLevelSave level)
    {
        while(level.LevelIndex >= LevelSaves.Count) {
            LevelSaves.Add(null);
        }
        LevelSaves[level.LevelIndex] = level;
    }

    /// <summary>
    /// Null means not yet computed; OnChanged and Clear reset it so the next read rescans.
    /// </summary>
    private static RunnerLevelSave maxPlayableLevel = null;
    /// <summary>
    /// Scans from level 0 upward, keeping the last Playable level and stopping at the first that is
    /// not. Unsaved levels above 0 default to not Playable, so the scan ends at the first unsaved
    /// index. Example: levels 0 to 3 saved Playable and level 4 unsaved returns level 3. If level 0
    /// is not Playable, the result is null and the scan runs again on the next read.
    /// </summary>
    public static RunnerLevelSave MaxPlayableLevel {
        get {
            if(maxPlayableLevel == null) {
                for(int i = 0; ; i++) {
                    RunnerLevelSave level = GetLevel(i);
                    if(level != null && level.Playable) {
                        maxPlayableLevel = level;
                    }
                    else {
                        break;
                    }
                }
            }
            return maxPlayableLevel;
        }
    }

    /// <summary>
    /// Keys look like "RunnerLevel[3]"; SaveGameStore.Merge recognizes this prefix and ORs the
    /// level flags instead of overwriting.
    /// </summary>
    private static string LevelKey(int level) { return "RunnerLevel[" + level + "]"; }

    /// <summary>
    /// Kept as three counters so a merge can take the larger value of each and lose neither
    /// income nor spending. Example: store 100, game 50, expenses 30 gives 120.
    /// </summary>
    public static int TotalCoins {
        get {
            return CoinsIncomeStore + CoinsIncomeGame - CoinsExpenses;
        }
    }

    /// <summary>
    /// The three counters have private setters, so they change only through the coin methods below,
    /// each of which saves and raises Changed.
    /// </summary>
    public static int CoinsIncomeStore {
        get {
            return GetInt("CoinsIncomeStore", 0);
        }
        private set {
            SetInt("CoinsIncomeStore", value);
        }
    }

    public static int CoinsIncomeGame {
        get {
            return GetInt("CoinsIncomeGame", 0);
        }
        private set {
            SetInt("CoinsIncomeGame", value);
        }
    }

    public static int CoinsExpenses {
        get {
            return GetInt("CoinsExpenses", 0);
        }
        private set {
            SetInt("CoinsExpenses", value);
        }
    }

    /// <summary>
    /// Raises the spent counter rather than lowering income, so TotalCoins falls by the same
    /// amount. Example: total 120, SpendCoins(20) leaves 100.
    /// </summary>
    public static void SpendCoins(int coins) {
        CoinsExpenses += coins;
        Save();
        OnChanged();
    }
    /// <summary>
    /// Lowers the spent counter, so it undoes a SpendCoins of the same amount.
    /// </summary>
    public static void RefundCoins(int coins) {
        CoinsExpenses -= coins;
        Save();
        OnChanged();
    }
    public static void AddCoinsGame(int coins) {
        CoinsIncomeGame += coins;
        Save();
        OnChanged();
    }
    public static void AddCoinsStore(int coins) {
        CoinsIncomeStore += coins;
        Save();
        OnChanged();
    }
    /// <summary>
    /// Puts the whole balance into the game income counter and zeroes the other two. Example:
    /// ResetCoins(50) leaves TotalCoins at 50 whatever the counters held before.
    /// </summary>
    public static void ResetCoins(int coins) {
        CoinsIncomeGame = coins;
        CoinsIncomeStore = CoinsExpenses = 0;
        Save();
        OnChanged();
    }

    /// <summary>
    /// Read-only; with nothing stored it reports GameVars.StartRevives. Changes go through
    /// AddRevives or ResetRevives.
    /// </summary>
    public static int Revives {
        get {
            return GetInt("Revives", GameVars.StartRevives);
        }
    }
    /// <summary>
    /// Clamps at zero: with 2 revives, AddRevives(-5) stores 0, not -3.
    /// </summary>
    public static void AddRevives(int revives) {
        RunnerSaveGame.SetInt("Revives", Math.Max(RunnerSaveGame.Revives + revives, 0));
        Save();
        OnChanged();
    }
    public static void ResetRevives(int revives) {
        RunnerSaveGame.SetInt("Revives", revives);
        Save();
        OnChanged();
    }

    /// <summary>
    /// Defaults to 1 when nothing is stored.
    /// </summary>
    public static int SelectedLevelNumber {
        get {
            return GetInt("SelectedLevelNumber", 1);
        }
        set {
            SetInt("SelectedLevelNumber", value);
            Save();
        }
    }

    /// <summary>
    /// Stored as a 0 or 1 int; any nonzero value reads as true, and sound and music default to on.
    /// </summary>
    public static bool EnableSound {
        get {
            return GetInt("EnableSound", 1) != 0;
        }
        set {
            SetInt("EnableSound", value ? 1 : 0);
            Save();
        }
    }

    public static bool EnableMusic {
        get {
            return GetInt("EnableMusic", 1) != 0;
        }
        set {
            SetInt("EnableMusic", value ? 1 : 0);
            Save();
        }
    }

    public static bool DisableRateUsView {
        get { return GetBool("DisableRateUsView", false); }
        set { SetBool("DisableRateUsView", value); Save();}
    }

    /// <summary>
    /// These flags are 0 or 1 ints whose keys SaveGameStore merges by taking the greater value, so
    /// a flag set true in any merged copy stays true.
    /// </summary>
    public static bool FirstPowerupTutorialComplete {
        get {
            return GetInt("FirstPowerupTutorialComplete", 0) != 0;
        }
        set {
            SetInt("FirstPowerupTutorialComplete", value ? 1 : 0);
            Save();
        }
    }

    public static bool BouncyTutorialComplete {
        get {
            return GetInt("BouncyTutorialComplete", 0) != 0;
        }
        set {
            SetInt("BouncyTutorialComplete", value ? 1 : 0);
            Save();
        }
    }

    public static bool SlowMoTutorialComplete {
        get {
            return GetInt("SlowMoTutorialComplete", 0) != 0;
        }
        set {
            SetInt("SlowMoTutorialComplete", value ? 1 : 0);
            Save();
        }
    }

    public static bool DiveTutorialComplete {
        get {
            return GetInt("DiveTutorialComplete", 0) != 0;
        }
        set {
            SetInt("DiveTutorialComplete", value ? 1 : 0);
            Save();
        }
    }

    public static bool ReviveTutorialComplete {
        get {
            return GetInt("ReviveTutorialComplete", 0) != 0;
        }
        set {
            SetInt("ReviveTutorialComplete", value ? 1 : 0);
            Save();
        }
    }

    public static bool PowerUpStoreIntroComplete {
        get {
            return GetInt("PowerUpStoreIntroComplete", 0) != 0;
        }
        set {
            SetInt("PowerUpStoreIntroComplete", value ? 1 : 0);
            Save();
        }
    }

    public static bool PowerUpStoreOpened {
        get {
            return GetInt("PowerUpStoreOpened", 0) != 0;
        }
        set {
            SetInt("PowerUpStoreOpened", value ? 1 : 0);
            Save();
        }
    }

    public static bool EndlessTutorialComplete {
        get {
            return GetInt("EndlessTutorialComplete", 0) != 0;
        }
        set {
            SetInt("EndlessTutorialComplete", value ? 1 : 0);
            Save();
        }
    }

    public static bool KongregateIncentiveGiven {
        get {
            return GetInt("KongregateIncentiveGiven", 0) != 0;
        }
        set {
            SetInt("KongregateIncentiveGiven", value ? 1 : 0);
            Save();
        }
    }

    /// <summary>
    /// Uses GetBool, which treats only a stored 1 as true, whereas the flags above treat any
    /// nonzero value as true.
    /// </summary>
    public static bool TriedPlayServicesLogin {
        get {
            return GetBool("TriedPlayServicesLogin", false);
        }
        set {
            SetBool("TriedPlayServicesLogin", value);
            Save();
        }
    }

    public static string LevelVariation{
        get {
            return GetString("LevelVariation", string.Empty);
        }
        set {
            SetString("LevelVariation", value);
            Save();
        }
    }

    public static string[] LevelVariations = new string[] { "Default", "Hard" };

    /// <summary>
    /// Example: "endlessCity.yaml" maps to "EndlessRecord[endlessCity.yaml]"; merges keep the
    /// greater value for any key with this prefix.
    /// </summary>
    public static string LevelRecordKey(string level)
    {
        return "EndlessRecord[" + level + "]";
    }

    public static int GetLevelRecord(string level)
    {
        return GetInt(LevelRecordKey(level));
    }

    /// <summary>
    /// Writes the score only when it beats the current record, which is 0 when unset, and returns
    /// whichever is higher. Example: record 500 and score 420 returns 500 and writes nothing. It
    /// does not call Save, so a new record reaches disk with the next call that does.
    /// </summary>
    public static int UpdateLevelRecord(string level, int score)
    {
        string key = LevelRecordKey(level);
        int currentRecord = GetInt(key);
        if(score > currentRecord) {
            currentRecord = score;
            SetInt(key, currentRecord);
        }
        return currentRecord;
    }

    /// <summary>
    /// Ownership is a 0 or 1 int under "PowerUpOwned[id]"; merges keep the greater value for this
    /// prefix.
    /// </summary>
    private static string PowerUpOwnedKey(string id) { return "PowerUpOwned[" + id + "]"; }
    public static bool PowerUpOwned(string id)
    {
        return GetInt(PowerUpOwnedKey(id)) != 0;
    }
    public static void SetPowerUpOwned(string id, bool owned)
    {
        SetInt(PowerUpOwnedKey(id), owned ? 1 : 0);
        Save();
    }

    public static bool HasCoinDoubler {
        get {
            return PowerUpOwned(StoreManager.CoinDoubler);
        }
    }

    /// <summary>
    /// The setter does not call Save; the value reaches disk with the next call that does.
    /// </summary>
    public static string PowerUpEquip {
        get { return RunnerSaveGame.GetString("PowerUpEquip", string.Empty); }
        set { RunnerSaveGame.SetString("PowerUpEquip", value); }
    }

    public static string ConfigFileVersion {
        get { return RunnerSaveGame.GetString("ConfigFileVersion", string.Empty); }
        set { RunnerSaveGame.SetString("ConfigFileVersion", value); Save();}
    }

    public static string GetAdViewsKey(string adviews) { return "AdsViewsLeft[" + adviews + "]"; }

    /// <summary>
    /// Reads a day and a remaining count under "AdsViewsLeft[key][day]" and
    /// "AdsViewsLeft[key][views]". With nothing stored, Day is five days before today and AdsLeft
    /// is defaultValue, 1000 unless another is given.
    /// </summary>
    public static AdViewsInDay GetAdViewsInDay(string key, int defaultValue = 1000)
    {
        return new AdViewsInDay
        {
            Day = GetDate(GetAdViewsKey(key) + "[day]", DateTime.Today.AddDays(-5)),
            AdsLeft = GetInt(GetAdViewsKey(key) + "[views]", defaultValue)
        };
    }

    /// <summary>
    /// Writes both parts and saves; the day goes through SetDate as an invariant-culture string.
    /// </summary>
    public static void SetAdViewsInDay(string key, AdViewsInDay value)
    {
        RunnerSaveGame.SetDate(GetAdViewsKey(key) + "[day]", value.Day);
        RunnerSaveGame.SetInt(GetAdViewsKey(key) + "[views]", value.AdsLeft);
        Save();
    }

    /// <summary>
    /// The key "videos" gives the entries "AdsViewsLeft[videos][day]" and
    /// "AdsViewsLeft[videos][views]".
    /// </summary>
    public static AdViewsInDay VideoViewsLeft {
        get {
            return GetAdViewsInDay("videos");
        }
        set {
            SetAdViewsInDay("videos", value);
        }
    }

    public static AdViewsInDay InterstitialsLeft {
        get {
            return GetAdViewsInDay("interstitials");
        }
        set {
            SetAdViewsInDay("interstitials", value);
        }
    }

    /// <summary>
    /// Empties the store and saves that empty state, so the local file and, when an instance
    /// exists, the cloud copies are written empty if saving is enabled. Unlike OnChanged, it does
    /// not raise Changed.
    /// </summary>
    public static void Clear()
    {
        DeleteAll();
        Save();
        LevelSaves.Clear();
        maxPlayableLevel = null;
    }

    /// <summary>
    /// Called by every mutator and by Store.Changed, so any write or merge clears both caches
    /// before listeners run.
    /// </summary>
    private static void OnChanged()
    {
        LevelSaves.Clear();
        maxPlayableLevel = null;
        if(Changed != null) Changed();
    }

    public static void DeleteAll()
    {
        Store.DeleteAll();
    }

    public static float GetFloat(string key, float defaultValue = 0.0f)
    {
        return Store.GetFloat(key, defaultValue);
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return Store.GetInt(key, defaultValue);
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return Store.GetString(key, defaultValue);
    }

    /// <summary>
    /// Does nothing while EnableSave is false. The local file is written even without a
    /// SaveGameBehaviour; cloud saves run only when Instance finds one, which may search the scene.
    /// </summary>
    public static void Save()
    {
        if(!EnableSave) return;
        SaveGameBehaviour.SaveLocal();
        if(SaveGameBehaviour.Instance != null) {
            SaveGameBehaviour.Instance.GoogleCloudSave();
            SaveGameBehaviour.Instance.iCloudSave();
        }
    }

    public static void SetFloat(string key, float value)
    {
        Store.SetFloat(key, value);
    }

    public static void SetInt(string key, int value)
    {
        Store.SetInt(key, value);
    }

    public static void SetString(string key, string value)
    {
        Store.SetString(key, value);
    }

    /// <summary>
    /// Stored as int 1 or 0 in the same table GetInt reads, so both see the same key.
    /// </summary>
    public static void SetBool(string key, bool value)
    {
        RunnerSaveGame.SetInt(key, value ? 1 : 0);
    }

    /// <summary>
    /// Only a stored 1 reads as true; a missing key returns defaultValue.
    /// </summary>
    public static bool GetBool(string key, bool defaultValue = false)
    {
        return GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    /// <summary>
    /// Invariant culture keeps the text parseable by GetDate whatever the device locale; the
    /// general format keeps whole seconds only.
    /// </summary>
    private static void SetDate(string key, DateTime dateTime)
    {
        RunnerSaveGame.SetString(key, dateTime.ToString(CultureInfo.InvariantCulture));
    }

    private static DateTime GetDate(string key)
    {
        return GetDate(key, DateTime.Now);
    }

    /// <summary>
    /// The default is formatted the same way before parsing, so both paths share one parse. A
    /// stored string that is not a date makes DateTime.Parse throw a FormatException.
    /// </summary>
    private static DateTime GetDate(string key, DateTime dateTime)
    {
        string date = RunnerSaveGame.GetString(key, dateTime.ToString(CultureInfo.InvariantCulture));
        return DateTime.Parse(date, CultureInfo.InvariantCulture);
    }
}
