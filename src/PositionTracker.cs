/*
 * Tracks each racer's progress around a graph of linked PathNode objects and ranks the racers
 * every frame. Start sorts the enabled players by id and builds the per-racer lists in that order.
 * It also stores, for every node, a summed squared length to the finish node and seeds each
 * racer's front and back node from the nearest node. Each OnUpdate keeps a racer on the segment
 * next to the front or back node it held last frame and projects the racer onto it. The distance
 * to the finish derived from that projection drives lap counting, wrong-way detection and the
 * placing sort. Lap timers only run after StartRace is called.
 */
#region Header

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

public sealed class PositionTracker : HKBehaviour
{
    #region Variables
    /// <summary>
    /// Raised from CheckIfGoingWrongWay when a racer's distance to finish rises above its smoothed
    /// value by more than Prefs.WRONG_WAY_THRESHOLD within one lap.
    /// </summary>
    public event EventHandler<EventArgs<PlayerData>> WrongWay;
    /// <summary>
    /// Raised on each counted lap while laps remain, and once more by FinishRaceForPlayer right
    /// after FinishedRace.
    /// </summary>
    public event EventHandler<EventArgs<PlayerData>> FinishedLap;
    public event EventHandler<EventArgs<PlayerData>> FinishedRace;

    /// <summary>
    /// Holds the first PlayerCount entries of PersistentData; the ranking at the end of OnUpdate
    /// rewrites the position field of these entries every frame.
    /// </summary>
    private PlayerData[] playerData;
    /// <summary>
    /// Lap counter starting at 1; ranking and lap-change checks use the net lap, which is laps
    /// minus inverseLaps.
    /// </summary>
    public readonly List<int> laps = new List<int>();
    /// <summary>
    /// Starts at 1 so the first forward crossing of the finish node only clears it instead of
    /// counting a lap; a backward crossing sets it to 1 again.
    /// </summary>
    private readonly List<int> inverseLaps = new List<int>();
    /// <summary>
    /// A zero TimeSpan means the racer has not finished; FinishRaceForPlayer stores the sum of its
    /// lap times here.
    /// </summary>
    private readonly List<TimeSpan> finishTimes = new List<TimeSpan>();
    private readonly List<List<TimeSpan>> lapTimes = new List<List<TimeSpan>>();
    private readonly List<HKStopwatch> timers = new List<HKStopwatch>();
    private readonly List<Vector3> positionsAlongPath = new List<Vector3>();
    private readonly List<Vector3> positionsAlongPathRaw = new List<Vector3>();
    /// <summary>
    /// Keyed by player id but written with the loop index in OnUpdate; the values are sums of
    /// squared lengths, so they order racers rather than measure metres.
    /// </summary>
    private readonly Dictionary<int, float> distances = new Dictionary<int, float>();
    /// <summary>
    /// Smoothed distance to finish, seeded very high so that a racer's first comparison in
    /// CheckIfGoingWrongWay cannot exceed the threshold.
    /// </summary>
    private readonly List<float> averageDistances = new List<float>();
    private List<Player> players;
    private PathNode[] pathNodes;
    private float n1Dist;
    private float n2Dist;
    private Player pc;
    private Vector3 playerPos;
    /// <summary>
    /// Per racer, the two nodes that bounded it on the previous frame; OnUpdate only accepts a new
    /// closest node that is one of these.
    /// </summary>
    public readonly List<PathNode> lastBackNodes = new List<PathNode>();
    public readonly List<PathNode> lastFrontNodes = new List<PathNode>();
    public readonly List<Vector3> pathForwardVectors = new List<Vector3>();
    /// <summary>
    /// Every entry refers to the same pathNodes array, which ShellSortOrderedNodes re-sorts in
    /// place for whichever racer is being processed.
    /// </summary>
    private PathNode[][] orderedNodes;
    /// <summary>
    /// Squared distances from a racer to each node, kept aligned with the node order while the
    /// shell sort runs.
    /// </summary>
    private float[][] magnitudes;
    /// <summary>
    /// The fields from here down are scratch values shared between methods within one update;
    /// distanceToFinish, for example, is overwritten by both DetermineLongestDistanceToFinish and
    /// OnUpdate.
    /// </summary>
    private PathNode awayFromFinish;
    private PathNode towardsFinish;
    private PathNode closestNode;
    private Vector3 closestPos;
    private PathNode otherClosestNode;
    private PathNode previous;
    private Vector3 awayPos;
    private Vector3 towardsPos;
    private Vector3 stretchVector;
    private float distanceToFinish;
    private float stretchDot;
    private int lastLap;
    private TimeSpan d1Finish;
    private TimeSpan d2Finish;
    private int d1Laps;
    private int d2Laps;
    private PathNode next;
    private List<KeyValuePair<int, float>> toSort;
    private Dictionary<PathNode, float> nodeDistances;
    private bool d1HasFinished;
    private bool d2HasFinished;
    private int[] order;
    private int maxLaps;
    private List<PathNode> others;
    private Vector3[] closestPoints;
    private Vector3 nodePos;
    private PathNode[] orderedOthers;
    private float o1Closest;
    private float o2Closest;
    private int indexOf;
    private PlayerData player1;
    private PlayerData player2;
    private Vector3 pointAlongBezier;
    /// <summary>
    /// Holds only the timers that were running at pause time, so OnPlay does not restart the timers
    /// of racers that had already stopped.
    /// </summary>
    private List<HKStopwatch> pausedTimers = new List<HKStopwatch>();
    private PersistentData pd;
    private float maxSpeed;
    private PathNode tempNode;
    #endregion

