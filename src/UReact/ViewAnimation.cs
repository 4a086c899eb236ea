using UnityEngine;

namespace UReact
{
	/// <summary>
	/// Animates one ElementSize field (Field, "X" by default) of its target view from From to To over
	/// Duration seconds. The target is the layout's view with the Id Target, or the one set by code.
	/// </summary>
	public class ViewAnimation : View
	{
		public string Target;
		public string Field = "X";
		public ElementSize From;
		public ElementSize To;
		public float Duration = 0.3f;

		private View _target;
		private float _time;
		private bool _isRunning;

		public bool IsAnimationRunning
		{
			get { return _isRunning; }
		}

		public override void Initialize()
		{
			base.Initialize();
			if (!string.IsNullOrEmpty(Target))
				_target = ComponentParentView.FindView(Target);
		}

		public void SetAnimationTarget(View target)
		{
			_target = target;
		}

		/// <summary>Stops the animation and puts the target back at From.</summary>
		public void ResetAnimation()
		{
			_isRunning = false;
			_time = 0f;
			_target.SetValue(Field, From);
		}

		public void StartAnimation()
		{
			_isRunning = true;
		}

		void Update()
		{
			if (!_isRunning)
				return;
			_time += Time.deltaTime;
			float t = Mathf.Clamp01(_time / Duration);
			_target.SetValue(Field, new ElementSize(Mathf.Lerp(From.Value, To.Value, t), To.Unit));
			if (t >= 1f)
				_isRunning = false;
		}
	}

	/// <summary>Tweens its object's UIStretch relative size between from and to.</summary>
	public class TweenUIStretch : UITweener
	{
		public Vector2 from;
		public Vector2 to;

		protected override void OnUpdate(float factor, bool isFinished)
		{
			GetComponent<UIStretch>().relativeSize = from * (1f - factor) + to * factor;
		}
	}

	/// <summary>The scene's animation curves for the views.</summary>
	public class UIAnimCurveManager : MonoBehaviour
	{
		public static UIAnimCurveManager Instance;

		public AnimationCurve BuyNewAnimCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		void Awake()
		{
			Instance = this;
		}
	}
}

/// <summary>
/// Marks a view whose class sets its bound fields directly (Shop's prices, read into its fields by
/// reflection): the presenter pushes every view's bindings once the views have started.
/// </summary>
public class ViewBinding : MonoBehaviour
{
}
