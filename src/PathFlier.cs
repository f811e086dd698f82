/*
 * Flies a transform along a list of waypoints, one frame at a time. Each frame, advanceTime spends
 * speed times speedScale times the timestep of distance: it moves past waypoints that are in range
 * or within reach, and otherwise moves along the current forward direction while turning toward
 * the current waypoint. When the last waypoint is reached, the completion callback runs once for
 * that path; SetWaypoints resets this. Store and Load keep speed, the waypoint index, the callback
 * flag and every waypoint as numbered subgroups.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PathFlier : MonoBehaviour,IPersistent {
	public float speed = 10;
	/// <summary>
	/// Multiplied by deltaT and by a distance factor in advanceTime, then clamped to a Slerp
	/// fraction between 0 and 1.
	/// </summary>
	public float turningGain = 3;  // per second;
	public float speedScale = 1;
	
	[NonSerialized]  // because otherwise the library freaks out
	public int currentWaypoint = 0;
	/// <summary>
	/// Makes the completion callback run only once for each path; SetWaypoints sets it back to
	/// false.
	/// </summary>
	bool pathCallbackFired = false;
	
	/// <summary>
	/// Radius within which a waypoint counts as reached and the index moves to the next one.
	/// </summary>
	public float nextWaypointDistance = 16;
	[NonSerialized]
	public float animSpeedScale = 1;
	
	Vector3[] wayPoints;
	
	// -----------------------------------------------------------------------
	// speed adjustment factors
	// -----------------------------------------------------------------------

	public float Speed {
	  // Effective speed; advanceTime recomputes speedScale from altitude every frame.
	  get { return speed*speedScale; }
	}
	
	// -----------------------------------------------------------------------
	// continuous-time and eventually-consistent state save/restore
	// -----------------------------------------------------------------------

	public bool Store(NVStore.NGroup toGroup) {
	  toGroup.AddValue("speed", speed);
	  toGroup.AddValue("speedScale", speedScale);
	  toGroup.AddValue("currentWaypoint", currentWaypoint);
	  // Stored as 1 or 0 because NGroup has no bool overload.
	  toGroup.AddValue("pathCallbackFired", pathCallbackFired ? 1 : 0);    
    
	  if (wayPoints != null) {
	    // we need to specially encode wayPoints {.x = , .y = , .z = } as they are not
	    // directly serializable.
	    NVStore.NGroup wayPointsGroup = toGroup.AddGroup("waypoints");
	    for (int i = 0; i < wayPoints.Length; ++i) {
	      // Each waypoint becomes a subgroup named by its index ("0", "1", ...) holding x, y and
	      // z.
	      NVStore.NGroup wayPointGroup = wayPointsGroup.AddGroup(i.ToString());
	      wayPointGroup.AddValue("x", wayPoints[i].x);
	      wayPointGroup.AddValue("y", wayPoints[i].y);
	      wayPointGroup.AddValue("z", wayPoints[i].z);
	    }
	  }
	  return true;
	}
  
	public bool Load(NVStore.NGroup fromGroup) {
	  speed = fromGroup.GetValueFloat("speed", 10.0f);
	  speedScale = fromGroup.GetValueFloat("speedScale", 1.0f);
	  currentWaypoint = fromGroup.GetValueInt("currentWaypoint", 0);
	  pathCallbackFired = fromGroup.GetValueInt("pathCallbackFired", 0) > 0 ? true : false;
    
	  NVStore.NGroup wayPointsGroup = fromGroup.GetGroup("waypoints");
	  if (wayPointsGroup != null) {
	    HashSet<string> children = wayPointsGroup.GetChildKeySet();
	    // The array size is taken from the child count, and indexes 0 to n-1 are looked up by
	    // name; a missing index stays at the zero vector.
	    wayPoints = new Vector3[children.Count];
	    for (int i = 0; i < children.Count; ++i) {
	      NVStore.NGroup wayPointGroup = wayPointsGroup.GetGroup(i.ToString());
	      if (wayPointGroup != null) {
		wayPoints[i] = new Vector3(wayPointGroup.GetValueFloat("x", 0.0f),
					   wayPointGroup.GetValueFloat("y", 0.0f),
					   wayPointGroup.GetValueFloat("z", 0.0f));
	      }
	    }
	  }
    
	  return true;
	}
	
	public void PostLoad() {
	}

	// -----------------------------------------------------------------------
	// path Callback
	// -----------------------------------------------------------------------

	public delegate void PathCompletionCallback();
	public PathCompletionCallback pathCompletionCallback;
	
	// -----------------------------------------------------------------------
	// Control flying directions
	// -----------------------------------------------------------------------
	public void SetWaypoints(Vector3[] path) {
	  // Starting a new path lets the callback fire again and begins at the first waypoint.
	  pathCallbackFired = false;
	  currentWaypoint = 0;
	  wayPoints = path;
	}

	void Update () {
	  float deltaT = Config.ToTimestep(Time.deltaTime);
	  advanceTime(deltaT);
	}
	
	public void advanceTime(float deltaT) {
		// With no path, the flier neither moves nor turns.
		if (wayPoints == null || wayPoints.Length == 0) {
			return;
	  }
	
		// Scale flight speed based on altitude to enhance the illusion of altitude
		float distanceToAdvance = speed * speedScale * deltaT;
	
		Vector3 representativeDirection = new Vector3(0,1,0);
		float representativeLength = 0;
		
		Vector3 stepPos = transform.position;
		
		// Each pass either skips a waypoint that is in range, snaps to a waypoint within reach, or
		// spends the rest of the distance moving forward.
		while(distanceToAdvance > 0 && currentWaypoint < wayPoints.Length) {
			representativeDirection = wayPoints[currentWaypoint] - stepPos;
			representativeLength = representativeDirection.magnitude;      
			// With the default radius of 16, a waypoint 10 units away counts as reached. If it is
			// not the last one, the loop moves on to the next without moving.
			if (representativeLength < nextWaypointDistance) {
				if (currentWaypoint+1 < wayPoints.Length) {
					currentWaypoint ++;
		  			continue;
				}	
				else if (! pathCallbackFired && pathCompletionCallback != null) {
		  			// invoke the callback before we stop moving!!
		  			pathCallbackFired = true;
		  			// The callback may call SetWaypoints and so replace or clear the path; the
		  			// check below stops the loop if the path is now empty or the index is out of
		  			// range.
		  			pathCompletionCallback();
					// traveling to the origin of callback will cause an exception
					// because the BuildingSpawner never gets called to set the waypoints
					if (wayPoints == null || wayPoints.Length == 0 
					|| currentWaypoint >= wayPoints.Length) {
			  			break;
					}
		  		}
			}
			// The waypoint is closer than the distance left, so the flier jumps to it and carries
			// the remainder on to the next waypoint.
			if (representativeLength < distanceToAdvance) {
				stepPos = wayPoints[currentWaypoint];
				currentWaypoint += 1;
		  	if (currentWaypoint >= wayPoints.Length) {
		    	// The index is held on the last waypoint instead of moving past the end.
		    	currentWaypoint = wayPoints.Length-1;
          if (!pathCallbackFired && pathCompletionCallback != null) {
                // invoke the callback before we stop moving!!
                pathCallbackFired = true;
                pathCompletionCallback();
                distanceToAdvance = 0;
			  // traveling to the origin of callback will cause an exception
			  // because the BuildingSpawner never gets called to set the waypoints
			  if (wayPoints == null || wayPoints.Length == 0 
			  || currentWaypoint >= wayPoints.Length) {
				  break;
			  }
			}
			}
		  // A zero-length step uses up all the remaining distance; otherwise distanceToAdvance
		  // would never shrink and the loop would not end.
		  distanceToAdvance -= (representativeLength > 0 ? representativeLength : distanceToAdvance);
			}
		  else {
		  	// Moves along the current heading and not straight at the waypoint; the rotation below
		  	// bends the heading toward it over later frames.
		  	stepPos += transform.forward * distanceToAdvance;
		  distanceToAdvance = 0;
		  }
		}
	
		
		// Example: rising 1 unit while covering 2 units horizontally gives upDownFactor 0.5, so
		// animSpeedScale becomes 1.5. Horizontal length 0 is treated as 1 to avoid dividing by
		// zero.
		Vector3 destinationDirection = stepPos - transform.position;
		
		float upLength = destinationDirection.y;
		destinationDirection.y = 0;
		float forwardLength = destinationDirection.magnitude;
		if (forwardLength == 0.0f)
			forwardLength = 1.0f;
		float upDownFactor = upLength/forwardLength;
		
		// Changing speed based on altitude boosts the illusion of movement
		// in altitude.
		speedScale = Mathf.Clamp(1 + (75 - this.transform.position.y)/75.0f,0.5f, 1.2f);
		// speedScale, set on the line above, comes from 1 + (75 - y)/75: at y=0 it would be 2 and
		// is clamped to 1.2; at y=75 it is 1; at y=150 it would be 0 and is clamped to 0.5.
		animSpeedScale = Mathf.Clamp(1 + upDownFactor, 0.2f, 2.0f);
		
		if (forwardLength > 0.1f) {  
			// More mobile = slower turning.
			float scaledTurningGain = 128 / Mathf.Clamp (representativeLength,2.0f,128.0f); 
		
			// The distance factor is 128 divided by the distance to the waypoint, clamped to
			// 2..128. At 16 units this gives 8, so with turningGain 3 and deltaT 0.02 the Slerp
			// fraction is 0.48; nearer waypoints make the flier turn faster.
			this.transform.rotation = Quaternion.Slerp(this.transform.rotation, 
			Quaternion.LookRotation(representativeDirection.normalized), 
			Mathf.Clamp(deltaT * turningGain * scaledTurningGain,0f,1f));
		}
		
	  // The position is written once, after the loop, so the direction calculations above can
	  // compare against the old position.
	  transform.position = stepPos;
	}

	
	// -----------------------------------------------------------------------
	// Control flying directions
	// -----------------------------------------------------------------------
	public bool Goto(string targetTag) {
		return false;
	}

	public bool Goto(Vector3[] targets) {
		SetWaypoints(targets);
		return true;
	}

	public bool Goto(Vector3 position) {
		SetWaypoints(new Vector3[]{position});
		return true;
	}

	public bool GotoGameObject(string gameObjectName) {
		return false;
	}
	
	public bool willMove() {
    return (wayPoints != null && currentWaypoint < wayPoints.Length);
  }
  
  public void normalizeSpeed(float factor) {
    // The factor multiplies the base speed each time, so repeated calls compound.
    speed *= factor;
  }
  
  public void SetCompletionCallback(PathCompletionCallback _pathCompletionCallback) {
    pathCompletionCallback = _pathCompletionCallback;
  }
}
