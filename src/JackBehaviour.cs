/*
 * Accumulates pressure while the rotor spins in the allowed direction, and when pressure reaches
 * the threshold, or the menu is loading, it marks the level finished and plays a one-time pop
 * sequence. InitItem resets all animation state and builds a pool of 300 confetti from one
 * template. Update runs each frame: it reads the rotor speed from a 3D or 2D rigidbody and
 * integrates pressure. Once the level is finished, it opens the lid, springs the head and six neck
 * pieces along a bent arc, moves the confetti, and switches to the level-completed menu after
 * three seconds.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class JackBehaviour : WheelItemBehaviour
{
	private const float treshold=3;
	private const float finishAnimationDuration=3f;
	/// <summary>
	/// Signed accumulator: it rises with allowed-direction spin and decays otherwise; its absolute
	/// value is compared with treshold.
	/// </summary>
	private float presure=0;
	public float headHeight=3f; //pos of the head at pos=1
	private float timeFinished=0; //time since completing level
	public float headAngle=0;
	public float bendOffsetX=0;
	private bool menuSwitched=false;

	/// <summary>
	/// Set to the most recent instance whose InitItem ran.
	/// </summary>
	public static JackBehaviour anyJack;           

	private class Confetti
	{
		public Transform transform;
		private float lifeTime=2.0f;
		private float topPosition=7.0f;
		private float delay;
		private float downSpeed=0.2f;
		private float horizontalSpeed=0.5f;
		private float initialRotY=0f;
		private float rotSpeedZ=5f;
		private float rotSpeedY=0.1f;

		private float deltaX=0;
		private float deltaZ=0;

		private Vector3 initialPosition=new Vector3(0,0,0);

		public Confetti (Transform transform)
		{
			this.transform = transform;
		}

		public void Init()
		{
			if (UnityEngine.Random.value>0.5f)
				initialPosition=new Vector3(1,0.7f,0.6f);
			else
				initialPosition=new Vector3(-1,0.7f,0.6f);

			delay=UnityEngine.Random.value;
			// Cubing skews delays toward zero: a random value of 0.5 gives 0.0125 s, and the
			// maximum is 0.1 s.
			delay=delay*delay*delay*0.1f;
			// Multiplying two random values gives lifetimes between 0.2 and 1.1 s, mostly short.
			lifeTime=0.2f+0.9f*UnityEngine.Random.value*UnityEngine.Random.value;
			downSpeed=1.5f+3*UnityEngine.Random.value;
			horizontalSpeed=2.0f+2*UnityEngine.Random.value;
			topPosition=6.0f+2*UnityEngine.Random.value;
			rotSpeedY=0.2f*(0.5f-UnityEngine.Random.value);
			initialRotY=360*UnityEngine.Random.value;
			deltaX=0;
			deltaZ=0;
			// Red and green are fixed at 1, so colors range from yellow to white.
			transform.GetComponent<Renderer>().material.color=new Color(1f,1f,UnityEngine.Random.value);
		}
		
		public void Update(float time)
		{
			time-=delay;
			if (time<=0)
				transform.gameObject.SetActive(false);
			if (time>lifeTime)
			{
				transform.gameObject.SetActive(false);
				return;
			}
			float rad=((rotSpeedY*time*360f+initialRotY)/180*Mathf.PI);
			deltaX+=horizontalSpeed*Mathf.Cos(rad)*Time.deltaTime;
			deltaZ-=horizontalSpeed*Mathf.Sin(rad)*Time.deltaTime;
			// The -1/(t+1/top)+top term is 0 at t=0 and rises toward topPosition. The linear
			// downSpeed term then pulls the piece back down, giving a burst-then-fall arc.
			transform.localPosition=initialPosition+new Vector3(deltaX,-1/(time+1/topPosition)+topPosition-downSpeed*time,deltaZ*0.1f);
			transform.localRotation=Quaternion.Euler(0,rotSpeedY*time*360f+initialRotY,rotSpeedZ*time*360f);
			transform.gameObject.SetActive(transform.localPosition.y>0 || MenuPageSelect.menu.loading);
		}
	}

	private List<Confetti> confetti=new List<Confetti>();

	public override void InitItem()
	{
		base.InitItem();
		anyJack=this;
		// The pool is built only once: index 0 is the scene template and 299 clones share its
		// parent.
		if (confetti.Count==0)
		{
			confetti.Add(new Confetti(transform.Find("Jack").Find("Confetti")));
			for (int i=1;i<300;i++)
			{
				confetti.Add(new Confetti(Instantiate(confetti[0].transform)));
				confetti[i].transform.parent=confetti[0].transform.parent;
			}
		}

		presure=0;
		timeFinished=0;
		headHeight=3f;
		headAngle=0;
		bendOffsetX=0;

		if (GetComponent<Rigidbody>())
			transform.Find("Rotor").GetComponent<Rigidbody>().angularVelocity=new Vector3(0,0,0);

		withDirection=true;
		transform.Find("Lid").localEulerAngles=new Vector3(-90f,0f,0);
		transform.Find("Jack").gameObject.SetActive(false);				    
		transform.Find("ArrowLeft").gameObject.SetActive(false);
		transform.Find("ArrowRight").gameObject.SetActive(false);
			}
	
	void Update ()
	{
		float angularVelocity;
		if (GetComponent<Rigidbody>())
			angularVelocity=transform.Find("Rotor").GetComponent<Rigidbody>().angularVelocity.z;
		else
			angularVelocity=transform.Find("Rotor").GetComponent<Rigidbody2D>().angularVelocity/180*Mathf.PI;
		angularVelocity*=10;
		// With direction 0 either spin counts, and a negative direction flips the sign, so the
		// required spin is always positive here.
		if (direction==0)
			angularVelocity=Mathf.Abs(angularVelocity);
		if (direction<0)
			angularVelocity=-angularVelocity;

		// Decay divides by e^(7·dt), which roughly halves pressure every 0.1 s.
		if ((angularVelocity < 2) || (MyInput.AnyObjectHolded() && (presure > 0.6f)))
		{
			presure=presure/Mathf.Exp(Time.deltaTime*7.0f);
			MenuPageSelect.SetJackSpinSound(false);
		}
		else
		{
			// The cap of 20 limits growth to 1 pressure per second, so a pop needs at least 3 s of
			// spin.
			if (angularVelocity>20)
				angularVelocity=20;
			if (angularVelocity<-20)
				angularVelocity=-20;
			presure+=angularVelocity*Time.deltaTime/20;
			MenuPageSelect.SetJackSpinSound(!level.finished);
		}

		// && binds tighter than ||, so loading forces a finish even when disableJackPop is set.
		if ((Mathf.Abs(presure) >= treshold) && !disableJackPop || MenuPageSelect.menu.loading)
		{
			// This block runs only on the first finished frame; results are not written while
			// loading.
			if (!level.finished)
			{
				if (!MenuPageSelect.menu.loading)
				{
					GameManager.WriteLevelCompleted(MenuLevelSelect.LevelNo,MenuPageSelect.playMovesCount,MenuPageSelect.playTime);
					MenuPageSelect.playFinalPosition=MenuPageSelect.menu.cameraRelatedTransform.position;
					MenuPageSelect.playFinishTime=MenuPageSelect.playTime;
				}
				for (int i=0; i<confetti.Count; i++)
					confetti[i].Init();
				MenuPageSelect.PlaySoundFx(MenuPageSelect.SoundFxType.JackPop);

			}
			level.finished=true;
		}

		transform.Find("Jack").gameObject.SetActive(level.finished);

		if (level.finished)  
		{
			timeFinished+=Time.deltaTime;

			// The lid turns at 630 degrees per second and stops at 100, fully open after about
			// 0.16 s.
			float lidAngle=timeFinished*90*7;
			if (lidAngle>100)
				lidAngle=100;
			transform.Find("Lid").localEulerAngles=new Vector3(lidAngle-90f,0f,0);

			// Damped springs: at t=0 the height is 2.0 and the angle is -0.5 rad, and they settle
			// toward 3.3 and 0.
			headHeight=3.3f-1.3f*Mathf.Cos(timeFinished*7f)/(1+timeFinished*2f);
			headAngle=-1.5f*Mathf.Cos(timeFinished*3.5f)/(3+timeFinished*0.8f);

			transform.Find("Jack").Find("Head").localPosition=jackPosition(1);
			transform.Find("Jack").Find("Head").localEulerAngles=jackEulerAngles(1);

			float neckHeight=0.05f;
			// Neck pieces sit at fractions 0.975 down to 0.725 of the head's offset, 0.05 apart.
			float relativeNeckPos=1-neckHeight/2;

			positionJackNeckPart(transform.Find("Jack").Find("Neck1"),relativeNeckPos);
			positionJackNeckPart(transform.Find("Jack").Find("Neck2"),relativeNeckPos-neckHeight);
			positionJackNeckPart(transform.Find("Jack").Find("Neck3"),relativeNeckPos-2*neckHeight);
			positionJackNeckPart(transform.Find("Jack").Find("Neck4"),relativeNeckPos-3*neckHeight);
			positionJackNeckPart(transform.Find("Jack").Find("Neck5"),relativeNeckPos-4*neckHeight);
			positionJackNeckPart(transform.Find("Jack").Find("Neck6"),relativeNeckPos-5*neckHeight);

			if ((timeFinished>finishAnimationDuration) && !menuSwitched)
			{
				MenuPageSelect.SetTargetPage("MenuLevelCompleted");
				menuSwitched=true;
			}

			for (int i=0;i<confetti.Count;i++)
				confetti[i].Update(timeFinished);
		}
		else
		{
			// Resetting here lets a later finish replay the animation and menu switch.
			timeFinished=0;
			menuSwitched=false;
		}

		transform.Find("ArrowLeft").gameObject.SetActive(direction>0);
		transform.Find("ArrowRight").gameObject.SetActive(direction<0);

		// Pressure at the treshold, 3, maps to slider position 1.8; the cap of 2 is reached near
		// pressure 3.33.
		float progressPos=presure/treshold*18/10;
		if (progressPos>2f)
			progressPos=2f;			
		transform.Find("ProgressSlide").localPosition=new Vector3(progressPos,0,0);
	}

	private void OnGUI()
	{
	}

	//****************************jack work***************************************
	private void positionJackNeckPart(Transform neckPart,float pos)
	{
		neckPart.localPosition=jackPosition(pos);
		neckPart.localEulerAngles=jackEulerAngles(pos);
	}

	/// <summary>
	/// Returns pos times the end point of an arc of length headHeight bent by headAngle radians.
	/// For example, height 3 with angle 0.5 at pos 1 gives (0.734, 2.877, 0).
	/// </summary>
	private Vector3 jackPosition(float pos)
	{
		if (Mathf.Abs(headAngle)>0) //to prevent /0
		{
			bendOffsetX=(1-Mathf.Cos(headAngle))/headAngle;
			return new Vector3(headHeight*pos*(1-Mathf.Cos(headAngle))/headAngle,
		    	               headHeight*pos*Mathf.Sin(headAngle)/headAngle,0);
		}
		else
			return new Vector3(0,headHeight*pos,0);
	}

	/// <summary>
	/// Rotates about Z by fraction pos of headAngle, converted to degrees.
	/// </summary>
	private Vector3 jackEulerAngles(float pos)
	{
		return new Vector3(0,0,-headAngle*pos/Mathf.PI*180f);
	}

}
