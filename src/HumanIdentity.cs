/*
 * Describes one recruit: identity strings, gender, and a level plus an experience count for each
 * of three stats, saved to and loaded from an NVStore group by field name. Each bump method adds
 * one experience point, raises that stat's level when a doubling threshold is met, queues a toast
 * describing the new level, and caps the level at 10. The factor properties turn levels into
 * multipliers. The two comparisons sort recruits by name, or by total experience with the highest
 * first.
 */
using UnityEngine;

[System.Serializable]
public class HumanIdentity
{
    public enum GENDER { UNKNOWN=0, MALE=1, FEMALE=2 };
	public string fullName;
	public string firstName;
	public string lastName;
	public GENDER gender;
	public string imageURL;
	public string facebookUserId;
	
	public string poolKey;
	public string DOB;
	public string hometown;
    public int speedLevel;
    public int carryLevel;
    public int resistLevel;
	public int speedExperience;
	public int carryExperience;
	public int resistExperience;
	
    /// <summary>
    /// Orders recruits by fullName using string.CompareTo, which is culture-sensitive.
    /// </summary>
    public static System.Comparison<HumanIdentity> NameComparison = (HumanIdentity p1, HumanIdentity p2) => {
        return p1.fullName.CompareTo(p2.fullName);
    };

    public static System.Comparison<HumanIdentity> ExperienceComparison = (HumanIdentity p1, HumanIdentity p2) => {
        // Subtracts p1's total from p2's so that larger totals sort first. For example, totals of
        // 30 and 50 give 50 - 30 = 20 > 0, which places p2 before p1.
        return (p2.speedExperience+p2.carryExperience+p2.resistExperience) - (p1.speedExperience+p1.carryExperience+p1.resistExperience);
    };
	
	/// <summary>
	/// Speed and carry gain 5% per level, so level 4 gives 1.2. Resist gains 10% per level starting
	/// from 0, so level 10 gives 1.0.
	/// </summary>
	public float SpeedFactor { get {return 1.0f+(speedLevel/20.0f); } }
	public float CarryFactor { get {return 1.0f+(carryLevel/20.0f); } }
	public float ResistFactor { get {return 0.0f+(resistLevel/10.0f); } }


	public bool Store( NVStore.NGroup toGroup) {

        toGroup.AddValue("fullName", fullName);
		toGroup.AddValue("firstName", firstName);
		toGroup.AddValue("lastName", lastName);
		// Gender is stored by enum name. Load matches only MALE and FEMALE, so any other text
		// reads back as UNKNOWN.
		toGroup.AddValue("gender", gender.ToString());
		toGroup.AddValue("imageURL", imageURL);
		toGroup.AddValue("facebookUserId", facebookUserId);
		toGroup.AddValue("DOB", DOB);
		toGroup.AddValue("hometown", hometown);
        toGroup.AddValue("speedLevel", speedLevel);
        toGroup.AddValue("carryLevel", carryLevel);
        toGroup.AddValue("resistLevel", resistLevel);
		toGroup.AddValue("speedExperience", speedExperience);
		toGroup.AddValue("carryExperience", carryExperience);
		toGroup.AddValue("resistExperience", resistExperience);
		
		toGroup.AddValue("poolKey", poolKey);
		return true;
	}	
	
