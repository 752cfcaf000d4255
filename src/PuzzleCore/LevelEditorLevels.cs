/*
 * Manages the level editor's list of levels. The List getter loads it lazily, first from the saved
 * path, then from bundled resources, and otherwise starts a list with one new level; it then
 * reselects the last edited level by the uniqueId kept in PlayerPrefs. The list can be reordered,
 * extended, duplicated into or shrunk. Saving, sharing and switching through SetLevelIndex write
 * the grid back into CurrentLevel: each layer is trimmed to the smallest width and height that
 * hold an entity, and each row is encoded as pipe-separated four-character cells. The save path is
 * kept in a field and in PlayerPrefs, and is mirrored into a UI label.
 */
using PuzzleCore;
using SFB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using Alsanor.NativeShare;

namespace PuzzleCore
{
	public class LevelEditorLevels : Model
	{
		[Inject] private Configuration config;
		[Inject] private Grid grid;
		[Inject] private Events events;
		[Inject] private LevelEditorObjectivesListView objectivesListView;
		[Inject] private AlertView alertView;
		[Inject] private LevelEditorActions levelEditorActions;
		[Inject] private NativeShareService nativeShareService;
		
		public int currentLevelIndex;

		private string LastEditedLevel { get { return PlayerPrefs.GetString(LAST_EDITED_LEVEL); } set { PlayerPrefs.SetString(LAST_EDITED_LEVEL, value); } }
		
		private const string LAST_EDITED_LEVEL = "LAST_EDITOR_LEVEL";
		private const string LEVELS_SAVE_PATH = "LEVELS_SAVE_PATH";
		/// <summary>
		/// Null means there is no file path: levels come from bundled resources and the UI label
		/// shows "&lt;Bundled&gt;".
		/// </summary>
		private string saveLocation;

		public string SaveLocation
		{
			get
			{
				// Lookup order is the stored PlayerPrefs path, then, in the editor only, the
				// configured level path under the project's data folder. Outside the editor with
				// no stored path it stays null and is checked again on the next read.
				if (saveLocation == null)
				{
					if (PlayerPrefs.HasKey(LEVELS_SAVE_PATH) && !string.IsNullOrEmpty(PlayerPrefs.GetString(LEVELS_SAVE_PATH)))
					{
						saveLocation = PlayerPrefs.GetString(LEVELS_SAVE_PATH);
					}
					else if (Application.isEditor)
					{
						saveLocation = Path.Combine(Application.dataPath, config.core.levelPath);
						// Separators are switched to the platform's own, so UpdateLocationInUI's prefix
						// strip only matches when Application.dataPath uses the same separator.
						saveLocation = saveLocation.Replace('/', Path.DirectorySeparatorChar);
					}
				}

				return saveLocation;
			}
			set
			{
				// Null or empty clears the stored key, so the next lookup falls back to the
				// defaults above.
				saveLocation = value;

				if (!string.IsNullOrEmpty(saveLocation))
				{
					PlayerPrefs.SetString(LEVELS_SAVE_PATH, saveLocation);
				}
				else
				{
					PlayerPrefs.DeleteKey(LEVELS_SAVE_PATH);
				}

				UpdateLocationInUI();
			}
		}

		private string SaveDir
		{
			get
			{
				// This is the starting folder of the load dialog; it is empty when there is no
				// path.
				return SaveLocation != null ? Path.GetDirectoryName(SaveLocation) : string.Empty;
			}
		}

		private LevelList list;
		public LevelList List
		{
			get
			{
				if (list == null)
				{
					// The field is assigned before the fallbacks run, so the nested List reads
					// made by AddNewLevel and SetLevelIndex get this same object instead of
					// loading again.
					list = new LevelList() 
					{
						formatVersion = LevelList.FORMAT_VERSION,
					};

					if (SaveLocation != null)
					{
						try
						{
							list.levels = LevelListHelper.Deserialize(File.ReadAllText(SaveLocation), false);
							UpdateLocationInUI();
						}
						catch (Exception e)
						{
							// Clearing the path also deletes the stored key, so a broken file is
							// not retried on the next load.
							SaveLocation = null;
							alertView.Show($"Could not load levels (Error: {e.Message}). Loaded levels from bundled Resources.");
						}
					}

					if (list.levels == null)
					{
						list.levels = LevelListHelper.Open(false);
						UpdateLocationInUI();
					}

					if (list.levels == null)
					{
						list.levels = new List<Level>();
						AddNewLevel();
					}

					// FindIndex returns -1 when no level has that id, and SetLevelIndex clamps
					// this to 0. Passing false keeps the grid's contents from being written into
					// any level while loading.
					var lastEditedLevelIndex = list.levels.FindIndex(l => l.uniqueId == LastEditedLevel);
					SetLevelIndex(lastEditedLevelIndex, false);
				}
				
				return list;
			}
		}

