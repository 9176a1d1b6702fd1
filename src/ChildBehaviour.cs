using UnityEngine;

/// <summary>
/// Put on each direct child of a part by WheelItemBehaviour.InitItem, pointing back to the part.
/// </summary>
public class ChildBehaviour : MonoBehaviour {
	public WheelItemBehaviour mainTransformBehaviour;
}