	public bool Load( NVStore.NGroup fromGroup ) {
		fullName = fromGroup.GetValue("fullName");
		firstName = fromGroup.GetValue("firstName");
		lastName = fromGroup.GetValue("lastName");
		string genderString = fromGroup.GetValue("gender");
		if( genderString.CompareTo("MALE") == 0 ) {
			gender = GENDER.MALE;
		}
		else if( genderString.CompareTo("FEMALE") == 0 ) {
			gender = GENDER.FEMALE;			
		}
		else {
			gender = GENDER.UNKNOWN;
		}
		imageURL = fromGroup.GetValue("imageURL");
		facebookUserId = fromGroup.GetValue("facebookUserId");
		DOB = fromGroup.GetValue("DOB");
		hometown = fromGroup.GetValue("hometown");
		speedLevel = fromGroup.GetValueInt("speedLevel",0);
		carryLevel = fromGroup.GetValueInt("carryLevel",0);
		resistLevel = fromGroup.GetValueInt("resistLevel",0);
		speedExperience = fromGroup.GetValueInt("speedExperience",0);
		carryExperience = fromGroup.GetValueInt("carryExperience",0);
		resistExperience = fromGroup.GetValueInt("resistExperience",0);
		
		poolKey = fromGroup.GetValue("poolKey");
		return true;
	}

    /// <summary>
    /// Copies only the levels and experience, leaving name, gender and the other identity fields
    /// unchanged.
    /// </summary>
    public void CopyStats(HumanIdentity newStats) {
        speedLevel = newStats.speedLevel;
        carryLevel = newStats.carryLevel;
        resistLevel = newStats.resistLevel;
		speedExperience = newStats.speedExperience;
		carryExperience = newStats.carryExperience;
		resistExperience = newStats.resistExperience;
    }
	
