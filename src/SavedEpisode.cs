/*
 * SQLite row mapping for the save_episodes table, keyed by an auto-incremented id.
 */
using UnityEngine;
using SQLite4Unity3d;

[Table("save_episodes")]
public class SavedEpisode {
	[PrimaryKey, AutoIncrement]
	public int id { get ; set ; }
	public string episode_id { get ; set ; }
	public SavedEpisode() {}
}
