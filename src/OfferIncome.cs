using UnityEngine;
using System;

[Serializable]
public class OfferIncome {
  public enum PURCHASE_SOURCE  {
    ACTION,
    IN_APP
  };

  public string key;
  public string title;
  public string description;
  public int costViaInApp;
  public int virtualCurrencyValue;
  public bool isAlwaysAvailable;
  public PURCHASE_SOURCE source; // ACTION or iap product
  
  // the prefab for the shopping cart flyover
  public string deliveryCapsulePrefab;
  
  // the prefab for the Thoughts panel
  public string infoPanelPrefab;
  
  public bool isSecret;
  public string secretTitle;
}
