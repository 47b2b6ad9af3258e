/*
 * Coroutine-based timers that other components inherit or create with New. Yield runs a callback
 * once after a delay and skips a null callback. The repeater methods keep one list per interval,
 * and each list is driven by a coroutine that calls every function in it, then restarts itself.
 * Registered functions are never removed. All timers stop when the object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Yielder : MonoBehaviour {
	protected struct YielderParams {
		public float YieldTime;
		public YielderFunc Callback;
	}

	public static Yielder New() {
		// Creates a standalone object, so its timers do not depend on any scene object; the caller
		// must destroy it.
		var obj = new GameObject("*yielder");
		return obj.AddComponent<Yielder>();
	}

	public virtual void Yield(float time, YielderFunc callback) {
		var yp = new YielderParams();
		yp.YieldTime = time;
		yp.Callback = callback;

		// The coroutine is started by its name string, so renaming YieldF breaks this call.
		StartCoroutine("YieldF", yp);
	}

	protected virtual IEnumerator YieldF(YielderParams p) {
		yield return new WaitForSeconds(p.YieldTime);
		if(p.Callback!=null) p.Callback();
	}

	private List<YielderFunc> halfSecondFuncs;
	public virtual void AddRepeaterFunctionHalfSecond(YielderFunc func) {
		if(halfSecondFuncs == null) halfSecondFuncs = new List<YielderFunc>();
		// Only the first registration starts the coroutine; later ones join its list. For example,
		// three functions added give one 0.5-second loop that calls all three.
		if(halfSecondFuncs.Count < 1) {
			StartCoroutine("HalfSecondRepeater");
		}
		halfSecondFuncs.Add(func);
	}

	private List<YielderFunc> secondFuncs;
	public virtual void AddRepeaterFunctionSecond(YielderFunc func) {
		if(secondFuncs == null) secondFuncs = new List<YielderFunc>();
		if(secondFuncs.Count < 1) {
			StartCoroutine("SecondRepeater");
		}
		secondFuncs.Add(func);
	}

	private List<YielderFunc> minuteFuncs;
	public virtual void AddRepeaterFunctionMinute(YielderFunc func) {
		if(minuteFuncs == null) minuteFuncs = new List<YielderFunc>();
		if(minuteFuncs.Count < 1) {
			StartCoroutine("MinuteRepeater");
		}
		minuteFuncs.Add(func);
	}

	protected IEnumerator HalfSecondRepeater() {
		yield return new WaitForSeconds(0.5f);

		foreach(var func in halfSecondFuncs) {
			func();
		}

		// The loop restarts itself, so the next pass begins its wait only after every function in
		// the list has run.
		StartCoroutine("HalfSecondRepeater");
	}

	protected IEnumerator SecondRepeater() {
		yield return new WaitForSeconds(1f);
		
		foreach(var func in secondFuncs) {
			func();
		}
		
		StartCoroutine("SecondRepeater");
	}

	protected IEnumerator MinuteRepeater() {
		yield return new WaitForSeconds(60f);
		
		foreach(var func in minuteFuncs) {
			func();
		}
		
		StartCoroutine("MinuteRepeater");
	}

	protected virtual void OnDestroy() {
		// Pending Yield callbacks and every repeater loop on this object stop here.
		StopAllCoroutines();
	}
}