	public bool bumpSpeedExperience() {
		bool ret = false;
		speedExperience++;
		// Each call adds exactly one point and raises the level by at most one step, and only
		// while it is below 10. Experience is cumulative against 15·2^level, so the thresholds are
		// 15, 30, 60 and so on: a level-0 recruit reaches level 1 at 15 points and level 2 at 30.
		if( speedLevel < 10 && speedExperience >= speedExperienceForNextLevel(speedLevel) ) {
			speedLevel++;
			
			// The bonus is computed after the increment, so reaching level 2 gives (1.1 - 1) * 100
			// = 10%.
			int speedPercentBonus = (int)((SpeedFactor - 1.0f) * 100.0f);
			
			// Reaching level 10 shows the MAX text without a points-to-next line, because no
			// higher level exists.
			if( speedLevel < 10 ) {
				// Remaining points use the new level's threshold, so reaching level 1 at 15 points
				// shows 30 - 15 = 15 to go.
				PlayerProfile.showToastQueued(string.Format("{0} +1 Speed Level", firstName), firstName,
            		string.Format("Speed Experience:\n{0}\n\nBonus Level:\n{1} ({2}%)\n\nPoints for next level:\n{3}\n\n" +
		            	"Recruits gain speed experience the more they run.  " +
    		         	"Higher Speed Bonus Levels mean your recruit can move faster.  " +
						"Check recruit's badge to see level.",
						speedExperience, speedLevel, speedPercentBonus, speedExperienceForNextLevel(speedLevel) - speedExperience),
		            0, 4.0f);				
			}
			else {
				PlayerProfile.showToastQueued(string.Format("{0} +1 Speed Level", firstName), firstName,
            		string.Format("Speed Experience:\n{0}\n\nBonus Level:\nMAX ({1}%)\n\n" +
		            	"Recruits gain speed experience the more they run.  " +
    		         	"Higher Speed Bonus Levels mean your recruit can move faster.  " +
						"Check recruit's badge to see level.",
						speedExperience, speedPercentBonus),
		            0, 4.0f);					
			}
			
			speedLevel = Mathf.Clamp(speedLevel, 0,10);
			ret = true;
		}
		// This clamp runs on every call, so a loaded or copied level outside 0 to 10 is pulled
		// back into range.
		speedLevel = Mathf.Clamp(speedLevel, 0,10);
		return ret;
	}
	public bool bumpCarryExperience() {
		bool ret = false;
		carryExperience++;
		// Follows the same rule as speed with a 75·2^level threshold, so levels come at 75, 150
		// and 300 carry points.
		if( carryLevel < 10 && carryExperience >= carryExperienceForNextLevel(carryLevel) ) {
			carryLevel++;
			
			int carryPercentBonus = (int)((CarryFactor - 1.0f) * 100.0f);
			
			if( carryLevel < 10 ) {
				PlayerProfile.showToastQueued(string.Format("{0} +1 Carry Level", firstName), firstName,
            		string.Format("Carry Experience:\n{0}\n\nResource Bonus Level:\n{1} ({2}%)\n\nPoints for next level:\n{3}\n\n" +
		            	"Recruits gain experience for carrying resources. " +
    		         	"Higher Resource Bonus levels mean your recruit gains bonus resources.  " +
						"Check recruit's badge to see level.",
						carryExperience, carryLevel, carryPercentBonus, carryExperienceForNextLevel(carryLevel) - carryExperience),
		            0, 4.0f);				
			}
			else {
				PlayerProfile.showToastQueued(string.Format("{0} +1 Carry Level", firstName), firstName,
            		string.Format("Carry Experience:\n{0}\n\nResource Bonus Level:\nMAX ({1}%)\n\n" +
		            	"Recruits gain experience for carrying resources. " +
    		         	"Higher Resource Bonus levels mean your recruit gains bonus resources.  " +
						"Check recruit's badge to see level.",
						carryExperience, carryPercentBonus),
		            0, 4.0f);					
			}
			carryLevel = Mathf.Clamp(carryLevel, 0,10);
			ret = true;
		}
		carryLevel = Mathf.Clamp(carryLevel, 0,10);
		return ret;
	}
	public bool bumpResistExperience() {
		bool ret = false;
		resistExperience++;
		// Uses a 10·2^level threshold, so the final step to level 10 needs 5120 points in total.
		if( resistLevel < 10 && resistExperience >= resistExperienceForNextLevel(resistLevel) ) {
			resistLevel++;
			
			// The resist percent is the whole factor rather than the part above 1, so level 3
			// gives 30%.
			int resistPercentBonus = (int)(ResistFactor * 100.0f);
			if( resistLevel < 10 ) {
				PlayerProfile.showToastQueued(string.Format("{0} +1 Resist Level", firstName), firstName,
            		string.Format("Resist Experience:\n{0}\n\nDamage Level:\n{1} ({2}%)\n\nPoints for next level:\n{3}\n\n" +
		            	"Recruits gain experience for escaping raiders. " +
    		         	"Higher Resistance Bonus levels mean your recruit resists raiders by inflicting damage.  " +
						"Check recruit's badge to see level.",
						resistExperience, resistLevel, resistPercentBonus, resistExperienceForNextLevel(resistLevel) - resistExperience),
		            0, 4.0f);				
			}
			else {
				PlayerProfile.showToastQueued(string.Format("{0} +1 Resist Level", firstName), firstName,
            		string.Format("Resist Experience:\n{0}\n\nDamage Level:\nMAX ({1}%)\n\n" +
		            	"Recruits gain experience for escaping raiders. " +
    		         	"Higher Resistance Bonus levels mean your recruit resists raiders by inflicting damage.  " +
						"Check recruit's badge to see level.",
						resistExperience, resistPercentBonus),
		            0, 4.0f);					
			}
			resistLevel = Mathf.Clamp(resistLevel, 0,10);
			ret = true;
		}
		resistLevel = Mathf.Clamp(resistLevel, 0,10);
		return ret;
	}
	
	/// <summary>
	/// Mathf.Pow returns a float that is cast to int. Callers pass levels 0 to 9, so the powers of
	/// two stay exact.
	/// </summary>
	protected static int speedExperienceForNextLevel( int level ) {
		return 15 * (int)Mathf.Pow(2, level);
	}
	
	protected static int carryExperienceForNextLevel( int level ) {
		return 75 * (int)Mathf.Pow(2, level);
	}
	
	protected static int resistExperienceForNextLevel( int level ) {
		return 10 * (int)Mathf.Pow(2, level);
	}	
}


public class HumanIdentityList : ScriptableObject
{
    public System.Collections.Generic.List<HumanIdentity> definition;

}
