/*
 * One passenger seat on the confirm panel, holding at most one HumanIdentity. Start reads the
 * collider to decide whether the slot is usable, and if so fades in a black "SELECT" placeholder
 * after a delay. FillSlot, or a click on an empty slot, seats an identity. A click on a full slot
 * returns the identity to the panel's list as a new cell and empties the seat. DisableSlot turns
 * the collider off, which blocks clicks and makes FillSlot refuse.
 */
using UnityEngine;

public class UIButtonPassengerSlot : MonoBehaviour
{
    public ConfirmPanel panel;
    
    private HumanIdentity identity;
    /// <summary>
    /// Cached in Start from the first child UISprite and UILabel; they are null before Start, which
    /// DisableSlot checks.
    /// </summary>
    UISprite sprite;
    UILabel label;
    
    public HumanIdentity Identity
    {
        get
        {
            return identity;
        }
    }
    
    // Use this for initialization
    void Start()
    {
        sprite = GetComponentInChildren<UISprite>();
        label = GetComponentInChildren<UILabel>();
        
        // A collider already disabled before Start marks the slot as unavailable.
        if(collider.enabled == false)
        {
            DisableSlot();
        }
        else
        {
            sprite.enabled = true;
            label.enabled = true;
            label.text = "SELECT";
            
            sprite.color = Color.clear;
            // Sprite and label start clear and fade in once over 0.4 seconds after a 3-second
            // delay.
            TweenColor colorTween = TweenColor.Begin(sprite.gameObject, 0.4f, Color.black);
            colorTween.style = UITweener.Style.Once;
            colorTween.delay = 3f;
            
            label.color = Color.clear;
            TweenColor textTween = TweenColor.Begin(label.gameObject, 0.4f, Color.white);
            textTween.style = UITweener.Style.Once;
            textTween.delay = 3f;
        }
    }

    public void DisableSlot()
    {
        collider.enabled = false;
        
        // Called before Start, this only disables the collider; Start then sees it and hides the
        // visuals itself.
        if(sprite != null)
        {
            sprite.enabled = false;
            label.enabled = false;
        }
    }
    
    public bool FillSlot(HumanIdentity _identity)
    {
        // Refuses when the slot is disabled or occupied, returning false so the caller knows the
        // identity was not seated.
        if(collider.enabled == true && identity == null)
        {
            identity = _identity;
            
            sprite.enabled = true;
            label.enabled = true;
            label.text = identity.firstName;
            // A pending fade tween is removed so it cannot later overwrite the colour set here.
            if (sprite.GetComponent<TweenColor>() != null)
            {
                Destroy(sprite.GetComponent<TweenColor>());
            }
            {
                sprite.color = Color.white;
            }
            return true;
        }
        return false;
    }

    void OnClick()
    {
        if(identity == null)
        {
            // A null passenger from the panel leaves the slot empty and unchanged.
            identity = panel.GetPassenger();
            
            if(identity != null)
            {
                sprite.enabled = true;
                label.enabled = true;
                label.text = identity.firstName;
                
                if (sprite.GetComponent<TweenColor>() != null)
                {
                    Destroy(sprite.GetComponent<TweenColor>());
                }
                {
                    sprite.color = Color.white;
                }
            }
        }
        else
        {
            // The seated identity goes back as a new cell in the panel's list, the list is
            // repositioned to include it, and the slot reverts to a black "SELECT" placeholder.
            IdentityCell.Create(panel.identityCellTemplate, identity, panel.identitiesRoot);
            identity = null;
            sprite.enabled = true;
            panel.identitiesRoot.Reposition();
            label.enabled = true;
            label.text = "SELECT";
            
            if (sprite.GetComponent<TweenColor>() != null)
            {
                Destroy(sprite.GetComponent<TweenColor>());
            }
            {
                sprite.color = Color.black;
            }
        }
    }
}
