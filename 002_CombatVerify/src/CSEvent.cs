/*
 * An event ID plus an ordered list of arguments of any type, read back by position.
 */
using UnityEngine;
using System.Collections;

public class CSEvent {

	CSEventID mEventID;
	ArrayList mEventArgs;

	public CSEvent(CSEventID id){
		mEventID = id;
		mEventArgs = new ArrayList ();
	}

	public CSEventID EventID{
		get{ return mEventID;}
	}

	public void PushUserData<T>(T data){
		mEventArgs.Add (data);
	}

	/// <summary>
	/// The caller must ask for the same type that was pushed at that index, or the cast throws; an
	/// index past the end logs and returns the default.
	/// </summary>
	public T GetUserData<T>(int index){
		if (index >= mEventArgs.Count) {
			Debug.LogError("GetUserData error, index out of range.");
			return default(T);
		}
		return (T)mEventArgs[index];
	}

}
