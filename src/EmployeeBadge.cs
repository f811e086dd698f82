/*
 * Shows one person's identity card: name, a yes/no friend flag, date of birth, three level bars
 * and, for friends, a picture loaded asynchronously. Create instantiates the template and assigns
 * the identity before Start runs, and the cancel button destroys the badge.
 */
using UnityEngine;
using System;

public class EmployeeBadge : MonoBehaviour
{
	private HumanIdentity identity;
	
	public UILabel 				nameLabel			= null;
	public UILabel 				fbFriendLabel		= null;
	public UILabel 				DOBlabel			= null;
	public UITexture 			facebookImage		= null;
	
	public UIDigitalIndicator	carryIndicator		= null;
	public UIDigitalIndicator	speedIndicator		= null;
	public UIDigitalIndicator	resistIndicator		= null;
	public UIButtonDelegate		cancelButton		= null;
	
	private bool 				isFbFriend = false;
		
	// Use this for initialization
	void Start ()
	{
		nameLabel.text = identity.fullName;
		
		// A user id that is empty or the literal text "(null)" counts as not a friend.
		isFbFriend = (!string.IsNullOrEmpty(identity.facebookUserId) && (identity.facebookUserId.CompareTo("(null)") != 0));
		fbFriendLabel.text = (isFbFriend ? "Yes" : "No");
		
		DOBlabel.text = identity.DOB;
		((UIWidget)facebookImage).enabled = false;
		
		// Levels are divided by 10 to fit the indicator's 0 to 1 range, so a level of 7 becomes
		// 0.7.
		carryIndicator.Value = identity.carryLevel / 10.0f;
		speedIndicator.Value = identity.speedLevel / 10.0f;
		resistIndicator.Value = identity.resistLevel / 10.0f;
		
		if (isFbFriend && FacebookImageCache.Instance != null) {
			FacebookImageCache.Instance.UpdateHiResImage( identity.facebookUserId, OnNewImage );
		}
	}
	
	void OnEnable()
	{
		cancelButton.OnClickEvent += new UIButtonDelegate.OnClickDelegate( OnCancel );
	}
	
	void OnDisable()
	{
		cancelButton.OnClickEvent -= new UIButtonDelegate.OnClickDelegate( OnCancel );
	}
	
	void OnCancel()
	{
		GameObject.Destroy( gameObject );
	}
	
	void OnDestroy()
	{
	}
	
	void OnNewImage(Texture2D image)
	{
		// A null texture or a missing image widget leaves the picture hidden.
		if (image != null && facebookImage != null) {
			((UIWidget)facebookImage).enabled = true;
			facebookImage.mainTexture = image;
		}
	}
	
	public static GameObject Create(GameObject template, HumanIdentity whom)
	{
		GameObject dialogObj = GameObject.Instantiate( template ) as GameObject;
		dialogObj.GetComponent<EmployeeBadge>().identity = whom;
		
		return dialogObj;
	}
}
