/*
 * Tracks which scene objects a civilian may be sent to by using GameObject tags as state:
 * "Resource" marks an object as scheduled, "InactiveResource" marks it as unscheduled, and objects
 * tagged "Jar" are never retagged. The add, remove and reconsider methods look objects up by name
 * with GameObject.Find, so names are the handles passed around. When the HUD reports a selected
 * civilian, OnCivilianSelected shows action icons on resources, jars and waypoints, spacing them
 * so icons do not crowd each other.
 */
using UnityEngine;
using System.Collections.Generic;

public class AICivilianCoordinator : MonoBehaviour
{
    /// <summary>
    /// Subscribes to the HUD's civilian-selection event only when a HUD instance exists; OnDisable
    /// removes the same handler.
    /// </summary>
    void OnEnable()
    {
        HudInterface hudInterface = HudInterface.Instance;
        if (hudInterface != null)
        {
            hudInterface.CivilianSelectedEvent += OnCivilianSelected;
        }
    }

    void OnDisable()
    {
        HudInterface hudInterface = HudInterface.InstanceOrNull;
        if (hudInterface != null)
        {
            hudInterface.CivilianSelectedEvent -= OnCivilianSelected;
        }
    }
    
    /// <summary>
    /// Schedules a named object by retagging it "Resource", unless it is a jar or no object has
    /// that name.
    /// </summary>
    public void AddResourceForConsideration( string resource )
    {
        GameObject go = GameObject.Find(resource);
        
        // Good enough, should not use scripting or we would use GetComponent<ResourceCollectable>()
        if ((go != null) && (go.tag.CompareTo("Jar") != 0))
        {
            go.tag = "Resource";
        }
    }
    
    /// <summary>
    /// Unschedules a named object by retagging it "InactiveResource"; jars keep their tag.
    /// </summary>
    public void RemoveResourceFromConsideration( string resource )
    {
        GameObject go = GameObject.Find(resource);
        
        // Good enough, should not use scripting or we would use GetComponent<ResourceCollectable>()
        if ((go != null) && (go.tag.CompareTo("Jar") != 0))
        {
            go.tag = "InactiveResource";
        }
    }
    
    /// <summary>
    /// Returns the names of every scheduled object and unschedules each one; passing the list to
    /// Reconsider later schedules them again.
    /// </summary>
    public List<string> GetAndRemoveConsiderations()
    {
        List<string> result = new List<string>();
        
        GameObject[] resources = GameObject.FindGameObjectsWithTag("Resource");
        foreach ( GameObject go in resources )
        {
            go.tag = "InactiveResource";
            result.Add( go.name );
        }
        
        return result;
    }
    
    /// <summary>
    /// Same scan as GetAndRemoveConsiderations but leaves the tags unchanged.
    /// </summary>
    public List<string> GetConsiderations()
    {
        List<string> result = new List<string>();
        
        GameObject[] resources = GameObject.FindGameObjectsWithTag("Resource");
        foreach ( GameObject go in resources )
        {
            result.Add( go.name );
        }
        
        return result;
    }
    
    /// <summary>
    /// Names that no longer resolve to an object are skipped.
    /// </summary>
    public void Reconsider( List<string> considerations )
    {
        foreach ( string resourceName in considerations )
        {
            GameObject go = GameObject.Find(resourceName);
            
            // Good enough, should not use scripting or we would use GetComponent<ResourceCollectable>()
            if ((go != null) && (go.tag.CompareTo("Jar") != 0))
            {
                go.tag = "Resource";
            }
        }
    }
    
    public void Reconsider( string consideration )
    {
        GameObject go = GameObject.Find(consideration);
        
        // Good enough, should not use scripting or we would use GetComponent<ResourceCollectable>()
        if ((go != null) && (go.tag.CompareTo("Jar") != 0))
        {
            go.tag = "Resource";
        }
    }

    /// <summary>
    /// Lower-casing the tag makes the match case-insensitive, so "Resource" and "RESOURCE" both
    /// count as scheduled.
    /// </summary>
    public static bool IsResourceScheduled(GameObject obj)
    {
        return (obj.tag.ToLower().CompareTo("resource") == 0);
    }


    /// <summary>
    /// Adds a tier base to the collectable's value so type outranks value: a scalp worth 50 scores
    /// 1,000,050, which sorts ahead of credits worth 500 at 100,500. The tiers hold only while
    /// values stay below the gap between bases.
    /// </summary>
    private static int ScoreCollectable( GameObject go )
    {
        ResourceCollectable rc = go.GetComponent<ResourceCollectable>();
        
        switch (rc.collectableType)
        {
            case ResourceCollectable.COLLECTABLE_TYPE.THE_JAR:
                return 2000000 + (int)rc.VALUE;

            case ResourceCollectable.COLLECTABLE_TYPE.CREDITS:
                return 100000 + (int)rc.VALUE;

            case ResourceCollectable.COLLECTABLE_TYPE.SCALP:
                return 1000000 + (int)rc.VALUE;

            case ResourceCollectable.COLLECTABLE_TYPE.SUPPLIES:
                return 10000 + (int)rc.VALUE;

            case ResourceCollectable.COLLECTABLE_TYPE.UPGRADE:
                return 1000 + (int)rc.VALUE;
        }

        return (int)rc.VALUE;
    }
    
	public void OnCivilianSelected( GameObject civilian )
	{
        GameObject[] resources = GameObject.FindGameObjectsWithTag("Resource");
        GameObject[] inactiveResources = GameObject.FindGameObjectsWithTag("InactiveResource");
        
        List<GameObject> allResources = new List<GameObject>();
        allResources.AddRange(resources);
        allResources.AddRange(inactiveResources);
        
        // Subtracting x's score from y's sorts in descending score order, so the most valuable
        // resources claim their icon spot first.
        allResources.Sort( delegate(GameObject x, GameObject y)
        {
            // Want to return a negative number if x should be ordered before y.
            return ScoreCollectable(y) - ScoreCollectable(x);
        });
        
        List<GameObject> shownResources = new List<GameObject>();
        // Greedy spacing: a resource is shown only if no resource shown earlier is within 16
        // units, so a lower-scored resource near a better one loses its icon.
        foreach ( GameObject go in allResources )
        {
            bool show = true;
            foreach ( GameObject anotherResource in shownResources )
            {
                if ((anotherResource.transform.position-go.transform.position).magnitude < 16.0f)
                {
                    show = false;
                    break;
                }
            }
            
            if (show == true)
            {
                ResourceCollectable rc = go.GetComponent<ResourceCollectable>();
                rc.ShowActionIcon( civilian );
                shownResources.Add( go );
            }
        }
        
        // Jars are always shown and bypass the spacing check; they are not added to
        // shownResources, so they never hide a waypoint.
        GameObject[] jars = GameObject.FindGameObjectsWithTag("Jar");
        foreach ( GameObject jar in jars )
        {
                ResourceCollectable rc = jar.GetComponent<ResourceCollectable>();
                rc.ShowActionIcon( civilian );
        }
        
        // A waypoint is hidden when a shown resource lies within 16 units of it.
        Waypoint[] allWaypoints = FindObjectsOfType(typeof(Waypoint)) as Waypoint[];
        foreach ( Waypoint wp in allWaypoints )
        {
            bool show = true;
            foreach ( GameObject anotherResource in shownResources )
            {
                if ((anotherResource.transform.position-wp.transform.position).magnitude < 16.0f)
                {
                    show = false;
                    break;
                }
            }
            
            if (show == true)
            {
                wp.ShowActionIcon( civilian );
            }
        }
	}
}
