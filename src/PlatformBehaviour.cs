using UnityEngine;
using System.Globalization;

/// <summary>
/// One prefab serves every platform; its length along local X comes from the type name, so
/// "Platform1.5" is 1.5 long.
/// </summary>
public class PlatformBehaviour : WheelItemBehaviour {

	/// <summary>
	/// Runs on every InitItem, because a recycled platform may come back under another name.
	/// </summary>
	public override void InitItem() {
		base.InitItem();
		float length = float.Parse(itemType.Substring(8), NumberStyles.Float, CultureInfo.InvariantCulture);
		transform.localScale = new Vector3(length, transform.localScale.y, transform.localScale.z);
	}
}
