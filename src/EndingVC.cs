using UnityEngine;

/// <summary>
/// The game's ending.
/// </summary>
public class EndingVC : MonoBehaviour
{
	void Awake()
	{
		g.ending_vc = this;
	}
}
