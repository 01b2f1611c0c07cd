/*
 * Drives a download status panel. SceneEnable shows it at full scale with its animator running,
 * and SceneDisable shrinks it to zero scale and stops the animator. Both reset the label to its
 * base text, which the other two methods then overwrite with a percentage or a message.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreGameDownloading : MonoBehaviour {
	private static PreGameDownloading instance;
	public static PreGameDownloading Instance{
		get {
			// Looked up lazily on first access; FindObjectOfType gives null when no such component
			// is in the scene.
			if (instance == null) {
				instance = FindObjectOfType<PreGameDownloading> ();
			}
			return instance;
		}
	}

	[Header ("UI")]
	public GameObject Downloading;
	public Animator animator;
	public Text progress;

	public void SceneEnable() {
		progress.text = "Downloading ... ";
		Downloading.transform.localScale = new Vector3 (1, 1, 1);
		animator.enabled = true;
	}

	public void SceneDisable() 
	{
		progress.text = "Downloading ... ";
		Downloading.transform.localScale = new Vector3 (0, 0, 0);
		animator.enabled = false;
	}

	/// <summary>
	/// percent is appended as given, so callers pass a whole percentage such as 42, shown as
	/// "Downloading ... 42 %".
	/// </summary>
	public void ShowProgress(int percent) {
		progress.text = "Downloading ... " + percent + " %";
	}

	public void ShowError(string message) {
		progress.text = message;
	}
}
