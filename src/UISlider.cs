/*
 * A horizontal slider whose value places a child "slider" knob and stretches a child "val" bar. A
 * tap can jump the value, and dragging moves it while keeping the grab offset.
 */
using UnityEngine;

public class UISlider : UISpeedButton {
	//偏移
	private float sliderError = 0;
	//初始值
	private float sliderInitialValue = 0;
	public float leftRange = 0.5f; 
	public float rightRange = 0.5f;
	public float leftRangeS = 0.5f;
	public float rightRangeS = 0.5f;
	private float value = 0.5f;

	public void SetValue(float newValue) {
		value = Utils.Saturate(newValue);
		UIControl slider = GetControl("slider");
		Vector3 lp = slider.transform.localPosition;
		// Knob x runs from local x - leftRange to local x + rightRange: with both ranges at 0.5, x
		// at 0 and value 0.25, it lands at -0.25.
		lp.x = transform.localPosition.x - leftRange + (leftRange + rightRange) * value;
		slider.transform.localPosition = lp;
		UIControl val = GetControl("val");
		Vector3 lps = val.transform.localScale;
		// The bar's x scale grows linearly the same way, from 0.5 to 1.5 around a scale of 1 with
		// the defaults.
		lps.x = transform.localScale.x - leftRangeS + (leftRangeS + rightRangeS) * value;
		val.transform.localScale = lps;
	}

	public float GetValue() {
		return value;
	}

	//设置偏移值
	public override bool OnTapBeginHandler(UIControl reciever, string path, Vector2 pointerPosition) {
		//如果不是手机平台
		if (!Main.isMobile) {
			//根据点击位置计算滑块值
			float newValue = (pointerPosition.x - (transform.position.x - leftRange)) / (leftRange + rightRange);
			//更新坐标
			SetValue(newValue);
		}
		sliderInitialValue = value;
		// The knob-to-pointer offset is kept so a drag that starts off-centre does not jump the
		// knob; on mobile a tap does not move the value at all.
		UIControl slider = GetControl("slider");
		//设置偏离值
		sliderError = slider.transform.position.x - pointerPosition.x;
		return true;
	}

	//拖动时滚动条跟随位置
	public override bool OnDragHandler(UIControl reciever, string path, Vector2 pointerPosition) {
		//计算新的滑块值
		float newValue = (pointerPosition.x - (transform.position.x - leftRange) + sliderError) / (leftRange + rightRange);
		//更新坐标
		SetValue(newValue);
		return false;
	}

	public void OnDrawGizmos() {
		//设置线段颜色
		Gizmos.color = Color.blue;
		//绘制两点一线
		Gizmos.DrawLine(new Vector3(transform.localPosition.x - leftRange,transform.localPosition.y, 0),new Vector3(transform.localPosition.x + rightRange,transform.localPosition.y, 0));
			            
		Gizmos.color = Color.yellow;
		//绘制两点一线
		Gizmos.DrawLine(new Vector3(transform.localPosition.x - leftRange,transform.localPosition.y + 0.01f, 0),new Vector3(transform.localPosition.x + rightRange,transform.localPosition.y + 0.01f, 0));
	}
}
