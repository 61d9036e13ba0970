/*
 * Loading overlay with one instance that survives scene loads. When that instance exists, levels
 * load asynchronously while a coroutine shows its camera, eases the progress bar toward the load
 * progress and hides the camera once progress reaches 1. Without an instance, Load falls back to a
 * blocking load.
 */
using System.Collections;
using UnityEngine;

public class LoadScreen : MonoBehaviour
{
	private static LoadScreen singleton;
	// must be static or else will be reset to default loading state on each load
	private static int ellipsis = 0;

	public Camera cam;
	public UILabel loadingLabel;
	public UISlider progressBar;

	private static AsyncOperation async;

	public static void Load(string level)
	{
		if (singleton == null)
		{
			Application.LoadLevel(level);
			return;
		}
		
		// Kept in a static field so the static progress coroutine can poll it.
		async = Application.LoadLevelAsync(level);

		LoadLevel(level);
	}

	private static void LoadLevel(string level)
	{
		singleton.StartCoroutine(ProgressBar(level));
	}

	public static IEnumerator ProgressBar(string level)
	{
		singleton.cam.gameObject.SetActive(true);

		while (async.progress < 1f)
		{
			singleton.UpdateProgress(async.progress);
			yield return null;
		}

		singleton.cam.gameObject.SetActive(false);
	}

	private static float CycleEllipsis(float time)
	{
		float newTime = time + Time.deltaTime * 5;
		// Scaling deltaTime by 5 makes the counter cross an integer about five times a second;
		// each crossing steps the dots through none, one, two and back to none.
		if (Mathf.CeilToInt(newTime) > Mathf.CeilToInt(time))
		{
			ellipsis = (ellipsis + 1) % 3;
			string s = "Loading";
			for (int i = 0; i < ellipsis; i++)
				s += ".";
			singleton.loadingLabel.text = s;
		}
		return newTime;
	}

	private void UpdateProgress(float progress)
	{
		// Moves halfway toward the target each frame: from 0 toward 0.8 the bar shows 0.4, then
		// 0.6, then 0.7.
		progressBar.sliderValue = Mathf.Lerp(progressBar.sliderValue, progress, 0.5f);
	}

	private void Awake()
	{
		// A second copy destroys itself at once, so the first instance stays the singleton.
		if (singleton != null) 
		{
			DestroyImmediate(this.gameObject);
			return;
		}

		singleton = this;
		DontDestroyOnLoad(this);
	}

	private void OnDestroy()
	{
		if (singleton == this)
		{
			singleton = null;
		}
	}
}
