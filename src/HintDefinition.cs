/*
 * Serializable hint data (key, maximum show count, text, info title and description, kill timer
 * and the name of a scene object to look at) with a copy constructor, collected in a
 * ScriptableObject list asset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class HintDefinition
{
	public string key;
	public int maxCount=1;
	
	public string hintText;
	public string hintInfoTitle;
	public string hintInfoDesc;
	
	public float killTimer;
	public string hintLookAtGameObjectName;
	public HintDefinition(HintDefinition rhs)
	{
		key = rhs.key;
		maxCount = rhs.maxCount;

		hintText = rhs.hintText;
		hintInfoTitle = rhs.hintInfoTitle;
		hintInfoDesc = rhs.hintInfoDesc;
		
		killTimer = rhs.killTimer;
		hintLookAtGameObjectName = rhs.hintLookAtGameObjectName;
	}
}



public class HintList : ScriptableObject
{
        public List<HintDefinition> hints;
}
