/*
 * Fills its UILabel with the text for labelId on Start and whenever Localise runs again; an empty
 * look-up leaves the text unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class Localiser : MonoBehaviour {
	public LabelID labelId;

	void Start () {
		Localise();
	}

	public void Localise()
	{
		var localised = LocalisationUtility.GetLabel(labelId);

		if (!string.IsNullOrEmpty(localised))
			GetComponent<UILabel>().text = localised;
	}

	public void Localise(LabelID id)
	{
		labelId = id;

		var localised = LocalisationUtility.GetLabel(labelId);

		if (!string.IsNullOrEmpty(localised))
			GetComponent<UILabel>().text = localised;
	}
}
