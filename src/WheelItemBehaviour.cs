/*
 * Controls one placeable wheel-like level item in a Unity scene: it holds the item's editable
 * settings, saves them as a flat list of "set, name, value" triples, and enforces rotation,
 * position and drift limits every frame. The transmission members express motion either as a
 * rotation angle or as travel along a direction. A delta or velocity read from one item can
 * therefore be written into another, with ResetTransmission fixing the baseline that deltas are
 * measured from. InitItem resets the settings on each call; on its first call it also finds the
 * rotor and bar children and caches the default mass and constraints that Serialize and Refresh
 * compare against. Pointer handlers run in down, drag, up order: in edit mode they select, move,
 * rotate or delete the item, and in play mode they push its body with capped forces.
 */
using UnityEngine;

	
public class WheelItemBehaviour: MonoBehaviour

{
	/// <summary>
	/// Not read by the shown logic; it is only saved and restored as item.direction.
	/// </summary>
	public float  direction = 1;
	public bool   isRotatable = true;
  /// <summary>
  /// Must be set before TransmissionGroup is changed, before Serialize, Unserialize, RemoveItem,
  /// Refresh or GetMouseMode run, and before the edit-mode pointer handlers are used, because each
  /// of them dereferences it.
  /// </summary>
  public Level	level;
	public string itemType;
	public bool   mouseDown = false;
	
	public enum TransmissionType { Rotation, Movement };
		
	/// <summary>
	/// With None, Unserialize ignores a saved transform.scale, so the item keeps its prefab scale.
	/// </summary>
	public EditMenu.ScaleType scaleType = EditMenu.ScaleType.None;
	/// <summary>
	/// The with* flags decide which optional settings Serialize writes; withColliderEnableOption
	/// also needs a Collider on the item.
	/// </summary>
	public bool               withDirection = false;
	public bool               withRotableOption = false;
	public bool               withRotationLimit = false;
	public bool               withColliderEnableOption = false;
	public bool               disableJackPop = false;
	/// <summary>
	/// Outside edit mode, IsInputPointOver reports no hit unless this is set.
	/// </summary>
	public bool               isMoveable = false;
	public bool               isObstacle = false;
	/// <summary>
	/// A positive radius makes the pointer hit test circular. It is the fallback transmission
	/// direction when no usable SphereCollider exists, and it offsets the door bar to local x = 1.5
	/// + radius.
	/// </summary>
	public float              radius = 0;
	
	public bool 	 isLimitedRotation = false;
	/// <summary>
	/// When set, Update skips the rotation limit for items that have a Rigidbody2D.
	/// </summary>
	public bool      relax2dRotationLimit = false;

	/// <summary>
	/// Degrees compared with Euler z in 0..360. When min &gt; max the allowed range wraps through
	/// 0, for example 300..60.
	/// </summary>
	public float    minRotatitonLimit = 0;
	public float    maxRotatitonLimit = 0;
	
	public bool     isMagnetic = false;
	public bool     isSelfMagnetic = false;
	
	/// <summary>
	/// Its sign stands for the polarity shown by the wheel faces and letters; zero is never stored.
	/// </summary>
	float    magneticStrength = 1;
	
	public string subtype     = string.Empty;	
	public string[] subtypes  = new string[0];
	public string[] displaySubtypes  = new string[0];
	
	public string ztype      = string.Empty;	
	public string[] ztypes   = new string[0];
	public string[] displayZtypes  = new string[0];
	
	
	/// <summary>
	/// Setting zero is ignored. A sign change swaps the graphics before storing: from 1, setting -2
	/// swaps and stores -2, then setting 3 swaps back; 5 after 3 swaps nothing.
	/// </summary>
	public float MagneticStrength
	{
		get
			{
				return magneticStrength;
			}
		
		set
			{
				if (value != 0)
					{
						if (magneticStrength*value < 0)
							SwapMagneticGraphics();
						magneticStrength = value;
					}
			}
	}
	
	/// <summary>
	/// Runs only when the polarity flips. Each pair is handled only if both of its children are
	/// found, so a wheel missing one face still toggles its letters.
	/// </summary>
	void SwapMagneticGraphics()
		{
			Transform frontPolarizationPlane = transform.Find("WheelFront");
			Transform backPolarizationPlane = transform.Find("WheelBack");
			if (frontPolarizationPlane != null && backPolarizationPlane != null)
				{
					// The back material is held in a temporary so the two renderers can exchange
					// their materials.
					Material frontMaterial = backPolarizationPlane.GetComponent<Renderer>().material;
					backPolarizationPlane.GetComponent<Renderer>().material = frontPolarizationPlane.GetComponent<Renderer>().material;
					frontPolarizationPlane.GetComponent<Renderer>().material = frontMaterial;
				}
				
			Transform letterN = transform.Find("LetterN"); 
			Transform letterS = transform.Find("LetterS");
			if (letterN != null && letterS != null)
				{
					// Toggling both letters keeps exactly one visible, provided exactly one was
					// active to begin with.
					letterN.gameObject.SetActive(! letterN.gameObject.activeSelf);
					letterS.gameObject.SetActive(! letterS.gameObject.activeSelf);
				}
		}
	
	/// <summary>
	/// Index of subtype within subtypes, or -1 when it is absent, for example an empty subtype with
	/// no matching entry. The setter needs an index from 0 to subtypes.Length - 1 and fires
	/// OnSubtypeChange.
	/// </summary>
	public int SubtypeInt
		{
			get
				{
					for (int i = 0; i < subtypes.Length; i++)
						if (subtypes[i] == subtype)
							return i;
					return -1;
				}
			set
				{
					subtype = subtypes[value];
					OnSubtypeChange();
				}
		}
		
	/// <summary>
	/// Empty hook for subclasses; it runs after subtype is set through SubtypeInt or on loading.
	/// </summary>
	public virtual void OnSubtypeChange()
		{
		}
		
	/// <summary>
	/// Same lookup and rules as SubtypeInt, applied to ztypes; the setter fires OnZtypeChange.
	/// </summary>
	public int ZtypeInt
		{
			get
				{
					for (int i = 0; i < ztypes.Length; i++)
						if (ztypes[i] == ztype)
							return i;
					return -1;
				}
			set
				{
					ztype = ztypes[value];
					OnZtypeChange();
				}
		}
		