		private void UpdateLocationInUI()
		{
			var path = saveLocation != null ? saveLocation : "<Bundled>";

			// The data folder prefix and its separator are removed, so a file inside the project
			// shows only its path relative to that folder.
			path = path.Replace($"{Application.dataPath}{Path.DirectorySeparatorChar}", string.Empty);
			levelEditorActions.levelsLocation.text = path;
		}

		public Level CurrentLevel
		{
			get
			{
				// SetLevelIndex allows the index to equal Count, and in that case there is no
				// current level and this returns null.
				if (List != null && List.levels != null && currentLevelIndex < List.levels.Count)
				{
					return List.levels[currentLevelIndex];
				}

				return null;
			}
			set
			{
				if (List != null && List.levels != null)
				{
					// Pads with null entries until the index fits. For example, index 3 in a list
					// of two adds two entries and leaves index 2 null.
					while (currentLevelIndex >= List.levels.Count)
					{
						List.levels.Add(null);
					}

					List.levels[currentLevelIndex] = value;
				}
			}
		}

		public int Count
		{
			get
			{
				return List.levels.Count;
			}
		}

		public IEnumerable<string> Ids
		{
			get
			{
				return List.levels.Select(l => l.id);
			}
		}

		public void SetLevelIndex(int index, bool serializePreviousLevel = true)
		{
			// The outgoing level is serialized only when the selection actually changes.
			if (serializePreviousLevel && currentLevelIndex != index)
			{
				SerializeCurrentLevel();
			}

			// Clamps to the range 0 through Count inclusive: -1 becomes 0, and 10 with four levels
			// becomes 4.
			currentLevelIndex = Math.Min(Count, Math.Max(index, 0));

			if (CurrentLevel != null)
			{
				LastEditedLevel = CurrentLevel.uniqueId;
			}
		}

		/// <summary>
		/// Swaps the current level with its neighbour delta places away, and the selection moves
		/// with it. An out-of-range target leaves the list unchanged and returns false.
		/// </summary>
		public bool MoveLevelInList(int delta)
		{
			int newIndex = currentLevelIndex + delta;
			if (newIndex >= 0 && newIndex < List.levels.Count)
			{
				var val = CurrentLevel;
				List.levels[currentLevelIndex] = List.levels[newIndex];
				List.levels[newIndex] = val;
				
				currentLevelIndex = newIndex;

				return true;
			}

			return false;
		}

		public void AddNewLevel()
		{
			// The new level goes right after the current one, capped at the list end, and its name
			// uses a 1-based position: with index 2 selected it is inserted at 3 as "New Level 4".
			int newIndex = Math.Min(currentLevelIndex + 1, List.levels.Count);
			var level = new Level() 
			{
				moves = 30,
				active = true,
				id = "New Level " + (newIndex+1),
			};
			
			InsertNewLevelIntoList(level, newIndex);
		}

		public void DuplicateCurrentLevel()
		{
			// Arrays and lists are copied with ToArray and ToList, so the copy gets its own
			// containers. Objectives and spawning sets are rebuilt, and tutorial steps keep only
			// their text.
			var current = CurrentLevel;

			var level = new Level()
			{
				active = current.active,
				moves = current.moves,
				covers = current.covers.ToArray(),
				fields = current.fields.ToArray(),
				globalSpawningConstraints = current.globalSpawningConstraints?.ToList(),
				height = current.height,
				id = $"{current.id} [copy]",
				items = current.items.ToArray(),
				objectives = current.objectives.Select(o => new Objective(o)).ToArray(),
				spawningSets = current.spawningSets.Select(s => new SpawningSet(s.id, s.entries.ToList())).ToList(),
				tutorialSteps = current.tutorialSteps?.Select(t => new TutorialStep { text = t.text }).ToList(),
				width = current.width,
			};

			// copy other ICloneable properties:
			var savedProperties = typeof(Level)
				.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy)
				.Where(f => typeof(ICloneable).IsAssignableFrom(f.FieldType) && f.GetValue(level) == null && f.GetValue(current) != null)
				.ToArray();
			// The null check on the copy leaves the fields already set above untouched, and only
			// fields the source has set are cloned.
			foreach (var property in savedProperties)
				property.SetValue(level, ((ICloneable)property.GetValue(current)).Clone());

