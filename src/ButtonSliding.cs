/*
 * Slides and fades a button between a hidden and a shown spot with HOTween. Init runs only once:
 * it stores both spots in the parent's local space and caches every child widget, inactive ones
 * included. Show and Hide then kill any running position and fade tweens and start new 0.33-second
 * ones, each delayed by its index times 0.1 s so a row of buttons staggers.
 */
using UnityEngine;
using Holoville.HOTween;

public class ButtonSliding : MonoBehaviour
{
	private Vector3 mHideLocalPosition;
	private Vector3 mShowLocalPosition;
	private UIWidget[] mWidgetArray;
	private bool mIsInited;
	private int mShowIndex;
	private int mHideIndex;
	private float mAlpha = 1;

	private Tweener mAlphaTween;
	private Tweener mPositionTween;

	/// <summary>
	/// Tweened by the name Alpha, so renaming it breaks the fade; before Init, setting it only
	/// stores the value.
	/// </summary>
	public float Alpha 
	{
		get { return mAlpha; }
		set 
		{
			mAlpha = value;
			if (mWidgetArray != null) {
				for (int i = 0; i < mWidgetArray.Length; i++) {
					mWidgetArray[i].alpha = mAlpha;
				}
			}
		}
	}

	public void Init(Transform hideTransform, Transform showTransform, int showIndex, int hideIndex)
	{
		if (!mIsInited) {
			// Converted into the parent's local space because the tweens animate localPosition.
			mHideLocalPosition = transform.parent.InverseTransformPoint(hideTransform.position);
			mShowLocalPosition = transform.parent.InverseTransformPoint(showTransform.position);
			mWidgetArray = GetComponentsInChildren<UIWidget>(true);
			mShowIndex = showIndex;
			mHideIndex = hideIndex;
			mIsInited = true;
		}
	}

	public void Show()
	{
		TweenParms slidingTween = new TweenParms();
		slidingTween.Prop("localPosition", mShowLocalPosition);
		slidingTween.Delay(mShowIndex * 0.1f);
		slidingTween.Ease(EaseType.EaseOutSine);
		if (mPositionTween != null) {
			mPositionTween.Kill();
		}
		mPositionTween = HOTween.To(transform, 0.33f, slidingTween);
		TweenParms alphaTween = new TweenParms();
		alphaTween.Prop("Alpha", 1f);
		alphaTween.Delay(mShowIndex * 0.1f);
		if (mAlphaTween != null) {
			mAlphaTween.Kill();
		}
		mAlphaTween = HOTween.To(this, 0.33f, alphaTween);
	}

	public void Hide()
	{
		TweenParms slidingTween = new TweenParms();
		slidingTween.Prop("localPosition", mHideLocalPosition);
		slidingTween.Delay(mHideIndex * 0.1f);
		slidingTween.Ease(EaseType.EaseInOutSine);
		if (mPositionTween != null) {
			mPositionTween.Kill();
		}
		mPositionTween = HOTween.To(transform, 0.33f, slidingTween);
		TweenParms alphaTween = new TweenParms();
		alphaTween.Prop("Alpha", 0f);
		alphaTween.Delay(mHideIndex * 0.1f);
		if (mAlphaTween != null) {
			mAlphaTween.Kill();
		}
		mAlphaTween = HOTween.To(this, 0.33f, alphaTween);
	}
}
