using UnityEngine;
using System.Collections.Generic;

public class TutorialScript : ScriptableObject
{
	public List<TutorialStep> steps; // define in Unity UI
}
