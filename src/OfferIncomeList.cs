/*
 * Asset holding the OfferIncome entries as one editable list.
 */
using UnityEngine;
using System.Collections.Generic;

public class OfferIncomeList : ScriptableObject {
  public List<OfferIncome> offers;
}
