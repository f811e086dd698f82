/*
 * Plain serializable record pairing a message text with its display color, duration and integer
 * priority.
 */
using UnityEngine;

[System.Serializable]
public class HudMessage {
	public string message;
	public Color color;
	public float duration;
	public int priority;
	
	public HudMessage(string _message, Color _color, float _duration, int _priority) {
		message = _message;
		color = _color;
		duration = _duration;
		priority = _priority;
	}
}
