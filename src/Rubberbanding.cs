/*
 * Every half second, finds the human vehicles in first and last race position, with a lower
 * position counting as ahead. It then compares each AI's GetNextApex value with theirs to loosen,
 * tighten or reset that AI's rubberband.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Rubberbanding : HKBehaviour
{
	PersistentData persistentData;
	List<Vehicle> aiList = new List<Vehicle>();
	List<Vehicle> humanList = new List<Vehicle>();
	public int slowDownValue = -2;
	public int speedUpValue = 2;

	// use this for initialization
	public void Start()
	{
		StartCoroutine("RubberbandCoroutine");
	}

	public void AddAIPlayer(Vehicle vehicle)
	{
		aiList.Add(vehicle);
	}

	public void AddHumanPlayer(Vehicle vehicle)
	{
		humanList.Add(vehicle);
	}

	public IEnumerator RubberbandCoroutine()
	{
		// The indices persist across passes, and the bounds checks skip everything while either
		// index is past the end of humanList. With no humans registered, no AI is changed.
		int lastPlaceHumanIndex = 0;
		int firstPlaceHumanIndex = 0;

		for (; ; )
		{
			for (int i = 0; i < humanList.Count; i++)
			{
				if(humanList.Count <= lastPlaceHumanIndex)
					continue;

				if(humanList.Count <= firstPlaceHumanIndex)
					continue;

				if (humanList[lastPlaceHumanIndex].GetRacePosition() < humanList[i].GetRacePosition())
				{
					lastPlaceHumanIndex = i;
				}
				else if (humanList[firstPlaceHumanIndex].GetRacePosition() > humanList[i].GetRacePosition())
				{
					firstPlaceHumanIndex = i;
				}
			}

			for (int i = 0; i < aiList.Count; i++)
			{
				if(humanList.Count <= lastPlaceHumanIndex)
					continue;

				if(humanList.Count <= firstPlaceHumanIndex)
					continue;

				// An AI whose difference from the last human is at least slowDownValue is
				// loosened; otherwise, one within speedUpValue of the first human is tightened.
				// With the defaults, an AI at 10 against a last human at 11 gives -1 >= -2, so it
				// is loosened.
				if (aiList[i].GetNextApex() - humanList[lastPlaceHumanIndex].GetNextApex() >= slowDownValue)
				{
					aiList[i].LoosenRubberband();
				}
				else if (aiList[i].GetNextApex() - humanList[firstPlaceHumanIndex].GetNextApex() <= speedUpValue)
				{
					aiList[i].TightenRubberband();
				}
				else
				{
					aiList[i].ResetRubberband();
				}
			}

			yield return new WaitForSeconds(0.5f);
		}
	}
}
