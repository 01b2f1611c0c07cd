/*
 * Copies bundled song files and their JSON data from the project's data folder into persistent
 * storage. WriteData first makes sure both target folders exist, then starts two coroutines that
 * run side by side. Each waits two seconds, then reads entries from its array one at a time by
 * name and writes the bytes under persistentDataPath with the same name and extension. A read
 * error is printed and that entry is left unwritten. Disabling the component stops both copies.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PreLoadSongData : MonoBehaviour {
	private static PreLoadSongData instance;
	public static PreLoadSongData Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<PreLoadSongData> ();
			}
				return instance;
		}
	}
	/// <summary>
	/// Paths are joined by plain string concatenation, so each folder keeps its leading and
	/// trailing slash.
	/// </summary>
	public string sourceSong = "/Resources/Music/";
	public string sourceData = "/Resources/MusicData/";
	public string songSavePath = "/Data/Songs/MP3/";
	public string dataSavePath = "/Data/Songs/Json/";

	public string songExtent = ".mp3";
	public string dataExtent = ".json";

	public AudioClip[] clips;
	public TextAsset[] jsons;
	private int songIndex = 0;
	private int dataIndex = 0;
		
	public void WriteData() {
		CheckDirectory();
		StartCoroutine (WriteSongToInternal ());
		StartCoroutine (WriteDataToInternal ());
	}
		
	IEnumerator WriteSongToInternal() {
		yield return new WaitForSeconds (2f);
		// Reads by index up to 3, so clips must hold at least three entries; the same holds for
		// jsons below.
		while (songIndex < 3) {
			string path = Application.dataPath + sourceSong + clips[songIndex].name + songExtent;
			using WWW www = new WWW (path);
			yield return www;
			if (www.error != null) {
				print (www.error);
			}
			else {
				File.WriteAllBytes(Application.persistentDataPath + songSavePath + clips[songIndex].name + songExtent, www.bytes);
			}
			// The index advances after an error too, so a file that cannot be read is skipped.
			songIndex++;
		}
	}

	IEnumerator WriteDataToInternal() {
		yield return new WaitForSeconds (2f);
		while (dataIndex < 3) {
			string path = Application.dataPath + sourceData + jsons[dataIndex].name + dataExtent;
			using WWW www = new WWW (path);
			yield return www;
			if (www.error != null) {
				print (www.error);
			}
			else {
				File.WriteAllBytes(Application.persistentDataPath + dataSavePath + jsons[dataIndex].name + dataExtent, www.bytes);
			}
			dataIndex++;
		}
	}

	private void CheckDirectory()
	{
		if(!File.Exists(Application.persistentDataPath + songSavePath))
		{
			Directory.CreateDirectory(Application.persistentDataPath + songSavePath);
		}
		if(!File.Exists(Application.persistentDataPath + dataSavePath))
		{
			Directory.CreateDirectory(Application.persistentDataPath + dataSavePath);
		}
	}
	private void OnDisable() {
		StopAllCoroutines ();
	}
}
