using UnityEngine;

public class RadialMenuBase : IgnoreTimeScale {

    public float radius = 0;
    public float RADIUS_EXPANDED = 80;	// Good for old Radial Menu

    public float menuSpreadSpeed = 15.0f;
	
	public delegate void RadialMenuDelegate();
	public event RadialMenuDelegate radialMenuDirty;

	protected delegate void UpdateAnimation();
	protected UpdateAnimation updateAnimation;

	protected virtual void Start() {
		
		// EUI-207 make sure the menu is always created closed
		// then start expanding. this prevents odd flickering
		// from beginning at RADIUS_EXPANDED, then expanding again
		// if the animation happens to start a frame behind
		radius = 0;
		
		// Begin at start animation
		updateAnimation = UpdateExpand;

		// need to do this so that the radial menu will take 
		// the mouse event that triggered its popup and won't
		// let it go through
		
		Update();

	}
	

	
	protected virtual void Update() {
        if(updateAnimation != null) {
            updateAnimation();
        } else {
			UpdateRealTimeDelta();
        }
		
	}
	

	
	protected virtual void LateUpdate() {
		
    }
	

	
	protected void UpdateExpand() {
		
		// Update the radius
		if(radius < RADIUS_EXPANDED) {
			radius += (RADIUS_EXPANDED - radius) * UpdateRealTimeDelta() * menuSpreadSpeed;
			if(radius > (RADIUS_EXPANDED - 0.5f)) {
				radius = RADIUS_EXPANDED;
				updateAnimation = null;
			}
		}
		if(radialMenuDirty != null) {
			radialMenuDirty();
		}
	}
	
	protected void UpdateCollapse() {
		if(radius >= 0) {
			radius -= UpdateRealTimeDelta() * menuSpreadSpeed * 30.0f;
			if(radius < 0) {
				radius = 0;
				Destroy(gameObject);
			}
		}
		if(radialMenuDirty != null) {
			radialMenuDirty();
		}
	}
	
	public virtual void AnimatedDestroy() {
		radius = RADIUS_EXPANDED - 2;
		updateAnimation = UpdateCollapse;
    }
}
