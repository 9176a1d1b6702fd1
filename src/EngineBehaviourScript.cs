/*
 * Drives an engine item's rotor through a hinge motor, using the 3D or the 2D joint depending on
 * whether the item carries a Rigidbody. Each frame it also poses the crankshaft, connecting rod,
 * piston, control rod and flyball governor from the rotor's angle and spin. InitItem caches the
 * child transforms once, and Update keeps calling it until that succeeds. The rotor is the only
 * part the physics moves; every other part is placed from it, so the rotor must be turned before
 * these poses are read.
 */
using UnityEngine;

public class EngineBehaviourScript : WheelItemBehaviour {

	private bool engineInitialised = false;
	
	private Transform crankshaft;
	private Transform rod;
	private Transform controlRod;
	private Transform piston;
	private Transform governor;
	private Transform governorCog;
	private Transform governorAxle;
	private Transform govBall1;
	private Transform govBall2;
	private Transform govRod1;
	private Transform govRod2;
	private Transform govHBar;
	
	/// <summary>
	/// Puts the item's settings back on each call, as a reused engine needs; the child lookups
	/// happen only on the first call. Update calls it until then.
	/// </summary>
	public override void InitItem() {
		base.InitItem();
		if (engineInitialised) {
			return;
		}
		
		crankshaft = this.transform.Find("Crankshaft");
		rod = this.transform.Find("Rod");
		controlRod = this.transform.Find("ControlRod");
		piston = this.transform.Find("Piston");
		governor = this.transform.Find("Governor");
		// Transform.Find returns null for a missing child, so these chained lookups throw if the
		// hierarchy differs, and engineInitialised then stays false.
		governorCog = governor.Find("GovernorCog");
		// rotor is inherited, and Update reads its rotation and angular velocity every frame.
		rotor = this.transform.Find("Rotor");
		governorAxle = governorCog.Find("GovernorAxle");
		govBall1 = governorAxle.Find("Ball1");
		govBall2 = governorAxle.Find("Ball2");
		govRod1 = governorAxle.Find("Rod1");
		govRod2 = governorAxle.Find("Rod2");
		govHBar = governorAxle.Find("HBar");
		
		withDirection = true;
		
		engineInitialised = true;
	}	

	// Update is called once per frame
	private void Update() {
		
		if (!engineInitialised) {
			InitItem();
		}
		
		if (this.GetComponent<Rigidbody>()) {
		
			JointMotor motor = new JointMotor();
			motor.targetVelocity = 500 * direction; 
			motor.force = Mathf.Abs(1000 * direction);
			motor.freeSpin = false;
			this.transform.Find("Rotor").GetComponent<HingeJoint>().motor = motor;
		} else {
			JointMotor2D motor = new JointMotor2D();
			// The 2D motor speed has the opposite sign to the 3D target velocity for the same
			// direction value.
			motor.motorSpeed = -500 * direction; 
			motor.maxMotorTorque = Mathf.Abs(1500 * direction);
			this.transform.Find("Rotor").GetComponent<HingeJoint2D>().motor = motor;
		}
		
		
		crankshaft.rotation = rotor.rotation;
		
		
		// Converts the rotor's z angle to radians with a quarter-turn offset: at z = 0 the angle
		// is π/2, so the crank pin sits straight up at (0, 2.0).
		float angle = (rotor.eulerAngles.z + 90) / 180 * Mathf.PI;

		// Rod
		Vector3 rodPosition = new Vector3(0.2f * Mathf.Cos(angle), 0.2f * Mathf.Sin(angle) + 1.8f, 0);
		rod.localPosition = rodPosition;
		
		// The crank radius 0.2 is below the rod length, so the Asin argument stays within -1..1.
		float rodLength = 0.86666f;
		// At z = 90 the pin is at (-0.2, 1.8), so Asin(-0.2308) ≈ -13.3° and the rod tilts about
		// +13.3°.
		rod.localEulerAngles = new Vector3(0, 0, -180 * Mathf.Asin(rodPosition.x / rodLength) / Mathf.PI);
		
		// Control rod
		float controlRodAngle = angle - Mathf.PI / 2;
		// The small 0.04 eccentric runs a quarter turn behind the crank.
		Vector3 controlRodPosition = new Vector3(0.04f * Mathf.Cos(controlRodAngle), 0.04f * Mathf.Sin(controlRodAngle) + 1.8f, 0);
		controlRod.localPosition = controlRodPosition;
		
		float controlRodLength = 1.5f;
		controlRod.localEulerAngles = new Vector3(0, 0, -180 * Mathf.Asin(controlRodPosition.x / controlRodLength) / Mathf.PI);
		
		
		// Piston
		piston.localPosition = new Vector3(0, rodPosition.y - Mathf.Sqrt(rodLength*rodLength - rodPosition.x*rodPosition.x), 0);
		
		// Governor cog
		governorCog.localRotation = Quaternion.AngleAxis(-9 - angle / Mathf.PI * 180, new Vector3(0, 0, 1));
		
		
		// Governor
		float speed;
		if (this.GetComponent<Rigidbody>()) {
			speed = rotor.GetComponent<Rigidbody>().angularVelocity.magnitude / 20;
		} else {
			// Rigidbody2D reports degrees per second, so the extra /180·π brings it to radians as
			// in the 3D branch; the sign drops out because speed is squared next.
			speed = rotor.GetComponent<Rigidbody2D>().angularVelocity / 20 / 180 * Mathf.PI;
		}
		// The Acos argument is at most 1/1.019 ≈ 0.981, giving about 11° at rest; at speed 1 it is
		// Acos(0.495) ≈ 60°, and it nears 90° as speed grows.
		float ballAngle = Mathf.Acos(1/(1.019f + speed * speed)) / Mathf.PI * 180;
		// This equals 0.7 / (1.019 + speed²): about 0.687 at rest and 0.347 at speed 1, so the
		// rods and bar rise as the balls fly out.
		float armDrop = 0.7f * Mathf.Cos(ballAngle / 180 * Mathf.PI);
		
		
		
		govBall1.localRotation = Quaternion.AngleAxis(ballAngle, new Vector3(0, 0, 1));
		govBall2.localRotation = Quaternion.AngleAxis(-ballAngle, new Vector3(0, 0, 1));
		govRod1.localRotation = Quaternion.AngleAxis(-ballAngle, new Vector3(0, 0, 1));
		govRod2.localRotation = Quaternion.AngleAxis(ballAngle, new Vector3(0, 0, 1));
		
		govRod1.localPosition = new Vector3(0.1f, -armDrop, 0);
		govRod2.localPosition = new Vector3(-0.1f, -armDrop, 0);
		govHBar.localPosition = new Vector3(0, -armDrop, 0);
		
		
			
	}
	
}
