/*
 * Asset holding the OfferSupply entries as one editable list.
 */
using System.Collections.Generic;
using UnityEngine;

public class OfferSupplyList : ScriptableObject {
	public List<OfferSupply> offers;
}
