/*
 * Maps each event ID to one handler delegate and answers whether it handled a dispatched event. It
 * also remembers the subject it is attached to, which SubjectBase sets and clears.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObserverBase {

    public delegate void EventHandleFunction(CSEvent evt);

    //!事件处理哈希表
	private Dictionary<CSEventID, EventHandleFunction> mEventHandlerMap = 
		                                   new Dictionary<CSEventID, EventHandleFunction>();
	
	private SubjectBase mTargetSubject;

	public ObserverBase() {}

	//!处理事件的接口，返回值表示是否成功处理，不成功将继续在事件分发中传递
	//!事件分发以注册顺序为依据
	//!本方法一般可以重载或作为简单的事件管理接口
	public virtual bool OnEvent(CSEvent evt){
		EventHandleFunction handleFunc = null;
		if(!mEventHandlerMap.TryGetValue(evt.EventID, out handleFunc)){
			return false;
		}
		if(handleFunc == null){
			return false;
		}
		handleFunc(evt);
		return true;
	}

    public virtual void OnAttach(SubjectBase sub){
		mTargetSubject = sub;
	}

	public virtual void OnDetach(SubjectBase sub){
        mTargetSubject = null;
	}

	/// <summary>
	/// Registering an ID again replaces the earlier handler, since only one is kept per ID.
	/// </summary>
	public void RegisterEvent(CSEventID eventID, EventHandleFunction handlerFunc){
		if(mEventHandlerMap.ContainsKey(eventID)){
			mEventHandlerMap.Remove(eventID);
		}
		mEventHandlerMap.Add(eventID, handlerFunc);
	}

	public void UnregiterEvent(CSEventID eventID){
		if(mEventHandlerMap.ContainsKey(eventID)){
			mEventHandlerMap.Remove(eventID);
		}
	}
}
