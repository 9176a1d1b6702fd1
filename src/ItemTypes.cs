/*
 * Builds level items from a type string and keeps pools of removed items so they can be reused.
 * One scene instance stores itself in a static field during Start. Every static method then reads
 * its prefab fields and level transform through that field, so any call other than LevelTransform
 * made before Start dereferences null. RecycleItem deactivates an item and files it under a type
 * group. CreteItem first asks CreateRecycledItem for the newest pooled item of that group and
 * instantiates a prefab only when the pool is empty. Platform types with any suffix share one
 * group, so a pooled platform can come back under another platform name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemTypes : MonoBehaviour {

	/// <summary>
	/// Parent of every freshly created item. SetActivePlayTime toggles it and ResetPosition moves
	/// it, and both act on all items under it.
	/// </summary>
	public Transform level;
	/// <summary>
	/// Gates the 2D branches in CreteItem. When it is false, only GlassPane, Column1, the holders
	/// and the arrows can be made, and every other type gives null.
	/// </summary>
	public bool use2d;
    /// <summary>
    /// Each 2D prefab field is read by exactly one branch of CreteItem. A field left unassigned
    /// makes Instantiate throw for that type.
    /// </summary>
    public Transform wheel1_2d;
    public Transform wheel2_2d;
    public Transform wheel3_2d;
    public Transform iceWheel1_2d;
    public Transform iceWheel2_2d;
    public Transform iceWheel3_2d;
    public Transform magWheel1_2d;
    public Transform fixedWheel1_2d;
    public Transform fixedWheel2_2d;
    public Transform fixedWheel3_2d;
    public Transform flyWheel4_2d;
    public Transform bar4_2d;
    public Transform bar5_2d;
    public Transform bar6_2d;
    public Transform iceBar4_2d;
    public Transform iceBar5_2d;
    public Transform iceBar6_2d;
    public Transform seesaw4_2d;
    public Transform seesaw5_2d;
    public Transform seesaw6_2d;
    public Transform door1_2d;
    public Transform door2_2d;
    public Transform platformUni_2d;
    public Transform jack1_2d;
    public Transform engine1_2d;
    /// <summary>
    /// These prefabs are made whether or not use2d is set.
    /// </summary>
    public Transform glassPane;
    public Transform column1;
    public Transform holder11;
    public Transform holder12;
    public Transform holder13;
    public Transform holder15;
    public Transform holder18;
    public Transform holder21;
    public Transform holder23;
    public Transform holder24;
    public Transform flywheelHolder;
    public Transform flywheelHolderNarrow;
    public Transform arrow;
    public Transform arrow45r;
	
	static private ItemTypes itemTypes;

	/// <summary>
	/// Index-aligned with recycledTypeGroups: the list at index i holds the pooled items of the
	/// group named at index i. Each inner list is used as a stack.
	/// </summary>
	static List< List<WheelItemBehaviour> > recycledItems = new List< List<WheelItemBehaviour> >();
	/// <summary>
	/// Groups are only ever appended here, or removed all at once by Start together with
	/// recycledItems, so the two lists never fall out of step.
	/// </summary>
	static StringList recycledTypeGroups = new StringList ();

	public static Transform LevelTransform {
		get {
			// Unity's bool conversion is false both when no instance is registered and when it has
			// been destroyed, so this getter gives null rather than throwing.
			if (itemTypes)
				return itemTypes.level;
			return null;
		}
	}
	
	// Use this for initialization
	void Start () {
		// If several ItemTypes components run Start, the last one becomes the instance every
		// static method uses.
		itemTypes = this;
		// The pools of an earlier scene hold its destroyed items.
		recycledItems.Clear();
		recycledTypeGroups.Clear();
	}
	
	// Update is called once per frame
	void Update () {
	}

    static public void SetActivePlayTime(bool active)
    {
        // Deactivating the level also hides every item parented under it, because children inherit
        // the active state.
        itemTypes.level.gameObject.SetActive(active);
    }

    static public bool GetActivePlayTime()
    {
        // activeSelf reports only the level's own flag, not whether its parents are active.
        return itemTypes.level.gameObject.activeSelf;
    }

    static string ItemTypeGroup (string itemType) {
		// The length check keeps Substring from throwing on names shorter than 8 characters.
		// "PlatformX" has length 9 and maps to "AnyPlatform", while "Platform" alone has length 8
		// and stays its own group. This is the same test CreteItem uses to pick the platform
		// prefab.
		if (itemType.Length > 8 && itemType.Substring(0,8)=="Platform") {
			return "AnyPlatform";
		}
		return itemType;
	}

	/// <summary>
	/// Puts a removed item into the pool for its type group instead of destroying it. The item
	/// stays parented where it was, so a reused item comes back under the same level transform. The
	/// lists are static; Start empties them for a new scene.
	/// </summary>
	static public void RecycleItem (WheelItemBehaviour item) {
		string typeGroup = ItemTypeGroup(item.itemType);
		// The group name is looked up, not the exact type, so types that share a group share one
		// pool.
		int itemTypeIndex = recycledTypeGroups.IndexOf (typeGroup);
		if (itemTypeIndex == -1) {
			// Count read before the Add becomes the new group's index, and it matches the inner
			// list appended just after.
			itemTypeIndex = recycledTypeGroups.Count;
			recycledTypeGroups.Add (typeGroup);
			recycledItems.Add(new List<WheelItemBehaviour>());
		}
		// Pushed onto the end. CreateRecycledItem pops from the end, so the item recycled last is
		// reused first.
		recycledItems[itemTypeIndex].Add (item);

		// A pooled item stops taking part in collisions and gets its default constraints back, so
		// a reused one starts from them.
		if (item.GetComponent<Rigidbody> () != null) {
			item.GetComponent<Rigidbody> ().detectCollisions = false;
			item.GetComponent<Rigidbody> ().constraints = item.defaultConstranits;
		}
		// An inactive object is hidden and gets no update calls while it waits in the pool.
		item.gameObject.SetActive (false);

		// An item on layer 10 goes back to layer 0, Unity's default layer, so a reused item starts
		// on that layer. Items on any other layer keep theirs.
		if (item.gameObject.layer == 10) {
			item.gameObject.layer = 0;
		}
	}

	/// <summary>
	/// Returns null when the group has never been recycled or its pool is empty; CreteItem takes
	/// that as the signal to instantiate.
	/// </summary>
	static WheelItemBehaviour CreateRecycledItem (string itemType) {
		int itemTypeIndex = recycledTypeGroups.IndexOf (ItemTypeGroup (itemType));
		if (itemTypeIndex != -1 && recycledItems[itemTypeIndex].Count > 0) {
			WheelItemBehaviour newItem = recycledItems[itemTypeIndex][recycledItems[itemTypeIndex].Count-1];
			recycledItems[itemTypeIndex].RemoveAt (recycledItems[itemTypeIndex].Count-1);
			// The type is overwritten because the pooled item may have been recycled under a
			// different name of the same group, such as another platform.
			newItem.itemType = itemType;
			// Collisions are turned back on, and a non-kinematic body loses any motion it had when
			// it was pooled.
			if (newItem.GetComponent<Rigidbody> () != null) {
				newItem.GetComponent<Rigidbody>().detectCollisions = true;
				if (newItem.GetComponent<Rigidbody>().isKinematic == false) {
					newItem.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0, 0);
					newItem.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
				}
			}
			// The same reset for 2D bodies, applied only when the body is not kinematic.
			if (newItem.GetComponent<Rigidbody2D> () != null && newItem.GetComponent<Rigidbody2D>().isKinematic == false) {
				newItem.GetComponent<Rigidbody2D>().angularVelocity = 0;
				newItem.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
			}
			newItem.gameObject.SetActive(true);
			// In edit mode a reused item goes to the world origin with no rotation. Outside edit
			// mode it keeps the pose it had when it was recycled.
			if (EditMenu.EditMode()){
				newItem.transform.position = new Vector3(0, 0, 0);
				newItem.transform.rotation = Quaternion.identity;
			}
			// InitItem runs on this path and on the instantiate path alike, so per-item setup
			// belongs there.
			newItem.InitItem();
			return newItem;
		}
		return null;
	}
	
	/// <summary>
	/// Returns a pooled item when one exists for the type group. Otherwise it instantiates the
	/// matching prefab, adds the behaviour component, sets its options, parents it under the level
	/// and initialises it; null for a type that it cannot make.
	/// </summary>
	static public WheelItemBehaviour CreteItem(string itemType) {
		
		// A reused item is returned at once. It skips the parenting below because it is still
		// under the level.
		WheelItemBehaviour item = CreateRecycledItem (itemType);
		if (item != null) {
			return item;
		}

		Transform prefab = null;
		// Branches are tested in order and the first match wins. The spawn height differs by type,
		// for example y 3 for Wheel3, y 4 for FlyWheel4 and y 0 for Jack1 and Engine1.
		if (itemType == "Wheel1" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.wheel1_2d, new Vector3(0, 1, 0), Quaternion.identity);
			// AddComponent runs the new component's Awake immediately, so the flags set after it
			// are seen only by InitItem and later code.
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.isMoveable = true;
			item.isMagnetic = true;
			// For wheels the radius follows the digit in the type name: 1 for Wheel1, 2 for
			// Wheel2, 3 for Wheel3.
			item.radius = 1;
		}
		else if (itemType == "Wheel2" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.wheel2_2d, new Vector3(0, 1, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.isMoveable = true;
			item.isMagnetic = true;
			item.radius = 2;
		}
		else if (itemType == "Wheel3" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.wheel3_2d, new Vector3(0, 3, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.isMoveable = true;
			item.isMagnetic = true;
			item.radius = 3;
		}
		else if (itemType == "IceWheel1" && itemTypes.use2d)
        {
            // Ice wheels are set up like plain wheels except that isMagnetic stays unset.
            prefab = (Transform)Instantiate(itemTypes.iceWheel1_2d, new Vector3(0, 1, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.isMoveable = true;
			item.radius = 1;
		}
		else if (itemType == "IceWheel2" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.iceWheel2_2d, new Vector3(0, 2, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.isMoveable = true;
			item.radius = 2;
		}
		else if (itemType == "IceWheel3" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.iceWheel3_2d, new Vector3(0, 3, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.isMoveable = true;
			item.radius = 3;
		}
		else if (itemType == "MagWheel1" && itemTypes.use2d)
        {
            // Adds isSelfMagnetic on top of the plain wheel flags. It spawns at y 2 but has radius
            // 1.
            prefab = (Transform)Instantiate(itemTypes.magWheel1_2d, new Vector3 (0, 2, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.isMoveable = true;
			item.isMagnetic = true;
			item.isSelfMagnetic = true;
			item.radius = 1;
		}
		else if (itemType == "FixedWheel1" && itemTypes.use2d)
        {
            // Fixed wheels are not marked moveable. They join transmission groups instead.
            prefab = (Transform)Instantiate(itemTypes.fixedWheel1_2d, new Vector3(0, 1, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.withTransmissionGroups = true;
			item.isMagnetic = true;
			item.radius = 1;
		}
		else if (itemType == "FixedWheel2" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.fixedWheel2_2d, new Vector3(0, 2, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.withTransmissionGroups = true;
			item.isMagnetic = true;
			item.radius = 2;
		}
		else if (itemType == "FixedWheel3" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.fixedWheel3_2d, new Vector3(0, 3, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.withTransmissionGroups = true;
			item.isMagnetic = true;
			item.radius = 3;
		}
		else if (itemType == "FlyWheel4" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.flyWheel4_2d, new Vector3 (0, 4, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.withTransmissionGroups = true;
			item.isMagnetic = true;
			item.radius = 4;
		}
		else if (itemType == "Bar4" && itemTypes.use2d)
        {
            // Bar4, Bar5 and Bar6 differ only in prefab. Each is rotable with a rotation limit and
            // constraints, has slow motion disabled by default, and transmits Movement.
            prefab = (Transform)Instantiate(itemTypes.bar4_2d, new Vector3(0, 1, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.withRotableOption = true;
			item.withRotationLimit = true;
			item.withConstraints = true;
			item.defaultDisableSlowMotion = true;
			item.withTransmissionGroups = true;
			item.transmissionType = WheelItemBehaviour.TransmissionType.Movement;
		}
		else if (itemType == "Bar5" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.bar5_2d, new Vector3(0, 1, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.withRotableOption = true;
			item.withRotationLimit = true;
			item.withConstraints = true;
			item.defaultDisableSlowMotion = true;
			item.withTransmissionGroups = true;
			item.transmissionType = WheelItemBehaviour.TransmissionType.Movement;
		}
		else if (itemType == "Bar6" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.bar6_2d, new Vector3(0, 1, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.withRotableOption = true;
			item.withRotationLimit = true;
			item.withConstraints = true;
			item.defaultDisableSlowMotion = true;
			item.withTransmissionGroups = true;
			item.transmissionType = WheelItemBehaviour.TransmissionType.Movement;
		}
		else if (itemType == "IceBar4" && itemTypes.use2d)
        {
            // Ice bars keep the rotation and constraint options of bars but set no slow-motion or
            // transmission options.
            prefab = (Transform)Instantiate(itemTypes.iceBar4_2d, new Vector3(0, 1, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.withRotableOption = true;
			item.withRotationLimit = true;
			item.withConstraints = true;
		}
		else if (itemType == "IceBar5" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.iceBar5_2d, new Vector3(0, 1, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.withRotableOption = true;
			item.withRotationLimit = true;
			item.withConstraints = true;
		}
		else if (itemType == "IceBar6" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.iceBar6_2d, new Vector3(0, 1, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.withRotableOption = true;
			item.withRotationLimit = true;
			item.withConstraints = true;
		}
		else if (itemType == "Seesaw4" && itemTypes.use2d)
        {
            // Seesaws set only a rotation limit, with the 2D limit relaxed.
            prefab = (Transform)Instantiate(itemTypes.seesaw4_2d, new Vector3(0, 1, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.withRotationLimit = true;
			item.relax2dRotationLimit = true;
		}
		else if (itemType == "Seesaw5" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.seesaw5_2d, new Vector3(0, 1, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.withRotationLimit = true;
			item.relax2dRotationLimit = true;
		}
		else if (itemType == "Seesaw6" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.seesaw6_2d, new Vector3(0, 1, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<SingleWheelBehaviourScript>();
			item.withRotationLimit = true;
			item.relax2dRotationLimit = true;
		}
		else if (itemType == "Door1" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.door1_2d, new Vector3(0, 1, 0), Quaternion.identity);
			// Doors use the base behaviour class with a rotation limit, transmission groups and a
			// radius of 1 for Door1 and 2 for Door2.
			item = prefab.gameObject.AddComponent<WheelItemBehaviour>();
			item.withRotationLimit = true;
			item.withTransmissionGroups = true;
			item.radius = 1;
		}
		else if (itemType == "Door2" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.door2_2d, new Vector3(0, 1, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<WheelItemBehaviour>();
			item.withRotationLimit = true;
			item.withTransmissionGroups = true;
			item.radius = 2;
		}
		
		else if (itemType.Length > 8 && itemType.Substring(0,8)=="Platform" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.platformUni_2d, new Vector3(0, 1, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<PlatformBehaviour>();
		}
		else if (itemType == "Jack1" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.jack1_2d, new Vector3(0, 0, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<JackBehaviour>();
			item.isMagnetic = true;
			item.withTransmissionGroups = true;
		}
		else if (itemType == "Engine1" && itemTypes.use2d)
        {
            prefab = (Transform)Instantiate(itemTypes.engine1_2d, new Vector3(0, 0, 0), Quaternion.identity);
			// Jack1 and Engine1 each get their own behaviour subclass, spawn at the origin, and
			// are magnetic with transmission groups.
			item = prefab.gameObject.AddComponent<EngineBehaviourScript>();
			item.isMagnetic = true;
			item.withTransmissionGroups = true;
		}
		else if (itemType == "GlassPane")
        {
            prefab = (Transform)Instantiate(itemTypes.glassPane, new Vector3(0, 1, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<GlassBehaviour>();
			// Glass scales on X and Y and is marked as an obstacle.
			item.scaleType = EditMenu.ScaleType.ScaleXY;
			item.isObstacle = true;
		}
		else if (itemType == "Column1")
        {
            prefab = (Transform)Instantiate(itemTypes.column1, new Vector3(0, 0, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<WheelItemBehaviour>();
			// Columns use the ScaleBindXYZ scale type.
			item.scaleType = EditMenu.ScaleType.ScaleBindXYZ;
		}
		else if (itemType == "FlywheelHolderNarrow")
        {
            prefab = (Transform)Instantiate(itemTypes.flywheelHolderNarrow, new Vector3(0, 0, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<WheelItemBehaviour>();
		}
		else if (itemType == "FlywheelHolder")
        {
            prefab = (Transform)Instantiate(itemTypes.flywheelHolder, new Vector3(0, 0, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<WheelItemBehaviour>();
		}
		else if (itemType == "Holder24")
        {
            prefab = (Transform)Instantiate(itemTypes.holder24, new Vector3(0, 0, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<WheelItemBehaviour>();
		}
		else if (itemType == "Holder23")
        {
            prefab = (Transform)Instantiate(itemTypes.holder23, new Vector3(0, 0, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<WheelItemBehaviour>();
		}
		else if (itemType == "Holder21")
        {
            prefab = (Transform)Instantiate(itemTypes.holder21, new Vector3(0, 0, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<WheelItemBehaviour>();
		}
		else if (itemType == "Holder18" || itemType == "WheelHolder18")
        {
            prefab = (Transform)Instantiate(itemTypes.holder18, new Vector3(0, 0, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<WheelItemBehaviour>();
		}
		else if (itemType == "Holder15")
        {
            prefab = (Transform)Instantiate(itemTypes.holder15, new Vector3(0, 0, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<WheelItemBehaviour>();
		}
		else if (itemType == "Holder13")
        {
            prefab = (Transform)Instantiate(itemTypes.holder13, new Vector3(0, 0, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<WheelItemBehaviour>();
		}
		else if (itemType == "Holder12")
        {
            prefab = (Transform)Instantiate(itemTypes.holder12, new Vector3(0, 0, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<WheelItemBehaviour>();
		}
		else if (itemType == "Holder11")
        {
            prefab = (Transform)Instantiate(itemTypes.holder11, new Vector3(0, 0, 0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<WheelItemBehaviour>();
		}
		else if (itemType == "Arrow")
        {
            prefab = (Transform)Instantiate(itemTypes.arrow, new Vector3(0,0,0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<WheelItemBehaviour>();
		}
		else if (itemType == "Arrow45r")
        {
            prefab = (Transform)Instantiate(itemTypes.arrow45r, new Vector3(0,0,0), Quaternion.identity);
			item = prefab.gameObject.AddComponent<WheelItemBehaviour>();
		}

		// No branch makes this type (or not without use2d): there is no item.
		if (item == null) {
			return null;
		}
		// The type string is stored before InitItem, so initialisation can read it.
		item.itemType = itemType;
		// Setting parent keeps the world position, so the spawn point chosen above stays in world
		// space whatever the level's offset.
		prefab.parent = itemTypes.level;
		item.InitItem();
		return item;
	}

	static public void ResetPosition () {
		// Moving the level back to its parent's origin moves every item under it by the same
		// amount.
		itemTypes.level.localPosition = new Vector3 (0, 0, 0);
	}
}
