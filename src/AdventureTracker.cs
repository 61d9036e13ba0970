/*
 * Times and scores one adventure mission for player 0, reacting to lap and race events from
 * PositionTracker and to gate, item and collectable callbacks. The stopwatch doubles as the
 * in-progress flag: StartAdventure starts it, every event handler returns early while it is
 * stopped, and each finishing path stops it, records the result through FinishAdventure and raises
 * FinishedAdventure. The mission type, read from PersistentData on each event, decides which
 * events finish or time out the run. Pausing stops the timer, and resuming restarts it only if it
 * was running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class AdventureTracker : HKBehaviour
{
    public float timeout;
    public int collectTarget = 99;

    public HKStopwatch timer;
    /// <summary>
    /// Seconds credited back against timeout; it grows only from lap bonuses in Collect missions.
    /// </summary>
    public TimeSpan bonus;

    private PositionTracker posTracker;

    [HideInInspector]
    public int gatesEntered, itemsFound, itemsCollected, itemsMissed;

    [HideInInspector]
    public List<Gate> gates;

    [HideInInspector]
    public List<HiddenItem> hiddenItems;

    [HideInInspector]
    public List<Collectable> collectables;

    public event EventHandler<EventArgs<AdventureState>> FinishedAdventure;
    public event EventHandler<EventArgs<float>> OnTimeBonus;

    private void Awake()
    {
        posTracker = this.Find<PositionTracker>();
        posTracker.FinishedRace += OnFinishedRace;
        posTracker.FinishedLap += OnFinishedLap;
        timer = new HKStopwatch();
    }

    private void Start()
    {
        this.gates = this.FindMany<Gate>().ToList();
        this.hiddenItems = this.FindMany<HiddenItem>().ToList();
        this.collectables = this.FindMany<Collectable>().ToList();
        // Orders gates by ascending gateIndex so UpdateGates can reach a gate with
        // gates[gateIndex]; that lookup only works when the indices run from 0 to Count - 1 with
        // no gaps.
        this.gates.Sort((g1, g2) => (g1.gateIndex < g2.gateIndex) ? -1 : (g1 == g2) ? 0 : 1);
        this.gates.ForEach((g, i) => g.Show());
    }

    /// <summary>
    /// Whether the timer should run after a resume; set by StartAdventure and recorded by OnPause.
    /// </summary>
    private bool wasStarted;

    private void OnFinishedLap(object sender, EventArgs<PlayerData> e)
    {
        if (!timer.IsRunning)
            return;

        PersistentData data = PersistentData.Sing;
        var missionType = data.CurrentTrack.missionType;

        if (missionType == MissionType.Collect)
        {
            var numlaps = posTracker.laps[e.Value.id];
            // Each finished lap earns timeout minus ten seconds per completed lap, never below
            // zero: with timeout 60 and 2 laps, 40 seconds are added to bonus.
            var extra = Mathf.Max(0f, timeout - (numlaps * 10));
            bonus += TimeSpan.FromSeconds(extra);

            // Collectables are shown again for the next lap.
            collectables.ForEach((c, i) => c.Show(0f));
            OnTimeBonus.Raise(this, extra);
        }
    }

    private void OnFinishedRace(object sender, EventArgs<PlayerData> e)
    {
        if (!timer.IsRunning)
            return;

        PersistentData data = PersistentData.Sing;
        var missionType = data.CurrentTrack.missionType;
        // Only these two types end when the race finishes; other types end through the timeout in
        // OnUpdate or the item, collectable and gate callbacks.
        if ((missionType == MissionType.TimeAttack) ||
            (missionType == MissionType.Gates))
        {
            timer.Stop();
            FinishAdventure();
            FinishedAdventure.Raise(this, AdventureState.Finished);
        }
    }

    protected override void OnUpdate()
    {
        if (!timer.IsRunning)
            return;

        PersistentData data = PersistentData.Sing;
        var missionType = data.CurrentTrack.missionType;
        // Mission types outside this list, TimeAttack among them, never time out here.
        if (missionType.IsOneOf(MissionType.None, MissionType.Gates, MissionType.Collect, MissionType.Discover))
        {
            // The run times out when elapsed time minus bonus reaches timeout: with timeout 60,
            // bonus 40 and 100 seconds elapsed, 100 - 40 = 60 ends it.
            if ((timer.Elapsed.TotalSeconds - bonus.TotalSeconds) >= timeout)
            {
                timer.Stop();
                FinishAdventure(true);
                FinishedAdventure.Raise(this, AdventureState.TimedOut);
                posTracker.FinishRaceForPlayer(0, true);
            }
        }
    }

    protected override void OnPause(PauseController controller)
    {
        // Events that arrive while paused are ignored, because the stopped timer fails every
        // handler's IsRunning check.
        wasStarted = timer.IsRunning;
        timer.Stop();
    }

    protected override void OnPlay(PauseController controller)
    {
        if (wasStarted)
            timer.Start();
    }

    public void OnItemFound()
    {
        if (!timer.IsRunning)
            return;

        itemsFound++;
        if (itemsFound == hiddenItems.Count)
        {
            timer.Stop();
            FinishAdventure();
            FinishedAdventure.Raise(this, AdventureState.Finished);
            posTracker.FinishRaceForPlayer(0, true);
        }
    }

    /// <summary>
    /// Records the stopped timer's elapsed seconds as both the last lap and the last total time for
    /// player 0 on the current track. A best value of 0 counts as unset and is always replaced; a
    /// timed-out run updates the last-race values but never the bests.
    /// </summary>
    private void FinishAdventure(bool timedOut = false)
    {
        PersistentData data = PersistentData.Sing;
        var log = data.players[0].lapInfo[data.CurrentTrack.name];
        log.bestLapLastRace = (float)timer.Elapsed.TotalSeconds;
        log.totalTimeLastRace = (float)timer.Elapsed.TotalSeconds;
        if (!timedOut && ((log.bestLapLastRace < log.bestLap) || (log.bestLap == 0f)))
            log.bestLap = log.bestLapLastRace;
        if (!timedOut && ((log.totalTimeLastRace < log.bestTotalTime) || (log.bestTotalTime == 0f)))
            log.bestTotalTime = log.totalTimeLastRace;
        // Stores the modified entry back under the track name.
        data.players[0].lapInfo[data.CurrentTrack.name] = log;
    }

    public void OnCollectablePickup()
    {
        if (!timer.IsRunning)
            return;

        itemsCollected++;
        // Equality fires once, exactly when the count reaches collectTarget (99 unless changed in
        // the inspector).
        if (collectTarget == itemsCollected)
        {
            timer.Stop();
            FinishAdventure();
            FinishedAdventure.Raise(this, AdventureState.Finished);
            posTracker.FinishRaceForPlayer(0, true);
        }
    }

    public void OnCollectableMissed()
    {
        if (!timer.IsRunning)
            return;

        itemsMissed++;
    }

    public void OnGateEnter(int gateIndex)
    {
        if (!timer.IsRunning)
            return;

        gatesEntered++;
        UpdateGates(gateIndex);
    }

    public void OnGateMissed(int gateIndex)
    {
        if (!timer.IsRunning)
            return;

        // Missed gates are hidden without adding to gatesEntered.
        UpdateGates(gateIndex);
    }

    private void UpdateGates(int gateIndex)
    {
        if (!timer.IsRunning)
            return;

        // The finish check runs before the gate is hidden, and the gate is hidden even on the
        // finishing call.
        if (gates.Count == gatesEntered)
        {
            timer.Stop();
            FinishAdventure();
            FinishedAdventure.Raise(this, AdventureState.Finished);
            posTracker.FinishRaceForPlayer(0, true);
        }

        gates[gateIndex].Hide();
    }

    private void OnDestroy()
    {
        // Unity's object test is false for a destroyed PositionTracker, so unsubscribing is
        // skipped then.
        if (posTracker)
            posTracker.FinishedRace -= OnFinishedRace;
        if (posTracker)
            posTracker.FinishedLap -= OnFinishedLap;
    }

    public void StartAdventure()
    {
        // Setting wasStarted first lets a call made while paused start the timer later, on resume,
        // through OnPlay.
        wasStarted = true;
        if (!IsPaused)
            timer.Start();
    }
}
