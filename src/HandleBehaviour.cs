/*
 * Turns a menu handle to show a value from 0 to 1 and lets the player drag it with the mouse while
 * its page is open. The value is routed by no to the music volume, the effects volume, or pos1.
 * Every frame the rotation and the optional hinge motor are redrawn from that value.
 */
using UnityEngine;

public class HandleBehaviour : MonoBehaviour {

	
	private MenuPage page;
	
	public HingeJoint2D hingeJoint2D;
	
	// 0 - music
	// 1 - fx
	// 2... - custom
	public float pos1;
	public int no;
  	private float minRotation = 20.53f;
	private float maxRotation = -20.53f;
	public float maxMotorVelocity = 50f;
	
	// for mouse
	private bool oldMouseButton = false;
	private bool activeMouse = false;
	private float oldMouseX = 0;
	private float oldMouseY = 0;
	
	private float Position {
		get {
			if (no == 0) 
				return MenuPageSelect.volumeMusic;
			if (no == 1) 
				return MenuPageSelect.volumeFx;
			return pos1;
		}
		set {
			if (no == 0) 
				MenuPageSelect.volumeMusic = value;
			else if (no == 1) 
				MenuPageSelect.volumeFx = value;
			else 
				pos1 = value;	
		}
	}

	// Use this for initialization
	void Start () {
		this.RefreshGraphics();
		
		// Find page
		Transform page = this.transform;
	
		int nesting = 0;
		// Climbs at most five parents looking for the MenuPage, and the field takes whatever the
		// transform reached holds.
		while (page && !(page.gameObject.GetComponent(typeof(MenuPage))) && page != page.parent && nesting < 5) {
			page = page.parent;
			nesting++;
		}
		this.page = (MenuPage)page.GetComponent(typeof(MenuPage));
	}
	
	private void RefreshGraphics() {
		// A value of 0 maps to 20.53°, 1 maps to -20.53°, and 0.5 leaves the handle upright.
		transform.localRotation = Quaternion.Euler(0, 0, minRotation + Position * (maxRotation - minRotation));
	
		if (hingeJoint2D) {
			JointMotor2D motor = new JointMotor2D();
			motor.motorSpeed = maxMotorVelocity  * Position; 
			motor.maxMotorTorque = 10000;
			hingeJoint2D.motor = motor;
		}
				
	}

	
	private void Update() {
		
		// Acts only when the owning page's name is the current page's name plus "_h".
		if (this.page.name != MenuPageSelect.menu.currentPage + "_h")
			return;
		
		float mouseX = 0;
		float mouseY = 0;
		
		if (Input.GetMouseButton(0))
        {
            float k = 2f/Screen.width;
			// Maps x to -1..1 across the screen and y from the centre on the same scale; on an
			// 800-pixel-wide screen, x = 600 gives 0.5.
			mouseX = (Input.mousePosition.x) * k - 1;
			mouseY = (Input.mousePosition.y - Screen.height / 2f) * k;

		}
		
		float handleX = this.transform.parent.localPosition.x / 5;
		
		if (!oldMouseButton && Input.GetMouseButton(0))
		{
			// A drag can start only on the frame the button goes down, inside a band around the
			// handle's column, which is the parent's local x divided by 5.
			activeMouse = mouseY < 0.2f && 
						  mouseY > -0.45f && 
						  Mathf.Abs(mouseX - handleX) < 0.25f;
		}
		
		if (Input.GetMouseButton(0) && oldMouseButton && activeMouse) { 
			// Each unit of horizontal mouse travel moves the value by 3, so 0.1 gives 0.3, and the
			// setter stores the clamped 0..1 result.
			Position += (mouseX - oldMouseX) * 3;
			if (Position < 0)
				Position = 0;
			if (Position > 1)
				Position = 1;
		}
		
		if (Input.GetMouseButton(0)) {
			oldMouseX = mouseX;
			oldMouseY = mouseY;
		}
		
		oldMouseButton = Input.GetMouseButton(0);
		
		this.RefreshGraphics();
			
	}
	
	
}