	public virtual void OnZtypeChange()
		{
		}
	
	
	private string privTransmissionGroup = string.Empty;
	/// <summary>
	/// Assigning an equal value does nothing. Otherwise the item is removed from the level's groups
	/// while the old name is still stored, then re-added after the new name is stored, so the level
	/// sees it leave one group and join the other.
	/// </summary>
	public string TransmissionGroup
		{
			get
				{
					return privTransmissionGroup;
				}
			
			set
				{
					if (value != privTransmissionGroup)
						{
							level.RemoveItemFromGroup(this);
							privTransmissionGroup = value;
							level.AddItemToGroup(this);
						}
				}
		}
		
		
	
  /// <summary>
  /// Captured from the rotor's local position on the first InitItem. It stays zero when there is no
  /// rotor, and then RotationZ rotates the whole item; FixedUpdate pins a 2D rotor back to this
  /// point.
  /// </summary>
  Vector3 rotorCenter = new Vector3(0,0,0);

	public bool withTransmissionGroups = false;
			
	/// <summary>
	/// Uses the SphereCollider radius when its absolute value exceeds 0.001, otherwise the radius
	/// field. A rotation delta in radians times this value gives distance along the rim: radius 0.5
	/// and 90 degrees give about 0.785.
	/// </summary>
	float DefaultTransmissionDirection()
		{
			if (GetComponent<Collider>() != null && GetComponent<Collider>() is SphereCollider)
				{
					SphereCollider col = (SphereCollider)GetComponent<Collider>();
					if (Mathf.Abs(col.radius) > 0.001f)
						return col.radius;
				}
			return radius;
		}
			
	public TransmissionType transmissionType = TransmissionType.Rotation;
	public float transmissionDirection = 1;
	/// <summary>
	/// Only x and y are used, as a dot product with the local position; the movement setters reach
	/// their exact target only when this is unit length.
	/// </summary>
	public Vector3 transmissionMoveDirection = new Vector3(1,0,0);
	
	/// <summary>
	/// The baseline for TransmissionDelta: degrees of RotationZ for Rotation, projected local
	/// position for Movement.
	/// </summary>
	float lastTrans = 0;
	
	/// <summary>
	/// Call this before reading TransmissionDelta so the delta counts from the current pose.
	/// </summary>
	public void ResetTransmission()
		{
			switch (transmissionType)
				{
					case TransmissionType.Rotation:
							{
								lastTrans = this.RotationZ;
								break;
							}
							
					case TransmissionType.Movement:
							{
								// Projection onto the move direction: with direction (1,0,0) and
								// local position (2,3) the baseline is 2. Z is ignored.
								lastTrans = transmissionMoveDirection.x*transform.localPosition.x+transmissionMoveDirection.y*transform.localPosition.y;
								break;
							}
				}
		}
		
	public float TransmissionDelta
		{
			get
				{
					switch (transmissionType)
						{
							case TransmissionType.Rotation:
									{
										// Wraps the raw degree difference into -180..180, so
										// crossing 0 counts as a small step. From 350 to 10 the
										// raw -340 becomes 20; with transmissionDirection 0.5 that
										// returns 20 degrees in radians times 0.5, about 0.1745.
										float d = this.RotationZ- lastTrans;
										if (d > 180)
											d -= 360;
										if (d < -180)
											d += 360;
										
										// A direction within 0.0001 of zero reports no motion.
										if (Mathf.Abs(transmissionDirection) > 0.0001f)
											d = d/180*Mathf.PI*transmissionDirection;
										else
											d = 0;
										return d;
									}
									
							case TransmissionType.Movement:
									{
										float pos = transmissionMoveDirection.x*transform.localPosition.x+transmissionMoveDirection.y*transform.localPosition.y;
										return pos-lastTrans;
									}
									
						default:
								return 0;					
					}
				}
				
			// Moves the item so that its delta from lastTrans equals value, then rebases lastTrans
			// so a following get returns about 0. With zero direction the rotation is left alone
			// but the baseline is still rebased.
			set
				{
					switch (transmissionType)
						{
							case TransmissionType.Rotation:
									{
										if (Mathf.Abs(transmissionDirection) > 0.0001f)
											this.RotationZ = value/Mathf.PI*180f/transmissionDirection + lastTrans;
										lastTrans = this.RotationZ;
										break;
									}
									
							case TransmissionType.Movement:
									{
										float pos = transmissionMoveDirection.x*transform.localPosition.x+transmissionMoveDirection.y*transform.localPosition.y;
										// Shifts along the direction by lastTrans - pos + value,
										// so the projection lands on lastTrans + value. With
										// lastTrans 2, pos 2.5 and value 1, the shift is 0.5 and
										// the projection becomes 3.
										transform.localPosition = new Vector3(transform.localPosition.x + (lastTrans-pos+value) * transmissionMoveDirection.x,
																				  transform.localPosition.y + (lastTrans-pos+value) * transmissionMoveDirection.y,
																				  transform.localPosition.z);
										lastTrans = transmissionMoveDirection.x*transform.localPosition.x+transmissionMoveDirection.y*transform.localPosition.y;
										break;
									}
						}
				}
		}
		
