/*
 * Drives the single-screen adventure overlay. It looks up the adventure and position trackers,
 * hooks their time-bonus and finish events, and shows only the labels that suit the current
 * mission type. Each update refreshes the completion count and the elapsed, goal or remaining time
 * from the adventure tracker. A coroutine runs the 3-2-1-Go start countdown on the shared
 * startCountdown label. The finish handler later reuses that label for the timeout or completion
 * message, so it must restore the label's visibility and alpha.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public sealed class AdventureHUD : HKBehaviour
{
	public bool isGamepad;

	public UILabel			timer;			// The adventure timer
	public UILabel			bestlap;		// How long we should complete the track within to beat our medals
	public UILabel			completion;		// How far we have progressed towards completing
	public UILabel			countdown;
	public UILabel			startCountdown;	// A shared label used either for the start countdown or end of adventure message
	public UILabel			bonus;
	public UIAnchor 		completionAnchor;

	public UIAnchor 		finishPanelAnchor;
	public UIPanel 			finishPanel;

	public UISprite 		finishPanelBackground;
	public UILabel 			winState;

	AdventureTracker		adventureTracker;
	PositionTracker			positionTracker;

	void					Start()
	{
		adventureTracker = this.Find<AdventureTracker>();
		positionTracker = this.Find<PositionTracker>();

		finishPanelAnchor.gameObject.SetActive(false);
		bonus.gameObject.SetActive(false);

		MissionType	missionType = PersistentData.Sing.CurrentTrack.missionType;

		// The remaining-time countdown is shown only for Discover, Gates and Collect, the same
		// mission types that UpdateTimerInfo fills it for.
		countdown.gameObject.SetActive(missionType == MissionType.Discover || missionType == MissionType.Gates || missionType == MissionType.Collect);
		// TimeAttack has no item or gate count to show, and UpdatePlayerCompletion leaves the text
		// untouched for it.
		completion.gameObject.SetActive(missionType != MissionType.TimeAttack);

		if (!adventureTracker)
		{
			DestroyImmediate(this);
			return;
		}

		if (!positionTracker)
		{
			DestroyImmediate(this);
			return;
		}

		adventureTracker.FinishedAdventure += OnFinishedAdventure;
		adventureTracker.OnTimeBonus += OnTimeBonus;

		LayoutHUDToPlayerScreen();

		UpdatePlayerCompletion();

		StartCoroutine(StartCountDown());
	}

	/// <summary>
	/// Shows the bonus value and drifts it 20 units down while fading it over one second. It then
	/// puts the label back at its start position and hides it, so the next bonus animates from the
	/// same place.
	/// </summary>
	void OnTimeBonus(object sender, EventArgs<float> e)
	{
		bonus.gameObject.SetActive(true);
		bonus.text = e.Value.ToString(CultureInfo.InvariantCulture);

		var position = bonus.transform.localPosition;

		const float time = 1f;

		// Alpha is reset to full because the previous bonus ended faded to zero.
		bonus.alpha = 1f;
		bonus.gameObject.MoveTo(position + Vector3.down * 20, time, 0);
		TweenAlpha.Begin(bonus.gameObject, time, 0);
		this.Invoke(() =>
		{
			bonus.transform.localPosition = position;
			bonus.gameObject.SetActive(false);
		}, time);
	}

	void					OnDestroy()
	{
		// Unsubscribing keeps the tracker from calling back into a destroyed HUD.
		if (adventureTracker)
		{
			adventureTracker.OnTimeBonus -= OnTimeBonus;
			adventureTracker.FinishedAdventure -= OnFinishedAdventure;
		}
	}

	void					LayoutHUDToPlayerScreen()
	{
		PersistentData		data = PersistentData.Sing;

		var humanPlayers = new System.Collections.Generic.List<PlayerData>();

		// Scans the first ten player slots, so data.players must hold at least ten entries.
		for (int i = 0; i < Prefs.NUM_RACERS; i++)
		{
			if (data.players[i].type == PlayerType.Human)
				humanPlayers.Add(data.players[i]);
		}
	}

	void					OnFinishedAdventure(object s, EventArgs<AdventureState> e)
	{
		startCountdown.text = e.Value == AdventureState.TimedOut ? LocalisationUtility.GetLabel(LabelID.TimeoutMessage) : LocalisationUtility.GetLabel(LabelID.AdventureCompleteMessage);
		startCountdown.gameObject.SetActive(true);
		// A zero-length tween snaps alpha back to 1, undoing the fade to 0 left by the Go step of
		// the start countdown. SetActive is needed because the countdown coroutine deactivates the
		// label when it ends.
		TweenAlpha.Begin(startCountdown.gameObject, 0, 1);
		startCountdown.gameObject.PunchScale(Vector3.one * 30, 0.5f);
	}

	protected override void			OnUpdate()
	{
		UpdatePlayerCompletion();
		UpdateTimerInfo();
	}

	void					UpdateTimerInfo()
	{
		var	data = PersistentData.Sing;

		// Timer
		timer.text = LocalisationUtility.GetLabel(LabelID.Time) + ":  " + adventureTracker.timer.Elapsed.GetLapString();

		var	missionType = data.CurrentTrack.missionType;
		if (missionType == MissionType.TimeAttack)
		{
			// Turns the star rating into an index: a rating of 0 or 1 gives 0 and a rating of 3
			// gives 2. The threshold table therefore needs an entry for each possible rating.
			int star = Mathf.Max(1, UnlockUtility.DetermineStarRating()) - 1;
			// The goal time is the timeout minus that star's leftover threshold; for example, a
			// 180 s timeout with a 30 s threshold gives a 150 s goal.
			var left = TimeSpan.FromSeconds(adventureTracker.timeout) - Prefs.TIME_ATTACK_THRESHOLD_LEFTOVER[star];

			bestlap.text = string.Format(LocalisationUtility.GetLabel(LabelID.Goal), star == 0 ? LocalisationUtility.GetLabel(LabelID.Star) : LocalisationUtility.GetLabel(LabelID.Stars), left.GetLapString(), (star + 1));
		}
		else
		{
			// Countdown
			if (missionType == MissionType.Discover || missionType == MissionType.Gates || missionType == MissionType.Collect)
			{
				// Remaining time is timeout minus elapsed plus earned bonus; for example, a 120 s
				// timeout, 100 s elapsed and a 5 s bonus leave 25 s. Once this reaches zero or
				// less, the label shows zero through GetLapString(true) instead of a negative
				// time.
				TimeSpan	difference = TimeSpan.FromSeconds(adventureTracker.timeout).Subtract(adventureTracker.timer.Elapsed).Add(adventureTracker.bonus);
				countdown.text = difference.TotalMilliseconds > 0 ? difference.GetLapString() : TimeSpan.Zero.GetLapString(true);
			}

			// The best time is always read from the first player's lap record for this track.
			bestlap.text = LocalisationUtility.GetLabel(LabelID.Best) + ":  " + TimeSpan.FromSeconds(data.players[0].lapInfo[data.CurrentTrack.name].bestTotalTime).GetLapString();
		}
	}

	void					UpdatePlayerCompletion()
	{
		var	data = PersistentData.Sing;

		switch (data.CurrentTrack.missionType)
		{
			case MissionType.Discover:
			{
				var maxParcels = adventureTracker.hiddenItems.Count;
				var foundParcels = adventureTracker.itemsFound;
				// Shown as found over total, for example 3/8.
				completion.text = foundParcels + "/" + maxParcels;
				break;
			}
			case MissionType.Gates:
			{
				var maxGates = adventureTracker.gates.Count;
				var foundGates = adventureTracker.gatesEntered;
				completion.text = foundGates + "/" + maxGates;
				break;
			}
			case MissionType.Collect:
			{
				var maxItems = adventureTracker.collectTarget;
				var foundItems = adventureTracker.itemsCollected;
				completion.text = foundItems + "/" + maxItems;
				break;
			}
		}
	}

	IEnumerator				StartCountDown()
	{
		float	countdownTime = 0;
		int		lastInteger = 0;

		do
		{
			// Time only accumulates while unpaused, so pausing holds the countdown on its current
			// number.
			while (this.IsPaused)
				yield return null;

			countdownTime += Time.deltaTime;
			// Counts down by whole seconds: 0.4 s gives 3, 1.2 s gives 2, and 3.0 s gives 0, which
			// switches to the Go message and a one-second fade.
			int	integer = Prefs.COUNTDOWN_IN_SECONDS - Mathf.FloorToInt(countdownTime);

			// lastInteger starts at 0, so the first frame (value 3) always updates. After that,
			// the text and punch only fire when the second changes.
			if (integer != lastInteger)
			{
				if (integer > 0)
					startCountdown.text = integer.ToString(CultureInfo.InvariantCulture);
				else
				{
					startCountdown.text = LocalisationUtility.GetLabel(LabelID.GoMessage);
					TweenAlpha.Begin(startCountdown.gameObject, 1f, 0f);
				}

				startCountdown.gameObject.PunchScale(Vector3.one * 150f, 0.75f);

				lastInteger = integer;
			}

			yield return null;
		}
		while (countdownTime <= 4f);

		// The loop ends once more than four seconds have passed, about a second after Go, which
		// leaves time for the fade before the label is hidden.
		startCountdown.gameObject.SetActive(false);
	}
}
