/*
 * Runs a pickup that spins in place until a player touches it or passes its threshold, then
 * reports a pickup or a miss to the AdventureTracker and animates away. The collected flag makes
 * each pickup or miss count once. Show resets the item to the position, rotation, parent and scale
 * captured in Awake. HideItem and CollectItem wait about 1.1 seconds of unpaused time before
 * disabling the renderer, and they quit early if Show clears collected during the wait.
 */
using System;
using System.Collections;
using UnityEngine;

public sealed class Collectable : HKBehaviour
{
	bool isActive = true;
	[HideInInspector]
	public bool collected;
	public float revolutionsPerSecond = 0.25f;
	public Vector3 offsetRotation;
	public Vector3 offsetCenter;

	private float randomAgg;
	private Vector3 origScale;
	private Vector3 origPos;
	private Quaternion origRot;
	private Quaternion origChildRot;
	private Transform origParent;
	private AdventureTracker adventureTracker;

	void Awake()
	{
		adventureTracker = this.Find<AdventureTracker>();
		if (!adventureTracker)
		{
			// Without a tracker there is nothing to report to, so the component removes itself at
			// once.
			DestroyImmediate(this);
			return;
		}
		isActive = false;

		// The offsets move and rotate this object, but the first child's world rotation is put
		// back afterward, so the child keeps its original orientation.
		Transform child = transform.GetChild(0);
		origChildRot = child.rotation;
		transform.localRotation = Quaternion.Euler(offsetRotation);
		transform.localPosition += offsetCenter;
		child.rotation = origChildRot;

		origScale = transform.localScale;
		origPos = transform.position;
		origRot = transform.rotation;
		origParent = transform.parent;

		isActive = true;
	}

	void OnTriggerEnter(Collider trigger)
	{
		if (collected || !isActive)
		{
			return;
		}
		else if (trigger.gameObject.GetComponent<Player>())
		{
			collected = true;
			adventureTracker.OnCollectablePickup();

			StartCoroutine(CollectItem(trigger.gameObject));
		}
	}

	public void OnMiss()
	{
		if (collected || !isActive)
		{
			return;
		}
		collected = true;
		adventureTracker.OnCollectableMissed();

		StartCoroutine(HideItem());
	}

	public void Show(float delay = 0)
	{
		// Destroys tweens left over from an earlier collect or hide, so they cannot keep moving or
		// scaling the restored item.
		gameObject.GetComponentsInChildren<iTween>().ForEach(DestroyImmediate);

		collected = false;
		isActive = true;
		renderer.enabled = isActive;
		transform.parent = origParent;
		transform.position = origPos;
		transform.rotation = origRot;
		collider.enabled = true;

		gameObject.ShakeRotation(Vector3.one * 15, 0.25f, delay);
		gameObject.ScaleTo(origScale, 0.25f, delay, EaseType.easeOutCubic);
	}

	IEnumerator HideItem(bool instant = false)
	{
		float time = 0.25f;
		gameObject.ShakeRotation(Vector3.one * 15, time, 0);
		gameObject.ScaleTo(Vector3.zero, time, 0, EaseType.easeInCubic);

		float countdownTime = 0f;
		while (countdownTime < 1.1f)
		{
			if (!collected)
			{
				yield break;
			}
			if (!IsPaused)
			{
				countdownTime += Time.deltaTime;
			}
			yield return new WaitForEndOfFrame();
		}

		isActive = false;
		renderer.enabled = isActive;
	}

	IEnumerator CollectItem(GameObject player)
	{
		transform.parent = player.transform;
		// The seed, between -0.5 and 0.5, picks a side and a height. A seed of 0.25 gives x = 0.5
		// + 1.5 = 2 and y = 0.5, so the item first moves at least 1.5 sideways. It then moves back
		// to zero over the next 0.25 seconds while shrinking over 0.5 seconds.
		float seed = UnityEngine.Random.value - 0.5f;
		collider.enabled = false;

		gameObject.MoveTo(Vector3.right * (seed * 2f + (seed > 0 ? 1 : -1) * 1.5f) + Mathf.Abs(seed) * 2 * Vector3.up, 0.25f, 0, EaseType.easeOutCubic);
		gameObject.MoveTo(Vector3.zero, 0.25f, 0.25f, EaseType.easeInCubic);
		gameObject.ScaleTo(Vector3.zero, 0.5f, 0f, EaseType.easeInOutCubic);

		float countdownTime = 0f;
		while (countdownTime < 1.1f)
		{
			if (!collected)
			{
				yield break;
			}
			if (!IsPaused)
			{
				countdownTime += Time.deltaTime;
			}
			yield return new WaitForEndOfFrame();
		}

		isActive = false;
		renderer.enabled = isActive;
	}

	protected override void OnUpdate()
	{
		if (isActive)
		{
			isActive = false;
			randomAgg = Mathf.Lerp(randomAgg, UnityEngine.Random.value * 2, 0.25f);
			// randomAgg eases toward a fresh random value from 0 to 2 on each frame, giving an
			// uneven spin around revolutionsPerSecond. The child is reset to its original world
			// rotation after each spin.
			transform.Rotate(Quaternion.Euler(offsetRotation) * Vector3.right, revolutionsPerSecond * Time.deltaTime * 360 * randomAgg);
			Transform child = transform.GetChild(0);
			child.rotation = origChildRot;
			isActive = true;
		}
	}
}
