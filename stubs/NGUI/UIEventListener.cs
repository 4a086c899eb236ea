// Stands in for the NGUI widget library's UIEventListener: the per-object delegates that NGUI's
// input (here the host, through HostInput) calls on a press, click, drag and so on.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void FloatDelegate(GameObject go, float delta);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public delegate void ObjectDelegate(GameObject go, GameObject draggedObject);
	public delegate void KeyCodeDelegate(GameObject go, KeyCode key);

	public VoidDelegate onClick;
	public VoidDelegate onDoubleClick;
	public VoidDelegate onDragStart;
	public VoidDelegate onDragOver;
	public VoidDelegate onDragOut;
	public VoidDelegate onTouch;
	public BoolDelegate onHover;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;
	public FloatDelegate onScroll;
	public VectorDelegate onDrag;
	public ObjectDelegate onDrop;
	public KeyCodeDelegate onKey;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
			listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