	/// <summary>
	/// Rotation gives angular speed in rad/s times transmissionDirection, a rim speed. Movement
	/// projects the body velocity onto the move direction, preferring a 3D Rigidbody and otherwise
	/// expecting a Rigidbody2D.
	/// </summary>
	public float TransmissionVelocity
		{
			get
				{
					switch (transmissionType)
						{
							case TransmissionType.Rotation:
									{
										if (Mathf.Abs(transmissionDirection) > 0.0001f)
											return this.AngularVelocityZ * transmissionDirection;
										else
											return 0;
									}
									
							case TransmissionType.Movement:
									{
										if (GetComponent<Rigidbody>())
											return GetComponent<Rigidbody>().velocity.x*transmissionMoveDirection.x + GetComponent<Rigidbody>().velocity.y*transmissionMoveDirection.y;
										else
											return GetComponent<Rigidbody2D>().velocity.x*transmissionMoveDirection.x + GetComponent<Rigidbody2D>().velocity.y*transmissionMoveDirection.y;
									}
									
						default:
								return 0;					
					}
				}
				
			// Inverse of the getter. For Rotation a near-zero direction leaves the spin unchanged.
			// For Movement only the velocity component along the direction is replaced and the
			// perpendicular part is kept.
			set
				{
					switch (transmissionType)
						{
							case TransmissionType.Rotation:
									{
										if (Mathf.Abs(transmissionDirection) > 0.0001f)
											this.AngularVelocityZ = value/transmissionDirection;
										break;
									}
									
							case TransmissionType.Movement:
									{
										float velocity;
										if (GetComponent<Rigidbody>())
											{
												velocity = GetComponent<Rigidbody>().velocity.x * transmissionMoveDirection.x +GetComponent<Rigidbody>().velocity.y*transmissionMoveDirection.y;
												// Adds the missing amount along the direction:
												// velocity (3,4), direction (1,0) and value 1 give a
												// projection of 3, then x changes by -2, giving
												// (1,4).
												GetComponent<Rigidbody>().velocity = new Vector3(GetComponent<Rigidbody>().velocity.x + (value - velocity)* transmissionMoveDirection.x,
																								 GetComponent<Rigidbody>().velocity.y+ (value - velocity)* transmissionMoveDirection.y,
																								 GetComponent<Rigidbody>().velocity.z);
											}
										else
											{
												velocity = GetComponent<Rigidbody2D>().velocity.x * transmissionMoveDirection.x +GetComponent<Rigidbody2D>().velocity.y*transmissionMoveDirection.y;
												GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x + (value - velocity)* transmissionMoveDirection.x,
																								 GetComponent<Rigidbody2D>().velocity.y+ (value - velocity)* transmissionMoveDirection.y);
											}
										break;
									}
						}
				}
		}
  
	/// <summary>
	/// World Euler z in 0..360, read from the rotor when there is one, otherwise from the item.
	/// </summary>
	public float RotationZ
		{
			get
				{
					Vector3 euler;
					if (rotor)
						euler = rotor.rotation.eulerAngles;
					else
						euler = transform.rotation.eulerAngles;
					return euler.z;
				}
				
			set
				{
					// A zero rotorCenter means the rotor sits at the item's origin, or there is no
					// rotor. The item itself is then turned and the rotor's local z is zeroed, so
					// RotationZ reads back the value just set.
					if (rotorCenter.magnitude == 0f)
						{
						Vector3 euler = transform.rotation.eulerAngles;
						transform.rotation = Quaternion.Euler(euler.x, euler.y, value);
					    
							if (rotor)
								{
									euler = rotor.rotation.eulerAngles;
									rotor.localRotation = Quaternion.Euler(euler.x, euler.y, 0);
								}
						}
					else
						{
							Vector3 euler;
							// An off-centre rotor spins on its own while the item keeps its
							// orientation.
							if (rotor)
								{
									euler = rotor.rotation.eulerAngles;
									rotor.rotation = Quaternion.Euler(euler.x, euler.y, value);
								}
							else
								{
									euler = transform.rotation.eulerAngles;
									transform.rotation = Quaternion.Euler(euler.x, euler.y, value);
								}
				    }
				}
		}
 		
	/// <summary>
	/// Folds a centred rotor's local spin into the item's rotation and zeroes the rotor, so the
	/// saved transform.rotation carries the whole turn. Item z 30 with rotor z 45 becomes item 75
	/// and rotor 0.
	/// </summary>
	public void  AdjustByRotor()
		{
			if (rotor)
				if (rotor.localPosition.magnitude < 0.001f)
					{
						Vector3 euler = transform.localRotation.eulerAngles;
						Vector3 rotorEuler = rotor.localRotation.eulerAngles;
						rotor.localRotation = Quaternion.Euler(rotorEuler.x, rotorEuler.y,  0);
						transform.localRotation = Quaternion.Euler(euler.x, euler.y, euler.z+rotorEuler.z); 						
					}
		}
		
	/// <summary>
	/// Radians per second. A 3D Rigidbody on the item is read first, otherwise a Rigidbody2D on the
	/// rotor, whose degrees per second are converted: 180 becomes pi. With neither the result is 0.
	/// </summary>
	public float AngularVelocityZ
		{
			get
				{
					if (GetComponent<Rigidbody>())
						return GetComponent<Rigidbody>().angularVelocity.z;
          else if (rotor && rotor.GetComponent<Rigidbody2D>())
            return rotor.GetComponent<Rigidbody2D>().angularVelocity/180*Mathf.PI;
					else
						return 0;
				}
				
			// Writes every body present, each in its own units: value pi is stored as 180 on a 2D
			// rotor.
			set
				{
					if (GetComponent<Rigidbody>())
						GetComponent<Rigidbody>().angularVelocity = new Vector3(GetComponent<Rigidbody>().angularVelocity.x, GetComponent<Rigidbody>().angularVelocity.y, value);
					
          if (rotor && rotor.GetComponent<Rigidbody2D>())
						rotor.GetComponent<Rigidbody2D>().angularVelocity = value/Mathf.PI*180;
				}
		}

	/// <summary>
	/// The play-mode drag with a ConstantForce overwrites this field with its current force cap.
	/// </summary>
	public  float   maxForce = 0;
	public	bool    withConstraints = false;
	/// <summary>
	/// Local-position bounds, enforced in Update only while withConstraints is set; each use flag
	/// enables one side.
	/// </summary>
	public  bool    useMinX = false;
	public  float   minX = 0;
	public  bool    useMaxX = false;
	public  float   maxX = 0;
	public  bool    useMinY = false;
	public  float   minY = 0;
	public  bool    useMaxY = false;
	public  float   maxY = 0;
	public  bool    lockX = false;
	public  bool    lockY = false;
	/// <summary>
	/// Serialize writes disableSlowMotion only when it differs from defaultDisableSlowMotion, which
	/// InitItem restores.
	/// </summary>
	public  bool  disableSlowMotion = false;
	public  bool  defaultDisableSlowMotion = false;
	public  bool  disableSlowRotation = false;
	/// <summary>
	/// Last accepted rotation for the slow-rotation filter in FixedUpdate.
	/// </summary>
	float oldRotation = 0;
	/// <summary>
	/// Pointer-to-item offset and the previous positions that the drag handlers use to keep the
	/// item under the pointer and to damp its motion.
	/// </summary>
	private Vector3  mouseOffset;
	private Vector3  lastPosition;
	private Vector3  lastMousePosition;
	private bool     inputPointDown;
	private Level.MouseModes currentMouseMode;
  /// <summary>
  /// Guards the one-time child setup at the end of InitItem.
  /// </summary>
  private bool initialised = false;
	/// <summary>
	/// -1 marks that the Rigidbody's prefab mass and constraints are not cached yet.
	/// </summary>
	float defaultMass = -1;
	
	public Transform doorBar;
	/// <summary>
	/// Both references are replaced by child lookups on the first InitItem.
	/// </summary>
	public Transform rotor;
	public int zeroCounter;
	
	private Vector3 oldPosition = new Vector3(0,0,0);
	private Light  ownLight;
	/// <summary>
	/// Appends one triple; Unserialize reads the list back three entries at a time.
	/// </summary>
	void AddSet(StringList sl, string name, string value)
		{
			sl.Add("set");
			sl.Add(name); 
			sl.Add(value); 
		}
		
	/// <summary>
	/// Base constraints captured on the first InitItem; Refresh adds flags on top of them.
	/// </summary>
	public RigidbodyConstraints defaultConstranits;
	
  /// <summary>
  /// Entries that still equal their InitItem defaults are skipped, so loading onto a freshly
  /// initialised item reproduces this state. AdjustByRotor runs first and changes the transform
  /// before it is read.
  /// </summary>
  public string Serialize()
    { 
			AdjustByRotor();
			StringList r = new StringList();
			if (withConstraints)
				{
					if (useMinX)
						AddSet(r, "item.useMinX", Serializer.SerializeBool(useMinX));
					// Zero bounds are omitted because InitItem already resets them to 0.
					if (minX != 0)
						AddSet(r, "item.minX", Serializer.SerializeFloat(minX));
					if (useMaxX)
						AddSet(r, "item.useMaxX", Serializer.SerializeBool(useMaxX));
					if (maxX != 0)
						AddSet(r, "item.maxX", Serializer.SerializeFloat(maxX));
					if (useMinY)
						AddSet(r, "item.useMinY", Serializer.SerializeBool(useMinY));
					if (minY != 0)
						AddSet(r, "item.minY", Serializer.SerializeFloat(minY));
					if (useMaxY)
						AddSet(r, "item.useMaxY", Serializer.SerializeBool(useMaxY));
					if (maxY != 0)
						AddSet(r, "item.maxY", Serializer.SerializeFloat(maxY));
				}
			
			r.Add("set");
			r.Add("transform.position");
			r.Add(Serializer.SerializeVector3(transform.position));
			 
			r.Add("set");
			r.Add("transform.rotation");
			r.Add(Serializer.SerializeQuaternion(transform.rotation));
      
			r.Add("set");
			r.Add("transform.scale");
			r.Add(Serializer.SerializeVector3(transform.localScale));
			
			r.Add("set");
			r.Add("item.direction");
			r.Add(Serializer.SerializeFloat(direction));
			
			if (withRotableOption)
				{
					r.Add("set");
					r.Add("item.rotable");
					r.Add(Serializer.SerializeBool(isRotatable));
				}
				
			// Mass is saved only when it differs from the cached default; before the first
			// InitItem the -1 sentinel makes almost any mass differ.
			if (GetComponent<Rigidbody>() && GetComponent<Rigidbody>().mass != defaultMass)
				AddSet(r, "item.mass", Serializer.SerializeFloat(GetComponent<Rigidbody>().mass));
			
			if (withRotationLimit)
				{
					r.Add("set");
					r.Add("item.limitedRotation");
					r.Add(Serializer.SerializeBool(isLimitedRotation));
				
					r.Add("set");
					r.Add("item.minRotatitonLimit");
					r.Add(Serializer.SerializeFloat(minRotatitonLimit));
				
					r.Add("set");
					r.Add("item.maxRotatitonLimit");
					r.Add(Serializer.SerializeFloat(maxRotatitonLimit));
				}
				
			// The direction is saved only when it differs from what DefaultTransmissionDirection
			// would give.
			if (withTransmissionGroups && transmissionDirection != DefaultTransmissionDirection())
				AddSet(r, "item.transmissionDirection", Serializer.SerializeFloat(transmissionDirection));
				
			if (withTransmissionGroups && transmissionType == TransmissionType.Movement)
					AddSet(r, "item.transmissionMoveDirection", Serializer.SerializeVector3(transmissionMoveDirection));
			
			if (withTransmissionGroups && TransmissionGroup != string.Empty)
					AddSet(r, "item.transmissionGroup", TransmissionGroup);
				
     	if (withColliderEnableOption && GetComponent<Collider>() != null)
				AddSet(r, "item.colliderEnabled", Serializer.SerializeBool(GetComponent<Collider>().enabled));
			
			if (subtype != string.Empty)	
				AddSet(r, "item.subtype", subtype);
			
			if (ztype != string.Empty)	
				AddSet(r, "item.ztype", ztype);
				
			if (disableSlowMotion != defaultDisableSlowMotion)	
				AddSet(r, "item.disableSlowMotion", Serializer.SerializeBool(disableSlowMotion));
        
			if (disableSlowRotation)
				AddSet(r, "item.disableSlowRotation", Serializer.SerializeBool(disableSlowRotation));
      
			if (disableJackPop)
				AddSet(r, "item.disableJackPop", Serializer.SerializeBool(disableJackPop));
			
			if (isMagnetic)
				AddSet(r, "item.magStrength", Serializer.SerializeFloat(MagneticStrength));
			
			// Appending string.Empty turns the delimiter into a string for the join.
			return r.Serialize(level.delimiters.itemMainDelimiter + string.Empty);
    }
		
	

  /// <summary>
  /// Reads the list in steps of three and passes each "set" triple on; other verbs are skipped. A
  /// trailing incomplete triple is ignored: with 7 entries only indexes 0 and 3 are read.
  /// </summary>
  public virtual void Unserialize(string serialized)
    { 
	      StringList r = new StringList(serialized, level.delimiters.itemMainDelimiter + string.Empty);  
				for (int i = 0; i < r.Count-2; i+=3)	
					{
						if (r[i] == "set")
		  			{
								SetSerializableValue(r[i+1], r[i+2]);
					  	}
					}
					
				// This one item type has its local rotation reset after loading, discarding any
				// saved rotation.
				if (itemType == "MagWheel1")				
					transform.localRotation = Quaternion.identity;
				// Runs even without an item.ztype entry, so subclasses refresh for the current
				// ztype.
				OnZtypeChange();
	      
    }
		
	/// <summary>
	/// Unknown names, and names whose condition fails, fall through silently. Group, magnet
	/// strength, subtype and ztype are applied through their properties or hooks, so group
	/// membership and magnet graphics update as they load.
	/// </summary>
	public void SetSerializableValue(string name, string value)
		{
			if (name == "transform.position")
		  			{
							transform.position = Serializer.UnserializeVector3(value);
						}
		  		else
		    	if (name == "transform.rotation")
		    				{
									transform.rotation = Serializer.UnserializeQuaternion(value);
								}
							else
									if (name == "transform.scale" && scaleType != EditMenu.ScaleType.None)
										{
											transform.localScale = Serializer.UnserializeVector3(value);
										}
										else
											if (name == "item.direction")
												direction = Serializer.UnserializeFloat(value);
											else
												if (name == "item.rotable")
													isRotatable = Serializer.UnserializeBool(value);
												else
													if (name == "item.mass" && GetComponent<Rigidbody>())
														{
                            	GetComponent<Rigidbody>().mass = Serializer.UnserializeFloat(value);
                          }
													else
														if (name == "item.limitedRotation")
															isLimitedRotation = Serializer.UnserializeBool(value);
														else
															if (name == "item.minRotatitonLimit")
																minRotatitonLimit = Serializer.UnserializeFloat(value);
															else
																if (name == "item.maxRotatitonLimit")
				  													maxRotatitonLimit = Serializer.UnserializeFloat(value);
																
																else
																	if (name == "item.transmissionGroup")
																		TransmissionGroup = value;
				  														else
																			if (name == "item.transmissionDirection")
																				transmissionDirection = Serializer.UnserializeFloat(value);
																			else
																				if (name == "item.transmissionMoveDirection")
				  																transmissionMoveDirection = Serializer.UnserializeVector3(value);
                                        else
                                          if (name == "item.colliderEnabled" && GetComponent<Collider>() != null)
				  																	GetComponent<Collider>().enabled = Serializer.UnserializeBool(value);
																					else
																						if (name == "item.subtype")
																							{
																							// Stored without checking it against subtypes, then
																							// the hook runs.
																							subtype = value;
                                              OnSubtypeChange();
                                              }
																							else
																								if (name == "item.ztype")
																									{
																									ztype = value;
                                                  OnZtypeChange();
                                                  }
																									else
																										if (name == "item.disableSlowMotion")
																											disableSlowMotion = Serializer.UnserializeBool(value);
																										else
																											if (name == "item.disableSlowRotation")
																												disableSlowRotation = Serializer.UnserializeBool(value);
																											else
																												if (name == "item.disableJackPop")
																												  	disableJackPop = Serializer.UnserializeBool(value);
																													else
																														if (name == "item.magStrength")
																															MagneticStrength = Serializer.UnserializeFloat(value);
																															else
																																if (name == "item.useMinX")
																																	useMinX = Serializer.UnserializeBool(value);
																																else
																																	if (name == "item.minX")
																																		minX = Serializer.UnserializeFloat(value);
																																else
																																	if (name == "item.useMaxX")
																																			useMaxX = Serializer.UnserializeBool(value);
																																else
																																	if (name == "item.maxX")
																																		maxX = Serializer.UnserializeFloat(value);
																																else
																																	if (name == "item.useMinY")
																																			useMinY = Serializer.UnserializeBool(value);
																																else
																																	if (name == "item.minY")
																																		minY = Serializer.UnserializeFloat(value);
																																else
																																	if (name == "item.useMaxY")
																																			useMaxY = Serializer.UnserializeBool(value);
																																else
																																	if (name == "item.maxY")
																																		maxY = Serializer.UnserializeFloat(value);
																											
																			
																			
																					
		}
	
	
		
		
  /// <summary>
  /// Leaving the group first uses the property, so the level's group lists are updated while this
  /// item is still registered; afterwards it leaves the magnetic set, the selection and the item
  /// list before being handed to ItemTypes.
  /// </summary>
  public void RemoveItem()
    {
			TransmissionGroup = string.Empty;
			
      level.RemoveMagneticItem(this);

      if (level.selectedItem == this)
        level.selectedItem = null;
			level.items.Remove(this);
			ItemTypes.RecycleItem(this);
    }
				
	/// <summary>
	/// Rebuilds the 3D constraints from the cached defaults on each call, so flags from earlier
	/// calls do not linger. A level-wide position freeze locks X, Y and Z and overrides lockX and
	/// lockY.
	/// </summary>
	public void Refresh()
		{
			if (GetComponent<Rigidbody>())
				{
					RigidbodyConstraints cs = defaultConstranits ;
					if (level.freezePosition)
						cs = cs | RigidbodyConstraints.FreezePositionX |
						          RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
					else
						{
							if (lockX)
								cs = cs | RigidbodyConstraints.FreezePositionX;
							if (lockY)
								cs = cs | RigidbodyConstraints.FreezePositionY;
						}
					if (level.freezeRotation)
						cs = cs | RigidbodyConstraints.FreezeRotation;
					if (!isRotatable)
						cs = cs | RigidbodyConstraints.FreezeRotation;
					GetComponent<Rigidbody>().constraints = cs;
				}
			
			// A 2D body cannot rotate when the item is not rotatable.
			if (GetComponent<Rigidbody2D>())
				GetComponent<Rigidbody2D>().fixedAngle = !isRotatable;
		}
		
  /// <summary>
  /// Returns every editable setting to its default on each call. The first call with a Rigidbody
  /// caches its mass and constraints, and later calls restore them.
  /// </summary>
  public virtual void InitItem()
		{
			// Recomputed from the collider or radius, so a saved item.transmissionDirection must
			// be applied after this call.
			transmissionDirection = DefaultTransmissionDirection();
			
			disableJackPop = false;
			
			if (GetComponent<Rigidbody>())
        {
          if (defaultMass == -1)
						{
          		defaultMass = GetComponent<Rigidbody>().mass;
							defaultConstranits = GetComponent<Rigidbody>().constraints;
						}
					else
						{
							GetComponent<Rigidbody>().mass = defaultMass;
          		GetComponent<Rigidbody>().constraints = defaultConstranits;
						}
        }
					
			useMinX = false; minX = 0; useMaxX = false; maxX = 0;
			useMinY = false; minY = 0; useMaxY = false; maxY = 0;
			lockX = false; lockY = false;
			isRotatable = true;
			disableSlowMotion = defaultDisableSlowMotion; 
			disableSlowRotation = false;
			isLimitedRotation = false;
			minRotatitonLimit = 0; 
			maxRotatitonLimit = 0;
			
			if (doorBar != null && doorBar.GetComponent<Rigidbody>())
				{  
					doorBar.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0, 0);
					doorBar.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0); 
				}
			
			
			
			// Clears the 2D bar's motion, then deactivates and reactivates the bar's own game
			// object. It expects both a HingeJoint2D and a SliderJoint2D on the bar.
			if (doorBar != null && doorBar.GetComponent<Rigidbody2D>())
				{    
					doorBar.localRotation = Quaternion.identity;
					doorBar.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0); 
				  doorBar.GetComponent<Rigidbody2D>().angularVelocity = 0;
				  doorBar.GetComponent<HingeJoint2D>().gameObject.SetActive(false);
				  doorBar.GetComponent<SliderJoint2D>().gameObject.SetActive(false);
				  doorBar.GetComponent<HingeJoint2D>().gameObject.SetActive(true);
				  doorBar.GetComponent<SliderJoint2D>().gameObject.SetActive(true);
				}
				
			if (rotor != null && rotor.GetComponent<Rigidbody2D>())
					rotor.localRotation = Quaternion.identity;
			
      // Everything below runs once per component.
      if (initialised)
        return;
				
      initialised = true;
      
      // Each child present now gets a ChildBehaviour pointing back here; children added later get
      // none.
      for (int i=0; i<transform.childCount; i++)
      {
          ChildBehaviour childBehaviour = transform.GetChild(i).gameObject.AddComponent<ChildBehaviour>();
          childBehaviour.mainTransformBehaviour = this;
      }
  
			
		  // Replaces any doorBar assigned before this point.
		  doorBar = transform.Find("Bar1_5");
      rotor = transform.Find("Rotor");
 			
			if (rotor)
        {
				  rotorCenter = rotor.localPosition;        
      	}
			
			// A bar nested under the rotor is used when the item has none of its own.
			if (rotor && ! doorBar)
				doorBar = rotor.Find("Bar1_5");
		}

  public void Start()
  {  
  }
	
	/// <summary>
	/// Stops the spin through AngularVelocityZ and puts the bar back at local x = 1.5 + radius with
	/// no rotation: radius 0.5 gives x = 2.
	/// </summary>
	void SetAngularVelocityZto0()
		{
			AngularVelocityZ = 0;
					
			if (doorBar != null)
				{
					
					if (doorBar.GetComponent<Rigidbody>())
						doorBar.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0, 0);
					doorBar.localRotation = Quaternion.Euler(0, 0, 0);
					doorBar.localPosition = new Vector3(1.5f+radius, 0, 0);
					if (doorBar.GetComponent<Rigidbody>())
						doorBar.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
				}
		}
		
  void FixedUpdate()
  {  
      // Pins a 2D rotor to its centre with no linear velocity, so it can only spin; a bar under it
      // keeps zero local rotation.
      if (rotor && rotor.GetComponent<Rigidbody2D>())
					{
						rotor.localPosition = rotorCenter;
						rotor.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
            Transform door =  rotor.Find("Bar1_5");
						if (door)
						  door.localRotation = Quaternion.identity;
					} 
			if (disableSlowMotion)
				{
					// Speed is the distance from the last accepted position over the frame time.
					// Below 0.1 units per second the item snaps back, so slow creep never builds
					// up: 0.001 units in 0.02 s is 0.05 and is undone.
					if ((transform.localPosition-oldPosition).magnitude/Time.deltaTime < 0.1f)
							{
								transform.localPosition = oldPosition;
                if (GetComponent<Rigidbody2D>())
  	                 GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
							}
						else
							oldPosition = transform.localPosition;
				}
			
			if (disableSlowRotation)
				{
					// The same filter for rotation, with a threshold of 5 degrees per second: 0.05
					// degrees in 0.02 s is 2.5 and is undone.
					if (Mathf.Abs(RotationZ-oldRotation)/Time.deltaTime < 5)
						 {
						 	 AngularVelocityZ = 0;
						 	 RotationZ = oldRotation;
						 }
					else
						oldRotation = RotationZ;
				}
  }
  /// <summary>
  /// LeftShift forces Move and is checked before LeftControl, so Shift wins when both are held;
  /// otherwise the level's current mode applies.
  /// </summary>
  Level.MouseModes GetMouseMode()
    {
      if (Input.GetKey(KeyCode.LeftShift))
        return Level.MouseModes.Move;
			else
				if (Input.GetKey(KeyCode.LeftControl))
        	return Level.MouseModes.Rotate;
				else
					return level.mouseMode;
    }
  void Update()
  {
			if (isLimitedRotation)
				{
					if (! GetComponent<Rigidbody2D>() || ! relax2dRotationLimit)
						{
							float rotation = RotationZ;
							// When min equals max, neither branch can fire, so there is no limit.
							// Otherwise the angle snaps to the nearer bound: with min 10 and max
							// 90 the midpoint is 50, so 200 gives 150 and snaps to 90, while 300
							// gives 250 and snaps to 10.
							if (minRotatitonLimit < maxRotatitonLimit)
								{
									// Normal range, min < max. Outside it, the angle snaps to the
									// nearer end across 0/360, judged by the midpoint; spin stops.
									if (rotation < minRotatitonLimit || rotation > maxRotatitonLimit)
										{
											if ((rotation - (minRotatitonLimit + maxRotatitonLimit) / 2 + 360) % 360 > 180)
												RotationZ = minRotatitonLimit;
											else
												RotationZ = maxRotatitonLimit;
											SetAngularVelocityZto0();
										}
								}
							else
								if (rotation < minRotatitonLimit && rotation > maxRotatitonLimit)
									{
										// Wrapped range, where min > max, such as 300..60, which
										// is forbidden between 60 and 300. The midpoint is 180:
										// 100 gives d = -80, which becomes 280 and snaps to 60,
										// while 250 gives d = 70 and snaps to 300.
										float d = rotation - (minRotatitonLimit + maxRotatitonLimit)/2;
										if (d < 0)
											d += 360;
										if (d > 180)
											RotationZ = maxRotatitonLimit;
										else
											RotationZ = minRotatitonLimit;
										SetAngularVelocityZto0();
									}
						}
					}
			
			// Clamps the local position to each enabled bound. A 3D body also loses its velocity
			// on the clamped axis, so it does not push past the bound again; a 2D body only has
			// its position corrected.
			if (withConstraints)
				{
					if (useMinX)
						if (transform.localPosition.x < minX)
							{  
								transform.localPosition = new Vector3(minX, transform.localPosition.y, transform.localPosition.z);
								if (GetComponent<Rigidbody>())
									GetComponent<Rigidbody>().velocity = new Vector3(0, GetComponent<Rigidbody>().velocity.y, GetComponent<Rigidbody>().velocity.z);
							}
					if (useMaxX)
						if (transform.localPosition.x > maxX)
							{
								transform.localPosition = new Vector3(maxX, transform.localPosition.y, transform.localPosition.z);
								if (GetComponent<Rigidbody>())
									GetComponent<Rigidbody>().velocity = new Vector3(0, GetComponent<Rigidbody>().velocity.y, GetComponent<Rigidbody>().velocity.z);
							}		
							
					if (useMinY)
						if (transform.localPosition.y < minY)
							{
								transform.localPosition = new Vector3(transform.localPosition.x, minY, transform.localPosition.z);
								if (GetComponent<Rigidbody>())
									GetComponent<Rigidbody>().velocity = new Vector3(GetComponent<Rigidbody>().velocity.x, 0,  GetComponent<Rigidbody>().velocity.z);
							}
					if (useMaxY)
						if (transform.localPosition.y > maxY)
							{
								transform.localPosition = new Vector3(transform.localPosition.x, maxY, transform.localPosition.z);
								if (GetComponent<Rigidbody>())
									GetComponent<Rigidbody>().velocity = new Vector3(GetComponent<Rigidbody>().velocity.x, 0,  GetComponent<Rigidbody>().velocity.z);
							}		
				}
							
			
				// The bar is reseated every frame at local x = 1.5 + radius with no rotation,
				// whatever physics did to it.
				if (doorBar != null)
					{
						doorBar.localRotation = Quaternion.Euler(0, 0, 0);
						doorBar.localPosition = new Vector3(1.5f+radius, 0, 0);
					}
			}
			
    /// <summary>
    /// Items that are not obstacles never block a point. The screen point is projected onto the z =
    /// 0 plane and tested against an axis-aligned box of position plus or minus half the scale, so
    /// rotation is ignored: position (0,0) and scale (2,1) cover x from -1 to 1 and y from -0.5 to
    /// 0.5.
    /// </summary>
    public bool IsOcludedPoint(Vector2 inputPoint)
      {
				if (! isObstacle)
					return false;
					
        Ray ray = Camera.main.ScreenPointToRay(inputPoint);
        // The ray parameter -origin.z / direction.z lands on z = 0: an origin at z -10 with
        // direction z 1 gives t = 10.
        Vector3 point = ray.GetPoint(-ray.origin.z / ray.direction.z);
				Vector3 minCorner = transform.position - 0.5f*transform.localScale;
				Vector3 maxCorner = transform.position + 0.5f*transform.localScale;
				
				return (point.x >= minCorner.x) && (point.y >= minCorner.y) && (point.x <= maxCorner.x) && (point.y <= maxCorner.y);
      }
			
    /// <summary>
    /// Outside edit mode only moveable items respond. A positive radius uses a circle test on the z
    /// = 0 plane, which includes any z offset of the item; otherwise the item's collider and its
    /// direct children's colliders are raycast to 100 units.
    /// </summary>
    public bool IsInputPointOver(Vector2 inputPoint)
      {
        if (!isMoveable && !EditMenu.EditMode())
          return false;

        Ray ray = Camera.main.ScreenPointToRay(inputPoint);
        RaycastHit hit;
        if (radius > 0)
					{
						Vector3 point = ray.GetPoint(-ray.origin.z / ray.direction.z);
            return (transform.position - point).magnitude <= radius;
					}
				else
					{
				  	bool result = GetComponent<Collider>() != null && 
                          GetComponent<Collider>().Raycast(ray, out hit, 100.0f);
				  	for (int i = 0; i < transform.childCount; i++)
				  		result |= transform.GetChild(i).GetComponent<Collider>() != null && 
                        transform.GetChild(i).GetComponent<Collider>().Raycast(ray, out hit, 100.0f);
				  	return result;
					}
      }
    /// <summary>
    /// Edit mode selects the item and fixes the mode for the whole drag. Move stores the pointer
    /// offset so the item does not jump to the pointer, Rotate stores the pointer position, and
    /// Delete removes the item at once.
    /// </summary>
    public void OnInputPointDown(Vector2 inputPoint)
      {
        if (EditMenu.EditMode())
					{
            level.selectedItem = this;
            currentMouseMode = GetMouseMode();
						mouseDown = true;
            if (currentMouseMode == Level.MouseModes.Move)
              {
                Ray ray = Camera.main.ScreenPointToRay(inputPoint);
                mouseOffset = transform.position - ray.GetPoint(-ray.origin.z / ray.direction.z);
								lastPosition = transform.position;
              }
            else
              if (currentMouseMode == Level.MouseModes.Rotate)
                lastMousePosition = inputPoint;
              else
                if (currentMouseMode == Level.MouseModes.Delete)
                  {
                    RemoveItem();
                }
					}
				else
					{			
						// Play mode stores the grab offset, moves the item and its direct children
						// to layer 10, and counts the move; OnInputPointUp later sets them to
						// layer 0.
						inputPointDown = true;
            Ray ray = Camera.main.ScreenPointToRay(inputPoint);
            mouseOffset = transform.position - ray.GetPoint(-ray.origin.z / ray.direction.z);
						lastPosition = transform.position;

            
						gameObject.layer = 10;
            for (int i = 0; i < transform.childCount; i++)
             transform.GetChild(i).gameObject.layer = 10;
						MenuPageSelect.playMovesCount++;
          }
      }
    public void OnInputPointDrag(Vector2 inputPoint)
      {
				if (EditMenu.EditMode())
					{
						if (currentMouseMode == Level.MouseModes.Move)
						{
							Ray ray = Camera.main.ScreenPointToRay(inputPoint);
							Vector3 p = ray.GetPoint(-ray.origin.z / ray.direction.z);
              Vector3 dp = mouseOffset + p- transform.position;
              if (GetComponent<Rigidbody>())
                {
                  // Adding the X and Y freeze flags leaves the mask unchanged only when both are
                  // already set; such a body is placed directly, while others with a ConstantForce
                  // are pulled by it.
                  if ((GetComponent<Rigidbody>().constraints | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY) ==  GetComponent<Rigidbody>().constraints)
                    transform.position = mouseOffset + p;
						        else
                      if (transform.GetComponent<ConstantForce>() != null)
                      {
                  	   	  // The last term is minus one tenth of the velocity since the previous
                  	   	  // drag step and damps the pull: moving 0.1 in 0.02 s, a speed of 5,
                  	   	  // subtracts 0.5 before the factor of 100.
                  	   	  transform.GetComponent<ConstantForce>().force = (mouseOffset + p - transform.position + (lastPosition - transform.position)/Time.deltaTime/10)*100;
													Debug.DrawLine(transform.position, mouseOffset + p, Color.green);
												}
                }
              else
                if (GetComponent<Rigidbody2D>() && ! GetComponent<Rigidbody2D>().isKinematic)
                  {
                    // Pull toward the target times 300, capped at 400: an offset of (2,0) with no
                    // motion gives 600, which is scaled down to 400. Kinematic 2D bodies and
                    // bodies without physics are placed directly.
                    Vector3 force = (dp + (lastPosition - transform.position)/Time.deltaTime/10)*300;
                    float maxForce = 400;
                    float f = force.magnitude;
                    if (f > maxForce)
                      force = force/f*maxForce;
                    GetComponent<Rigidbody2D>().AddForce(new Vector2(force.x, force.y));
                  }
                else
                  transform.position = mouseOffset + p;
								
							lastPosition = transform.position;
						}
						else
							if (currentMouseMode == Level.MouseModes.Rotate)
						  	{
									// Horizontal pointer travel in pixels becomes degrees, with
									// leftward movement turning positively: moving from x 100 to
									// 80 rotates the item by 20.
									transform.Rotate(new Vector3(0,0,lastMousePosition.x-inputPoint.x));
									lastMousePosition = inputPoint;
								}
					}	
				else
					if (inputPointDown)
						{
              Ray ray = Camera.main.ScreenPointToRay(inputPoint);
							Vector3 p = ray.GetPoint(-ray.origin.z / ray.direction.z);
              // The pull target is capped at 5 units from the item, so a far pointer does not
              // produce a huge force.
              float maxMoveDistance = 5;
              Vector3 d = mouseOffset + p - transform.position;
              float f = d.magnitude;
              if (f > maxMoveDistance)
								d = d/f*maxMoveDistance;
              if (transform.GetComponent<ConstantForce>() != null)
                {
                  transform.GetComponent<ConstantForce>().force = (d + (lastPosition - transform.position)/Time.deltaTime/10)*300;                  
                  // The field maxForce, not a local, is set here from the force's dot product with
                  // the velocity. When positive it becomes its square over 10000, with a minimum
                  // of 200: 2000 gives 400 and 1000 gives 200. When it is zero or negative, no cap
                  // is applied.
                  maxForce = Vector3.Dot(transform.GetComponent<ConstantForce>().force, GetComponent<Rigidbody>().velocity);
                  if (maxForce > 0)
                  {
                    maxForce = maxForce*maxForce/10000;
                    maxForce = Mathf.Max(maxForce, 200);
                  }
                  if (transform.GetComponent<ConstantForce>().force.magnitude > maxForce && maxForce > 0)
                    transform.GetComponent<ConstantForce>().force = transform.GetComponent<ConstantForce>().force/transform.GetComponent<ConstantForce>().force.magnitude*maxForce;

                  // Speed is capped at 10 by rescaling the velocity. This branch expects a 3D
                  // Rigidbody alongside the ConstantForce.
                  float speed = GetComponent<Rigidbody>().velocity.magnitude;
                  float maxSpeed = 10;
                  if (speed > maxSpeed)
                    GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity/speed*maxSpeed;
                }
              else
                {
                  Vector3 force = (d + (lastPosition - transform.position)/Time.deltaTime/10)*300;
                  // This local shadows the field, so the 2D cap is a fixed 400 and the field is
                  // left untouched.
                  float maxForce = 400;
                  float forceLength = force.magnitude;
                  if (forceLength > maxForce)
                    force = force/forceLength*maxForce;
                  GetComponent<Rigidbody2D>().AddForce(new Vector2(force.x, force.y));
                }
							lastPosition = transform.position;
						}	
      }
    /// <summary>
    /// In edit mode a Move drag stops its ConstantForce, and every mode except Info, including
    /// Delete and Rotate, saves an undo state. In play mode the force is cleared and the item and
    /// its children return to layer 0.
    /// </summary>
    public void OnInputPointUp()
      {
				if (EditMenu.EditMode())
					{

            mouseDown = false;
						if (currentMouseMode == Level.MouseModes.Move)
              {
                if (transform.GetComponent<ConstantForce>() != null)
                  transform.GetComponent<ConstantForce>().force = Vector3.zero;
              }
            else
						if (currentMouseMode == Level.MouseModes.Rotate)
						  {
							}
						
						if (currentMouseMode != Level.MouseModes.Info)			
							level.SaveUndoState();
					}
				else
					{
						inputPointDown = false;
            if (transform.GetComponent<ConstantForce>() != null)
             	transform.GetComponent<ConstantForce>().force = Vector3.zero;

						gameObject.layer = 0;
            for (int i = 0; i < transform.childCount; i++)
             transform.GetChild(i).gameObject.layer = 0;
					}
      }
}
