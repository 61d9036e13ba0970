using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public sealed class MapView : HKBehaviour {

    public float offset = 0.5f;
    public float radius = 0.5f;
    public GameObject avatarPrefab;
    private Dictionary<Player, GameObject> avatars;
    private Map map;
    public GameObject mapPrefab;
    private List<Player> players; //Sorted by id

    /// <summary>
    /// The game object containing the renderers for the actual track.
    /// </summary>
    public GameObject track;

    /// <summary>
    /// The scale from track render bounds -> map render bounds.
    /// </summary>
    private Vector2 trackToMapScale;
    private void Start() {
        if (!mapPrefab)
            throw new MissingReferenceException("Missing map prefab");
        if (!avatarPrefab)
            throw new MissingReferenceException("Missing avatar prefab for map");
        if (!track)
            throw new MissingReferenceException("Missing track for map comparison");

        map = InstantiateMap();
        map.SetOffset(offset);
        map.SetRadius(radius);
        CalculateTrackToMapScale();
        CreatePlayerAvatars();
    }

    /// <summary>
    /// Creates list of players in the scene sorted by least to greatest id. Then, it creates the avatars for each player.
    /// </summary>
    private void CreatePlayerAvatars() {
        players = this.FindMany<Player>().ToList();
        //Sort the players in the list so there is no overlap of avatars
        players.Sort((p1, p2) => (p1.id == p2.id) ? 0 : (p1.id < p2.id) ? -1 : 1);

        avatars = new Dictionary<Player, GameObject>();
        players.ForEach(p => avatars.Add(p, InstantiateAvatar(p.name)));
    }
    private Map InstantiateMap() {
        var instance = ((GameObject)Instantiate(mapPrefab)).GetComponent<Map>();
        instance.transform.AddToParentLocal(this.transform);
        return instance;
    }
    private GameObject InstantiateAvatar(string avatarName) {
        var avatar = avatarPrefab.InstantiateToParentLocal(transform);
        avatar.name = avatarName + " - Avatar";
        return avatar;
    }

    /// <summary>
    /// Checks if the player is me.
    /// </summary>
    /// <param name="player">The player to evaluate.</param>
    /// <returns>True if the player is equal to me.</returns>
    private bool IsMe(Player player) {
        return player.id == 0;
    }
    protected override void OnUpdate() {
        foreach(var player in players) {
            if(IsMe(player)) {
                var relativeToTrack = map.positionOffset + player.transform.position - track.transform.position;
                var relativeToMap = map.transform.parent.position + offset
                    * new Vector3(1, 1, 0);
                map.transform.position = relativeToMap
                    + new Vector3(relativeToTrack.x, relativeToTrack.z).ScaleBy(trackToMapScale);
                avatars[player].transform.position = relativeToMap - Vector3.forward * 0.01f;

                map.transform.localRotation = Quaternion.Euler(map.rotationOffset);
                map.transform.RotateAround(relativeToMap, Vector3.forward, player.transform.localRotation.eulerAngles.y + 180);
            }
        }
    }

    /// <summary>
    /// Calculates the scale of the track projected onto the map.
    /// <para>Precondition: <see cref="track"/> and <see cref="map"/> must have renderers.</para>
    /// </summary>
    private void CalculateTrackToMapScale() {
        var trackBounds = track.GetBounds();
        var mapBounds = map.gameObject.GetBounds();
        trackToMapScale = new Vector2(mapBounds.size.x, mapBounds.size.y)
            .Inverse(new Vector2(trackBounds.size.x, trackBounds.size.z));
    }
    private void OnApplicationQuit() {
        foreach(var avatar in avatars.Values) {
            Destroy(avatar);
        }
    }
}
