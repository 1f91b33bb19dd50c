/*
 * Key-value store for save data, held as three dictionaries for ints, floats and strings and
 * written as a flat YAML mapping with one double-quoted key per line. The text constructor parses
 * such YAML back into the matching dictionaries, and Merge folds another store into this one:
 * listed counters and flags, endless records and owned power-ups keep the greater int, level JSON
 * under "RunnerLevel[" has its flags ORed, and other keys take the incoming value. Only Merge
 * raises Changed; plain setters, DeleteAll and LoadFromPlayerPrefs do not. LoadFromPlayerPrefs
 * copies a fixed set of keys from Unity PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

/// <summary>
/// Store specialized for save games: api is similar to PlayerPrefs, but storage is a YAML text
/// with merging between versions.
/// </summary>
public class SaveGameStore
{
    /// <summary>
    /// Three separate maps: the same key can exist in more than one, and each getter reads only its
    /// own map.
    /// </summary>
    Dictionary<string, int> intValues = new Dictionary<string, int>();
    Dictionary<string, float> floatValues = new Dictionary<string, float>();
    Dictionary<string, string> stringValues = new Dictionary<string, string>();

    /// <summary>
    /// Reused by every Save and emptied at the start of each call.
    /// </summary>
    StringBuilder stringBuilder = new StringBuilder();

    /// <summary>
    /// Raised only at the end of Merge.
    /// </summary>
    public event Action Changed;
    /// <summary>
    /// Int keys merged by taking the larger value, so coin income, revives, settings and set 0-or-1
    /// flags never drop to an older copy's lower value. Merge applies the same rule to keys
    /// starting with "EndlessRecord[" and "PowerUpOwned[".
    /// </summary>
    HashSet<string> intChooseGreater = new HashSet<string> {
        "CoinsIncomeStore",
        "CoinsIncomeGame",
        "Revives",
        "SelectedLevelNumber",
        "EnableSound",
        "EnableMusic",
        "FirstPowerupTutorialComplete",
        "BouncyTutorialComplete",
        "SlowMoTutorialComplete",
        "DiveTutorialComplete",
        "ReviveTutorialComplete",
        "PowerUpStoreIntroComplete",
        "PowerUpStoreOpened",
        "EndlessTutorialComplete",
        "KongregateIncentiveGiven"
    };

    /// <summary>
    /// An empty store; RunnerSaveGame starts from one and fills it through merges.
    /// </summary>
    public SaveGameStore()
    {
    }

    /// <summary>
    /// Each flag is ORed, so a level unlocked or completed on any device stays so. The first
    /// level is changed in place and returned.
    /// </summary>
    private RunnerLevelSave MergeRunnerLevel(RunnerLevelSave level, RunnerLevelSave other)
    {
        level.PieceChecked = level.PieceChecked || other.PieceChecked;
        level.PieceGrabbed = level.PieceGrabbed || other.PieceGrabbed;
        level.CompletedChecked = level.CompletedChecked || other.CompletedChecked;
        level.Completed = level.Completed || other.Completed;
        level.PlayableCheck = level.PlayableCheck || other.PlayableCheck;
        level.Playable = level.Playable || other.Playable;

        return level;
    }

    /// <summary>
    /// Parses a YAML mapping; null or empty text yields an empty store. Ints are tested before
    /// doubles, so a value that reads as both goes to the int map. Non-string keys and other value
    /// kinds are logged and skipped, and a parse error is logged with entries set before it kept.
    /// </summary>
    public SaveGameStore(string text)
    {
        if(string.IsNullOrEmpty(text)) return;
        try {
            YamlObject parsed = YamlObject.load(text);
            foreach(YamlObject key in parsed)  {
                if(!key.isString()) {
                    UnityEngine.Debug.LogError("Unsupported key type in savegame " + key);
                    continue;
                }
                YamlObject value = parsed.get(key);
                if(value.isInt()) {
                    SetInt(key.s(), value.i());
                }
                else if(value.isString()) {
                    SetString(key.s(), value.s());
                }
                else if(value.isDouble()) {
                    SetFloat(key.s(), (float)value.d());
                }
                else {
                    UnityEngine.Debug.LogError("Unsupported type in savegame " + key + ": " + value);
                }
            }
        }
        catch(Exception e) {
            UnityEngine.Debug.LogError("Error loading savegame: " + e);
        }
    }

    /// <summary>
    /// Walks only the incoming store, so keys that exist only here stay as they are.
    /// </summary>
    public void Merge(SaveGameStore store)
    {
        // Keys not listed take the incoming value. Merging 80 into 120 gives 120 for both
        // CoinsIncomeGame and CoinsExpenses, so neither earnings nor spending are lost.
        foreach(var pair in store.intValues) {
            int merged = pair.Value;
            // Example: current Revives 3 and incoming 5 gives 5; current 5 and incoming 3 keeps 5.
            // When this store lacks the key, the incoming value is taken.
            if(intChooseGreater.Contains(pair.Key) ||
               pair.Key.StartsWith("EndlessRecord[") ||
               pair.Key.StartsWith("PowerUpOwned[")) {
                int current;
                if(intValues.TryGetValue(pair.Key, out current)) {
                    merged = current > pair.Value ? current : pair.Value;
                }
            }
            else if(pair.Key == "CoinsExpenses") {
                int current;
                if(intValues.TryGetValue(pair.Key, out current)) {
                    merged = current > pair.Value ? current : pair.Value;
                }
            }
            intValues[pair.Key] = merged;
        }
        // Floats have no special rule; the incoming value replaces the current one.
        foreach(var pair in store.floatValues) {
            floatValues[pair.Key] = pair.Value;
        }
        foreach(var pair in store.stringValues) {
            string merged = pair.Value;
            // Only a level present on both sides is merged; otherwise the incoming JSON is stored
            // as it is.
            if(pair.Key.StartsWith("RunnerLevel[")) {
                string current;
                if(stringValues.TryGetValue(pair.Key, out current)) {
                    // The incoming level is the base, so its fields other than the six ORed flags
                    // are kept.
                    merged = MergeRunnerLevel(RunnerLevelSave.FromJson(pair.Value), RunnerLevelSave.FromJson(current)).ToJson();
                }
            }
            stringValues[pair.Key] = merged;
        }
        // Raised once per Merge, after all three maps are updated.
        if(Changed != null) Changed();
    }

    /// <summary>
    /// Save savegame.
    /// </summary>
    public string Save()
    {
        // Writes ints, then floats, then strings, each as one line with the key double-quoted;
        // string values are quoted too, so YAML reads them back as strings. Example: Revives 3
        // gives the line "Revives": 3.
        stringBuilder.Remove(0, stringBuilder.Length);
        foreach(var keyValue in intValues)
        {
            WriteDoubleQuotedScalar(stringBuilder, keyValue.Key);
            stringBuilder.Append(": ");
            stringBuilder.Append(keyValue.Value);
            stringBuilder.AppendLine();
        }
        
        foreach(var keyValue in floatValues)
        {
            WriteDoubleQuotedScalar(stringBuilder, keyValue.Key);
            stringBuilder.Append(": ");

            stringBuilder.Append(YamlDotNet.Serialization.YamlFormatter.Default.FormatNumber(keyValue.Value));

            stringBuilder.AppendLine();
        }
        
        foreach(var keyValue in stringValues)
        {
            WriteDoubleQuotedScalar(stringBuilder, keyValue.Key);
            stringBuilder.Append(": ");
            WriteDoubleQuotedScalar(stringBuilder, keyValue.Value);
            stringBuilder.AppendLine();
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Clear the store.
    /// </summary>
    public void DeleteAll()
    {
        // Raises no Changed; RunnerSaveGame.Clear resets its own caches itself.
        intValues.Clear();
        floatValues.Clear();
        stringValues.Clear();
    }

    /// <summary>
    /// Returns the savegame store float value corresponding to key in the preferences if it exists.
    /// If it doesn't exist, it will return defaultValue.
    /// </summary>
    public float GetFloat(string key, float defaultValue = 0.0f)
    {
        float value;
        if(floatValues.TryGetValue(key, out value)) {
            return value;
        }
        else {
            return defaultValue;
        }
    }

    /// <summary>
    /// Returns the savegame store int value corresponding to key in the preferences if it exists.
    /// If it doesn't exist, it will return defaultValue.
    /// </summary>
    public int GetInt(string key, int defaultValue = 0)
    {
        int value;
        if(intValues.TryGetValue(key, out value)) {
            return value;
        }
        else {
            return defaultValue;
        }
    }

    /// <summary>
    /// Returns the savegame store string value corresponding to key in the preferences if it exists.
    /// If it doesn't exist, it will return defaultValue.
    /// </summary>
    public string GetString(string key, string defaultValue = "")
    {
        string value;
        if(stringValues.TryGetValue(key, out value)) {
            return value;
        }
        else {
            return defaultValue;
        }
    }

    /// <summary>
    /// Sets the value of the preference identified by key.
    /// </summary>
    public void SetFloat(string key, float value)
    {
        floatValues[key] = value;
    }

    /// <summary>
    /// Sets the value of the preference identified by key.
    /// </summary>
    public void SetInt(string key, int value)
    {
        // Overwrites any value under the key and raises no Changed.
        intValues[key] = value;
    }

    /// <summary>
    /// Sets the value of the preference identified by key.
    /// </summary>
    public void SetString(string key, string value)
    {
        stringValues[key] = value;
    }

    #region write double quoted string util
    #region from YamlEmitter
    /// <summary>
    /// Writes value as a YAML double-quoted scalar. Unprintable characters, line breaks, the double
    /// quote and the backslash are escaped, with a one-letter escape where one is listed and a hex
    /// escape otherwise. Example: a"b becomes "a\"b", and U+0001 becomes \x01.
    /// </summary>
    private static void WriteDoubleQuotedScalar(System.Text.StringBuilder stringBuilder, string value)
    {
        stringBuilder.Append('\"');
        for (int i = 0; i < value.Length; i++)
        {
            char ch = value[i];
            // Line breaks pass IsPrintable but are still escaped, which keeps each entry on the
            // single line Save gives it.
            if (!IsPrintable(ch) || IsBreak(ch) || ch == '\"' || ch == '\\')
            {
                stringBuilder.Append('\\');
                switch (ch)
                {
                    case '\0':
                        stringBuilder.Append('0');
                        continue;

                    case '\a':
                        stringBuilder.Append('a');
                        continue;

                    case '\b':
                        stringBuilder.Append('b');
                        continue;

                    case '\t':
                        stringBuilder.Append('t');
                        continue;

                    case '\n':
                        stringBuilder.Append('n');
                        continue;

                    case '\v':
                        stringBuilder.Append('v');
                        continue;

                    case '\f':
                        stringBuilder.Append('f');
                        continue;

                    case '\r':
                        stringBuilder.Append('r');
                        continue;

                    case '\x001b':
                        stringBuilder.Append('e');
                        continue;

                    case '"':
                        stringBuilder.Append('"');
                        continue;

                    case '\\':
                        stringBuilder.Append('\\');
                        continue;

                    case '\x0085':
                        stringBuilder.Append('N');
                        continue;

                    case '\x00a0':
                        stringBuilder.Append('_');
                        continue;

                    case '\x2028':
                        stringBuilder.Append('L');
                        continue;

                    case '\x2029':
                        stringBuilder.Append('P');
                        continue;
                }
                short code = (short)ch;
                if (code <= 0xff)
                {
                    stringBuilder.Append('x');
                    stringBuilder.Append(code.ToString("X02", CultureInfo.InvariantCulture));
                }
                else
                {
                    stringBuilder.Append('u');
                    stringBuilder.Append(code.ToString("X04", CultureInfo.InvariantCulture));
                }
            }
            else
            {
                stringBuilder.Append(ch);
            }
        }
        stringBuilder.Append('\"');
    }
    /// <summary>
    /// The YAML printable set: tab, line feed, carriage return, visible ASCII, U+0085, U+00A0 to
    /// U+D7FF and U+E000 to U+FFFD.
    /// </summary>
    private static bool IsPrintable(char character)
    {
        return ((character == '\x0009') || (character == '\x000A') || (character == '\x000D') || ((character >= '\x0020') && (character <= '\x007E')) || (character == '\x0085') || ((character >= '\x00A0') && (character <= '\xD7FF')) || ((character >= '\xE000') && (character <= '\xFFFD')));
    }
 
    /// <summary>
    /// The YAML line-break characters; each has a named escape in WriteDoubleQuotedScalar.
    /// </summary>
    private static bool IsBreak(char character)
    {
        return ((character == '\r') || (character == '\n') || (character == '\x0085') || (character == '\x2028') || (character == '\x2029'));
    }
    #endregion
    #endregion

    #region compatibility with old code
    /// <summary>
    /// Copies known keys from PlayerPrefs with the plain setters, so matching entries are
    /// overwritten and no Changed is raised; keys missing from PlayerPrefs are left untouched.
    /// </summary>
    public void LoadFromPlayerPrefs()
    {
        // Level keys are read from index 0 upward until the first missing index. Example: keys for
        // 0, 1 and 3 copy only 0 and 1.
        int i = 0;
        while(true) {
            string levelKey = "RunnerLevel[" + i + "]";
            if(!UnityEngine.PlayerPrefs.HasKey(levelKey)) break;
            LoadStringFromPrefs(levelKey);
            i++;
        }
        LoadIntFromPrefs("CoinsIncomeStore");
        LoadIntFromPrefs("CoinsIncomeGame");
        LoadIntFromPrefs("CoinsExpenses");
        LoadIntFromPrefs("Revives");
        LoadIntFromPrefs("SelectedLevelNumber");
        LoadIntFromPrefs("EnableSound");
        LoadIntFromPrefs("EnableMusic");
        LoadIntFromPrefs("FirstPowerupTutorialComplete");
        LoadIntFromPrefs("BouncyTutorialComplete");
        LoadIntFromPrefs("SlowMoTutorialComplete");
        LoadIntFromPrefs("DiveTutorialComplete");
        LoadIntFromPrefs("ReviveTutorialComplete");
        LoadIntFromPrefs("PowerUpStoreIntroComplete");
        LoadIntFromPrefs("PowerUpStoreOpened");
        LoadIntFromPrefs("EndlessTutorialComplete");
        LoadIntFromPrefs("KongregateIncentiveGiven");
        LoadStringFromPrefs("LevelVariation");
        LoadIntFromPrefs("EndlessRecord[endlessCity.yaml]");
        LoadIntFromPrefs("EndlessRecord[endlessJunk.yaml]");
        LoadIntFromPrefs("EndlessRecord[endlessRuins.yaml]");
        // Numbered records use the same upward scan as levels, after the three named records.
        int j = 0;
        while(true) {
            string levelRecord = "EndlessRecord[" + j + "]";
            if(!UnityEngine.PlayerPrefs.HasKey(levelRecord)) break;
            LoadIntFromPrefs(levelRecord);
            j++;
        }
        LoadIntFromPrefs("PowerUpOwned[Ballistics]");
        LoadIntFromPrefs("PowerUpOwned[Dive]");
        LoadIntFromPrefs("PowerUpOwned[SlowMo]");
        LoadStringFromPrefs("PowerUpEquip");
        LoadStringFromPrefs("ConfigFileVersion");
    }
    /// <summary>
    /// Copies only when PlayerPrefs has the key, so an absent key never writes a default into the
    /// store.
    /// </summary>
    void LoadIntFromPrefs(string key)
    {
        if(UnityEngine.PlayerPrefs.HasKey(key)) {
            SetInt(key, UnityEngine.PlayerPrefs.GetInt(key));
        }
    }
    void LoadFloatFromPrefs(string key)
    {
        if(UnityEngine.PlayerPrefs.HasKey(key)) {
            SetFloat(key, UnityEngine.PlayerPrefs.GetFloat(key));
        }
    }
    void LoadStringFromPrefs(string key)
    {
        if(UnityEngine.PlayerPrefs.HasKey(key)) {
            SetString(key, UnityEngine.PlayerPrefs.GetString(key));
        }
    }
    #endregion
}
