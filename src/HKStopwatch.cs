/*
 * Frame-driven stopwatch that adds Time.deltaTime on each PersistentData UpdateCalled event while
 * running and reports the total as a TimeSpan. Dispose unsubscribes from that event once. Reset
 * clears the time without stopping the watch.
 */
using System;
using UnityEngine;

public class HKStopwatch : IDisposable {
	/// <summary>
	/// In seconds.
	/// </summary>
	private float time;
	private bool isRunning;
	private bool isDisposed;
	
	public HKStopwatch(){
		PersistentData.Sing.UpdateCalled += Update;
	}
	
	public TimeSpan Elapsed {
		get {
			return TimeSpan.FromSeconds(time);
		}
	}
	
	public bool IsRunning {
		get {
			return isRunning;
		}
	}
	
	private void Update (object sender, EventArgs e) {
		if(isRunning){
			time += Time.deltaTime;
		}
	}
	
	public void Start(){
		isRunning = true;
	}
	
	public void Stop(){
		isRunning = false;
	}
	
	public void Reset(){
		time = 0f;
	}

	public void Dispose () {
		if(isDisposed){
			return;
		}
		
		if(PersistentData.Sing){ // the finalizer may run after the data is gone
			PersistentData.Sing.UpdateCalled -= Update;
		}
		isDisposed = true;
	}
	
	~HKStopwatch(){
		if(!isDisposed){
			Dispose();
		}
	}
}
