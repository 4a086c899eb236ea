/*
 * A Unity component that turns a view's declared layout and behaviour settings into NGUI anchor,
 * stretch and widget state, and carries the reactive field, binding and action plumbing for that
 * view. Start calls InitializeInternal, which resolves anchor and stretch containers, copies
 * layout values onto the components, then wires bindings, set-field markers, action entries,
 * change handlers and UI event listeners, and finally calls the overridable Initialize. Reads and
 * writes of view fields go through GetViewFieldData, which caches ViewFieldData entries per mapped
 * path and follows non-owned entries to the view that owns them. Change handler names queued with
 * QueueChangeHandler are run by TriggerChangeHandlers, which LateUpdate calls every frame.
 * Activate and Deactivate walk child views recursively and change Enabled through the same
 * SetValue path.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UReact;

/// <summary>
/// The AddComponent attributes list the NGUI components a view expects; InitializeInternal fetches
/// them with GetComponent, and most uses below are guarded by null checks.
/// </summary>
[InternalView()]
[AddComponent(typeof(UIWidget))]
[AddComponent(typeof(UIStretch))]
[AddComponent(typeof(UIAnchor))]
public class View : MonoBehaviour
{
    /// <summary>
    /// The handler names used in these attributes include the three built-in names that
    /// TriggerChangeHandlers dispatches directly without reflection. Fit itself reaches the stretch
    /// component's style in InitializeInternal and UpdateLayout.
    /// </summary>
    [ChangeHandler("UpdateBehavior")]
    public UIStretch.Style Fit = UIStretch.Style.Both;
    /// <summary>
    /// Copied to the widget alpha by UpdateBehavior and by UpdateEnable while Enabled is true; a
    /// disabled view gets alpha 0, or 0.5 in the editor outside play mode through UpdateCollider.
    /// </summary>
    [ChangeHandler("UpdateBehavior")]
    public float Alpha = 1.0f;
    /// <summary>
    /// Activate and Deactivate change this through SetValue rather than direct assignment, so field
    /// observers see the change; UpdateEnable then picks OnViewEnabled or OnViewDisabled from its
    /// value.
    /// </summary>
    [NotSetFromXml]
    [ChangeHandler("UpdateEnable")]
    public bool Enabled = true;
    /// <summary>
    /// Triggered only by Activate and Deactivate, and only when their immediate flag is true;
    /// Activate passes Enabled = true, Deactivate passes action data with default values.
    /// </summary>
    public ViewAction EnabledChanged;

    /// <summary>
    /// Resolved once in InitializeInternal: "$Comp" takes the component parent view's object (or
    /// ParentGo without one), "$Parent" takes ParentGo, "$Root" takes the presenter's panel root,
    /// and any other text is looked up with FindView. A name that matches nothing leaves the anchor
    /// container null; an empty string uses the fallback chain further down.
    /// </summary>
    public string AnchorParent = "$Parent";
    /// <summary>
    /// Follows the same name rules as AnchorParent, but sets the stretch container instead of the
    /// anchor container.
    /// </summary>
    public string FitParent = "$Parent";
    /// <summary>
    /// Converted with Percent(true) into the x of the stretch relativeSize; InitializeBeforeCreate
    /// sets it to 1 in percent units.
    /// </summary>
    [ChangeHandler("UpdateLayout")]
    public ElementSize Width;
    [ChangeHandler("UpdateLayout")]
    public ElementSize Height;
    /// <summary>
    /// X and Y become the anchor relativeOffset through Percent(true) and Percent(false); the flag
    /// is true for horizontal values and false for vertical ones.
    /// </summary>
    [ChangeHandler("UpdateLayout")]
    public ElementSize X;
    [ChangeHandler("UpdateLayout")]
    public ElementSize Y;
    [ChangeHandler("UpdateLayout")]
    public UIWidget.Pivot Pivot;
    [ChangeHandler("UpdateLayout")]
    public UIAnchor.Side Anchor;
    /// <summary>
    /// InitializeInternal adds ParentView.Depth as it stands at that moment, so a parent at 3 and a
    /// child declaring 2 give the child widget depth 5.
    /// </summary>
    [ChangeHandler("UpdateBehavior")]
    public int Depth;
    /// <summary>
    /// When non-empty, UpdateBehavior renames the GameObject to this value.
    /// </summary>
    [ChangeHandler("UpdateBehavior")]
    public string Id;
    /// <summary>
    /// Rotation, Position and Scale are written straight to the transform's local Euler angles,
    /// position and scale by UpdateBehavior.
    /// </summary>
    [ChangeHandler("UpdateBehavior")]
    public Vector3 Rotation;
    [ChangeHandler("UpdateBehavior")]
    public Vector3 Position;
    /// <summary>
    /// A Vector3 field starts at zero, which UpdateBehavior would apply as a zero local scale;
    /// InitializeBeforeCreate sets it to one.
    /// </summary>
    [ChangeHandler("UpdateBehavior")]
    public Vector3 Scale;

    /// <summary>
    /// Read only by Initialize; when false, no tween component is added.
    /// </summary>
    public bool ScaleAnim;
    /// <summary>
    /// "T" adds a TweenScale on uniform Vector3 scales, "S" adds a TweenUIStretch on the stretch
    /// relativeSize, and any other value adds nothing.
    /// </summary>
    public string ScaleAnimType = "S";
    /// <summary>
    /// From and To are multipliers, not absolute sizes: with type "S" and relativeSize (0.5, 0.4),
    /// From 1.2 and To 0.9 give a tween from (0.6, 0.48) to (0.45, 0.36).
    /// </summary>
    public float ScaleAnimFrom = 1.2f;
    public UITweener.UITweenerStyle ScaleAnimStyle = UITweener.UITweenerStyle.PingPong;
    public float ScaleAnimTo = 0.9f;
    public float ScaleAnimDuration = 1.0f;
    /// <summary>
    /// The default curve maps time linearly from (0, 0) to (1, 1).
    /// </summary>
    [StaticDataField]
    public AnimationCurve ScaleAnimCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public float ScaleAnimDelay = 0;
    
    /// <summary>
    /// Set to the runtime type's short name in InitializeInternal and SetDefaultValues; it keys the
    /// ViewTypeData lookup for change handlers and appears in error messages.
    /// </summary>
    [NotSetFromXml]
    public string ViewTypeName;
    /// <summary>
    /// Used as the anchor or stretch container only when the matching parent name is empty and
    /// ParentGo is missing.
    /// </summary>
    [NotSetFromXml]
    public GameObject ComponentParentGo;
    /// <summary>
    /// Source view for bindings whose path has no "#" prefix, and the container target for "$Comp".
    /// </summary>
    [NotSetFromXml]
    public View ComponentParentView;
    [NotSetFromXml]
    public GameObject ParentGo;
    /// <summary>
    /// Supplies the depth offset and the reference size used by ActualWidth, ActualHeight and
    /// ActualOffset; without it those fall back to screen values.
    /// </summary>
    [NotSetFromXml]
    public View ParentView;
    [NotSetFromXml]
    public bool IsLayoutRoot;
    [NotSetFromXml]
    public string ViewXmlName;
    /// <summary>
    /// GetViewFieldData and InitializeInternal dereference this without a null check, so it must be
    /// assigned before either runs.
    /// </summary>
    [NotSetFromXml]
    public ViewTypeData ViewTypeData;
    /// <summary>
    /// Scaled by TouchAreaScale and switched on or off to follow Enabled by UpdateCollider.
    /// </summary>
    [NotSetFromXml]
    public BoxCollider BoxCollider;

	/// <summary>
	/// A value other than 1 turns off automatic collider resizing and multiplies the collider size
	/// after each resize: 1.5 turns a 100x40 collider into 150x60. UpdateEnable and _updateEnable
	/// also resize and then multiply.
	/// </summary>
	public float TouchAreaScale = 1.0f;

    /// <summary>
    /// These three component references stay null until InitializeInternal fetches them, so layout
    /// and enable methods called before Start leave the NGUI components untouched.
    /// </summary>
    protected UIAnchor _uiAnchor;
    protected UIStretch _uiStretch;
    protected UIWidget _uiWidget;

    private bool _isInitialized;
    /// <summary>
    /// Set by Activate and consumed by the next LateUpdate, which applies _updateEnable once and
    /// clears it.
    /// </summary>
    private bool handleUpdateEnable;

    [NotSetFromXml]
    public List<ViewFieldBinding> ViewFieldBindings = new List<ViewFieldBinding>();
    [NotSetFromXml]
    public List<string> BindingFields = new List<string>();
    [NotSetFromXml]
    public List<ViewActionEntry> ViewActionEntries = new List<ViewActionEntry>();
    [NotSetFromXml]
    public List<string> SetViewFieldNames = new List<string>();

    public string Style;
    public string BasedOn;
    public string Theme;

    /// <summary>
    /// Cache keyed by mapped view field path. Only non-null results are stored, so a path that
    /// cannot be resolved is rebuilt on every lookup.
    /// </summary>
    private Dictionary<string, ViewFieldData> _viewFieldData = new Dictionary<string, ViewFieldData>();
    /// <summary>
    /// Pending handler names in arrival order; duplicates are kept and each copy runs.
    /// </summary>
    private List<string> _changeHandlers = new List<string>();
    /// <summary>
    /// Per-instance map from handler name to method, filled by QueueChangeHandler; a value can be
    /// null when the type has no method of that name.
    /// </summary>
    private Dictionary<string, System.Reflection.MethodInfo> _changeHandlerMethods = new Dictionary<string, System.Reflection.MethodInfo>();
    /// <summary>
    /// Runtime set-flags that GetIsSetFieldValue checks; filled from SetViewFieldNames at
    /// initialization and by AddIsSetField.
    /// </summary>
    private BestList<string> _setViewFields = new BestList<string>();
    /// <summary>
    /// Maps the printed text of a field lambda to the field name extracted by GetMappedViewField,
    /// so each distinct expression is parsed only once.
    /// </summary>
    private Dictionary<string, string> _expressionViewField = new Dictionary<string, string>();
    /// <summary>
    /// Holds every observer this view creates in SetChangeHandler and SetBinding.
    /// </summary>
    private BestList<ValueObserver> _valueObservers = new BestList<ValueObserver>();
    /// <summary>
    /// ViewAction values read by reflection from the fields listed in
    /// ViewTypeData.ViewActionFields, then subscribed to UI events by InitEventSystemTriggers.
    /// </summary>
    private List<ViewAction> _eventSystemViewActions = new List<ViewAction>();
    public static Dictionary<string, System.Reflection.MethodInfo> ChangeHandlerCache = new Dictionary<string, System.Reflection.MethodInfo>();
    public static Dictionary<string, System.Reflection.FieldInfo> ViewFieldCache = new Dictionary<string, System.Reflection.FieldInfo>();

    public bool IsInitialized
    {
        get
        {
            return this._isInitialized;
        }
        set
        {
            this._isInitialized = value;
        }
    }

    /// <summary>
    /// Applies behaviour first, then layout, then enabled state, so a disabled view ends with alpha
    /// 0 even though UpdateBehavior has just written Alpha. Names already in the queue, built-in
    /// ones included, run once more at the end.
    /// </summary>
    public void UpdateView()
    {
        this.UpdateBehavior();
        this.UpdateLayout();
        this.UpdateEnable();
        this.TriggerChangeHandlers();
    }

    /// <summary>
    /// Maps the name through ViewTypeData, returns the cached entry or builds one with
    /// FromViewFieldPath, and when the entry is not owned by this view, follows it to its target
    /// view. Each hop decrements depth, which bounds the chain: with depth 1 one hop is made, and
    /// the target's call with 0 returns its entry unresolved. A missing target view returns the
    /// non-owned entry itself.
    /// </summary>
    public ViewFieldData GetViewFieldData(string viewField, int depth = int.MaxValue)
    {
        ViewTypeData typeData = this.ViewTypeData;
        string mappedViewField = typeData.GetMappedViewField(viewField);
        if (this._viewFieldData == null)
            this._viewFieldData = new Dictionary<string, ViewFieldData>();
        ViewFieldData viewFieldValue = this._viewFieldData.Get(mappedViewField);
        if (viewFieldValue == null)
        {
            viewFieldValue = ViewFieldData.FromViewFieldPath(this, mappedViewField);
            if (viewFieldValue != null)
                this._viewFieldData.Add(mappedViewField, viewFieldValue);
        }
        if (viewFieldValue != null && !viewFieldValue.IsOwner && depth > 0)
        {
            View targetView = viewFieldValue.GetTargetView();
            if (targetView != null)
                viewFieldValue = targetView.GetViewFieldData(viewFieldValue.TargetViewFieldPath, --depth);
        }
        return viewFieldValue;
    }

    /// <summary>
    /// Called from UpdateEnable only while the application is playing, so these hooks never fire in
    /// edit mode.
    /// </summary>
    public void EnabledHasChanged()
    {
        if (Enabled)
            OnViewEnabled();
        else
            OnViewDisabled();
    }

    /// <summary>
    /// Empty hooks for subclasses; OnViewEnabled and OnViewDisabled are reached through
    /// EnabledHasChanged.
    /// </summary>
    public virtual void OnViewEnabled()
    {
    }

    public virtual void OnViewUpdate()
    {
    }

    public virtual void OnViewDisabled()
    {
    }

    /// <summary>
    /// Runs in Start after InitializeInternal, so _uiStretch is already fetched and its
    /// relativeSize already reflects Width and Height when the "S" branch reads it. An existing
    /// tween of the same type is left unchanged, so repeated calls add at most one of each.
    /// </summary>
    public virtual void Initialize()
    {
		if (ScaleAnim)
		{
			// Scales a uniform Vector3.one by From and To, so the tween ignores the transform's
			// current Scale.
			if (ScaleAnimType == "T")
			{
				if (!gameObject.GetComponent<TweenScale>())
				{
					var component = gameObject.AddComponent<TweenScale>();
					component.style = ScaleAnimStyle;
					component.from = Vector3.one*ScaleAnimFrom;
					component.to = Vector3.one*ScaleAnimTo;
					component.duration = ScaleAnimDuration;
					component.animationCurve = ScaleAnimCurve;
					component.delay = ScaleAnimDelay;
				}
			}
			// Bases both ends on the current stretch relativeSize, so the tween pulses around the
			// size computed from Width and Height.
			if (ScaleAnimType == "S")
			{
				if (!gameObject.GetComponent<TweenUIStretch>())
				{
					var component = gameObject.AddComponent<TweenUIStretch>();
					component.style = ScaleAnimStyle;
					component.from = _uiStretch.relativeSize*ScaleAnimFrom;
					component.to = _uiStretch.relativeSize*ScaleAnimTo;
					component.duration = ScaleAnimDuration;
					component.animationCurve = ScaleAnimCurve;
					component.delay = ScaleAnimDelay;
				}
			}
		}
    }

    /// <summary>
    /// GetRelativeOffset and GetRelativeSize return zero when the matching component is missing or
    /// not yet fetched.
    /// </summary>
    public Vector2 GetRelativeOffset()
    {
        if (!_uiAnchor)
            return Vector2.zero;
        return _uiAnchor.relativeOffset;
    }

    public Vector2 GetRelativeSize()
    {
        if (!_uiStretch)
            return Vector2.zero;
        return _uiStretch.relativeSize;
    }

    /// <summary>
    /// Defaults for a newly created view: centered pivot and anchor, width and height of 1 in
    /// percent units, zero offsets and unit scale.
    /// </summary>
    internal void InitializeBeforeCreate()
    {
        Pivot = UIWidget.Pivot.Center;
        Anchor = UIAnchor.Side.Center;
        Width = new ElementSize(1f, ElementSizeUnit.Percents);
        Height = new ElementSize(1f, ElementSizeUnit.Percents);
        X = new ElementSize(0.0f, ElementSizeUnit.Percents);
        Y = new ElementSize(0.0f, ElementSizeUnit.Percents);
        Scale = Vector3.one;
    }

    /// <summary>
    /// The internal setup runs before the virtual Initialize, so an override sees fetched
    /// components, bindings and event triggers already in place.
    /// </summary>
    protected virtual void Start()
    {
        this.InitializeInternal();
        this.Initialize();
    }

    /// <summary>
    /// Performs all one-time wiring and ends by setting IsInitialized; the steps that follow depend
    /// on the components fetched near the top.
    /// </summary>
    internal void InitializeInternal()
    {
        // Turns the declared depth into an absolute one by adding the parent's current depth.
        if (ParentView)
            Depth += ParentView.Depth;
        ViewTypeName = GetType().Name;
        _uiAnchor = gameObject.GetComponent<UIAnchor>();
        _uiStretch = gameObject.GetComponent<UIStretch>();
        _uiWidget = gameObject.GetComponent<UIWidget>();
        // With runOnlyOnce set, NGUI's anchor and stretch position once and then disable
        // themselves; later "enabled = true" writes in UpdateBehavior, UpdateEnable and
        // SetRunOnlyOnce make them run again with new values.
        if (_uiAnchor)
            _uiAnchor.runOnlyOnce = true;
        if (_uiStretch)
            _uiStretch.runOnlyOnce = true;
        if (!string.IsNullOrEmpty(AnchorParent))
        {
            GameObject gameObject = null;
            if (AnchorParent == "$Comp")
            {
                gameObject = !ComponentParentView ? ParentGo : ComponentParentView.gameObject;
            }
            else if (AnchorParent == "$Parent")
            {
                gameObject = ParentGo;
            }
            else if (AnchorParent == "$Root")
            {
                // "$Root" uses the presenter's shared UIPanelRoot rather than anything in this
                // view's own hierarchy.
                gameObject = GetUIPanelRoot();
            }
            else if (this.FindView(AnchorParent) != null)
            {
                gameObject = this.FindView(AnchorParent).gameObject;
            }
            if (_uiAnchor)
                _uiAnchor.container = gameObject;
        }
        if (!string.IsNullOrEmpty(FitParent))
        {
            GameObject gameObject = null;
            if (FitParent == "$Comp")
            {
                gameObject = !ComponentParentView ? ParentGo : ComponentParentView.gameObject;
            }
            else if (FitParent == "$Parent")
            {
                gameObject = ParentGo;
            }
            else if (FitParent == "$Root")
            {
                gameObject = GetUIPanelRoot();
            }
            else if (this.FindView(FitParent) != null)
            {
                gameObject = this.FindView(FitParent).gameObject;
            }
            if (_uiStretch)
                _uiStretch.container = gameObject;
        }
        // With no parent name, the container falls back to ParentGo, then ComponentParentGo, then
        // the nearest UIPanel found upward by NGUITools.FindInParents.
        if (string.IsNullOrEmpty(AnchorParent))
        {
            if (ParentGo)
            {
                if (_uiAnchor)
                    _uiAnchor.container = ParentGo;
            }
            else if (ComponentParentGo)
            {
                if (_uiAnchor)
                    _uiAnchor.container = ComponentParentGo;
            }
            else if (_uiAnchor)
            {
                _uiAnchor.container = NGUITools.FindInParents<UIPanel>(gameObject).gameObject;
            }
        }
        if (string.IsNullOrEmpty(FitParent))
        {
            if (ParentGo)
            {
                if (_uiStretch)
                    _uiStretch.container = ParentGo;
            }
            else if (ComponentParentGo)
            {
                if (_uiStretch)
                    _uiStretch.container = ComponentParentGo;
            }
            else if (_uiStretch)
            {
                _uiStretch.container = NGUITools.FindInParents<UIPanel>(gameObject).gameObject;
            }
        }
        // Repeats what UpdateLayout does, and also turns on automatic collider resizing, which the
        // TouchAreaScale step below may switch off again.
        if (_uiAnchor)
            _uiAnchor.side = Anchor;
        if (_uiStretch)
            _uiStretch.style = Fit;
        if (_uiWidget)
        {
            _uiWidget.pivot = Pivot;
            _uiWidget.depth = Depth;
            _uiWidget.autoResizeBoxCollider = true;
        }
        if (_uiAnchor)
            _uiAnchor.relativeOffset = new Vector2(X.Percent(true), Y.Percent(false));
        if (_uiStretch)
            _uiStretch.relativeSize = new Vector2(Width.Percent(true), Height.Percent(false));
        // Resizes the collider once with auto-resize off, then scales it, so the enlarged touch
        // area is not undone by the widget's own resizing.
        if (TouchAreaScale != 1.0f)
        {
            _uiWidget.autoResizeBoxCollider = false;
            _uiWidget.ResizeCollider();
            if (BoxCollider)
                BoxCollider.size *= TouchAreaScale;
        }
        // Bindings are created first, then set-field markers are copied, then action entries are
        // attached, and change-handler observers come last.
        foreach (var viewFieldBinding in ViewFieldBindings)
            SetBinding(viewFieldBinding.ViewField, viewFieldBinding.BindingString);
        foreach (var viewFieldPath in SetViewFieldNames)
            this.SetViewFieldSetValue(viewFieldPath);
        foreach (var viewActionEntry in ViewActionEntries)
            SetViewActionEntry(viewActionEntry);
        // Change handlers come from the presenter's type data looked up by ViewTypeName, not from
        // the ViewTypeData field.
        var viewFieldChangeHandlers = ViewPresenter.Instance.ViewData.GetViewTypeData(ViewTypeName);
        foreach (var changeHandler in viewFieldChangeHandlers.ViewFieldChangeHandlers)
            SetChangeHandler(changeHandler);
        // Each listed name is read as a public instance field of the runtime type; a value that is
        // not a ViewAction is added as null through the "as" cast.
        for (int i = 0; i < ViewTypeData.ViewActionFields.Count; i++)
        {
            _eventSystemViewActions.Add(GetType().GetField(ViewTypeData.ViewActionFields[i]).GetValue(this) as ViewAction);
        }
        // Event subscriptions are made after the action list is filled, and the view is marked
        // initialized only after all wiring is done.
        InitEventSystemTriggers();
        IsInitialized = true;
    }

    /// <summary>
    /// Subscribes only when the same GameObject has a UIEventListener. Each action is attached to
    /// the one listener event that matches its EventTriggerType and receives that event's arguments
    /// wrapped in the matching action data type. Subscriptions use +=, so a second call subscribes
    /// every action again.
    /// </summary>
    internal void InitEventSystemTriggers()
    {
        var eventListener = GetComponent<UIEventListener>();
        if (eventListener != null)
        {
            _eventSystemViewActions.ForEach((e) =>
            {
                switch (e.EventTriggerType)
                {
                    case EventTriggerType.Click:
                        eventListener.onClick += (go) =>
                        {
                        	// Clicks share the static ViewPresenter.clickdelay: while it is above
                        	// zero a click is dropped, and an accepted click sets it to 0.2, which
                        	// blocks clicks on every view until it is lowered again. Other event
                        	// types have no such gate.
                        	if (ViewPresenter.clickdelay > 0)
                        		return;
                        	ViewPresenter.clickdelay = 0.2f;
                            e.Trigger(new UReact.Views.VoidActionData { go = go });
                        };
                        break;
                    case EventTriggerType.DoubleClick:
                        eventListener.onDoubleClick += (go) =>
                        {
                            e.Trigger(new UReact.Views.VoidActionData { go = go });
                        };
                        break;
                    case EventTriggerType.Drag:
                        eventListener.onDrag += (go, delta) =>
                        {
                            e.Trigger(new UReact.Views.Vector2ActionData { go = go, delta = delta });
                        };
                        break;
                    case EventTriggerType.DragOut:
                        eventListener.onDragOut += (go) =>
                        {
                            e.Trigger(new UReact.Views.VoidActionData { go = go });
                        };
                        break;
                    case EventTriggerType.DragOver:
                        eventListener.onDragOver += (go) =>
                        {
                            e.Trigger(new UReact.Views.VoidActionData { go = go });
                        };
                        break;
                    case EventTriggerType.DragStart:
                        eventListener.onDragStart += (go) =>
                        {
                            e.Trigger(new UReact.Views.VoidActionData { go = go });
                        };
                        break;
                    case EventTriggerType.Drop:
                        eventListener.onDrop += (go, dragGo) =>
                        {
                            e.Trigger(new UReact.Views.GameObjectActionData { go = go, draggedObject = dragGo });
                        };
                        break;
                    case EventTriggerType.Hover:
                        eventListener.onHover += (go, state) =>
                        {
                            e.Trigger(new UReact.Views.BoolActionData { go = go, state = state });
                        };
                        break;
                    case EventTriggerType.Key:
                        eventListener.onKey += (go, key) =>
                        {
                            e.Trigger(new UReact.Views.KeyCodeActionData { go = go, key = key });
                        };
                        break;
                    case EventTriggerType.Press:
                        eventListener.onPress += (go, state) =>
                        {
                            e.Trigger(new UReact.Views.BoolActionData { go = go, state = state });
                        };
                        break;
                    case EventTriggerType.Scroll:
                        eventListener.onScroll += (go, delta) =>
                        {
                            e.Trigger(new UReact.Views.FloatActionData { go = go, delta = delta });
                        };
                        break;
                    case EventTriggerType.Select:
                        eventListener.onSelect += (go, state) =>
                        {
                            e.Trigger(new UReact.Views.BoolActionData { go = go, state = state });
                        };
                        break;
                    case EventTriggerType.Touch:
                        eventListener.onTouch += (go) =>
                        {
                            e.Trigger(new UReact.Views.VoidActionData { go = go });
                        };
                        break;
                }
            });
        }
    }

    /// <summary>
    /// Resolves the action field, records the source view on the entry and adds the entry to the
    /// ViewAction. A missing field is logged with the parent view's type name; a field without a
    /// value returns silently.
    /// </summary>
    public void SetViewActionEntry(ViewActionEntry entry)
    {
        ViewFieldData viewFieldData = this.GetViewFieldData(entry.ViewActionFieldName);
        if (viewFieldData == null)
        {
            Debug.LogError(string.Format("[UReact] {0}: Unable to assign view action handler \"{1}.{2}()\" to view action \"{3}\". View action not found.",
                this.name,
                this.ParentView ? this.ParentView.ViewTypeName : "",
                entry.ViewActionHandlerName,
                entry.ViewActionFieldName));
        }
        else
        {
            entry.SourceView = viewFieldData.SourceView;
            bool hasValue;
            object obj = viewFieldData.GetValue(out hasValue);
            if (!hasValue)
                return;
            ViewAction viewAction = obj as ViewAction;
            viewAction.AddEntry(entry);
        }
    }

    /// <summary>
    /// Copies and clears the queue before running it, so handlers that queue names during the run
    /// land in the fresh list for the next call instead of altering this loop. Each handler runs in
    /// its own try block, so one failure, including a name whose cached method is null, is logged
    /// and the rest still run.
    /// </summary>
    public void TriggerChangeHandlers()
    {
        if (_changeHandlers.Count > 0)
        {
            var changeHandlers = new List<string>(_changeHandlers);
            _changeHandlers.Clear();
            for (int i = 0; i < changeHandlers.Count; i++)
            {
                var name = changeHandlers[i];
                try
                {
                    if (name == "UpdateBehavior")
                        UpdateBehavior();
                    else if (name == "UpdateLayout")
                        UpdateLayout();
                    else if (name == "UpdateEnable")
                        UpdateEnable();
                    else
                        _changeHandlerMethods[name].Invoke(this, null);
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(string.Format("[UReact] {0}: Exception thrown in change handler \"{1}\": {2}", this.name, name, Utils.GetError(ex)));
                }
            }
        }
    }

    /// <summary>
    /// Gets the shared panel root from the presenter singleton; this is the "$Root" target for
    /// anchor and stretch containers.
    /// </summary>
    public GameObject GetUIPanelRoot()
    {
        return ViewPresenter.Instance.UIPanelRoot;
    }

    /// <summary>
    /// Re-applies side, style, pivot, depth, offset and size, but leaves the containers as
    /// InitializeInternal resolved them, so changing AnchorParent or FitParent afterwards has no
    /// effect here.
    /// </summary>
    public virtual void UpdateLayout()
    {
        if (_uiAnchor)
            _uiAnchor.side = Anchor;
        if (_uiStretch)
            _uiStretch.style = Fit;
        if (_uiWidget)
        {
            _uiWidget.pivot = Pivot;
            _uiWidget.depth = Depth;
        }
        if (_uiAnchor)
            _uiAnchor.relativeOffset = new Vector2(X.Percent(true), Y.Percent(false));
        if (_uiStretch)
            _uiStretch.relativeSize = new Vector2(Width.Percent(true), Height.Percent(false));
    }

    /// <summary>
    /// After updating name, transform and alpha, re-enables the anchor and stretch so they run
    /// again under runOnlyOnce and pick up the new transform.
    /// </summary>
    public virtual void UpdateBehavior()
    {
        if (!string.IsNullOrEmpty(Id))
            name = Id;
        transform.localScale = Scale;
        transform.localEulerAngles = Rotation;
        transform.localPosition = Position;
        if (_uiWidget)
            _uiWidget.alpha = Alpha;
        if (_uiAnchor)
            _uiAnchor.enabled = true;
        if (_uiStretch)
            _uiStretch.enabled = true;
    }

    /// <summary>
    /// Hides a disabled view by zeroing and disabling the widget rather than deactivating the
    /// GameObject. It then reruns anchor and stretch, resizes the collider, applies TouchAreaScale
    /// and lets UpdateCollider decide whether the collider is active. _updateEnable repeats the
    /// same steps without the hook call.
    /// </summary>
    public virtual void UpdateEnable()
    {
        if (Application.isPlaying)
            EnabledHasChanged();
        if (Enabled)
        {
            if (_uiWidget)
            {
                _uiWidget.alpha = Alpha;
                _uiWidget.enabled = true;
            }
        }
        else
        {
            if (_uiWidget)
            {
                _uiWidget.alpha = 0.0f;
                _uiWidget.enabled = false;
            }
        }
        if (_uiAnchor)
            _uiAnchor.enabled = true;
        if (_uiStretch)
            _uiStretch.enabled = true;
        if (_uiWidget)
            _uiWidget.ResizeCollider();
        if (TouchAreaScale != 1.0f && BoxCollider)
            BoxCollider.size *= TouchAreaScale;
        UpdateCollider();
    }

    /// <summary>
    /// Sets runOnlyOnce on both components, re-enables them so they run again, and resets framesNum
    /// on each to 0.
    /// </summary>
    public void SetRunOnlyOnce(bool b)
    {
        if (_uiAnchor)
            _uiAnchor.runOnlyOnce = b;
        if (_uiStretch)
            _uiStretch.runOnlyOnce = b;
        if (_uiAnchor)
            _uiAnchor.enabled = true;
        if (_uiStretch)
            _uiStretch.enabled = true;
        if (_uiAnchor)
            _uiAnchor.framesNum = 0;
        if (_uiStretch)
            _uiStretch.framesNum = 0;
    }

    /// <summary>
    /// In the editor outside play mode, a disabled view stays half visible at alpha 0.5 with its
    /// collider on; in every other case the collider simply follows Enabled.
    /// </summary>
    public virtual void UpdateCollider()
    {
        if (!Enabled && !Application.isPlaying && Application.isEditor)
        {
            if (_uiWidget)
                _uiWidget.alpha = 0.5f;
            if (BoxCollider)
                BoxCollider.enabled = true;
        }
        else if (BoxCollider)
        {
            BoxCollider.enabled = Enabled;
        }
    }

    /// <summary>
    /// Drains queued handlers every frame; the deferred enable work that Activate requested runs
    /// after those handlers.
    /// </summary>
    public virtual void LateUpdate()
    {
        this.TriggerChangeHandlers();
        if (!this.handleUpdateEnable)
            return;
        this._updateEnable();
        this.handleUpdateEnable = false;
    }

    /// <summary>
    /// Adds the path to the persisted list only once but appends it to the runtime list on every
    /// call.
    /// </summary>
    internal void AddIsSetField(string viewFieldPath)
    {
        if (!this.SetViewFieldNames.Contains(viewFieldPath))
            this.SetViewFieldNames.Add(viewFieldPath);
        if (this._setViewFields == null)
            return;
        this._setViewFields.Add(viewFieldPath);
    }

    /// <summary>
    /// Checks only the runtime list, which holds paths copied at initialization plus those added by
    /// AddIsSetField.
    /// </summary>
    internal bool GetIsSetFieldValue(string viewFieldPath)
    {
        if (this._setViewFields != null)
            return this._setViewFields.Contains(viewFieldPath);
        return false;
    }

    /// <summary>
    /// Marks the resolved field data as set; an unknown field is logged and otherwise ignored.
    /// </summary>
    public void SetIsSet(string viewField)
    {
        ViewFieldData viewFieldData = GetViewFieldData(viewField);
        if (viewFieldData == null)
        {
            Debug.LogError(string.Format("[UReact] {0}: Unable to set is-set indicator on view field \"{1}\". View field not found.", name, viewField));
        }
        else
        {
            viewFieldData.SetIsSet();
        }
    }

    /// <summary>
    /// Turns the field lambda into a name with GetMappedViewField and defers to the string
    /// overload.
    /// </summary>
    public bool IsSet<TField>(System.Linq.Expressions.Expression<System.Func<TField>> expression)
    {
        return this.IsSet(this.GetMappedViewField(expression));
    }

    /// <summary>
    /// An unknown field is logged and reported as not set.
    /// </summary>
    public bool IsSet(string viewField)
    {
        ViewFieldData viewFieldData = GetViewFieldData(viewField);
        if (viewFieldData == null)
        {
            Debug.LogError(string.Format("[UReact] {0}: Unable to get set-value from view field \"{1}\". View field not found.", name, viewField));
            return false;
        }
        return viewFieldData.IsSet();
    }

    /// <summary>
    /// Appends without a duplicate check; InitializeInternal calls it once per persisted path.
    /// </summary>
    private void SetViewFieldSetValue(string viewFieldPath)
    {
        _setViewFields.Add(viewFieldPath);
    }

    /// <summary>
    /// A missing field is skipped silently, unlike SetBinding; an observer that reports itself
    /// invalid is neither registered nor kept.
    /// </summary>
    private void SetChangeHandler(ViewFieldChangeHandler changeHandler)
    {
        var viewFieldData = GetViewFieldData(changeHandler.ViewField);
        if (viewFieldData == null)
            return;
        var changeHandlerValueObserver = new ChangeHandlerValueObserver(this, changeHandler.ChangeHandlerName, changeHandler.TriggerImmediately);
        if (changeHandlerValueObserver.IsValid)
        {
            viewFieldData.RegisterValueObserver(changeHandlerValueObserver);
            AddValueObserver(changeHandlerValueObserver);
        }
    }

    /// <summary>
    /// Builds one forward observer whose target is the given field and whose sources are the bound
    /// fields. A binding that is not simple is parsed with BindingRegex, and a single binding
    /// without a one-way prefix also gets a reverse observer, so writes to the target flow back to
    /// the source.
    /// </summary>
    public void SetBinding(string viewField, string viewFieldBinding)
    {
        var viewFieldData = GetViewFieldData(viewField);
        if (viewFieldData == null)
        {
            Debug.LogError(string.Format("[UReact] {0}: Unable to assign binding \"{1}\" to view field \"{2}\". View field not found.", name, viewFieldBinding, viewField));
            return;
        }
        var bindingValueObserver = new BindingValueObserver();
        bindingValueObserver.Target = viewFieldData;
        string formatString = string.Empty;
        bool viewFieldBindingIsSimpleBindings = ViewFieldBinding.IsSimpleBindings(viewFieldBinding);
        if (!viewFieldBindingIsSimpleBindings)
        {
            List<System.Text.RegularExpressions.Match> list = new List<System.Text.RegularExpressions.Match>();
            System.Text.RegularExpressions.MatchCollection matchCollection = ViewFieldBinding.BindingRegex.Matches(viewFieldBinding);
            foreach (System.Text.RegularExpressions.Match item in matchCollection)
            {
                list.Add(item);
            }
            if (list.Count <= 0)
            {
                Debug.LogError(string.Format("[UReact] {0}: Unable to assign binding \"{1}\" to view field \"{2}\". String contains no binding.", name, viewFieldBinding, viewField));
            }
            else
            {
                bool isFormatString = false;
                // Several matches, a match that does not cover the whole string, or a format group
                // turn the binding into a format string; a lone match spanning the whole string
                // without a format is handled like a simple binding.
                if (list.Count > 1 || list[0].Value.Length != viewFieldBinding.Length || !string.IsNullOrEmpty(list[0].Groups["format"].Value))
                {
                    int matchCount = 0;
                    // The n-th match becomes "{" + n + format + "}", so a string with two plain
                    // bindings gets {0} and {1} in their places, ready for string.Format.
                    formatString = ViewFieldBinding.BindingRegex.Replace(viewFieldBinding, (System.Text.RegularExpressions.Match x) =>
                    {
                        string result = matchCount.ToString();
                        matchCount++;
                        return "{" + result + x.Groups["format"] + "}";
                    });
                    isFormatString = true;
                    bindingValueObserver.BindingType = BindingType.MultiBindingFormatString;
                    bindingValueObserver.FormatString = formatString;
                }
                foreach (System.Text.RegularExpressions.Match match in list)
                {
                    var text = match.Groups["field"].Value.Trim();
                    bool isLocalField;
                    bool isNegatedField;
                    bool isOneWay;
                    bool isResource;
                    var path = ParseBindingString(text, out isLocalField, out isNegatedField, out isOneWay, out isResource);
                    // A path without "#" is looked up on ComponentParentView, and that view
                    // records the path in its BindingFields.
                    var view = isLocalField ? this : ComponentParentView;
                    var sourceViewFieldData = view.GetViewFieldData(path);
                    view.BindingFields.Add(path);
                    if (sourceViewFieldData == null)
                    {
                        Debug.LogError(string.Format("[UReact] {0}: Unable to assign binding \"{1}\" to view field \"{2}\". Source binding view field \"{3}\" not found.", name, viewFieldBinding, viewField, path));
                        // Returns before the final AddValueObserver, so sources already registered
                        // by earlier matches stay attached to their fields.
                        return;
                    }
                    bindingValueObserver.Sources.Add(new ViewFieldBindingSource(sourceViewFieldData, isNegatedField));
                    sourceViewFieldData.RegisterValueObserver(bindingValueObserver);
                    // The reverse observer carries the same negation flag and is kept by this
                    // view, so a two-way negated binding negates in both directions.
                    if (!isFormatString && !isOneWay)
                    {
                        bindingValueObserver.BindingType = BindingType.SingleBinding;
                        var valueObserver = new BindingValueObserver();
                        valueObserver.BindingType = BindingType.SingleBinding;
                        valueObserver.Target = sourceViewFieldData;
                        valueObserver.Sources.Add(new ViewFieldBindingSource(viewFieldData, isNegatedField));
                        viewFieldData.RegisterValueObserver(valueObserver);
                        AddValueObserver(valueObserver);
                        // PropagateBindings notifies fields flagged PropagateFirst before the
                        // rest, which gives a local source on this same view first say on the
                        // initial value.
                        if (isLocalField && viewFieldData.TargetView == view)
                            sourceViewFieldData.PropagateFirst = true;
                    }
                }
            }
        }
        else
        {
            // The simple form yields exactly one source field, so no format string is built.
            var text = ViewFieldBinding.SimpleMatch(viewFieldBinding).Trim();
            bool isLocalField;
            bool isNegatedField;
            bool isOneWay;
            bool isResource;
            var path = ParseBindingString(text, out isLocalField, out isNegatedField, out isOneWay, out isResource);
            var view = isLocalField ? this : ComponentParentView;
            var sourceViewFieldData = view.GetViewFieldData(path);
            view.BindingFields.Add(path);
            if (sourceViewFieldData == null)
            {
                Debug.LogError(string.Format("[UReact] {0}: Unable to assign binding \"{1}\" to view field \"{2}\". Source binding view field \"{3}\" not found.", name, viewFieldBinding, viewField, path));
                return;
            }
            bindingValueObserver.Sources.Add(new ViewFieldBindingSource(sourceViewFieldData, isNegatedField));
            sourceViewFieldData.RegisterValueObserver(bindingValueObserver);
            // Here only the "=" prefix prevents the reverse observer.
            if (!isOneWay)
            {
                bindingValueObserver.BindingType = BindingType.SingleBinding;
                var valueObserver = new BindingValueObserver();
                valueObserver.BindingType = BindingType.SingleBinding;
                valueObserver.Target = sourceViewFieldData;
                valueObserver.Sources.Add(new ViewFieldBindingSource(viewFieldData, isNegatedField));
                viewFieldData.RegisterValueObserver(valueObserver);
                AddValueObserver(valueObserver);
                if (isLocalField && viewFieldData.TargetView == view)
                    sourceViewFieldData.PropagateFirst = true;
            }
        }
        // The forward observer is stored on this view after all its sources are registered.
        AddValueObserver(bindingValueObserver);
    }

    /// <summary>
    /// Strips leading prefix characters in any order and any count, stopping at the first other
    /// character: "#!=Foo" gives local, negated and one-way with path "Foo", and an empty string
    /// gives an empty path with all flags false.
    /// </summary>
    private string ParseBindingString(string binding, out bool isLocalField, out bool isNegatedField, out bool isOneWay, out bool isResource)
    {
        isLocalField = false;
        isNegatedField = false;
        isOneWay = false;
        isResource = false;
        var sourceStringPath = binding;
        while (sourceStringPath.Length > 0)
        {
            if (sourceStringPath.StartsWith("#"))
            {
                isLocalField = true;
                sourceStringPath = sourceStringPath.Substring(1);
            }
            else if (sourceStringPath.StartsWith("!"))
            {
                isNegatedField = true;
                sourceStringPath = sourceStringPath.Substring(1);
            }
            else if (sourceStringPath.StartsWith("="))
            {
                isOneWay = true;
                sourceStringPath = sourceStringPath.Substring(1);
            }
            else if (sourceStringPath.StartsWith("@"))
            {
                isResource = true;
                sourceStringPath = sourceStringPath.Substring(1);
            }
            else
            {
                break;
            }
        }
        return sourceStringPath;
    }

    /// <summary>
    /// Appends the name even when it is already queued, and resolves the method only on first use
    /// per instance; built-in names are resolved as well, although TriggerChangeHandlers calls them
    /// directly.
    /// </summary>
    internal void QueueChangeHandler(string name)
    {
        _changeHandlers.Add(name);
        if (!_changeHandlerMethods.ContainsKey(name))
        {
            System.Reflection.MethodInfo methodInfo = null;
            // The lookup is on the runtime type. The static cache is keyed by type and name and
            // shared by every view instance, including a lookup that found nothing.
            string key = GetType().FullName + "." + name;
            if (!ChangeHandlerCache.ContainsKey(key))
            {
                methodInfo = GetType().GetMethod(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                ChangeHandlerCache[key] = methodInfo;
            }
            else
            {
                methodInfo = ChangeHandlerCache[key];
            }
            _changeHandlerMethods.Add(name, methodInfo);
        }
    }

    /// <summary>
    /// Only entries owned by this view are checked. An entry whose own path matches with
    /// includeViewField set and whose dependencies also list the path is notified twice, each time
    /// with a fresh call stack.
    /// </summary>
    public void NotifyDependentValueObservers(string viewFieldPath, bool includeViewField = false)
    {
        foreach (ViewFieldData item in _viewFieldData.Values)
        {
            if (!item.IsOwner)
                continue;
            if (includeViewField && item.ViewFieldPath == viewFieldPath)
                item.NotifyValueObservers(new List<ViewFieldData>());
            if (item.ViewFieldPathInfo.Dependencies.Count > 0 && item.ViewFieldPathInfo.Dependencies.Contains(viewFieldPath))
                item.NotifyValueObservers(new List<ViewFieldData>());
        }
    }

    public object SetValue(string viewField, object value)
    {
        return this.SetValue(viewField, value, null, true);
    }

    /// <summary>
    /// A null callstack is replaced with an empty list before being passed to
    /// ViewFieldData.SetValue. A missing field or an exception is logged and returns null, which
    /// callers cannot tell apart from a stored null.
    /// </summary>
    public object SetValue(string viewField, object value, List<ViewFieldData> callstack, bool notifyObservers)
    {
        if (callstack == null)
            callstack = new List<ViewFieldData>();
        ViewFieldData viewFieldData = GetViewFieldData(viewField);
        if (viewFieldData == null)
        {
            Debug.LogError(string.Format("[UReact] {0}: Unable to assign value \"{1}\" to view field \"{2}\". View field not found.", name, value, viewField));
            return null;
        }
        try
        {
            return viewFieldData.SetValue(value, callstack, notifyObservers);
        }
        catch (System.Exception ex)
        {
            Debug.LogError(string.Format("[UReact] {0}: Unable to assign value \"{1}\" to view field \"{2}\". Exception thrown: {3}", name, value, viewField, Utils.GetError(ex)));
            return null;
        }
    }

    /// <summary>
    /// The expression overloads resolve the field name from the lambda and always start a new call
    /// stack.
    /// </summary>
    protected object SetValue<TField>(System.Linq.Expressions.Expression<System.Func<TField>> expression, object value, bool notifyObservers)
    {
        string viewField = this.GetMappedViewField(expression);
        return this.SetValue(viewField, value, null, notifyObservers);
    }

    protected object SetValue<TField>(System.Linq.Expressions.Expression<System.Func<TField>> expression, object value)
    {
        string viewField = this.GetMappedViewField(expression);
        return this.SetValue(viewField, value, null, true);
    }

    /// <summary>
    /// Keeps everything after the first ")." in the printed lambda: () =&gt; Enabled on a view
    /// prints as "() =&gt; value(View).Enabled", which yields "Enabled"; a nested member keeps its
    /// dotted path.
    /// </summary>
    protected string GetMappedViewField<TField>(System.Linq.Expressions.Expression<System.Func<TField>> expression)
    {
        string expressionText = expression.ToString();
        string viewField = _expressionViewField.Get(expressionText);
        if (viewField == null)
        {
            viewField = expressionText.Substring(expressionText.IndexOf(").") + 2);
            _expressionViewField.Add(expressionText, viewField);
        }
        return viewField;
    }

    protected object GetValue<TField>(System.Linq.Expressions.Expression<System.Func<TField>> expression)
    {
        return this.GetValue(this.GetMappedViewField(expression));
    }

    public object GetValue(string viewField)
    {
        bool hasValue;
        return this.GetValue(viewField, out hasValue);
    }

    /// <summary>
    /// hasValue is false when the field is missing or reading it throws; both cases are logged and
    /// return null.
    /// </summary>
    public object GetValue(string viewField, out bool hasValue)
    {
        ViewFieldData viewFieldData = GetViewFieldData(viewField);
        if (viewFieldData == null)
        {
            hasValue = false;
            Debug.LogError(string.Format("[UReact] {0}: Unable to get value from view field \"{1}\". View field not found.", name, viewField));
            return null;
        }
        try
        {
            return viewFieldData.GetValue(out hasValue);
        }
        catch (System.Exception ex)
        {
            hasValue = false;
            Debug.LogError(string.Format("[UReact] {0}: Unable to get value from view field \"{1}\". Exception thrown: {2}", name, viewField, Utils.GetError(ex)));
            return null;
        }
    }

    public void AddValueObserver(ValueObserver valueObserver)
    {
        this._valueObservers.Add(valueObserver);
    }

    /// <summary>
    /// Only queues the binding; InitializeInternal is the only reader of this list, so an entry
    /// added after initialization needs a direct SetBinding call.
    /// </summary>
    public void AddBinding(string viewField, string bindingString)
    {
        ViewFieldBindings.Add(new ViewFieldBinding
        {
            ViewField = viewField,
            BindingString = bindingString
        });
    }

    /// <summary>
    /// OrderByDescending on a bool puts true first, and because the sort is stable, entries within
    /// each group keep the dictionary's order.
    /// </summary>
    public void PropagateBindings()
    {
        IEnumerable< ViewFieldData> orderedValues = _viewFieldData.Values.OrderByDescending(x => x.PropagateFirst);
        foreach (ViewFieldData item in orderedValues)
            item.NotifyBindingValueObservers(new List<ViewFieldData>());
    }

    /// <summary>
    /// Despite the name, nothing is queued; all three built-in updates run at once through
    /// UpdateView.
    /// </summary>
    public void QueueAllChangeHandlers()
    {
        UpdateView();
    }

    /// <summary>
    /// Stores the entry for SetViewActionEntry, which attaches it when InitializeInternal runs.
    /// </summary>
    public void AddViewActionEntry(string viewActionFieldName, string viewActionHandlerName, View parent)
    {
        ViewActionEntries.Add(new ViewActionEntry
        {
            ComponentParentView = parent,
            ViewActionFieldName = viewActionFieldName,
            ViewActionHandlerName = viewActionHandlerName
        });
    }

    public virtual void SetDefaultValues()
    {
        ViewTypeName = GetType().Name;
    }

    /// <summary>
    /// An already enabled view returns at once, so none of its children are visited. Enabled
    /// changes through SetValue so observers run, the flag lets the next LateUpdate apply widget
    /// state, and children are then visited by ForEachChild in ReverseBreadthFirst order.
    /// </summary>
    public void Activate(bool immediate = false)
    {
        if (Enabled)
            return;
        if (immediate)
            EnabledChanged.Trigger(new UReact.Views.EnabledChangedActionData { Enabled = true });
        this.SetValue(() => Enabled, true);
        this.handleUpdateEnable = true;
        this.ForEachChild<View>((x =>
              {
                  x.Activate(immediate);
              }), true, null, SearchAlgorithm.ReverseBreadthFirst);
    }

    /// <summary>
    /// The same widget, anchor, stretch and collider steps as UpdateEnable, without calling
    /// EnabledHasChanged.
    /// </summary>
    private void _updateEnable()
    {
        if (Enabled)
        {
            if (_uiWidget)
            {
                _uiWidget.alpha = Alpha;
                _uiWidget.enabled = true;
            }
        }
        else
        {
            if (_uiWidget)
            {
                _uiWidget.alpha = 0.0f;
                _uiWidget.enabled = false;
            }
        }
        if (_uiAnchor)
            _uiAnchor.enabled = true;
        if (_uiStretch)
            _uiStretch.enabled = true;
        if (_uiWidget)
            _uiWidget.ResizeCollider();
        if (TouchAreaScale != 1.0f && BoxCollider)
            BoxCollider.size *= TouchAreaScale;
        UpdateCollider();
    }

    /// <summary>
    /// EnabledChanged fires before the Enabled check, so an already disabled view still fires it
    /// when immediate is set. Unlike Activate, this does not set handleUpdateEnable.
    /// </summary>
    public void Deactivate(bool immediate = false)
    {
        if (immediate)
            EnabledChanged.Trigger(new UReact.Views.EnabledChangedActionData());
        if (!Enabled)
            return;
        this.SetValue(() => Enabled, false);
        this.ForEachChild<View>((x =>
        {
            x.Deactivate(immediate);
        }), true, null, SearchAlgorithm.ReverseBreadthFirst);
    }

    public bool HasQueuedChangeHandlers
    {
        get
        {
            if (_changeHandlers != null)
                return _changeHandlers.Count > 0;
            return false;
        }
    }

    /// <summary>
    /// Returns the live queue rather than a copy, so changing the returned list changes what
    /// TriggerChangeHandlers will run.
    /// </summary>
    public List<string> QueuedChangeHandlers
    {
        get
        {
            if (_changeHandlers != null)
                return _changeHandlers;
            return new List<string>();
        }
    }

    /// <summary>
    /// Multiplies relativeSize.x up the ParentView chain, and a view without a parent reports the
    /// full screen width whatever its own size. With a 1920-pixel screen and two nested views at
    /// 0.5 each, the inner one is 0.5 × (0.5 × 1920) = 480. A view without a stretch component
    /// reports 0, and so do its descendants.
    /// </summary>
    public float ActualWidth
    {
        get
        {
            if (!_uiStretch)
                return 0f;
            if (ParentView)
                return _uiStretch.relativeSize.x * ParentView.ActualWidth;
            return ScreenWidth;
        }
    }

    /// <summary>
    /// Uses the same scheme as ActualWidth, with relativeSize.y and the screen height.
    /// </summary>
    public float ActualHeight
    {
        get
        {
            if (!_uiStretch)
                return 0f;
            if (ParentView)
                return _uiStretch.relativeSize.y * ParentView.ActualHeight;
            return ScreenHeight;
        }
    }

    /// <summary>
    /// Screen width and height in pixels, returned as floats for the layout arithmetic.
    /// </summary>
    public static float ScreenWidth
    {
        get
        {
            return Screen.width;
        }
    }

    public static float ScreenHeight
    {
        get
        {
            return Screen.height;
        }
    }

    /// <summary>
    /// Exposes the live cache, so entries added elsewhere become visible to GetViewFieldData.
    /// </summary>
    public Dictionary<string, ViewFieldData> ViewFieldDataDictionary
    {
        get
        {
            return _viewFieldData;
        }
    }

    /// <summary>
    /// Converts this view's offset to the top-left convention, scales it by the parent's actual
    /// size, and adds the parent's top-left offset shifted by half the parent's size before
    /// converting to the requested side. With parent width 800, parent x 100 and result.x 0.25, x
    /// becomes 0.25 × 800 + (100 − 400) = −100. A view without a parent scales by the screen
    /// instead.
    /// </summary>
    public Vector2 ActualOffset(UIAnchor.Side side)
    {
        if (!_uiAnchor)
            return Vector2.zero;
        if (ParentView)
        {
            Vector2 result = UReact.ValueConverters.UIAnchorSideValueConverter.Convert(_uiAnchor.relativeOffset, _uiAnchor.side, UIAnchor.Side.TopLeft);
            Vector2 parentOffset = ParentView.ActualOffset(UIAnchor.Side.TopLeft);
            result.x = result.x * ParentView.ActualWidth + (parentOffset.x - ParentView.ActualWidth / 2f);
            result.y = result.y * ParentView.ActualHeight + (parentOffset.y + ParentView.ActualHeight / 2f);
            return UReact.ValueConverters.UIAnchorSideValueConverter.Convert(result, UIAnchor.Side.TopLeft, side);
        }
        Vector2 offset = UReact.ValueConverters.UIAnchorSideValueConverter.Convert(_uiAnchor.relativeOffset, _uiAnchor.side, side);
        offset.x *= ScreenWidth;
        offset.y *= ScreenHeight;
        return offset;
    }

    /// <summary>
    /// Each helper replaces null arguments with an empty string before calling string.Format;
    /// Format and Format1 behave the same way.
    /// </summary>
    public static string Format(string format, object arg) { return string.Format(format, arg == null ? "" : arg); }
    public static string Format1(string format, object arg) { return string.Format(format, arg == null ? "" : arg); }
    public static string Format2(string format, object arg1, object arg2) { return string.Format(format, arg1 == null ? "" : arg1, arg2 == null ? "" : arg2); }
    public static string Format3(string format, object arg1, object arg2, object arg3) { return string.Format(format, arg1 == null ? "" : arg1, arg2 == null ? "" : arg2, arg3 == null ? "" : arg3); }
}
