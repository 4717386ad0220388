/*
 * Tracks one toast's GameObject and its elapsed time against its lifetime.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ToastItem{
	public GameObject item;
	public float duration;
	public float curTime;

	public bool IsEnd(){
		return curTime >= duration;
	}

	public void UpdateTime(float del){
		curTime += del;
	}
}
