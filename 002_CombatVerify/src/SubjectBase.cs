/*
 * Holds named observers and sends each event to every one of them. It reports whether any observer
 * handled the event and informs observers when they are attached or detached.
 */
using UnityEngine;
using System.Collections.Generic;

public class SubjectBase{

	//!观察者列表
	private SortedDictionary<string, ObserverBase> mObservers = new SortedDictionary<string, ObserverBase>();

	public SubjectBase() {}

	//!分发事件，由事件处理模块中调用
	public virtual bool DispatchEvent(CSEvent evt){
		bool handled = false;
		//遍历观察者列表分发事件
		foreach(ObserverBase ob in mObservers.Values){
            bool curHandled = ob.OnEvent(evt);
			handled = (handled || curHandled);
		}

		if(!handled){
			Debug.LogWarning("An unhandled event: id = " + evt.EventID.ToString());
		}

		return handled;
	}
	
	//!添加观察者
	public bool AddObserver(string obName, ObserverBase ob){
        if (ob == null)
        {
            Debug.LogWarning("AddObserver Failed, Observer Name:" + obName);
            return false;
        }

		//如果已经注册过不允许重复注册，否则保存
		if(!mObservers.ContainsKey(obName)){
			mObservers.Add(obName, ob);
            ob.OnAttach(this);
		}else{
			Debug.Log(string.Format("mObservers already have key{0}", obName));
		}
		return true;
	}

	//!移除观察者
	public bool RemoveObserver(string obName){
		//检查观察者队列中是否已存在需要移除的观察者
		if(!mObservers.ContainsKey(obName)){
            Debug.LogWarning("RemoveObserver Failed, Observer Name:"+obName);
			return false;
		}
        // OnDetach runs while the observer is still in the map.
        mObservers[obName].OnDetach(this);
		mObservers.Remove(obName);
		return true;
	}

	//!移除所有观察者
	public void RemoveAllObservers(){
		// Each observer is detached before the map is cleared.
		foreach(ObserverBase ob in mObservers.Values){
            ob.OnDetach(this);
		}
		mObservers.Clear ();
	}
}
