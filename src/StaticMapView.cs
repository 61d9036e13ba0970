/*
 * Draws a minimap: a map sprite scaled so its longer side equals Prefs.MAP_SIZE, plus one head
 * sprite per player. Start sorts players and vehicles by player id, and OnUpdate indexes these
 * lists and the avatar list by that id, so ids must run 0, 1, 2 without gaps. Each update places
 * the rotated map relative to the pivot and projects each player's ground position onto it through
 * the mapGuide's bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class StaticMapView : HKBehaviour {
    public float rotation = 180.0f;
    public UISprite mapPrefab;
    public MapGuide mapGuide;
    public float mapOnlyRotation;

    [HideInInspector]
    public UIWidget.Pivot pivot;

    private Quaternion rotationOffset, mapOnlyRotationOffset;

    private UISprite map;

    private readonly List<UISprite> avatars = new List<UISprite>();
    private List<float> avatarOrientationTimers = new List<float>();

    private List<Player> players;
    private List<Vehicle> vehicles;

    void Start() {
        if (!mapPrefab) throw new MissingReferenceException("Missing map prefab");
        if (!mapGuide) throw new MissingReferenceException("Missing track for map comparison");

        map = mapPrefab.InstantiateToParentLocal(transform);
        map.MakePixelPerfect();
        // For a pixel-perfect scale of 400 by 200 and a MAP_SIZE of 150, the factor is 150 / 400,
        // giving 150 by 75.
        map.transform.localScale *= map.transform.localScale.x > map.transform.localScale.y
            ? Prefs.MAP_SIZE / map.transform.localScale.x
            : Prefs.MAP_SIZE / map.transform.localScale.y;

        players = this.FindMany<Player>().ToList();

        players.Sort((p1, p2) => {
            if (p1.id != p2.id) return p1.id < p2.id ? -1 : 1;
            return 0;
        });

        players.ForEach(p => avatars.Add(InstantiateAvatar(p.id)));
        players.ForEach(p => avatarOrientationTimers.Add(0.0f));

        vehicles = this.FindMany<Vehicle>().ToList();

        vehicles.Sort((v1, v2) => {
            int id1 = v1.GetComponent<Player>().id;
            int id2 = v2.GetComponent<Player>().id;

            if (id1 != id2) return id1 < id2 ? -1 : 1;
            return 0;
        });
    }

    private UISprite InstantiateAvatar(int playerId) {
        var data = PersistentData.Sing;
        UISprite avatar = data.GetAvatarHead(data.players[playerId].Character).InstantiateToParentLocal(transform);
        avatar.transform.localScale *= .8f;
        // Lower ids get a higher depth, so player 0 at depth 10 draws over player 3 at depth 7.
        avatar.depth = 10 - playerId;
        avatar.name = "Player " + playerId + " - Avatar";

        return avatar;
    }

    protected override void OnUpdate() {
        rotationOffset = Quaternion.AngleAxis(rotation, Vector3.forward);
        mapOnlyRotationOffset = Quaternion.AngleAxis(mapOnlyRotation, Vector3.forward);

        Vector3 pivotOffset = pivot.OffsetFromCenter();
        // Rotating the scale and taking absolute values gives the rotated map's extent plus
        // padding. That extent is then scaled by the pivot's offset from centre and negated below
        // to place the map relative to the pivot.
        Vector3 mapOffset = (mapOnlyRotationOffset * rotationOffset * map.transform.localScale).Abs() +
            Prefs.MAP_PADDING * Vector3.one;
        mapOffset = mapOffset.ScaleBy(pivotOffset);

        map.transform.localRotation = mapOnlyRotationOffset * rotationOffset;
        map.transform.localPosition = -mapOffset;

        Bounds bounds = mapGuide.Bounds;
        List<Player> groundPlayers = players.Take(avatars.Count).ToList();

        foreach (var player in groundPlayers) {
            var avatar = avatars[player.id];

            avatar.transform.position = map.transform.position;

            // The player's offset from the guide with the height dropped; world X and Z become the
            // map's X and Y below.
            Vector3 povLocalPos = (mapGuide.transform.localPosition - player.transform.position)
                .ScaleBy(1.0f, 0.0f, 1.0f);

            // The Z term is 0.2 × id − 2, so player 0 shifts by −2.0 and player 3 by −1.4, one
            // layer per player.
            avatar.transform.localPosition += rotationOffset *
                new Vector3(povLocalPos.x, povLocalPos.z, 0.0f)
                    .Inverse(bounds.size.x, bounds.size.z, 1.0f)
                    .ScaleBy(map.transform.localScale.x, map.transform.localScale.y, 1.0f) -
                Vector3.forward * 0.2f * 10f +
                Vector3.forward * 0.2f * player.id;

            // A spinning vehicle turns its head 180 degrees a second and restarts the timer.
            // Afterwards, the growing timer slerps the head back upright within about one second.
            if (vehicles[player.id].IsSpinningOut) {
                avatarOrientationTimers[player.id] = 0.0f;
                avatar.transform.Rotate(Vector3.forward, Time.deltaTime * 180.0f);
            }
            else if (avatarOrientationTimers[player.id] < 1.0f) {
                avatarOrientationTimers[player.id] += Time.deltaTime;
                avatar.transform.localRotation = Quaternion.Slerp(avatar.transform.localRotation, Quaternion.identity,
                    avatarOrientationTimers[player.id]);
            }
        }
    }
}
