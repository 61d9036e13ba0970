/*
 * Turns the PersistentData singleton's state and the scene's AdventureTracker into star ratings
 * and unlock results. DetermineStarRating scores the finished race. DetermineUnlockedAdventure and
 * DetermineUnlockedTour build on it to report what a three-star adventure opens. The lock checks
 * compare an index against the purchase flags, and the lowest indices are always free.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Unlock utility.
/// </summary>
public static class UnlockUtility {
	public static int DetermineStarRating(){
		var prefs = PersistentData.Sing;
		
		if(prefs.Mode == Mode.Tournament){
			var humanPlayers = prefs.HumanPlayers.ToList();
			// Orders the humans by ascending TourPosition. The first human's index in the equally
			// sorted list of all players, plus one, is its place.
			humanPlayers.Sort((p1, p2) => p1.TourPosition.CompareTo(p2.TourPosition));
			
			var playerPos = prefs.players.ToList();
			playerPos.Sort((p1, p2) => p1.TourPosition.CompareTo(p2.TourPosition));
			
			int playerRating = playerPos.IndexOf(humanPlayers.First()) + 1;
			
			// Places 1, 2 and 3 give 3, 2 and 1 stars; fourth or worse gives 0.
			return Mathf.Max(4 - playerRating, 0);
		}
		
		// Adventure ratings read the AdventureTracker found in the scene.
		var tracker = (AdventureTracker)Object.FindObjectOfType(typeof(AdventureTracker));
		var currentTrack = prefs.CurrentTrack;
		
		switch(currentTrack.missionType){
			case MissionType.Collect :
				// Stars equal the number of thresholds at or below the result; collecting 8 of 10
				// items gives 80 percent, which earns a star for each threshold of 80 or less.
				float percent = (float)tracker.itemsCollected / tracker.collectTarget * 100;
				return Prefs.COLLECT_STAR_THRESHOLD_PERCENTAGES.Count(p => p <= percent);
			case MissionType.Gates :
				// Each missed gate costs one of three stars, floored at 0; with 10 gates and 9
				// entered the rating is 2.
				return Mathf.Max(0, 3 - (tracker.gates.Count - tracker.gatesEntered));
			case MissionType.TimeAttack :
				double txSeconds = tracker.timeout;
				var elapsed = tracker.timer.Elapsed;
				// Seconds left before the timeout; each leftover threshold that the remaining time
				// reaches adds a star.
				double diff = txSeconds - elapsed.TotalSeconds;
				return Prefs.TIME_ATTACK_THRESHOLD_LEFTOVER.Count(p => p.TotalSeconds <= diff);
			case MissionType.Discover :
				// Found items are taken as a percentage of hidden items and counted against the
				// discover thresholds in the same way.
				float result = (float)tracker.itemsFound / tracker.hiddenItems.Count * 100;
				return Prefs.DISCOVER_STAR_THRESHOLD_PERCENTAGES.Count(p => p <= result);
		}

		// Mission types without a case score 0.
		return 0;
	}

	/// <summary>
	/// Determines the unlocked adventure.
	/// </summary>
	/// <returns>The unlocked adventure.</returns>
	public static int DetermineUnlockedAdventure(){
		var prefs = PersistentData.Sing;
		
		// Only a run in adventure mode with three or more stars can unlock anything.
		if(prefs.Mode != Mode.Adventure || DetermineStarRating() < 3)
			return -1;
		
		// trackNumber is one-based, so it is also the zero-based index of the next mission.
		int index = prefs.CurrentTrack.trackNumber;
		
		
		// The index is reported only when a next mission exists and is still purchase-locked;
		// otherwise the result is -1.
		if(index >= Prefs.MISSION_COUNT || !DetermineAdventureLock(index))
			return -1;
		
		return index;
	}
	
	public static int DetermineUnlockedTour(){
		if(PersistentData.Sing.Mode != Mode.Adventure)
			return -1;
		
		int value = DetermineUnlockedAdventure();

		// Unlocking mission index 4, 9, 14 or 19 maps to tours 0 through 3.
		if(value == 4)
			return 0;
		if(value == 9)
			return 1;
		if(value == 14)
			return 2;
		if(value == 19)
			return 3;
		
		return -1;
	}

	/// <returns>The adventure block.</returns>
	public static bool DetermineAdventureBlock(int i){
		return false;
	}

	/// <summary>
	/// For details on why we do this lookup, unfortunately, see:
	/// http://stackoverflow.com/questions/18537435/visual-studio-2013-throws-object-reference-not-set-to-an-instance-of-an-object
	/// http://stackoverflow.com/questions/2432809/detect-structure-size-at-runtime
	/// </summary>
	/// <returns>The adventure lock.</returns>
	public static bool DetermineAdventureLock(int i){
		//hard code bounds check
		if(i < 5)
			return false;
		// Above the first five free indices, an adventure is locked when its Adventures purchase
		// flag is false.
		return !PersistentData.Sing.purchases.Adventures.ToList()[i];
	}

	/// <summary>
	/// For details on why we do this lookup, unfortunately, see:
	/// http://stackoverflow.com/questions/18537435/visual-studio-2013-throws-object-reference-not-set-to-an-instance-of-an-object
	/// http://stackoverflow.com/questions/2432809/detect-structure-size-at-runtime
	/// </summary>
	/// <returns>The tour lock.</returns>
	public static bool DetermineTourLock(int i){
		//hard code bounds check
		if(i < 2)
			return false;
		// Tours follow the same rule, with the first two free.
		return !PersistentData.Sing.purchases.Tours.ToList()[i];
	}
	
	/// <summary>
	/// For details on why we do this lookup, unfortunately, see:
	/// http://stackoverflow.com/questions/18537435/visual-studio-2013-throws-object-reference-not-set-to-an-instance-of-an-object
	/// http://stackoverflow.com/questions/2432809/detect-structure-size-at-runtime
	/// </summary>
	/// <returns>The vehicle lock.</returns>
	public static bool DetermineVehicleLock(int i, VehicleOption option){
		// Indices below 2 are free in every mode. Above them, the purchase list follows the
		// current VehicleMode, and any other mode throws.
		var prefs = PersistentData.Sing;

		//hard code bounds check
		if(i < 2)
			return false;
		
		if(prefs.VehicleMode == VehicleMode.Air)
			return !prefs.purchases.Planes.ToList()[i];
		
		if(prefs.VehicleMode == VehicleMode.Water)
			return !prefs.purchases.Boats.ToList()[i];
		
		if(prefs.VehicleMode == VehicleMode.Land)
			return !prefs.purchases.Cars.ToList()[i];
		
		throw new System.InvalidOperationException("Invalid Vehicle Mode.");
	}
	
	/// <summary>
	/// For details on why we do this lookup, unfortunately, see:
	/// http://stackoverflow.com/questions/18537435/visual-studio-2013-throws-object-reference-not-set-to-an-instance-of-an-object
	/// http://stackoverflow.com/questions/2432809/detect-structure-size-at-runtime
	/// </summary>
	/// <returns>The character lock.</returns>
	public static bool DetermineCharacterLock(int i, CharacterOption option){
		// The index is cast to Character, so indices follow that enum's order.
		var character = (Character)i;

		// Four named characters are always available; any other character is locked while its
		// Characters purchase flag is false.
		if(character == Character.HelloKitty || character == Character.Keroppi || character == Character.BadtzMaru || character == Character.Cinnamoroll)
			return false;

		return !PersistentData.Sing.purchases.Characters.ToList()[i];
	}
}
