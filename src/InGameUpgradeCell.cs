/*
 * Grid row showing one offer's level-1 title and cost; Create sets the offer, which Start reads,
 * and the labels are left untouched when it is null.
 */
using UnityEngine;

public class InGameUpgradeCell: MonoBehaviour {
	[System.NonSerialized]
	public Offer offer;
	
	public UILabel titleLabel;
	public UILabel costLabel;

	void Start() {
		if (offer != null) {
			titleLabel.text = offer.translatedTitle(1);
			costLabel.text = string.Format("{0}", offer.translatedCost(1));
		}
	}

	static public GameObject Create(GameObject template, Offer offer) {
		GameObject go = Instantiate(template) as GameObject;
		go.GetComponent<InGameUpgradeCell>().offer = offer;
		
		return go;
	}	
}
