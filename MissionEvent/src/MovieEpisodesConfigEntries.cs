/*
 * Holds the episode configuration table: a ScriptableObject wrapping an array of per-episode rows
 * and the names of the sheet and worksheet they came from. Each row keeps its values in private
 * serialized fields behind properties. EpisodeTitleSceneController reads the part ID list,
 * localization key, image asset names and asset bundle name from these rows.
 */
using System;
using UnityEngine;
using I2.Loc;

[Serializable]
public class MovieEpisodesConfigEntries : ScriptableObject
{
	public MovieEpisodesConfigEntriesData[] dataArray;
    /// <summary>
    /// Hidden from the inspector but still serialized with the asset.
    /// </summary>
    [SerializeField][HideInInspector] public string SheetName = String.Empty;
    [SerializeField][HideInInspector] public string WorksheetName = String.Empty;
	
	/// <summary>
	/// Replaces a null array with an empty one so readers can loop over dataArray without a null
	/// check.
	/// </summary>
	private void OnEnable()
	{
		if (this.dataArray == null)
			this.dataArray = new MovieEpisodesConfigEntriesData[0];
	}
}

[System.Serializable]
public class MovieEpisodesConfigEntriesData
{
	public MovieEpisodesConfigEntriesData()
	{
	}
    
	/// <summary>
	/// Private serialized fields let Unity save the values while code reads and writes them through
	/// the properties.
	/// </summary>
	[SerializeField]
	private string episodeid;
	public string Episodeid { get { return episodeid; } set { episodeid = value; }}

    [SerializeField]
    private string description;
    public string Description { get { return description; } set { description = value; } }

    /// <summary>
    /// Ordered part IDs, starting empty. Their order decides which title-screen button slot each
    /// part uses.
    /// </summary>
    [SerializeField]
	private string[] episodeparts = new string[0];
	public string[] Episodeparts { get { return episodeparts; } set { episodeparts = value; }}
	
	[SerializeField]
	private string episodetitlelockey;
	public string Episodetitlelockey { get { return episodetitlelockey; } set { episodetitlelockey = value; }}
	
	[SerializeField]
	private string episodetitlebackgroundassetname;
	public string Episodetitlebackgroundassetname { get { return episodetitlebackgroundassetname; } set { episodetitlebackgroundassetname = value; }}
	
	[SerializeField]
	private string episodeposterassetname;
	public string Episodeposterassetname { get { return episodeposterassetname; } set { episodeposterassetname = value; }}
	
	[SerializeField]
	private string episodepostertitlelockey;
	public string Episodepostertitlelockey { get { return episodepostertitlelockey; } set { episodepostertitlelockey = value; }}
	
	[SerializeField]
	private string episodetitlecharacterassetname;
	public string Episodetitlecharacterassetname { get { return episodetitlecharacterassetname; } set { episodetitlecharacterassetname = value; }}

	[SerializeField]
	private int[] ftuemissionstohighlight = new int[0];
	public int[] Ftuemissionstohighlight { get { return ftuemissionstohighlight; } set { ftuemissionstohighlight = value; }}

	/// <summary>
	/// Single asset bundle that the title screen loads every image of the episode from, including
	/// the part buttons' backgrounds.
	/// </summary>
	[SerializeField]
	private string episodeabname;
	public string Episodeabname { get { return episodeabname; } set { episodeabname = value; }}
}
