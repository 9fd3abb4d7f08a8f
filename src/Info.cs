/*
 * Loads the level catalog and each level's data from JSON text assets in Resources. Info.Init
 * parses the catalog's episodes, each with level ids, paths and titles, and lookups work by id or
 * by a flat index running across episodes in order. LevelInfo parses one level's colors, areas,
 * points and optional tutorial, links areas and points to their ColorInfo by id, and derives
 * colorblind colors. It then reads a separate shapes file whose coordinate blocks are handed to
 * areas in order. Color properties choose the normal or colorblind value from
 * Profile.colorblindMode each time they are read.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

//===================================================================================================================================
public class ColorInfo
{
	//---------------------------------------------------------------------------------------
	public string id;
	/// <summary>
	/// Parsed from the hex string. colorblindValue is filled later by
	/// LevelInfo.GenerateColorblindValues, not by this constructor.
	/// </summary>
	public Color colorValue;
	public Color colorblindValue;
	
	//---------------------------------------------------------------------------------------
	public ColorInfo(JSONNode jsonNode)
	{
		id = jsonNode["id"];
		string hex = jsonNode["h"];
		colorValue = MyUtils.HexToColor(hex);
	}
	
	//---------------------------------------------------------------------------------------
	public Color value
	{
		// Chosen on every read, so switching colorblind mode takes effect without reloading the
		// level.
		get { return Profile.colorblindMode ? colorblindValue : colorValue; }
	}
	
	//---------------------------------------------------------------------------------------
	public float grayscaleValue
	{
		// Unweighted mean of the three channels: (1, 0.5, 0) gives 0.5.
		get { return (this.colorValue.r + this.colorValue.g + this.colorValue.b) / 3f; }
	}
}

//===================================================================================================================================
public class AreaInfo
{
	//---------------------------------------------------------------------------------------
	public string id;
	/// <summary>
	/// Looked up by LevelInfo after construction to fill color.
	/// </summary>
	public string colorId;
	public bool hasFill;
	public int layer;
	public string[] linkedIds;
	
	public ColorInfo color;
	/// <summary>
	/// Filled by LevelInfo.LoadShapes. A filled area gets fillCoords from its first block and
	/// outlineCoords from the block after it; an area without fill gets only outlineCoords.
	/// </summary>
	public Vector3[] fillCoords;
	public Vector3[] outlineCoords;
	
	//---------------------------------------------------------------------------------------
	public AreaInfo(JSONNode jsonNode)
	{
		id = jsonNode["id"];
		colorId = jsonNode["c"];

		// A missing "f" key means filled; when the key is present, only 1 counts as filled.
		hasFill = true;
		if (jsonNode["f"] != null) hasFill = (jsonNode["f"].AsInt == 1);

		layer = 0;
		if (jsonNode["l"] != null) layer = jsonNode["l"].AsInt;

		// An empty array rather than null when "lid" is absent, so callers can loop over it
		// without a null check.
		linkedIds = new string[0];
		if (jsonNode["lid"] != null)
		{
			linkedIds = new string[jsonNode["lid"].Count];
			for (int i=0; i<jsonNode["lid"].Count; i++)
			{
				linkedIds[i] = jsonNode["lid"][i];
			}
		}
	}
}

//===================================================================================================================================
public class PointInfo
{
	//---------------------------------------------------------------------------------------
	public string id;
	/// <summary>
	/// Matched by LevelInfo.GetPointByOrder.
	/// </summary>
	public int order;
	public string colorId;
	public string parentId;
	public string groupId;
	public bool isFilled;
	public float x, y;

	public ColorInfo color;

	//---------------------------------------------------------------------------------------
	public PointInfo(JSONNode jsonNode)
	{
		id = jsonNode["id"];
		order = jsonNode["o"].AsInt;
		colorId = jsonNode["c"];
		parentId = jsonNode["p"];
		groupId = jsonNode["g"];

		// Same rule as AreaInfo.hasFill: filled unless "f" is present and not 1.
		isFilled = true;
		if (jsonNode["f"] != null) isFilled = (jsonNode["f"].AsInt == 1);
		
		x = jsonNode["x"].AsFloat;
		y = jsonNode["y"].AsFloat;
	}
}

//===================================================================================================================================
public class TutorialInfo
{
	//---------------------------------------------------------------------------------------
	public TutorialKind kind;
	public LocalizedString message;
	public string[] areas;
	public string[] points;
	
	//---------------------------------------------------------------------------------------
	public TutorialInfo(JSONNode jsonNode)
	{
		// The integer in "k" is cast straight to TutorialKind.
		kind = (TutorialKind)jsonNode["k"].AsInt;
		message = new LocalizedString(jsonNode["m"]);

		//---
		areas = new string[0];
		if (jsonNode["ars"] != null)
		{
			areas = new string[jsonNode["ars"].Count];
			for (int i=0; i<jsonNode["ars"].Count; i++)
			{
				areas[i] = jsonNode["ars"][i];
			}
		}

		//---
		points = new string[0];
		if (jsonNode["pts"] != null)
		{
			points = new string[jsonNode["pts"].Count];
			for (int i=0; i<jsonNode["pts"].Count; i++)
			{
				points[i] = jsonNode["pts"][i];
			}
		}
	}
}

//===================================================================================================================================
public class LevelInfo
{
	//---------------------------------------------------------------------------------------------------------------
	public string path;
	public LevelKind kind;

	public string shapesPath;

	public ColorInfo[] colors;
	public AreaInfo[] areas;
	public PointInfo[] points;

	public TutorialInfo tutorial;

	//---------------------------------------------------------------------------------------------------------------
	public Color colorBackgroundColor;
	public Color colorblindBackgroundColor;
	
	//---------------------------------------------------------------------------------------------------------------
	public LevelInfo(string path, JSONNode jsonNode)
	{
		this.path = path;
		
		// Without "k" the kind keeps the enum's zero value.
		if (jsonNode["k"] != null) kind = (LevelKind)jsonNode["k"].AsInt;

		//---
		string hex = jsonNode["b"];
		colorBackgroundColor = MyUtils.HexToColor(hex);

		shapesPath = jsonNode["s"];

		//---
		colors = new ColorInfo[jsonNode["cls"].Count];
		for (int i=0; i<jsonNode["cls"].Count; i++)
		{
			ColorInfo color = new ColorInfo(jsonNode["cls"][i]);
			colors[i] = color;
		}

		// Needs the complete colors array, so it runs after the color loop.
		GenerateColorblindValues();

		//---
		areas = new AreaInfo[jsonNode["ars"].Count];
		for (int i=0; i<jsonNode["ars"].Count; i++)
		{
			AreaInfo area = new AreaInfo(jsonNode["ars"][i]);
			// An unknown colorId leaves color null, because GetColor returns null.
			ColorInfo color = GetColor(area.colorId);
			area.color = color;
			areas[i] = area;
		}

		//---
		points = new PointInfo[jsonNode["pts"].Count];
		for (int i=0; i<jsonNode["pts"].Count; i++)
		{
			PointInfo point = new PointInfo(jsonNode["pts"][i]);
			ColorInfo color = GetColor(point.colorId);
			point.color = color;
			points[i] = point;
		}
		
		if (jsonNode["t"] != null)
		{
			tutorial = new TutorialInfo(jsonNode["t"]);
		}
		
		//--
		LoadShapes();
	}
	
	//---------------------------------------------------------------------------------------
	public Color backgroundColor
	{
		get { return Profile.colorblindMode ? colorblindBackgroundColor : colorBackgroundColor; }
	}

	//---------------------------------------------------------------------------------------------------------------
	void LoadShapes()
	{
		// Loads "<path>/<shapesPath>" as a text asset. If the asset is missing, Resources.Load
		// returns null and reading file.text throws.
		TextAsset file = Resources.Load<TextAsset>(this.path + "/" + shapesPath);
		
		// Parser state: the index of the last area taken, a filled area still waiting for its
		// outline block, the numbers of the current block, and whether a block is open.
		int areaIndex = -1;
		AreaInfo areaInfo = null;
		List<float> coordsBuffer = new List<float>();
		bool begin = false;
		
		// A line whose first character is in this set continues the open block; any other first
		// character closes it.
		string numbers = "-1234567890";
		string[] lines = file.text.Split('\n');
		for (int i=0; i<lines.Length; i++)
		{
			string line = lines[i].Trim();
			// The trailing semicolon is removed before the empty check, so a line holding only ";"
			// is skipped.
			if (line.EndsWith(";")) line = line.Substring(0, line.Length - 1);
			if (line.Length == 0) continue;

			// A block's numbers go to an area only when a later line starting with a non-numeric
			// character closes it, so such a line must follow the last block.
			if (!numbers.Contains(line.Substring(0, 1)) && begin)
			{
				begin = false;
				if (coordsBuffer.Count > 0)
				{
					// With no area waiting, the block goes to the next area. A filled area takes
					// it as fill and stays waiting, so the following block becomes its outline.
					if (areaInfo == null)
					{
						areaIndex++;
						areaInfo= areas[areaIndex];

						if (areaInfo.hasFill)
						{
							// Fill uses d = 1, which drops the last coordinate pair; outlines use
							// d = 0 and keep every pair.
							areaInfo.fillCoords = CombineCoords(coordsBuffer, 1);
						}
						else
						{
							areaInfo.outlineCoords = CombineCoords(coordsBuffer, 0);
							areaInfo = null;
						}
					}
					else
					{
						areaInfo.outlineCoords = CombineCoords(coordsBuffer, 0);
						areaInfo = null;
					}

					coordsBuffer = new List<float>();
				}
			}
			// A "Line " or "Polygon " header opens a block, and any numbers after the keyword on
			// the same line start its buffer.
			if (line.StartsWith("Line ") || line.StartsWith("Polygon "))
			{
				begin = true;
				coordsBuffer = new List<float>();

				string[] values = line.Split(' ');
				for (int j=1; j<values.Length; j++)
				{
					double value = double.Parse(values[j]);
					// Every value is divided by 352775.0 before it is stored as a float: 705550
					// becomes 2.0.
					value = value / 352775.0;
					coordsBuffer.Add((float)value);
				}
				continue;
			}
			if (begin)
			{
				string[] values = line.Split(' ');
				// Continuation lines hold only numbers, so reading starts at index 0 instead of 1.
				for (int j=0; j<values.Length; j++)
				{
					double value = double.Parse(values[j]);
					value = value / 352775.0;
					coordsBuffer.Add((float)value);
				}
				continue;
			}
		}
	}

	//---------------------------------------------------------------------------------------------------------------
	Vector3[] CombineCoords(List<float> coords, int d)
	{
		List<Vector3> result = new List<Vector3>();
		
		// Pairs the flat list as (x, y) with z = 0. It drops the last d pairs and any point equal
		// to the one before it: [0,0, 1,1, 1,1, 0,0] with d = 1 gives (0,0), (1,1). With an odd
		// count, the last value is ignored.
		for (int i=0; i<coords.Count / 2 - d; i++)
		{
			Vector3 point = new Vector3(coords[i * 2], coords[i * 2 + 1], 0);
			
			if (result.Count != 0)
			{
				if (result[result.Count - 1].Equals(point)) continue;
			}
			
			result.Add(point);
		}
		
		return result.ToArray();
	}

	//---------------------------------------------------------------------------------------------------------------
	void GenerateColorblindValues()
	{
		// Converts the background and every palette color once, at load time.
		colorblindBackgroundColor = MyUtils.ConvertColorToColorblind(colorBackgroundColor);
		for (int i=0; i<colors.Length; i++)
		{
			colors[i].colorblindValue = MyUtils.ConvertColorToColorblind(colors[i].colorValue);
		}
	}

	//---------------------------------------------------------------------------------------------------------------
	public ColorInfo GetColor(string id)
	{
		// Linear search by id: the first match wins and an unknown id gives null. GetArea and
		// GetPoint work the same way.
		for (int i=0; i<colors.Length; i++)
		{
			if (colors[i].id == id) return colors[i];
		}
		return null;
	}
	
	//---------------------------------------------------------------------------------------
	public AreaInfo GetArea(string id)
	{
		for (int i=0; i<areas.Length; i++)
		{
			if (areas[i].id == id) return areas[i];
		}
		return null;
	}

	//---------------------------------------------------------------------------------------
	public PointInfo GetPoint(string id)
	{
		for (int i=0; i<points.Length; i++)
		{
			if (points[i].id == id) return points[i];
		}
		return null;
	}
	
	//---------------------------------------------------------------------------------------
	public PointInfo GetPointByOrder(int order)
	{
		// Returns the first point with that order, or null if none has it.
		for (int i=0; i<points.Length; i++)
		{
			if (points[i].order == order) return points[i];
		}
		return null;
	}
}

//===================================================================================================================================
public class LevelIdInfo
{
	//---------------------------------------------------------------------------------------
	public string id;
	/// <summary>
	/// Relative to the episode's path; GetLevelPath joins the two.
	/// </summary>
	public string path;
	public LocalizedString title;
	
	//---------------------------------------------------------------------------------------
	public LevelIdInfo(JSONNode jsonNode)
	{
		id = jsonNode["id"];
		path = jsonNode["p"];
		// A level without "t" gets an empty LocalizedString, so title is never null.
		if (jsonNode["t"] != null)
		{
			title = new LocalizedString(jsonNode["t"]);
		}
		else
		{
			title = new LocalizedString();
		}
	}
}

//===================================================================================================================================
public class EpisodeInfo
{
	//---------------------------------------------------------------------------------------
	public string id;
	public string path;
	public LocalizedString title;
	public LevelIdInfo[] levels;

	//---------------------------------------------------------------------------------------
	public EpisodeInfo(JSONNode jsonNode)
	{
		id = jsonNode["id"];
		path = jsonNode["p"];
		title = new LocalizedString(jsonNode["t"]);
		levels = new LevelIdInfo[jsonNode["lvs"].Count];

		for (int i=0; i<jsonNode["lvs"].Count; i++)
		{
			LevelIdInfo level = new LevelIdInfo(jsonNode["lvs"][i]);
			levels[i] = level;
		}
	}
}

//===================================================================================================================================
public class Info
{
	/// <summary>
	/// Set by Init. Every lookup below loops over it, so Init must run first.
	/// </summary>
	public static EpisodeInfo[] episodes;
	
	//---------------------------------------------------------------------------------------
	public static int levelsCount { get; private set; }

	//-----------------------------------------------------------------------------------------------------------------------------
	public static void Init()
	{
		// Reads Resources/Levels/levels; levelsCount becomes the sum of every episode's level
		// count.
		TextAsset file = Resources.Load<TextAsset>("Levels/levels");
		JSONNode jsonNode = JSON.Parse(file.ToString());

		episodes = new EpisodeInfo[jsonNode["eps"].Count];
		levelsCount = 0;

		for (int i=0; i<jsonNode["eps"].Count; i++)
		{
			EpisodeInfo episode = new EpisodeInfo(jsonNode["eps"][i]);
			episodes[i] = episode;
			levelsCount += episode.levels.Length;
		}
	}
	
	//---------------------------------------------------------------------------------------
	public static EpisodeInfo GetEpisode(string id)
	{
		for (int i=0; i<episodes.Length; i++)
		{
			if (episodes[i].id == id) return episodes[i];
		}
		return null;
	}

	//---------------------------------------------------------------------------------------
	public static int GetEpisodeIndex(string id)
	{
		for (int i=0; i<episodes.Length; i++)
		{
			if (episodes[i].id == id) return i;
		}
		return -1;
	}

	//---------------------------------------------------------------------------------------
	public static EpisodeInfo GetEpisodeByLevel(string id)
	{
		// Searches episodes in order; the first episode holding the level id wins.
		for (int i=0; i<episodes.Length; i++)
		{
			for (int l=0; l<episodes[i].levels.Length; l++)
			{
				if (episodes[i].levels[l].id == id) return episodes[i];
			}
		}
		return null;
	}
	
	//---------------------------------------------------------------------------------------
	public static LevelIdInfo GetLevel(string id)
	{
		for (int i=0; i<episodes.Length; i++)
		{
			for (int l=0; l<episodes[i].levels.Length; l++)
			{
				if (episodes[i].levels[l].id == id) return episodes[i].levels[l];
			}
		}
		return null;
	}

	//---------------------------------------------------------------------------------------
	public static LevelIdInfo GetNextLevel(string id)
	{
		// Wraps around. The last level of an episode leads to the first level of the next episode,
		// and the last level of the last episode leads to the very first level. With episodes of 3
		// and 2 levels, episode 0's level 2 leads to episode 1's level 0.
		for (int i=0; i<episodes.Length; i++)
		{
			for (int l=0; l<episodes[i].levels.Length; l++)
			{
				if (episodes[i].levels[l].id == id)
				{
					int epInd = i;
					int lvInd = l + 1;
					if (lvInd == episodes[epInd].levels.Length)
					{
						lvInd = 0;
						epInd++;
						if (epInd == episodes.Length) epInd = 0;
					}
					return episodes[epInd].levels[lvInd];
				}
			}
		}
		return null;
	}
	
	//---------------------------------------------------------------------------------------
	public static string GetLevelPath(string id)
	{
		// Both lookups return null for an unknown id, and the concatenation then throws.
		EpisodeInfo episodeInfo = GetEpisodeByLevel(id);
		LevelIdInfo levelInfo = GetLevel(id);
		return episodeInfo.path + "/" + levelInfo.path;
	}

	//---------------------------------------------------------------------------------------
	public static int GetLevelIndexInEpisode(string id)
	{
		// For an unknown id GetEpisodeByLevel returns null and the loop throws, so -1 is reached
		// only in theory.
		EpisodeInfo episodeInfo = GetEpisodeByLevel(id);
		for (int i=0; i<episodeInfo.levels.Length; i++)
		{
			if (episodeInfo.levels[i].id == id) return i;
		}
		return -1;
	}

	//---------------------------------------------------------------------------------------
	public static int GetGeneralLevelIndex(string id)
	{
		// Counts levels across episodes in order. With episodes of 3 and 2 levels, episode 1's
		// second level has index 4; an unknown id gives -1.
		int index = 0;
		for (int i=0; i<episodes.Length; i++)
		{
			for (int l=0; l<episodes[i].levels.Length; l++)
			{
				if (episodes[i].levels[l].id == id) return index;
				index++;
			}
		}
		return -1;
	}

	//---------------------------------------------------------------------------------------
	public static LevelIdInfo GetLevelByGeneralIndex(int index)
	{
		// Inverse of GetGeneralLevelIndex; an index outside 0 to levelsCount - 1 gives null.
		int generalIndex = 0;
		for (int i=0; i<episodes.Length; i++)
		{
			for (int l=0; l<episodes[i].levels.Length; l++)
			{
				if (index == generalIndex) return episodes[i].levels[l];
				generalIndex++;
			}
		}
		return null;
	}
}
