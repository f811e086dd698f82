using System;

[Serializable]
public class OfferSupply {
  
  public enum PURCHASE_SOURCE {
    VIRTUAL_CURRENCY,
    IN_APP
  };

  public string key;
  public string title;
  public string description;
  public int costViaInApp;
  public int costViaVirtualCurrency;

  public bool isAlwaysAvailable = true;
  public PURCHASE_SOURCE source; // VIRTUAL_CURRENCY or IN_APP
  
  // the prefab for the shopping cart flyover
  public string deliveryCapsulePrefab;
  
  // supply which is unlocked by every purchase of this supply
  public string unlockedSupplyKey;
  public int unlockedSupplyValue;
  
  // Some supplies are used for unlocking upgrades.  
  // this tracks whether this should happen.  
  // Each upgrade can only be unlocked once.
  public string unlockUpgradeKey;
  
  public string secretTitle;
}
