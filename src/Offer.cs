using System.Collections.Generic;
using System.Text;
using System;

[Serializable]
public class Offer {
  
  public enum PURCHASE_SOURCE {
    VIRTUAL_CURRENCY,
    IN_APP
  };
  
  public const string CURRENCY_FULL_NAME = "Credits";
  public const string CURRENCY_SHORT_NAME = "C";
  
  public string key;
  public string title;
  public string description;
  
  public string offerPrerequisite;    // offer key to be purchased prior to this offer
  public string trophyPrerequesite;    // offer key to be owned prior to this offer
  
  // Some offers can be repurchased with a scaled up gem cost in order to transfer
  // benefit to a different measurement location, such as an out-of-box upgrade to
  // a specific weapon, or a more generically applicable benefit.
  public bool generateSubOffers;
  public int subOfferMultiplier;    // OfferKey's enum value * this = translatedCost
  
  public int cost;      // value in gems or dollars, depending on whether TargetAll.GUTS.offerSpec.enableVirtualCurrency == true
  public PURCHASE_SOURCE source; // .virtualCurrency or iap product
  public string secretTitle;
  
  // subscription offer level will scale benefit
  public int translatedCost(int level) {
    return cost << (level-1);
  }
  
  public string translatedTitle(int level) {
    RomanNumeralizer numeralizer = new RomanNumeralizer();
    string rval = generateSubOffers
        ? String.Format("{0} {1}", title, numeralizer.ConvertToRomanNumeral(level))
        : title;
    return rval;
  }
  
  public string translatedDescription(int level) {
    string rval =  generateSubOffers
        ? String.Format(description, subOfferMultiplier * level)
        : description;
    return rval;
  }
  
  public class RomanNumeralizer {
    public RomanNumeralizer() {       
    }

    private List<RomanNumeralPair> PairSet {
      get {
        List<RomanNumeralPair> pairSet = new List<RomanNumeralPair>();
        pairSet.Add(new RomanNumeralPair( 1000,   "M"));
        pairSet.Add(new RomanNumeralPair( 900,   "CM"));
        pairSet.Add(new RomanNumeralPair( 500,    "D"));
        pairSet.Add(new RomanNumeralPair( 400,   "CD"));
        pairSet.Add(new RomanNumeralPair( 100,    "C"));
        pairSet.Add(new RomanNumeralPair( 90,    "XC"));
        pairSet.Add(new RomanNumeralPair( 50,     "L"));
        pairSet.Add(new RomanNumeralPair( 40,    "XL"));
        pairSet.Add(new RomanNumeralPair( 10,     "X"));
        pairSet.Add(new RomanNumeralPair( 9,     "IX"));
        pairSet.Add(new RomanNumeralPair( 5,      "V"));
        pairSet.Add(new RomanNumeralPair( 4,     "IV"));
        pairSet.Add(new RomanNumeralPair( 1,      "I"));
        return pairSet;
      }
    }

    public string ConvertToRomanNumeral(int input) {
      StringBuilder builder = new StringBuilder();
      foreach (RomanNumeralPair pair in PairSet) {
        while (input >= pair.Value) {
          builder.Append(pair.StringValue);
          input -= pair.Value;
        }
      }
      return builder.ToString();
    }
  }

  public class RomanNumeralPair {
    private int value;
    private string stringValue;
    
    public RomanNumeralPair(int value, string stringValue) {
      this.value = value;
      this.stringValue = stringValue;
    }

    public int Value {
      get { return value;}
    }

    public string StringValue {
      get { return stringValue;}
    }
  }

}