			InsertNewLevelIntoList(level, currentLevelIndex + 1);
		}

		private void InsertNewLevelIntoList(Level level, int newIndex)
		{
			if (List == null)
			{
				list = new LevelList();
			}

			if (List.levels == null)
			{
				List.levels = new List<Level>();
			}

			List.levels.Insert(newIndex, level);

			// The list was just inserted into, but currentLevelIndex still points at the
			// previously selected level, so that level is the one serialized. When the first level
			// is added to an empty list, both indices are 0 and nothing is serialized.
			SetLevelIndex(newIndex);
		}

		public void DeleteCurrentLevel()
		{
			// The removed level is not serialized. An emptied list gets one new level, and
			// deleting the last entry moves the selection back onto the new last entry.
			List.levels.RemoveAt(currentLevelIndex);

			if (Extensions.IsNullOrEmptyCollection(List.levels))
			{
				AddNewLevel();
			}

			if (currentLevelIndex >= List.levels.Count)
			{
				currentLevelIndex = List.levels.Count - 1;
			}
		}

		public void Save()
		{
			// With no path set, SaveAs picks the default path and then calls back into Save.
			if (SaveLocation == null)
			{
				SaveAs();
				return;
			}

			try
			{
				SaveAt(SaveLocation);
			}
			catch(Exception e)
			{
				alertView.Show($"Could not save levels at Path {SaveLocation} (Error: {e.Message}). Please provide a valid path.");
				// The path is cleared and the retry goes to SaveAs's default path, unless that path
				// itself failed.
				string failedLocation = SaveLocation;
				SaveLocation = null;
				if (failedLocation != DefaultSaveLocation)
				{
					SaveAs();
				}
			}
		}
		
		public void SaveAs()
		{
			string saveTo = DefaultSaveLocation;
			if (!string.IsNullOrEmpty(saveTo))
			{
				Debug.Log("SaveTo: " + saveTo);
				SaveLocation = saveTo;
				Save();
			}
		}

		/// <summary>
		/// This is the per-user application data folder, which serves as the target of SaveAs and
		/// the fallback after a failed save.
		/// </summary>
		private string DefaultSaveLocation { get { return Application.persistentDataPath + "/Config/levels.json"; } }

		public void LoadFrom()
		{
			// The dialog opens in the folder of the current file and allows one json file to be
			// picked.
			string[] loadFrom = StandaloneFileBrowser.OpenFilePanel ("Load Levels", SaveDir, "json", false);
			if (loadFrom != null && loadFrom.Length == 1 && !string.IsNullOrEmpty(loadFrom[0]))
			{
				var o = LevelListHelper.OpenFromFile(loadFrom[0], false);
				// Set once the file has been read, so a file that fails to load is not saved over.
				SaveLocation = loadFrom[0];
				
				// A file without levels starts with one new level, as the list getter does.
				List.levels = o ?? new List<Level>();
				if (List.levels.Count == 0)
				{
					AddNewLevel();
				}

				// False keeps the grid, which still shows the previously edited level, from being
				// written into the newly loaded first level.
				SetLevelIndex(0, false);
			}
		}

		public void SaveAt(string path)
		{
			SerializeCurrentLevel();

			SaveLevelListAt(List, path);
		}

		public void SaveLevelListAt(LevelList levelList, string path)
		{
			// The whole list is written as indented JSON, and missing directories are created
			// first.
			var serialized = JsonUtility.ToJson(levelList, true);
			
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			
			File.WriteAllText(path, serialized);
		}

		/// <summary>
		/// Serializes the current level, then posts the list as the content of one private GitHub
		/// gist file named after the save file, or "levels.json" when there is no path. The
		/// html_url from the reply is handed to the native share dialog, and any failure is shown
		/// in the alert view.
		/// </summary>
		public void Share()
		{
			SerializeCurrentLevel();
			var json = JsonUtility.ToJson(List, true);

			var fileName = Path.GetFileName(SaveLocation ?? "levels.json");

			// The request body is assembled by hand, so the level JSON must be escaped by
			// EncodeStringForJson to sit inside a string value.
			var fileContent =
					"{" +
						'\t' + "\"public\":false," +
						'\t' + "\"files\":" + '{' +
							'\t' + $"\t\"{fileName}\"" + ':' + '{' +
								'\t' + $"\t\t\"content\":\"{EncodeStringForJson(json)}\"" +
							'\t' + "\t}" +
					'\t' + "}}";

			using (WebClient wc = new WebClient ())
			{
				try
				{
					wc.Headers["User-Agent"] = "LevelEditorClient";
					var resp = wc.UploadString("https://api.github.com/gists", fileContent);
					var jObj = JsonUtility.FromJson<Response>(resp);
					nativeShareService.ShareUrl(jObj.html_url, jObj.html_url, "Sharing " + fileName);
				}
				catch (Exception e)
				{ 
					alertView.Show(e.ToString());
				}
			}
		}

