/*
 * Shows one recruit in the roster grid. Create instantiates a cell under the grid and hands it the
 * identity, which Start then reads to fill in the name, location and a stat gauge. When the
 * identity has a real Facebook user id, Start also asks for a low-resolution profile image. The
 * info button is subscribed only while the cell is enabled and opens an employee badge dialog
 * under the main menu's dialog anchor.
 */
using System;
using UnityEngine;

public class IdentityCell : MonoBehaviour
{
	public UIDigitalIndicator digitalIndicator;
	public UISprite defaultImage;
	public UILabel nameLabel;
	public UILabel locationLabel;
	public UITexture imageTexture;
	public UIButtonDelegate infoButton;
	public GameObject badgeTemplate;
	
	[NonSerialized] public HumanIdentity identity;
	private bool isFbFriend;
	
	// Called just before any of the Update methods is called the first time.
	void Start ()
	{
		nameLabel.text = identity.firstName;
		// Shows the hometown unless it is empty or equals "(unknown)" ignoring case; otherwise it
		// shows the last name.
		locationLabel.text = (string.IsNullOrEmpty(identity.hometown) == false) && identity.hometown.ToLower().CompareTo("(unknown)") != 0 ? identity.hometown : identity.lastName;
		// The three levels are summed and divided by 30, so levels 4, 5 and 6 give 0.5.
		digitalIndicator.Value = ((identity.carryLevel + identity.resistLevel + identity.speedLevel) / 30f);
		
			
		// The literal string "(null)" is treated as having no id.
		isFbFriend = !string.IsNullOrEmpty (identity.facebookUserId) && identity.facebookUserId.CompareTo ("(null)") != 0;

		if (isFbFriend == true
			&& FacebookImageCache.Instance != null) {
			FacebookImageCache.Instance.UpdateLowResImage (identity.facebookUserId, OnNewImage);
		} 
	}
	
	void OnEnable ()
	{
		infoButton.OnClickEvent += OnInfoButton;
	}
	
	void OnDisable ()
	{
		infoButton.OnClickEvent -= OnInfoButton;
	}
	
	void OnDestroy ()
	{
			
	}
	
	void OnNewImage (Texture2D image)
	{
		// If no image arrives, the default sprite stays visible.
		if (image != null && imageTexture != null) {
			imageTexture.enabled = true;
			imageTexture.mainTexture = image;
			defaultImage.enabled = false;
		}
	}
		
	void OnInfoButton ()
	{
		GameObject dialog = EmployeeBadge.Create (badgeTemplate, identity);
		if (dialog != null) {
			dialog.transform.parent = MainMenuHud.Instance.anchorDialog;
			dialog.transform.localScale = Vector3.one;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localRotation = Quaternion.identity;
		}
	}
	
	public static GameObject Create (GameObject template, HumanIdentity identity, UIGrid attachTo)
	{
		GameObject cell = UnityEngine.Object.Instantiate (template) as GameObject;
		cell.transform.parent = attachTo.transform;
		cell.transform.localPosition = Vector3.zero;
		cell.transform.localRotation = Quaternion.identity;
		cell.transform.localScale = Vector3.one;

		IdentityCell identityCell = cell.GetComponent<IdentityCell>();
		if (identityCell != null) {
			identityCell.identity = identity;
		} 
		
		return cell;
	}	

}
