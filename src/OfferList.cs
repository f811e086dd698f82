/*
 * Asset holding the Offer entries as one editable list.
 */
using System.Collections.Generic;
using UnityEngine;

public class OfferList : ScriptableObject {
  public List<Offer> offers;
}