		[Serializable]
		public class Response
		{
			public string html_url;
		}

		public void SerializeCurrentLevel()
		{
			SerializeLevel(CurrentLevel, objectivesListView.possibleObjectives);
		}

		/// <summary>
		/// The event runs first so handlers can write their own data into the level. Width and
		/// height come from the largest extent across all layers, and every layer is encoded at
		/// that size. Objectives missing from possibleObjectives are reported through
		/// events.Exception, but they stay in the level.
		/// </summary>
		public void SerializeLevel(Level level, IEnumerable<Objective> possibleObjectives)
		{
			if (level == null)
			{
				return;
			}

			events.LevelEditorSerializeLevel(level);

			level.width = GetLengthInDimension(true);
			level.height = GetLengthInDimension(false);
			
			level.covers = SerializeLayer(grid.covers, level.width, level.height);
			level.items = SerializeLayer(grid.items, level.width, level.height);
			level.fields = SerializeLayer(grid.fields, level.width, level.height);

			// fail if we'd miss an objective entry
			foreach (var levelObjective in level.objectives)
			{
				if (possibleObjectives.All(o => o.type != levelObjective.type))
				{
					events.Exception(new Exception($"Objective {levelObjective} not listed in possible Objectives, can not be included!"));
				}
			}
		}
		
		public void CopyCodeToClipboard()
		{
			// Reads the grid directly and does not serialize CurrentLevel first; only the
			// objectives are taken from the stored level.
			int lengthInHorizontal = GetLengthInDimension(true);
			int lengthInVertical = GetLengthInDimension(false);
			
			string levelCode = 
					"\t\t\tLevel level = new Level\n" +
					"\t\t\t{\n" +
					$"\t\t\t\twidth = {lengthInHorizontal},\n" +
					$"\t\t\t\theight = {lengthInVertical},\n" +
					$"\t\t\t\tfields = {SerializeLayerToCode(grid.fields, lengthInHorizontal, lengthInVertical)},\n" +
					$"\t\t\t\titems = {SerializeLayerToCode(grid.items, lengthInHorizontal, lengthInVertical)},\n" +
					$"\t\t\t\tcovers = {SerializeLayerToCode(grid.covers, lengthInHorizontal, lengthInVertical)},\n" +
					$"\t\t\t\tobjectives = {SerializeObjectivesToCode(CurrentLevel.objectives)}\n" +
					"\t\t\t};\n";

			var te = new TextEditor();
			te.text = levelCode;
			te.SelectAll();
			// Unity's TextEditor copies its selected text to the system clipboard.
			te.Copy();
		}

		private string SerializeLayerToCode(Entity[,] entities, int width, int height)
		{
			// A layer with no entities at all becomes the literal null.
			if (entities.All(a => a == null))
			{
				return "null";
			}

			// The interpolation {'{'} inserts an opening brace, giving "new[]{".
			string serialize = $"new[]{'{'}\n";

			foreach (var row in SerializeLayer(entities, width, height))
			{
				serialize += $"\t\t\t\t\t\"{row}\",\n";
			}

			serialize += "\t\t\t\t}";

			return serialize;
		}

		public string[] SerializeLayer(Entity[,] entities, int width, int height)
		{
			string[] serialize = new string[height];

			// reversed rows
			for (int row = height - 1; row >= 0; row--)
			{
				// The top row of the grid is stored first: with height 3, row 2 goes to index 0
				// and row 0 goes to index 2. Rows are cut to the trimmed width.
				var rowOrWhiteSpace = entities.SliceRow(row).Take(width);

				// A row with no cells becomes width blank four-space cells, so each line keeps the
				// same number of columns.
				var serializedRow = rowOrWhiteSpace.Any()
					? rowOrWhiteSpace.Select(e => SerializeEntity(e))
					: Enumerable.Range(0, width).Select(c => ENTITY_STRING);

				serialize[height - row - 1] = serializedRow.Aggregate((e1, e2) => e1 + "|" + e2);
				
			}

			return serialize;
		}

