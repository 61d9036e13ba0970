/*
 * At start, gathers the transforms of human racers and replaces each scene AudioSource with a copy
 * made from the customAudioSource prefab and parented to this object. Sources on the in-game menu
 * and Overlay sources are left out. The original's object gets an HKAudioController that holds the
 * copy and is sent SetAudioController, and the original AudioSource is destroyed. Each fixed
 * update drops destroyed copies and places the rest by the nearest human racer.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class MultiPlayerAudioListener : HKBehaviour
{	
	public GameObject customAudioSource;
	public List<HKAudioSource> audioSourceList = new List<HKAudioSource>();
	public AudioSource[] audioSources;
	int i;
	public Transform[] racerTransformArray;
	
	public void Start()
	{
		PersistentData data = FindObjectOfType(typeof(PersistentData)) as PersistentData;
		Player[] racer = (Player[])FindObjectsOfType(typeof(Player));

		int numberOfHumanRacers = 0;
		int humanRacer = 0;
		
		// Find all human racers
		foreach (PlayerData player in data.players)
		{
			if(player.type == PlayerType.Human)
			{
				numberOfHumanRacers++;
			}
		}
		
		// The array is sized by the count of human entries in data.players. Filling it relies on
		// each Player's id indexing data.players, and on the human Players found matching that
		// count.
		racerTransformArray = new Transform[numberOfHumanRacers];
		for (i = 0; i < racer.Length; i++)
		{
			if(data.players[racer[i].id].type == PlayerType.Human)
			{
				racerTransformArray[humanRacer] = racer[i].transform;
				humanRacer++;
			}
		}
		
		audioSources = (AudioSource[])FindObjectsOfType(typeof(AudioSource));
		
		audioSources = audioSources.Where(s => !s.GetComponent<IngameMenuController>()
			// Filter pause menu sounds
			&& !(s.GetComponent<VolumeController>() && s.GetComponent<VolumeController>().volumeType == VolumeType.Overlay)
		// Filter the tracking sound
		).ToArray();
        
		foreach (AudioSource audioSource in audioSources)
		{
			AddNewAudioSource(audioSource);
		}
	}
	
	public void AddNewAudioSource(AudioSource audioSource)
	{
		GameObject customSource = (GameObject)Instantiate(customAudioSource, transform.position, transform.rotation);
		audioSourceList.Add(customSource.GetComponent<HKAudioSource>());
		customSource.GetComponent<HKAudioSource>().SetAudioSource(audioSource);
		customSource.transform.parent = transform;

		
		
		if (audioSource.gameObject.GetComponent<HKAudioController>() == null)
		{
			audioSource.gameObject.AddComponent<HKAudioController>();
		}
		// The controller sits on the original's object but drives the copy, so index 0 of a newly
		// added controller is the first copy made for that object.
		audioSource.gameObject.GetComponent<HKAudioController>().AddAudioSource(customSource.GetComponent<AudioSource>(), VolumeType.FX, 1.0f);
		audioSource.gameObject.SendMessage("SetAudioController", audioSource.gameObject.GetComponent<HKAudioController>(), SendMessageOptions.DontRequireReceiver);
		Destroy(audioSource);
	}
	
	 protected override void OnFixedUpdate ()
	{
		for (i = 0; i < audioSourceList.Count; i++)
		{
			// Removing an entry and stepping i back makes the entry that slid into slot i get
			// checked. Example: with A, null, B, removal at 1 moves B to 1, and i-- makes the next
			// pass update it.
			if(audioSourceList[i] == null)
			{
				audioSourceList.RemoveAt(i);
				i--;
				continue;
			}
			audioSourceList[i].UpdatePosition(racerTransformArray);
		}
	}
}