    #region Properties

    /// <summary>
    /// One racer while playing in Adventure mode, otherwise Prefs.NUM_RACERS; this bounds both the
    /// playerData slice and the per-frame update loop.
    /// </summary>
    private int PlayerCount
    {
        get
        {
            return Application.isPlaying && PersistentData.Sing.Mode == Mode.Adventure ? 1 : Prefs.NUM_RACERS;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Builds the per-racer state, then disables the tracker and stops early when the scene has no
    /// PathNode, because every later step needs nodes.
    /// </summary>
    private void Start()
    {
        pd = PersistentData.Sing;
        playerData = PersistentData.Sing.players.Take(PlayerCount).ToArray();
        players = this.FindMany<Player>().Where(p => p.enabled).ToList();
        // Sorting by id lines the list index and the order of the per-racer lists up with the id
        // when the ids run consecutively from 0.
        players.Sort((p1, p2) => (p1.id != p2.id) ? (p1.id < p2.id ? -1 : 1) : 0);
        maxSpeed = players[0].GetComponent<Vehicle>().maxSpeed;
        pathNodes = this.FindMany<PathNode>().ToArray();

        magnitudes = new float[players.Count][];
        orderedNodes = new PathNode[players.Count][];

        foreach (Player p in players)
        {
            timers.Add(new HKStopwatch());
            lapTimes.Add(new List<TimeSpan>());
            finishTimes.Add(new TimeSpan());
            laps.Add(1);
            inverseLaps.Add(1);
            lastBackNodes.Add(null);
            lastFrontNodes.Add(null);
            positionsAlongPath.Add(p.transform.position);
            positionsAlongPathRaw.Add(p.transform.position);
            pathForwardVectors.Add(p.transform.forward);
            distances.Add(p.id, 0.0f);
            averageDistances.Add(1000000.0f);

            others = new List<PathNode>();
        }

        if (!pathNodes.Any())
        {
            enabled = false;
            return;
        }

        int c = 0;
        var nodeList = pathNodes.ToList();
        for (int i = 0; i < players.Count; i++)
        {
            // The node nearest by squared distance becomes the initial front node, and its first
            // predecessor becomes the back node, giving OnUpdate a starting pair to match.
            nodeList.Sort(
                (n1, n2) =>
                {
                    n1Dist = (n1.transform.position - players[i].transform.position).sqrMagnitude;
                    n2Dist = (n2.transform.position - players[i].transform.position).sqrMagnitude;

                    return Math.Abs(n1Dist - n2Dist) > Single.Epsilon ? (n1Dist < n2Dist ? -1 : 1) : 0;
                });

            lastFrontNodes[c] = nodeList[0];
            lastBackNodes[c] = nodeList[0].prevNode[0];
            c++;
        }

        // Each node's distance to finish is computed once here, so OnUpdate only needs a
        // dictionary lookup.
        nodeDistances = new Dictionary<PathNode, float>();
        for (int i = 0; i < pathNodes.Length; i++)
        {
            DetermineLongestDistanceToFinish(pathNodes[i], nodeDistances, false);
        }

        for (int i = 0; i < players.Count; i++)
        {
            orderedNodes[i] = pathNodes;
        }
    }

    /// <summary>
    /// Follows nextNode links (prevNode links when inverse is set) from node until it reaches a
    /// finish node, summing squared segment lengths. At a fork it walks each branch until it
    /// reaches a node whose incoming link count reaches the fork's branch count, and it takes the
    /// branch with the largest sum. With one branch that walk adds nothing, so the first link is
    /// kept. Example: A to B length 3 and B to finish length 4 stores 9 + 16 = 25 for A. Adding the
    /// same node twice throws from Dictionary.Add.
    /// </summary>
    private void DetermineLongestDistanceToFinish(PathNode node, Dictionary<PathNode, float> nodeDistanceDic,
        bool inverse)
    {
        distanceToFinish = 0.0f;
        previous = node;

        while (!previous.isFinish)
        {
            int nodeCount;
            if (inverse)
            {
                next = previous.prevNode[0];
                nodeCount = previous.prevNode.Count(n => n != null);
            }
            else
            {
                next = previous.nextNode[0];
                nodeCount = previous.nextNode.Count(n => n != null);
            }

            float maxBranchLength = 0.0f;
            for (int i = 0; i < nodeCount; i++)
            {
                var current = inverse ? previous.prevNode[i] : previous.nextNode[i];
                var nextNodeOnBranch = inverse ? current.prevNode[0] : current.nextNode[0];
                float branchLength = 0.0f;

                while ((inverse
                    ? nextNodeOnBranch.nextNode.Count(n => n != null)
                    : nextNodeOnBranch.prevNode.Count(n => n != null)) < nodeCount)
                {
                    // The walk starts at the branch's first node, so the segment leaving the fork
                    // node itself is not part of branchLength.
                    branchLength += (current.transform.position - nextNodeOnBranch.transform.position).sqrMagnitude;
                    current = nextNodeOnBranch;
                    nextNodeOnBranch = inverse ? current.prevNode[0] : current.nextNode[0];
                }

                // Only a strictly longer branch replaces next, so ties and all-zero branches keep
                // the first link.
                if (branchLength > maxBranchLength)
                {
                    maxBranchLength = branchLength;
                    next = (inverse ? previous.prevNode[i] : previous.nextNode[i]);
                }
            }

            distanceToFinish += (previous.transform.position - next.transform.position).sqrMagnitude;
            previous = next;

            if (previous == towardsFinish)
            {
                throw new
                    InvalidOperationException("A finish path node must be set");
            }
        }

        nodeDistanceDic.Add(node, distanceToFinish);
    }

    public void StartRace()
    {
        foreach (Player player in players)
        {
            timers[player.id].Start();
        }
    }

    public void StopRace()
    {
        foreach (Player player in players)
        {
            timers[player.id].Stop();
        }
    }

    /// <summary>
    /// Sorts nodes in place, nearest to the racer first, by squared distance. The gap goes 3, then
    /// 1, then 0, which ends the loop. The gap-1 pass is a plain insertion sort, so the result is
    /// fully ordered. magnitudes[player] is rebuilt on each call and left aligned with the sorted
    /// nodes.
    /// </summary>
    protected void ShellSortOrderedNodes(PathNode[] nodes, int player)
    {
        var playerPosV = new Vector3(players[player].transform.position.x, players[player].transform.position.y,
            players[player].transform.position.z);
        float ySq;
        int n = nodes.Length;
        int gap = 3;
        magnitudes[player] = new float[nodes.Length];

        for (int i = 0; i < nodes.Length; i++)
        {
            magnitudes[player][i] = (nodes[i].transform.position - playerPosV).sqrMagnitude;
        }


        while (gap > 0)
        {
            for (int i = 0; i < n; i++)
            {
                int j = i;
                ySq = magnitudes[player][i];
                tempNode = nodes[i];

                while (j >= gap && magnitudes[player][j - gap] > ySq)
                {
                    magnitudes[player][j] = magnitudes[player][j - gap];
                    nodes[j] = nodes[j - gap];
                    j -= gap;
                }

                magnitudes[player][j] = ySq;
                nodes[j] = tempNode;
            }

            if (gap / 2 != 0)
            {
                gap = gap / 2;
            }
            else if (gap == 1)
            {
                gap = 0;
            }
            else
            {
                gap = 1;
            }
        }
    }

    /// <summary>
    /// For each racer, finds its player object and the segment it is on, works out its distance to
    /// finish, and updates its laps and wrong-way state. It then ranks all racers. If any index has
    /// no player with that id, the method returns at once, so the ranking is skipped for that
    /// frame.
    /// </summary>
    protected override void OnUpdate()
    {
        for (int i = 0; i < PlayerCount; i++)
        {
            var retire = true;
            pc = null;

            for (int c = 0; c < players.Count; c++)
            {
                if (players[c].id == i)
                {
                    if (pc == null)
                    {
                        pc = players[c];
                    }

                    retire = false;
                }
            }

            if (retire)
            {
                return;
            }

            playerPos = pc.transform.position;
            ShellSortOrderedNodes(orderedNodes[i], i);

            // Walks outward from the nearest node until it meets last frame's front or back node,
            // so tracking moves only along linked nodes instead of jumping to a nearby node on
            // another part of the track.
            int nIndex = 0;
            while (nIndex < orderedNodes[i].Length && !FindClosestNode(orderedNodes[i][nIndex], i))
            {
                nIndex++;
            }

            closestNode = orderedNodes[i][nIndex];

            closestPos = closestNode.transform.position;

            // The candidates are closestNode's non-null neighbours in both directions; each one
            // gets the racer's projection onto the segment from closestNode to that neighbour.
            others.Clear();
            AddNodeToOthers(closestNode.nextNode);
            AddNodeToOthers(closestNode.prevNode);
            closestPoints = new Vector3[others.Count];

            for (int j = 0; j < others.Count; j++)
            {
                closestPoints[j] = GetClosestPoint(others[j]);
            }

            orderedOthers = others.ToArray();
            // The nearest neighbour selects the segment the racer is on. indexOf maps it back to
            // its projection, because the sort reordered the copy and not others.
            ShellSortOrderedNodes(orderedOthers, i);

            otherClosestNode = orderedOthers[0];
            indexOf = others.IndexOf(otherClosestNode);
            pointAlongBezier = closestPoints[indexOf];

            // A neighbour that links forward to closestNode lies behind it, so closestNode is the
            // node toward the finish; otherwise the neighbour is ahead.
            if (otherClosestNode.nextNode.Any(n => n == closestNode))
            {
                towardsFinish = closestNode;
                awayFromFinish = otherClosestNode;
            }
            else
            {
                towardsFinish = otherClosestNode;
                awayFromFinish = closestNode;
            }

            // Takes the precomputed value of the node ahead and adds the squared gap from the
            // projected point to that node, keeping the same squared-sum units as nodeDistances.
            distanceToFinish = nodeDistances[towardsFinish];

            awayPos = awayFromFinish.transform.position;

            towardsPos = towardsFinish.transform.position;

            stretchVector = (towardsPos - awayPos).normalized;

            distanceToFinish += (pointAlongBezier - towardsPos).sqrMagnitude;

            // The smoothed position eases toward the projection at 3 times the frame time, while
            // the raw list keeps the exact projection.
            positionsAlongPath[i] = Vector3.Lerp(positionsAlongPath[i], pointAlongBezier, 3*Time.deltaTime);
            positionsAlongPathRaw[i] = pointAlongBezier;
            pathForwardVectors[i] = stretchVector;

            // The net lap before this frame's crossing checks; CheckIfGoingWrongWay and the
            // averaging below use it to tell whether the lap changed.
            lastLap = laps[i] - inverseLaps[i];

            UpdateCurrentLap(i, awayFromFinish, towardsFinish);

            CheckIfGoingWrongWay(i, lastLap, laps[i] - inverseLaps[i], averageDistances[i], distanceToFinish);

            // Stored only after UpdateCurrentLap, because that method reads these lists as last
            // frame's nodes to detect a finish crossing.
            lastFrontNodes[i] = towardsFinish;
            lastBackNodes[i] = awayFromFinish;

            distances[i] = distanceToFinish;
            // On a lap change the average jumps straight to the new distance. The distance resets
            // at the line, and blending toward it slowly would let the next frames exceed the
            // wrong-way threshold.
            averageDistances[i] = laps[i] - inverseLaps[i] != lastLap
                ? distanceToFinish
                : Mathf.Lerp(averageDistances[i], distanceToFinish, Time.deltaTime*3f);
        }

        // Ranks racers with OnComparison and writes 1-based places; order holds player ids from
        // first to last.
        toSort = distances.ToList();
        toSort.Sort(OnComparison);
        order = new int[toSort.Count];

        for (int i = 0; i < toSort.Count; i++)
        {
            order[i] = toSort[i].Key;
        }

        for (int i = 0; i < PlayerCount; i++)
        {
            playerData[order[i]].position = i + 1;
        }
    }

    private bool FindClosestNode(PathNode node, int i)
    {
        //return true if it is either the front or the back
        if (node == lastFrontNodes[i])
        {
            return true;
        }

        return node == lastBackNodes[i];
    }

    /// <summary>
    /// Depends on playerPos and closestPos set earlier in the same OnUpdate pass.
    /// </summary>
    private Vector3 GetClosestPoint(PathNode otherNode)
    {
        nodePos = otherNode.transform.position;
        return VectorExtensions.ClosestPointOnLine(playerPos, closestPos, nodePos);
    }

    /// <summary>
    /// Puts leaders first: finished before unfinished, then earlier finish time, more net laps and
    /// less distance to finish. Last frame's place breaks remaining ties, so order stays stable
    /// between frames, and id breaks the rest. Unfinished racers all have a zero finish time, so
    /// that step only separates finished ones.
    /// </summary>
    private int OnComparison(KeyValuePair<int, float> d1, KeyValuePair<int, float> d2)
    {
        d1HasFinished = playerData[d1.Key].hasFinishedRace;
        d2HasFinished = playerData[d2.Key].hasFinishedRace;

        if (d1HasFinished != d2HasFinished)
        {
            return d1HasFinished ? -1 : 1;
        }

        d1Finish = finishTimes[d1.Key];
        d2Finish = finishTimes[d2.Key];

        if (d1Finish != d2Finish)
        {
            return d1Finish < d2Finish ? -1 : 1;
        }

        d1Laps = laps[d1.Key] - inverseLaps[d1.Key];
        d2Laps = laps[d2.Key] - inverseLaps[d2.Key];

        if (d1Laps != d2Laps)
        {
            return d1Laps > d2Laps ? -1 : 1;
        }

        if (d1.Value != d2.Value)
        {
            //Less distance means that the one with more distance remaining is behind
            return d1.Value < d2.Value ? -1 : 1;
        }

        player1 = playerData[d1.Key];
        player2 = playerData[d2.Key];

        if (player1.position != player2.position)
        {
            return player1.position < player2.position ? -1 : 1;
        }

        if (player1.id != player2.id)
        {
            return player1.id < player2.id ? -1 : 1;
        }

        return 0;
    }

    private void AddNodeToOthers(PathNode[] nodeArray)
    {
        for (int i = 0; i < nodeArray.Length; i++)
        {
            if (nodeArray[i] != null)
            {
                others.Add(nodeArray[i]);
            }
        }
    }

    /// <summary>
    /// Skips racers that already hold a finish time. A forward crossing is seen when last frame's
    /// front node and this frame's back node are both finish nodes. The reverse pair means the
    /// racer crossed backwards.
    /// </summary>
    private void UpdateCurrentLap(int i, PathNode awayFromFinish, PathNode towardsFinish)
    {
        maxLaps = pd.LapCount;

        if (finishTimes[i] != default(TimeSpan))
        {
            //This player has already finished the race
            return;
        }
        //An AI has finished if all humans have finished - all AIs are then retired
        //Warning. In multiplayer where there is multiple AIs you cannot retire them together
        if (playerData[i].type == PlayerType.AI
             && playerData.Where(p => p.type == PlayerType.Human).All(p => p.hasFinishedRace))
        {
            // Reached when every human entry has finished, or when there are none, since All is
            // true on an empty set. The added estimate is (place + distance) / maxSpeed / 60
            // seconds; for place 2, distance 598 and maxSpeed 10 that gives 600 / 10 / 60 = 1
            // second.
            var remainingTime = TimeSpan.FromSeconds((playerData[i].position + distances[i])/maxSpeed/60);
            laps[i]++;
            lapTimes[i].Add(timers[i].Elapsed + remainingTime);
            timers[i].Reset();

            FinishRaceForPlayer(i, false);
        }
        else
        {
            if (lastFrontNodes[i].isFinish && awayFromFinish.isFinish)
            {
                //Started a new lap, but don't do anything if a lap was just de-started
                if (inverseLaps[i] > 0)
                {
                    // A forward crossing right after a backward one, or the first crossing from
                    // the start, only cancels that count so the lap is not counted twice.
                    inverseLaps[i]--;
                }
                else
                {
                    laps[i]++;
                    lapTimes[i].Add(timers[i].Elapsed);
                    timers[i].Reset();

                    // With a LapCount of 3, the first counted crossing moves laps to 2 and the
                    // third moves it to 4. That exceeds 3, so the race finishes with three lap
                    // times recorded.
                    if (laps[i] <= maxLaps)
                    {
                        timers[i].Start();
                        FinishedLap.Raise(this, playerData[i]);
                    }
                    else
                    {
                        FinishRaceForPlayer(i, false);
                    }
                }
            }
            else if (lastBackNodes[i].isFinish && towardsFinish.isFinish)
            {
                //De-started a lap
                inverseLaps[i] = 1;
            }
        }
    }

    /// <summary>
    /// Optionally records the running lap first, even for a racer that has already finished.
    /// Everything after that runs once per racer, because hasFinishedRace is set at the end. Human
    /// results outside Adventure mode also update the stored best lap and best total time, where 0
    /// means no record yet.
    /// </summary>
    public void FinishRaceForPlayer(int i, bool updateLapInfo)
    {
        if (updateLapInfo)
        {
            laps[i]++;
            lapTimes[i].Add(timers[i].Elapsed);
            timers[i].Reset();
        }

        if (playerData[i].hasFinishedRace)
        {
            return;
        }

        var saveLapInfo = playerData[i].type == PlayerType.Human && PersistentData.Sing.Mode != Mode.Adventure;

        var lapInfo = this.playerData[i].lapInfo[pd.CurrentTrack.name];
        // A non-zero finish time makes UpdateCurrentLap skip this racer from now on and makes
        // OnComparison rank it by total time.
        finishTimes[i] = GetTotalLapTime(i);
        lapInfo.bestLapLastRace = (float) GetBestLapTime(i).TotalSeconds;
        lapInfo.totalTimeLastRace = (float) GetTotalLapTime(i).TotalSeconds;

        if (saveLapInfo)
        {
            if (lapInfo.bestLapLastRace < lapInfo.bestLap || lapInfo.bestLap == 0.0f)
            {
                lapInfo.bestLap = lapInfo.bestLapLastRace;
            }

            if (lapInfo.totalTimeLastRace < lapInfo.bestTotalTime || lapInfo.bestTotalTime == 0.0f)
            {
                lapInfo.bestTotalTime = lapInfo.totalTimeLastRace;
            }
        }

        this.playerData[i].lapInfo[pd.CurrentTrack.name] = lapInfo;

        playerData[i].hasFinishedRace = true;
        FinishedRace.Raise(this, playerData[i]);
        FinishedLap.Raise(this, playerData[i]);
    }

    protected override void OnPause(PauseController controller)
    {
        pausedTimers = timers.Where(t => t.IsRunning).ToList();
        pausedTimers.ForEach(t => t.Stop());
    }

    protected override void OnPlay(PauseController controller)
    {
        pausedTimers.ForEach(t => t.Start());
    }

    /// <summary>
    /// Compares the new distance against the smoothed one, so brief jitter is absorbed; a rise
    /// above the threshold means the racer moved away from the finish along the path.
    /// </summary>
    private void CheckIfGoingWrongWay(int i, int lastLap, int currentLap, float lastDistance, float newDistance)
    {
        //Don't bother if on a different lap
        if (lastLap != currentLap)
        {
            return;
        }

        if (newDistance - lastDistance > Prefs.WRONG_WAY_THRESHOLD)
        {
            WrongWay.Raise(this, playerData[i]);
        }
    }

    public int GetPosition(int playerId)
    {
        return playerData[playerId].position;
    }

    public int GetCurrentLap(int playerId)
    {
        return laps[playerId];
    }

    public TimeSpan GetCurrentLapTime(int playerId)
    {
        return timers[playerId].Elapsed;
    }

    public TimeSpan GetTotalLapTime(int playerId)
    {
        var sum = new TimeSpan();

        foreach (TimeSpan t in lapTimes[playerId])
        {
            sum += t;
        }

        return sum;
    }

    /// <summary>
    /// Sorting a copy keeps lapTimes in lap order; returns zero when no lap has been recorded.
    /// </summary>
    public TimeSpan GetBestLapTime(int playerId)
    {
        var list = new List<TimeSpan>(lapTimes[playerId]);
        list.Sort();

        return list.FirstOrDefault(a => true);
    }

    public TimeSpan GetLastLapTime(int playerId)
    {
        // Returns zero when no lap has been recorded.
        return lapTimes[playerId].LastOrDefault(a => true);
    }

    public Vector3 GetPosAlongPath(int playerId)
    {
        return positionsAlongPath[playerId];
    }

    public Vector3 GetPosAlongPathRaw(int playerId)
    {
        return positionsAlongPathRaw[playerId];
    }

    public Vector3 GetPathForwardVector(int playerId)
    {
        return pathForwardVectors[playerId];
    }

    /// <summary>
    /// Drops the FinishedRace and WrongWay subscribers when the tracker is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        FinishedRace = null;
        WrongWay = null;
    }

    #endregion
}