		private const string ENTITY_STRING = "    ";
		public string SerializeEntity(Entity e)
		{
			string s = null;
			if (e != null)
			{
				events.LevelEditorSerializeEntity(e, ref s);
				if (s.Length < ENTITY_STRING.Length)
				{
					// Short codes are centred in four characters with the extra space on the left:
					// "R" needs ceil(3/2) = 2 leading spaces and becomes "  R ", and "AB" becomes
					// " AB ". Longer codes are kept as they are.
					var whiteSpacesToPad = Mathf.CeilToInt((ENTITY_STRING.Length - s.Length) / 2f);
					s = s.PadLeft(whiteSpacesToPad + s.Length).PadRight(ENTITY_STRING.Length);
				}
			}
			else
			{
				s = ENTITY_STRING;
			}

			return s;
		}

		private string SerializeObjectivesToCode(Objective[] objectives)
		{
			// Each objective becomes an Objective initializer, with commas only between entries.
			string serialize = $"new[]{'{'}\n";
			for (var o = 0; o < objectives.Length; o++)
			{
				var objective = objectives[o];
				serialize += 
						  "\t\t\t\t\tnew Objective{\n";
				serialize +=
						 $"\t\t\t\t\t\ttype = \"{objective.type}\",\n";
				serialize +=
						 $"\t\t\t\t\t\ttargetAmount = {objective.targetAmount},\n";
				serialize +=
						 $"\t\t\t\t\t\tcolor = EntityColor.{objective.color}\n";
				serialize += $"\t\t\t\t\t\t\t}}";
				if (o < objectives.Length - 1)
				{
					serialize += ",\n";
				}
			}
			serialize += "}";
			
			return serialize;
		}

		private int GetLengthInDimension(bool horizontal)
		{
			// The result is the largest used extent of any layer, in either dimension.
			int maxWidth = 0;

			for (int l = 0; l < Grid.layerCount; l++)
			{
				Layer layer = (Layer)l;
				maxWidth = Math.Max(maxWidth, GetLengthInDimension(layer, horizontal));
			}

			return maxWidth;
		}

		private int GetLengthInDimension(Layer layer, bool horizontal)
		{
			var entities = grid.GetEntitiesForLayer(layer);

			// Dimension 0 is x and dimension 1 is y. The scan runs from the far edge inward and
			// stops at the first column or row that holds an entity: the last entity in column 5
			// gives a width of 6.
			int length = entities.GetLength(horizontal ? 0 : 1) - 1;
			
			for (; length >= 0; length--)
			{
				if (horizontal)
				{
					for (int vertical = 0; vertical < entities.GetLength(1); vertical++)
					{
						if (entities[length, vertical] != null)
						{
							return length + 1;
						}
					}
				}
				else
				{
					for (int x = 0; x < entities.GetLength(0); x++)
					{
						if (entities[x, length] != null)
						{
							return length + 1;
						}
					}
				}
			}
			// An empty layer runs the loop down to -1, so the result is 0.
			length += 1;
			return length;
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		
		//  helper function to encode string to fit json string value - not nice, but hackish
		//  from https://stackoverflow.com/a/14087738
		public static string EncodeStringForJson(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}

			int len = value.Length;
			bool needEncode = false;
			char c;
			for (int i = 0; i < len; i++)
			{
				c = value[i];

				if (c >= 0 && c <= 31 || c == '"' || c == '\'' || c == '<' || c == '>' || c == '\\')
				{
					needEncode = true;
					break;
				}
			}

			if (!needEncode)
			{
				return value;
			}

			var sb = new StringBuilder();
			for (int i = 0; i < len; i++)
			{
				c = value[i];
				if (c >= 0 && c <= 7 || c == 11 || c >= 14 && c <= 31 || c == '\'' || c == '<' || c == '>')
				{
					sb.AppendFormat("\\u{0:x4}", (int)c);
				}
				else
				{
					switch ((int)c)
					{
						case 8:
							sb.Append("\\b");
							break;
						case 9:
							sb.Append("\\t");
							break;
						case 10:
							sb.Append("\\n");
							break;
						case 12:
							sb.Append("\\f");
							break;
						case 13:
							sb.Append("\\r");
							break;
						case 34:
							sb.Append("\\\"");
							break;
						case 92:
							sb.Append("\\\\");
							break;
						default:
							sb.Append(c);
							break;
					}
				}
			}
			return sb.ToString();
		}
	}
}
