/*
 * Drives the hint button and its cooldown display. A click while enabled asks ControllerGame for
 * an unhinted object, pulses it from double size back to normal over 3 s, counts the hint and
 * starts the cooldown; a click during cooldown slides in a message instead. The cooldown greys the
 * eight pips from index 7 down every 0.25 s, then turns them blue from index 0 up every 7.5 s, and
 * re-enables the button after the last pip.
 */
using UnityEngine;

public class ControllerHintButton : MonoBehaviour {

	public tk2dSprite[] pipki;
	
	public GameObject hintDialog;
	public tk2dTextMesh hintText;
	
	public tk2dTextMesh hintShadow;
	
	public ControllerGame controller;
	
	/// <summary>
	/// Index of the pip being changed; pipki needs at least eight entries.
	/// </summary>
	private int count = 7;
	
	[HideInInspector]
	public bool isEnable=true;
	
	private Vector3 dialogShowPosition;
	private Vector3 dialogHidePosition;
 
	private bool dialogVisible;
	
	void Awake(){
		dialogShowPosition = new Vector3(65,853,-50);
		dialogHidePosition = new Vector3(65,1080,-50);
		hintDialog.transform.localPosition = dialogHidePosition;
		
	}
	
	private float usedTime;
	
	/// <summary>
	/// While cooling down, says when the next hint comes; otherwise shows an object of the panel
	/// that was not hinted yet by scaling it up, and starts the cooldown.
	/// </summary>
	void OnClick(){
		if(!isEnable){
			ShowDialog();
			return;
		}
		HiddenObject ho = controller.OnClickHint1();
		if(ho==null)return;
		Vector3 s = ho.transform.localScale;
		TweenScale ts = ho.gameObject.AddComponent<TweenScale>();
		ts.from = new Vector3(s.x*2,s.y*2,1);
		ts.to = s;
		ts.duration = 3;
		ts.Play(true);
		controller.UseHint();
		Use();
	}
	
	public void Use(){
		if(isEnable){
			count=7;
			isEnable = false;
			
			usedTime = Settings.CurrentSystemTime();
			
			Invoke("Refresh",0.25f);
		}
	}
	
	public void ShowDialog(){
		// dialogVisible stays set until the hide tween finishes, so repeated clicks do not restart
		// the slide.
		if(dialogVisible || isEnable)return;
		dialogVisible = true;
		
		// The cooldown is 2 s of greying plus 8 × 7.5 = 60 s of refilling, hence 62 minus the
		// elapsed time, never below 1.
		int seconds = (int)Mathf.Max(62f-(Settings.CurrentSystemTime() - usedTime),1);
		
		hintText.text= "Hint will be available in "+seconds +" seconds";
		hintShadow.text= "Hint will be available in "+seconds +" seconds";
		hintText.Commit();
		hintShadow.Commit();
		
		TweenPosition tp = hintDialog.GetComponent< TweenPosition>();
		
		if(tp==null){
			tp = hintDialog.AddComponent<TweenPosition>();
		}
		
		tp.Reset();
		
		tp.from = dialogHidePosition;
		tp.to = dialogShowPosition;
		tp.duration = 0.5f;
		tp.method = UITweener.Method.EaseInOut;
		tp.eventReceiver = this.gameObject;
		tp.callWhenFinished = "OnDialogShow";
		tp.Play(true);
	}
	
	public void OnDialogShow(){
		Invoke("HideDialog",2);
	}
	
	public void HideDialog(){
		
		TweenPosition tp = hintDialog.GetComponent< TweenPosition>();
		
		if(tp==null){
			tp = hintDialog.AddComponent<TweenPosition>();
		}
		
		tp.Reset();
		
		tp.from =dialogShowPosition;
		tp.to = dialogHidePosition;
		tp.duration = 0.5f;
		tp.method = UITweener.Method.EaseInOut;
		tp.eventReceiver = this.gameObject;
		tp.callWhenFinished = "OnDialogHide";
		tp.Play(true);
	}
	
	public void OnDialogHide(){
		
		dialogVisible = false;
		
	}
	
	public void Refresh(){
		
		pipki[count].SetSprite("pipka-gray");
		count--;
		if(count>=0){
			Invoke("Refresh",0.25f);
		}else{
			// After the last grey pip, count is -1; resetting it to 0 starts the refill at the
			// first pip.
			count =0;
			Invoke("Grow",7.5f);
		}
	}
	
	public void Grow(){
		
		pipki[count].SetSprite("pipka-blue");
		count++;
		if(count<=7){
			Invoke("Grow",7.5f);
		}else{
			isEnable = true;
		}
	}
}
