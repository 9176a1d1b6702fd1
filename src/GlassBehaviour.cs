/*
 * Builds a window-like grid on the scaled object: frame bars spaced along each axis and a flower
 * at each of the four corners, all copies of the "Frame" and "Flower" child templates. Each list
 * is a pool whose first usedFrames or usedFlowers entries are active. The Free methods deactivate
 * those entries, and the Get methods reuse inactive entries before cloning a new one. RefreshFrame
 * rebuilds the whole layout after each Unserialize.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlassBehaviour : WheelItemBehaviour {

	private int usedFlowers = 0;
	private int usedFrames = 0;
	
	private List<Transform> flowers = new List<Transform>();
	private List<Transform> frames = new List<Transform>();
	
	private void FreeAllFlowers() {
		for (int i = 0; i < usedFlowers; i++) {
			flowers[i].gameObject.SetActive(false);
		}
		usedFlowers = 0;
	}
	
	private void FreeAllFrames() {
		for (int i = 0; i < usedFrames; i++) {
			frames[i].gameObject.SetActive(false);
			// Vertical bars are turned with Rotate, which is relative, so the angle must be reset
			// or a reused bar would keep its earlier turn.
			frames[i].localEulerAngles = new Vector3(0, 0, 0);
		}
		usedFrames = 0;
	}
	
	private Transform GetFrame() {
		if (frames.Count == 0) {
			frames.Add(this.transform.Find("Frame"));
			usedFrames = 1;
			frames[0].gameObject.SetActive(true);
			return frames[0];
		} else {
			if (frames.Count == usedFrames) {
				// The first pooled frame, the object's own child, is the template for every clone.
				Transform newFrame = GameObject.Instantiate(frames[0]);
				newFrame.parent = this.transform;
				frames.Add(newFrame);
				usedFrames += 1;
				newFrame.gameObject.SetActive(true);
				return newFrame;
			} else {
				usedFrames += 1;
				frames[usedFrames - 1].gameObject.SetActive(true);
				return frames[usedFrames - 1];
			}
		}
	}
	
	private Transform GetFlower() {
		if (flowers.Count == 0) {
			flowers.Add(this.transform.Find("Flower"));
			usedFlowers = 1;
			flowers[0].gameObject.SetActive(true);
			return flowers[0];
		} else {
			if (flowers.Count == usedFlowers) {
				Transform newFlower = GameObject.Instantiate(flowers[0]);
				newFlower.parent = this.transform;
				flowers.Add(newFlower);
				usedFlowers += 1;
				newFlower.gameObject.SetActive(true);
				return newFlower;
			} else {
				usedFlowers += 1;
				flowers[usedFlowers - 1].gameObject.SetActive(true);
				return flowers[usedFlowers - 1];
			}
		}
	}
	
	private void RefreshFrame() {
		this.FreeAllFlowers();
		this.FreeAllFrames();
		
		// A scale of 4 gives (int)(4/1.5) + 1 = 3 bars at x = -0.5, 0 and 0.5. A scale of 1 gives
		// 1, which is raised to 2 below; that also keeps 1/(xFrames - 1) from dividing by zero.
		int xFrames = (int)(this.transform.localScale.x / 1.5f) + 1;
		int yFrames = (int)(this.transform.localScale.y / 2.5f) + 1;
		
		// Make at least two
		if (xFrames < 2)
			xFrames = 2;
		
		if (yFrames < 2)
			yFrames = 2;
		
		
		// horizontal frames --------
		for (int i = 0; i < xFrames; i++) {
			Transform f = this.GetFrame();
			f.localPosition = new Vector3(-0.5f + 1f / (xFrames - 1) * i, 0, 0);
			// Setting local x to the inverse of the parent's x scale cancels the stretch, so bar
			// thickness stays fixed; rotated bars use the y scale for the same reason.
			f.localScale = new Vector3(1f / this.transform.localScale.x, 1, 1);
		}
		
		// vertical frames ----------
		for (int i = 0; i < yFrames; i++) {
			Transform f = this.GetFrame();
			f.Rotate(new Vector3(0, 0, 90));
			f.localPosition = new Vector3(0, -0.5f + 1f / (yFrames - 1) * i, 0);
			f.localScale = new Vector3(1f / this.transform.localScale.y, 1, 1);
		}
		
		// The flowers always form a 2×2 grid at the corners (±0.5, ±0.5), whatever the scale.
		xFrames = 2;
		yFrames = 2;
		// flowers --------
		for (int i = 0; i < xFrames; i++) {
			for (int j = 0; j < yFrames; j++) {
				Transform f = this.GetFlower();
				f.localPosition = new Vector3(-0.5f + 1f / (xFrames - 1) * i, 
						-0.5f + 1f /(yFrames - 1) * j, 0);
				f.localScale = new Vector3(1f / this.transform.localScale.x, 1f / this.transform.localScale.y, 1);
			}
		
		}
	}
	
	public override void Unserialize(string serialized) {
		base.Unserialize(serialized);
		
		this.RefreshFrame();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
