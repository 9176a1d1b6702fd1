using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns the mouse and the touches into one list of pointers. Each pointer is handed to the part
/// under it when it starts and keeps that part until it is released; a pointer that holds no part
/// moves the camera rig.
/// </summary>
public class MyInput {

	public class MyTouch {
		public Vector2 position;
		public Vector2 deltaPosition;
		public int id;
		public WheelItemBehaviour item;
	}

	/// <summary>
	/// The mouse counts as the pointer with id -1, and only while no touch is given, because a
	/// touch screen also reports its first finger as the mouse.
	/// </summary>
	const int mouseId = -1;

	public static List<MyTouch> touches = new List<MyTouch>();

	static MyTouch FindTouch(int id) {
		foreach (MyTouch touch in touches) {
			if (touch.id == id) {
				return touch;
			}
		}
		return null;
	}

	/// <summary>
	/// The first item of the level under the point, skipping the ones that another item marked as
	/// an obstacle covers; null when there is none.
	/// </summary>
	static WheelItemBehaviour ItemAt(Vector2 position) {
		if (Level.level == null) {
			return null;
		}
		foreach (WheelItemBehaviour item in Level.level.items) {
			if (item.gameObject.activeInHierarchy && item.IsInputPointOver(position)) {
				bool ocluded = false;
				foreach (WheelItemBehaviour obstacle in Level.level.items) {
					if (obstacle != item && obstacle.gameObject.activeInHierarchy && obstacle.IsOcludedPoint(position)) {
						ocluded = true;
					}
				}
				if (!ocluded) {
					return item;
				}
			}
		}
		return null;
	}

	public static void Refresh() {
		List<int> ids = new List<int>();
		List<Vector2> positions = new List<Vector2>();
		if (Input.touches.Length > 0) {
			foreach (Touch touch in Input.touches) {
				if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
					ids.Add(touch.fingerId);
					positions.Add(touch.position);
				}
			}
		} else if (Input.GetMouseButton(0)) {
			ids.Add(mouseId);
			positions.Add(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
		}

		// Released pointers let go of their items first.
		for (int i = touches.Count - 1; i >= 0; i--) {
			if (!ids.Contains(touches[i].id)) {
				if (touches[i].item != null) {
					touches[i].item.OnInputPointUp();
				}
				touches.RemoveAt(i);
			}
		}

		for (int i = 0; i < ids.Count; i++) {
			MyTouch touch = FindTouch(ids[i]);
			if (touch == null) {
				touch = new MyTouch();
				touch.id = ids[i];
				touch.position = positions[i];
				touch.deltaPosition = Vector2.zero;
				touches.Add(touch);
				touch.item = ItemAt(positions[i]);
				if (touch.item != null) {
					touch.item.OnInputPointDown(positions[i]);
				}
			} else {
				touch.deltaPosition = positions[i] - touch.position;
				touch.position = positions[i];
				if (touch.item != null) {
					touch.item.OnInputPointDrag(positions[i]);
				}
			}
		}
	}

	/// <summary>
	/// Point where the camera's ray through a screen point crosses the plane z = 0.
	/// </summary>
	static Vector3 WorldPoint(Vector2 screenPoint) {
		Ray ray = Camera.main.ScreenPointToRay(screenPoint);
		return ray.GetPoint(-ray.origin.z / ray.direction.z);
	}

	public static void UpdateCamera() {
		Transform rig = Camera.main.transform.parent;
		if (touches.Count == 1 && touches[0].item == null) {
			// The rig moves by the world step of the pointer, backwards, so the point that was
			// under the pointer stays under it.
			Vector3 step = WorldPoint(touches[0].position - touches[0].deltaPosition) - WorldPoint(touches[0].position);
			rig.position = rig.position + new Vector3(step.x, step.y, 0f);
		} else if (touches.Count == 2) {
			float spread = (touches[0].position - touches[1].position).magnitude;
			float oldSpread = (touches[0].position - touches[0].deltaPosition - touches[1].position + touches[1].deltaPosition).magnitude;
			if (spread > 0f && oldSpread > 0f) {
				// The distance to the plane z = 0 shrinks in the ratio of the spreads, so what lies
				// between the two pointers stays between them.
				float distance = -Camera.main.transform.position.z;
				rig.Translate(new Vector3(0f, 0f, distance * (1f - oldSpread / spread)));
			}
		}
	}

	public static bool AnyObjectHolded() {
		foreach (MyTouch touch in touches) {
			if (touch.item != null) {
				return true;
			}
		}
		return false;
	}
}
