using UnityEngine;

/// <summary>
/// The behaviour of the wheels, bars and seesaws; ItemTypes.CreteItem sets their options.
/// </summary>
public class SingleWheelBehaviourScript : WheelItemBehaviour {
}
