using UnityEngine;

/// <summary>
/// Holds one song clip as a component.
/// </summary>
public class Toon : MonoBehaviour {
	public AudioClip toon;
}
