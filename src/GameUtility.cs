/*
 * Static helpers for an Android screen-size check, the end-of-level path and a tour points table.
 * FinishLevelAndGoBackToMenu reads and updates the PersistentData singleton. It asks UnlockUtility
 * for the star rating before it removes the finished track, so it must run while the race results
 * are still in place. It then unwinds the menu stack.
 */
using System.Linq;
using UnityEngine;

public static class GameUtility {

	/// <summary>
	/// We determine if the user is running on a tablet (or larger) device or not.
	/// We do this by checking the DPI to give us an estimated inch dimension.
	/// </summary>
	/// <returns>Whether we estimate the device to be a tablet</returns>
	public static bool IsTablet() {

		//if we are using the editor, we are running on a PC with the Unity remote
		//get dimensions as a desktop
		if(Application.isEditor)
			return false;

		// Queries the current activity's default display through JNI and fills an Android
		// DisplayMetrics object.
		AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");
		AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject mWindowManager = activity.Call<AndroidJavaObject>("getWindowManager");
		AndroidJavaObject display = mWindowManager.Call<AndroidJavaObject>("getDefaultDisplay");
		display.Call("getMetrics", metrics); 
		var PixelsY = metrics.Get<int>("heightPixels");
		var PixelsX = metrics.Get<int>("widthPixels");
		
		var DpiX = metrics.Get<float>("xdpi");
		var DpiY = metrics.Get<float>("ydpi");
		
		// Pixels divided by dots per inch give physical size; 1920 by 1080 pixels at 320 dpi is 6
		// by 3.375 inches, a diagonal of about 6.9, which counts as a tablet because it exceeds 6.
		var InchesX = PixelsX / DpiX;
		var InchesY = PixelsY / DpiY;
		
		var EstimatedInchesCovered2 = (InchesX * InchesX) + (InchesY * InchesY);
		// Calculate the diagonal in inches
		var EstimatedInchesCovered = Mathf.Sqrt(EstimatedInchesCovered2);

		return EstimatedInchesCovered > 6;
	}

	public static void FinishLevelAndGoBackToMenu(Menus menu){
		var prefs = PersistentData.Sing;
		
		if(prefs.Mode == Mode.Tournament){
			// A score is saved only when the last remaining track of the tour finishes, and the
			// tour keeps its best rating, never a lower one.
			if(prefs.selectedTracks.Count == 1){	
				int starRating = UnlockUtility.DetermineStarRating();
				prefs.players[0].tourScores[prefs.CurrentTrack.tour] = Mathf.Max(prefs.players[0].tourScores[prefs.CurrentTrack.tour], starRating);
			}
			
			// Drops the finished track; if tracks remain, the vehicle mode switches to the next
			// track's mode.
			prefs.selectedTracks.Remove(prefs.selectedTracks.First());
			
			if(prefs.selectedTracks.Any())
				prefs.VehicleMode = prefs.selectedTracks.First().mode;
		}
		
		if(prefs.Mode == Mode.Adventure){
			int starRating = UnlockUtility.DetermineStarRating();
			prefs.players[0].missionScores[prefs.CurrentTrack.trackNumber - 1] = Mathf.Max(prefs.players[0].missionScores[prefs.CurrentTrack.trackNumber - 1], starRating);
		}
		
		// Steps back through the menus until the requested menu is current, then loads the menu
		// scene; after 100 steps it gives up, and no scene is loaded.
		for(var i = 0; i < 100; ++i){
			if(prefs.Menu == menu){
				LoadScreen.Load("Menu");
				break;
			}
			
			MenuController.Back();
		}
	}

	/// <summary>
	/// Gets the tours weight.
	/// </summary>
	/// <returns>The tours weight.</returns>
	/// <param name="position">Position.</param>
	public static int GetTourWeight(int position){
		// Maps finishing place to tour points: first 3, second 2, third 1, any other place 0.
		if(position == 1)
			return 3;
		if(position == 2)
			return 2;
		if(position == 3)
			return 1;
		
		return 0;
	}
}
