/*
 * Fills a badge's labels from the player identity and profile once at start, then asks the image
 * cache for a high-resolution picture of the Facebook user and shows it when the callback delivers
 * one.
 */
using UnityEngine;

public class CommanderBadge : MonoBehaviour {
	
	public UILabel	nameLabel;
	public UILabel	DOBlabel;
	public UILabel	hometownLabel;
	public UILabel	commandLabel;
	public UITexture	facebookImage;
		
	#region MONOBEHAVIORS
	
	// Use this for initialization
	void Start () {
		nameLabel.text		= PlayerProfile.Identity.FullName;
		DOBlabel.text		= PlayerProfile.Identity.DOB;
		hometownLabel.text	= PlayerProfile.Identity.Hometown;
		commandLabel.text	= PlayerProfile.Profile.CommandDescription;
		// Without a cache instance no picture is requested and the texture stays as the prefab set
		// it.
		if (FacebookImageCache.Instance != null) {
			FacebookImageCache.Instance.UpdateHiResImage(PlayerProfile.Identity.FacebookUserId, OnNewImage);
		}
	}
	
	void OnDestroy() {
	}
	#endregion
	
	#region LISTENERS
	
	void OnNewImage(Texture2D image) {
		if (image != null && facebookImage != null) {
			facebookImage.enabled = true;
			facebookImage.mainTexture = image;
		}
	}

	#endregion
	
	#region HELPERS
	public static GameObject Create(GameObject template) {
		return Instantiate(template) as GameObject;
	}
	#endregion


}
