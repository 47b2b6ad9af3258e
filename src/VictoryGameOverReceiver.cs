/*
 * Plays a named effect only while GUtil.SoundOn is set, and fires particle bursts of 50 at 0, 0.5,
 * 1 and 2 seconds through Yielder timers.
 */
using UnityEngine;

public class VictoryGameOverReceiver : Yielder {

	public SoundBank soundBank;
	public ParticleSystem psys;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void PlaySoundEffect(string name) {
		if(!GUtil.SoundOn) return;

		soundBank.PlayEffect(name);
	}

	public void PlayPS() {
		psys.Emit(50);

		Yield(0.5f, ()=>{ psys.Emit(50); });
		Yield(1f, ()=>{ psys.Emit(50); });
		Yield(2f, ()=>{ psys.Emit(50); });
	}
}
